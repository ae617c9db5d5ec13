/*
 * Shows a battle character's debug text: ShowPopup stores the character and shows the given text
 * at once, Update swaps in character.DebugCharacterInfo every second, and ClosePopup clears the
 * character so Update stops.
 */
using UnityEngine;

/// <summary>
/// Debug popup with the live stats of a battle character, refreshed every second while open.
/// </summary>
public class DebugBattleDetail : MonoBehaviour
{
	public GameObject LblInfo;

	private BattleCharacterObject character;
	private float timeToRefresh;

	public void ShowPopup(BattleCharacterObject characterObject, string info)
	{
		character = characterObject;
		gameObject.SetActive(true);
		SetText(info);
		timeToRefresh = 1f;
	}

	public void ClosePopup()
	{
		character = null;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (character == null)
		{
			return;
		}
		timeToRefresh -= Time.deltaTime;
		if (timeToRefresh <= 0f)
		{
			timeToRefresh = 1f;
			// A null characterScript skips that refresh, but the one-second wait still restarts.
			if (character.characterScript != null)
			{
				SetText(character.DebugCharacterInfo);
			}
		}
	}

	void SetText(string text)
	{
		if (LblInfo != null && LblInfo.GetComponent<UILabel>() != null)
		{
			LblInfo.GetComponent<UILabel>().text = text;
		}
	}
}

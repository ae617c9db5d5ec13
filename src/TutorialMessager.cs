using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Speech box of the tutorial (one on each side of the screen): the speaker's portrait, the text,
/// and the point the tutorial's pointer moves to.
/// </summary>
public class TutorialMessager : MonoBehaviour
{
	public UILabel LblMessage;

	/// <summary>
	/// One portrait per TutorialAvatar, in the enum's order; only the speaker's is shown.
	/// </summary>
	public List<GameObject> ListAvatar;

	public GameObject ClickPoint;

	public void ShowMessage(string message, TutorialAvatar avatar)
	{
		gameObject.SetActive(true);
		for (int i = 0; i < ListAvatar.Count; i++)
		{
			ListAvatar[i].SetActive(i == (int)avatar);
		}
		LblMessage.text = message;
	}

	public void DisableMessage()
	{
		gameObject.SetActive(false);
	}
}

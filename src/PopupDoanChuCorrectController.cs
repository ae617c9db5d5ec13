/*
 * Fills a popup's labels with a green answer and a yellow reward amount, and shows or hides the
 * popup's own GameObject.
 */
using UnityEngine;

public class PopupDoanChuCorrectController : MonoBehaviour
{
	public UILabel LblAnswer;

	public UILabel LblScore;

	public void ShowPopup(string answer, int point)
	{
		LblAnswer.text = "[00ff00]" + answer;
		// The [-] tag ends the yellow colour, so only the point number is yellow.
		LblScore.text = GameText.MENUPU_YOURREWARD + ": [ffff00]" + point + "[-] " + GameText.EVT_MULTI_EVENT_POINT;
		base.gameObject.SetActive(true);
	}

	public void ClosePopup()
	{
		base.gameObject.SetActive(false);
	}
}

/*
 * PlayAnimation resets the sprite to ott_bua, sets and hides the result label, starts the
 * Animation and picks the finish sprite from name. SwitchSprite then applies that finish sprite,
 * and EndAnimation reveals the label.
 */
using UnityEngine;

public class HandJob123 : MonoBehaviour
{
	public UILabel LblResult;

	string finish = "ott_keo";

	void SwitchSprite()
	{
		GetComponent<UISprite> ().spriteName = finish;
	}

	void EndAnimation()
	{
		LblResult.gameObject.SetActive (true);
	}

	public void PlayAnimation(string name, string result)
	{
		GetComponent<UISprite> ().spriteName = "ott_bua";
		LblResult.text = result;
		LblResult.gameObject.SetActive (false);
		GetComponent<Animation> ().Play ();
		// A name other than the three listed keeps the previous finish, which starts as ott_keo.
		switch (name) {
		case "DAM":
			finish = "ott_bua";
			break;
		case "LA":
			finish = "ott_la";
			break;
		case "KEO":
			finish = "ott_keo";
			break;
		}
	}
}

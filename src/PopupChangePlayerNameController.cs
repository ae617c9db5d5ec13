/*
 * Popup with a text input that hands the entered name to a callback once, then closes.
 */
using UnityEngine;

public class PopupChangePlayerNameController : MzPopupController
{
	public delegate void SubmitPlayerName(string name);
	
	public SubmitPlayerName submitPlayerName;
	public GameObject InputName;
	public GameObject BtnSubmit;
	
	public void ShowPopup(SubmitPlayerName submitPlayerName)
	{
		base.OnShowPopup();
		this.submitPlayerName = submitPlayerName;
		this.gameObject.SetActive(true);
	}
	
	public override void ClosePopup()
	{
        base.ClosePopup();
		this.gameObject.SetActive (false);
	}
	
	public void OnSubmit()
	{
		// The callback is cleared after one use, so a second submit only closes the popup.
		if (submitPlayerName != null)
		{
			submitPlayerName(InputName.GetComponent<UIInput>().value);
			submitPlayerName = null;
		}
		ClosePopup();
	}
}

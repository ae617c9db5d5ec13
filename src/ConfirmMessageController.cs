/*
 * Shows a modal confirm box with a title, a message and OK/Cancel buttons, and reports the choice
 * through the stored onConfirm or onCancel delegate. Every ShowMessage overload funnels into the
 * full one. That one fills the labels, decides whether Cancel shows and turns the camera viewport
 * off. Either click hides the box, turns the viewport back on and then runs its delegate.
 */
using UnityEngine;

public class ConfirmMessageController : MonoBehaviour
{
	public delegate void OnConfirm();

	public GameObject LblTitle;

	public GameObject LblMessage;

	public GameObject BtnOk;

	public GameObject BtnCancel;

	public OnConfirm onConfirm;

	public OnConfirm onCancel;

	private Vector3 posBtnOk;

	private bool isInit;

	private int defaultWidth = 460;

	private int defaultHeight = 320;

	public void SetTextButton(string LblOk, string LblCancel)
	{
		BtnOk.transform.GetChild(0).GetComponent<UILabel>().text = LblOk;
		BtnCancel.transform.GetChild(0).GetComponent<UILabel>().text = LblCancel;
	}

	public void ShowMessage(string message, OnConfirm onConfirm = null)
	{
		ShowMessage(message, GameText.Lbl_Announce, onConfirm, null, isShowCancel: false);
	}

	public void ShowMessage(string message, OnConfirm onConfirm, OnConfirm onCancel)
	{
		ShowMessage(message, GameText.Lbl_Announce, onConfirm, onCancel);
	}

	public void ShowMessage(string message, string title, OnConfirm onConfirm, OnConfirm onCancel = null, bool isShowCancel = true)
	{
		if (!isInit)
		{
			posBtnOk = BtnOk.transform.localPosition;
			isInit = true;
		}
		base.gameObject.SetActive(value: true);
		LblMessage.GetComponent<UILabel>().text = ChatManager.RemoveEmoFromString(message);
		LblTitle.GetComponent<UILabel>().text = title;
		this.onConfirm = onConfirm;
		this.onCancel = onCancel;
		// Cancel hides only when there is no cancel delegate and isShowCancel is false; the
		// two-delegate overload with a null onCancel still shows it.
		if (onCancel == null && !isShowCancel)
		{
			BtnOk.transform.localPosition = new Vector3(0f, posBtnOk.y, posBtnOk.z);
			BtnCancel.SetActive(value: false);
		}
		else
		{
			BtnOk.transform.localPosition = new Vector3(posBtnOk.x, posBtnOk.y, posBtnOk.z);
			BtnCancel.SetActive(value: true);
		}
		// Button captions are reset on every show, so custom captions from SetTextButton must be
		// set after ShowMessage.
		SetTextButton(GameText.Lbl_Confirm, GameText.Lbl_Cancel);
		CameraManager.staticScript.DisableViewPort();
	}

	public void SetSize(int width, int height)
	{
		GetComponent<UIWidget>().width = width;
		GetComponent<UIWidget>().height = height;
	}

	private void DisableMessage()
	{
		base.gameObject.SetActive(value: false);
		CameraManager.staticScript.EnableViewPort();
	}

	public void OnClickCancel()
	{
		DisableMessage();
		if (onCancel != null)
		{
			onCancel();
		}
	}

	public void OnClickOk()
	{
		// Hiding before the delegate runs lets the delegate open another box without this hide
		// closing it.
		DisableMessage();
		if (onConfirm != null)
		{
			onConfirm();
		}
	}
}

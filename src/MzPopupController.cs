/*
 * Base behaviour for popup windows. InitPopup wires the close and helper buttons, sets the title,
 * and marks the popup initialized so Start skips it. Showing and closing go through the shared
 * static PopupMenuController instance. Closing notifies it, then runs the close callbacks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MzPopupController : MonoBehaviour
{
	

	[SerializeField]
	public GameObject BtnClose;

	[SerializeField]
	public GameObject BtnHelper;

	[SerializeField]
	public UILabel LblMenuTitle;

	public string MenuName;

	public string popupCode=string.Empty;

	[HideInInspector]
	public List<EventDelegate> EventOnClosePopup = new List<EventDelegate>();

	private bool initPopup;

	public enum PopupState
	{
		Hide = 1,
		Show
	}

	public PopupMenuController controller {
		get { return PopupMenuController.staticScript; }
		set { PopupMenuController.staticScript = value; }
	}

	virtual public void InitPopup()
	{
		if ( BtnClose != null ) {
			// EventDelegate.Set replaces any existing onClick delegates rather than adding one, so
			// repeated InitPopup calls leave a single handler.
			EventDelegate.Set( BtnClose.GetComponent<UIButton>().onClick, ClosePopup );
		}

		if ( BtnHelper != null ) {
			EventDelegate.Set( BtnHelper.GetComponent<UIButton>().onClick, OnClickBtnHelper );
		}

		if ( LblMenuTitle != null && !string.IsNullOrEmpty( MenuName ) ) {
			LblMenuTitle.text = MenuName;
		}

		initPopup = true;
	}

	private void Start()
	{
		if ( !initPopup ) {
			InitPopup();
		}
	}

	virtual public bool CanShow()
	{
		return true;
	}

	virtual protected void OnShowPopup()
	{
		controller.AddShowPopup( this );
	}

	virtual public void ClosePopup()
	{
		controller.ClosePopup( this );
		// Callbacks run after the controller is told, and the list is then cleared, so each
		// registered callback fires for one close only.
		EventDelegate.Execute( EventOnClosePopup );
		EventOnClosePopup.Clear();
	}

	virtual public void OnClickBtnHelper()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup( string.Empty );
	}
}

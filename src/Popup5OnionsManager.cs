/*
 * Shows and hides a popup through the base popup controller, and resets its scroll view to the top
 * on each open.
 */
using UnityEngine;

public class Popup5OnionsManager : MzPopupController
{
	public GameObject scrollInfo5Onions;

    public void ShowPopup()
    {
        base.OnShowPopup();
        this.gameObject.SetActive(true);
        scrollInfo5Onions.GetComponent<UIScrollView>().ResetPosition();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
    }
}

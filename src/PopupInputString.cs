/*
 * Text input dialog. ShowPopup fills any empty title or button text with defaults, prefills the
 * input and stores the callback. Accept passes the current input to the callback and then closes;
 * Close hides the dialog without calling it.
 */
using UnityEngine;

public class PopupInputString : MonoBehaviour
{
    public UILabel LblTitle;
    public GameObject LblDetail;
    public GameObject LbCancel;
    public GameObject LbAccept;
    /// <summary>
    /// The callback is replaced on each ShowPopup and is not cleared when the dialog closes.
    /// </summary>
    private ResponWhenInputString _eventCall;
    
    public void ShowPopup(ResponWhenInputString eventC, string title = "", string textFirst = "", string lblCancel = "",
        string lblAccept = "")
    {
        // Both null and empty arguments get the default text.
        if (string.IsNullOrEmpty(title))
        {
            title = GameText.LBL_SHARE;
        }
        if (string.IsNullOrEmpty(lblCancel))
        {
            lblCancel = GameText.Lbl_Cancel;
        }
        if (string.IsNullOrEmpty(lblAccept))
        {
            lblAccept = GameText.MENUPU_SEND;
        }
        gameObject.SetActive(true);
        _eventCall = eventC;
        LblTitle.text = title;
        LbCancel.GetComponent<UILabel>().text = lblCancel;
        LbAccept.GetComponent<UILabel>().text = lblAccept;
        LblDetail.GetComponent<UIInput>().value = textFirst;
    }

    public void OnBtnAcceptClick()
    {
        if (_eventCall != null)
            _eventCall(LblDetail.GetComponent<UIInput>().value);
        OnBtnCloseClick();
    }

    public void OnBtnCloseClick()
    {
        gameObject.SetActive(false);
    }
}

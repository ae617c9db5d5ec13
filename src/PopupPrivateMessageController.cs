/*
 * Shows one private conversation: ShowPopup keeps it, titles the popup with the partner, sorts its
 * messages newest first and loads them into a scroll. Reply opens the new-message popup in reply
 * mode for this conversation's mail_id. Delete asks for confirmation, posts the delete, then
 * closes and runs OnDeleteMessage.
 */
using UnityEngine;

public class PopupPrivateMessageController : MzPopupController
{
    /// <summary>
    /// Set by the opener before showing; invoked after a successful delete so the opener can drop
    /// the mail from its list.
    /// </summary>
    public EventDelegate.Callback OnDeleteMessage;

    [SerializeField]
    private GameObject scrollMessage;

    private PrivateCoverstation currentConverstation;

    public void ShowPopup(PrivateCoverstation converstation)
    {
        // A null conversation is ignored and the popup stays as it was.
        if (converstation == null)
        {
            return;
        }

        this.OnShowPopup();
        this.currentConverstation = converstation;
        this.gameObject.SetActive(true);
        LblMenuTitle.text = currentConverstation.partner;

        this.currentConverstation.SortListMails();
        this.scrollMessage.GetComponent<InfiniteScroll>().LoadInfiniteScroll(this.currentConverstation.mails);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
    }

    public void OnClickBtnReply()
    {
        PopupNewPMController.ReceiverInfo receiverInfo = new PopupNewPMController.ReceiverInfo();
        receiverInfo.mail_id = currentConverstation.mail_id;
        receiverInfo.name = this.currentConverstation.partner;

        PopupMenuController.staticScript.PopupNewPM.ShowPopup(receiverInfo, true);
    }

    public void OnClickBtnDelete()
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage($"Bạn có muốn xóa cuộc trò chuyện với [00ff00]{currentConverstation.partner}[-]?",
            this.RequestDelete, null);
    }

    private void RequestDelete()
    {
        JSONObject pointPostField = new JSONObject();
        pointPostField.AddField("mail_id", currentConverstation.mail_id);
        this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMailDelete, pointPostField.ToString(), this.RequestDeleteSuccess));
    }

    private void RequestDeleteSuccess(string result)
    {
        this.ClosePopup();
        if (OnDeleteMessage != null)
        {
            OnDeleteMessage();
        }
    }
}

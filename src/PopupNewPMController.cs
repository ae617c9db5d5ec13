/*
 * Popup for writing a private message: ShowPopup stores the receiver and mode and clears the
 * input, and the send button posts either a reply keyed by mail_id or a new message keyed by
 * player_id. A successful send closes this popup, and a successful reply also closes the
 * conversation popup.
 */
using UnityEngine;

public class PopupNewPMController : MzPopupController
{
    [SerializeField]
    private UIButton btnSend;
    [SerializeField]
    private UILabel lblInfo;
    [SerializeField]
    private UIInput input;

    public ReceiverInfo receiverInfo;

    private bool isReply;

    public void ShowPopup(ReceiverInfo info, bool isReply = false)
    {
        // A null receiver leaves the popup closed and unchanged.
        if (info == null)
        {
            return;
        }

        this.OnShowPopup();
        this.gameObject.SetActive(true);

        this.receiverInfo = info;
        // isReply chooses the title and, on send, which endpoint and id are used.
        this.isReply = isReply;
        input.value = string.Empty;
        this.lblInfo.text = $"Người nhận: [ffff00]{receiverInfo.name}[-]";

        this.LblMenuTitle.text = !isReply ? "Nhắn tin" : "Trả lời";
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
    }

    public void OnClickBtnSend()
    {
        // Empty input shows a message and sends nothing; whitespace-only text still passes.
        if (string.IsNullOrEmpty(input.value))
        {
            SystemManager.staticScript.DialogMessage.ShowMessage("Hãy nhập nội dung");
            return;
        }

        if (isReply)
        {
            JSONObject pointPostField = new JSONObject();
            pointPostField.AddField("mail_id", receiverInfo.mail_id);
            pointPostField.AddField("content", input.value);
            this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMailReply, pointPostField.ToString(), this.MailReplySuccess));
        }
        else
        {
            JSONObject pointPostField = new JSONObject();
            pointPostField.AddField("player_id", receiverInfo.player_id);
            pointPostField.AddField("content", input.value);
            this.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlMailSend, pointPostField.ToString(), this.MailSendSuccess));
        }
    }

    private void MailSendSuccess(string result)
    {
        ClosePopup();
    }

    private void MailReplySuccess(string result)
    {
        ClosePopup();
        PopupMenuController.staticScript.PopupPrivateMessage.ClosePopup();
    }


    /// <summary>
    /// Receiver data: a reply needs mail_id and name, and a new message needs player_id and name.
    /// </summary>
    public class ReceiverInfo
    {
        public string name;
        public string player_id;
        public string mail_id;
    }
}

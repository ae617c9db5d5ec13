/*
 * Gift code entry dialog. Show wires the handlers once, guarded by inited, then clears the input
 * and hides the message label. Enter posts the code and reuses the message label as a waiting
 * notice until the response arrives. On success the rewards are applied to the player and shown in
 * the reward popup; on failure a message is chosen from the response.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupGiftcode : MonoBehaviour
{
    
    public Transform rootContainer;

    public UIButton btnClose;

    public UIButton btnEnter;
    public UIInput inpCode;

    public UILabel lblWrongMsg;

    bool inited = false;

    public void Show()
    {
        if (!inited)
        {
            inited = true;
            btnEnter.transform.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_IMPORT;
            inpCode.defaultText = GameText.MENUPU_IMPORT_GIFTCODE;
            EventDelegate.Set(btnClose.onClick, Hide);
            EventDelegate.Set(btnEnter.onClick, onBtnEnterClick);
            EventDelegate.Set(inpCode.onChange, onCodeChange);
        }
        // The input and the message are reset on every Show, not only the first.
        inpCode.value = string.Empty;
        lblWrongMsg.gameObject.SetActive(false);
        rootContainer.gameObject.SetActive(true);
    }
    void onCodeChange()
    {
        // Typing hides any visible message, including the waiting notice.
        if (lblWrongMsg.gameObject.activeInHierarchy)
        {
            lblWrongMsg.gameObject.SetActive(false);
        }
    }
    void showErrMsg(string msg)
    {
        lblWrongMsg.text = msg;
        lblWrongMsg.gameObject.SetActive(true);
    }
    void onBtnEnterClick()
    {
        // An entry of only whitespace is rejected, but the value that is posted is the untrimmed
        // input.
        if (string.IsNullOrEmpty(inpCode.value.Trim()))
        {
            showErrMsg(GameText.MENUPU_GC_NOT_IP_YET);
            return;
        }

        JSONObject postData = new JSONObject();
        postData.AddField("gift_code", inpCode.value);
        StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(GameAPI.UrlGiftcodeReceive, postData.Print(), onGiftcodeRequestSuccess, onGiftcodeRequestFailure));
        showErrMsg(GameText.MENUPU_PLZ_WAIT_SV);
    }
    void onGiftcodeRequestSuccess(string result)
    {
        Hide();
        // The response is applied to the player first and then copied into a RewardScript for
        // display.
        GiftcodeResponsiveData data = MzConverter.JsonToObject<GiftcodeResponsiveData>(result);
        GameManager.playerUser.AddExp(data.exp);
        GameManager.playerUser.SetSilverChange(data.silver_change);
        GameManager.playerUser.SetCoinChange(data.coin_change);
        GameManager.playerUser.AddListItem(data.items);
        RewardScript rewardData = new RewardScript();
        rewardData.exp = data.exp;
        rewardData.silver_change = data.silver_change;
        rewardData.coin_change = data.coin_change;
        rewardData.items = data.items;
        PopupMenuController.staticScript.PopupReward.ShowPopup(rewardData);
        Hide();
    }

    void onGiftcodeRequestFailure(RequestResult result)
    {
        // Empty decoded data shows MENUPU_GIFTCODE_ILLEGAL. Otherwise the error code
        // "error.100127" shows MENUPU_GIFTCODE_USED, and any other code shows
        // MENUPU_GIFTCODE_INCORRECT.
        if (string.IsNullOrEmpty(result.GetDataDecoded))
        {
            showErrMsg(GameText.MENUPU_GIFTCODE_ILLEGAL);
        }
        else
        {
            showErrMsg(result.errorMessage.code.Equals("error.100127") ? GameText.MENUPU_GIFTCODE_USED : GameText.MENUPU_GIFTCODE_INCORRECT);
        }
    }

    public void Hide()
    {
        rootContainer.gameObject.SetActive(false);
    }

    /// <summary>
    /// This is the shape of the success response as read by MzConverter.JsonToObject.
    /// </summary>
    public class GiftcodeResponsiveData
    {
        public int exp;
        public List<ItemScript> items;
        public SilverChange silver_change;
        public CoinChange coin_change;
    }
}

/*
 * Shows and edits the player's settings: auto-sell toggles for four item tiers, a chat toggle and
 * a battle-effect toggle. ShowPopup copies the stored values into the toggles. SubmitNewSetting
 * posts the current toggle states to the server. Only when that request succeeds does
 * SubmitSucceed write them back into the player's settings and PlayerPrefs and close the popup.
 */
using System.Collections.Generic;

using UnityEngine;

public class PopupPrivateSettingController : MzPopupController
{
    public UILabel labelTitle, labelDescription, labelSaveButton;
    public UILabel chatSetting;
    public Transform fieldWhiteItem, fieldGreenItem, fieldBlueItem, fieldPurpleItem;
    public UIToggle chatEnabled;
    public UILabel chatDescription;
    public UIToggle optimizeEnable;

    /// <summary>
    /// Expected to hold at least four entries, indexed 0 white, 1 green, 2 blue and 3 purple;
    /// ShowPopup reads indexes 0 to 3 directly.
    /// </summary>
    private List<bool> sellSetting
    {
        get
        {
            return GameManager.playerUser.setting.setting_sell_item;
        }
        set
        {
            GameManager.playerUser.setting.setting_sell_item = value;
        }
    }

    private bool turnOffChat
    {
        get
        {
            return GameManager.playerUser.setting.setting_show_chat;
        }
        set
        {
            GameManager.playerUser.setting.setting_show_chat = value;
        }
    }

    /// <summary>
    /// Setting this property also saves the flag to PlayerPrefs under "TurnOffEffect", as 1 for
    /// true and 0 for false.
    /// </summary>
    private bool optimizeBattle { get { return GameSetting.turnOffEffect; } set { GameSetting.turnOffEffect = value; PlayerPrefs.SetInt("TurnOffEffect", (value) ? 1 : 0); } }


    public void ShowPopup()
    {
        this.OnShowPopup();

        gameObject.SetActive(true);

        labelTitle.text = GameText.MENUPU_SETTING;
        labelDescription.text = GameText.MENUPU_SETTING_AUTOSELL;

        fieldWhiteItem.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_ITEM_WHITE;
        // Each field transform must have its text label as child 0 and its toggle as child 1;
        // listToggleValue relies on the same layout.
        fieldWhiteItem.GetChild(1).GetComponent<UIToggle>().Set(sellSetting[0]);

        fieldGreenItem.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_ITEM_GREEN;
        fieldGreenItem.GetChild(1).GetComponent<UIToggle>().Set(sellSetting[1]);

        fieldBlueItem.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_ITEM_BLUE;
        fieldBlueItem.GetChild(1).GetComponent<UIToggle>().Set(sellSetting[2]);

        fieldPurpleItem.GetChild(0).GetComponent<UILabel>().text = GameText.MENUPU_ITEM_VIOLET;
        fieldPurpleItem.GetChild(1).GetComponent<UIToggle>().Set(sellSetting[3]);

        labelSaveButton.text = GameText.Lbl_Save;
        chatSetting.text = GameText.MENUPU_SETTING_CHAT + ":";
        chatDescription.text = GameText.MENUPU_SETTING_CHAT_OFF;

        // The toggle shows the stored setting_show_chat value unchanged, and SubmitSucceed writes
        // the toggle's value back the same way.
        chatEnabled.Set(turnOffChat);
        optimizeEnable.Set(optimizeBattle);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();

        gameObject.SetActive(false);
    }

    public void SubmitNewSetting()
    {
        var param = new JSONObject();
        // The four tier flags are sent as a JSON array in white, green, blue, purple order, which
        // matches the order listToggleValue builds.
        param.AddField("setting_sell_item", new JSONObject(MzConverter.ToJson(listToggleValue)));
        param.AddField("setting_show_chat", chatEnabled.value);
        param.AddField("setting_off_effect", optimizeEnable.value);
        var paramString = param.ToString();

        // The popup stays open while the request runs; SubmitSucceed is the only callback passed,
        // so local settings change only on success.
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlSettingSellItem, paramString, SubmitSucceed));
    }

    private void SubmitSucceed(string result)
    {
        // Local state is taken from the current toggles; the server's response body is not read.
        sellSetting = this.listToggleValue;
        turnOffChat = chatEnabled.value;
        optimizeBattle = optimizeEnable.value;

        ClosePopup();
    }

    /// <summary>
    /// Builds a new list on every read, in the same tier order that sellSetting uses.
    /// </summary>
    private List<bool> listToggleValue
    {
        get
        {
            var returnVal = new List<bool>();

            returnVal.Add(fieldWhiteItem.GetChild(1).GetComponent<UIToggle>().value);
            returnVal.Add(fieldGreenItem.GetChild(1).GetComponent<UIToggle>().value);
            returnVal.Add(fieldBlueItem.GetChild(1).GetComponent<UIToggle>().value);
            returnVal.Add(fieldPurpleItem.GetChild(1).GetComponent<UIToggle>().value);
            return returnVal;
        }
    }
}

/*
 * Converts the item named by GetTNDThuongID into the GetTNDCaoCapID item in fixed batches of 10,
 * 50 and 100. LoadView names each row's GameObject after its batch size so the click handler can
 * read it back. A row needs batch times tnd_upgrade_qtt source items. On success, the reward is
 * added, the source is deducted locally, and the rows redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PopupUpgradeThanNongDonController : MzPopupController
{
    private EventDelegate.Callback onClose;
    [SerializeField]
    private List<GameObject> listItem;

    /// <summary>
    /// Only the first three entries of listItem are filled; extra rows are left untouched.
    /// </summary>
    private List<int> upgradeQuantity = new List<int>() { 10 , 50, 100 };

    public void ShowPopup(EventDelegate.Callback onClose)
    {
        OnShowPopup();
        gameObject.SetActive(true);
        this.onClose = onClose;
        LoadView();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
        // Runs the callback once and clears it so a repeated close does not run it again.
        if (onClose != null)
        {
            onClose();
            onClose = null;
        }
    }

    private void LoadView()
    {
        ItemData tndThuong = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.GetTNDThuongID);
        ItemScript thuongScript = GameManager.playerUser.GetItemByParentId(tndThuong.id);
        ItemData tndCaoCap = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.GetTNDCaoCapID);
        int thuongQuantity = thuongScript == null ? 0 : thuongScript.quantity;
        int needPerUpgrade = GameManager.gameData.smithy_config.follower_red_config.tnd_upgrade_qtt;
        for (int i = 0; i < listItem.Count; i++)
        {
            if (i < upgradeQuantity.Count)
            {
                listItem[i].name = upgradeQuantity[i].ToString();
                listItem[i].transform.Find("ItemMain").GetComponent<ItemObjectScript>().LoadItemData(tndCaoCap);
                listItem[i].transform.Find("ItemRequire").GetComponent<ItemObjectScript>().LoadItemData(tndThuong);
                // With tnd_upgrade_qtt 5 and batch 10, 50 are needed; holding 30 shows a red "30 /
                // 50" and the next line disables the button.
                listItem[i].transform.Find("LblItemRequire").GetComponent<UILabel>().text = string.Format("{0}{1}[-]", thuongQuantity < upgradeQuantity[i] * needPerUpgrade ? "[ff0000]" : "[00ff00]", thuongQuantity) + " / " + (upgradeQuantity[i] * needPerUpgrade);
                listItem[i].transform.Find("BtnUpgrade").GetComponent<UIButton>().isEnabled = thuongQuantity >= upgradeQuantity[i] * needPerUpgrade;
                listItem[i].transform.Find("BtnUpgrade").GetChild(0).GetComponent<UILabel>().text = "Nâng cấp x" + upgradeQuantity[i];
            }
        }

    }

    public void OnClickBtnUpgrade(GameObject obj)
    {
        // Reads the batch size back from the row name that LoadView set.
        int qtt = MzConverter.SafeConvertStringToInt(obj.name);
        JSONObject paramJson = new JSONObject();
        paramJson.AddField("qtt_upgrade", qtt);
        // The lambda captures qtt so the success handler deducts for the batch actually sent.
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRedFollowerSkillThanNongDon, paramJson.ToString(), (string result) => { OnUpgradeTDNSuccess(result, qtt); }));
    }

    private void OnUpgradeTDNSuccess(string result, int quantity)
    {
        ItemData tndThuong = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.GetTNDThuongID);
        ItemScript thuongScript = GameManager.playerUser.GetItemByParentId(tndThuong.id);
        ItemData tndCaoCap = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.GetTNDCaoCapID);
        int needPerUpgrade = GameManager.gameData.smithy_config.follower_red_config.tnd_upgrade_qtt;

        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        // Deducts batch times tnd_upgrade_qtt, the same amount LoadView required, before redrawing
        // the rows.
        GameManager.playerUser.UsingItem(thuongScript, quantity * needPerUpgrade);
        LoadView();
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format("Nhận được {0} x{1}",tndCaoCap.GetItemDataName,quantity));
    }
}

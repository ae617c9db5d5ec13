/*
 * Shows another player's profile in a popup. ShowPopup fills the name, avatar, level, a four-line
 * description and the VIP icon from an OtherPlayerInfo, and keeps that object. The button handlers
 * later read its id and name to add a friend, view details or open a new private message. The
 * friend button state is checked each time the popup is shown.
 */
using UnityEngine;

public class PopupOtherPlayerInfoController : MzPopupController
{
    public GameObject LblName;
    public GameObject Avatar;
    public GameObject LblDescription;
    public GameObject VipIcon;
    public GameObject BtnAddFriend;
    public GameObject BtnSendPm;

    /// <summary>
    /// Assigned only in ShowPopup, so the click handlers depend on ShowPopup having run first.
    /// </summary>
    OtherPlayerInfo playerInfo;

    #region Popup action
    public void ShowPopup(OtherPlayerInfo player)
    {
        OnShowPopup();
        playerInfo = player;

        LblName.GetComponent<UILabel>().text = player.name;
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(player.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = player.level.ToString();

        System.Text.StringBuilder description = new System.Text.StringBuilder();
        // In each line the bracketed hex code colors only the value, and [-] ends that color
        // before the newline.
        description.AppendFormat("{0}: [ff00ff]{1}[-]\n", GameText.Lbl_Clan, player.clan_name);
        description.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.METAPOWER, player.meta_power);
        description.AppendFormat("{0}: [00ff00]{1}[-]\n", GameText.Lbl_Title, player.status);
        description.AppendFormat("{0}: {1}", GameText.Lbl_Class, player.class_name);
        LblDescription.GetComponent<UILabel>().text = description.ToString();
        AtlasManager.LoadSprite(VipIcon, Common.StrIconVip(player.vip));

        gameObject.SetActive(true);

        // Disabled when the player is already a friend. The label below uses the same IsFriend
        // check to pick one of two fixed texts.
        BtnAddFriend.GetComponent<UIButton>().isEnabled = !GameManager.playerUser.friendData.IsFriend(playerInfo.id);
        BtnAddFriend.transform.GetChild(0).GetComponent<UILabel>().text = !GameManager.playerUser.friendData.IsFriend(playerInfo.id) ? "Kết bạn" : "Đã kết bạn";
    }

    public override void ClosePopup()
    {
        gameObject.SetActive(false);
    }
    #endregion

    #region OnClick Button
    public void OnClickBtnAddFriend()
    {

        HomeMenuController.staticScript.AddFriend(playerInfo.id, playerInfo.name);

    }

    public void OnClickBtnViewDetail()
    {
        HomeMenuController.staticScript.ViewOtherPlayerInfo(playerInfo.id,
        ClosePopup);
    }
    public void OnClickBtnSendMessage()
    {
        // Builds the receiver from the stored player's id and name.
        PopupNewPMController.ReceiverInfo recerver = new PopupNewPMController.ReceiverInfo() { player_id = playerInfo.id, name = playerInfo.name };
        PopupMenuController.staticScript.PopupNewPM.ShowPopup(recerver, false);
    }
    #endregion
}

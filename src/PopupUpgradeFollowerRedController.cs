/*
 * Promotes a follower of quality 4 by spending a configured amount of one material. ShowPopup
 * fills the icon, name and have/need line, and enables Upgrade only when the held quantity reaches
 * follower_red_material_quantity. OnClickBtnUpgrade checks again for quality 4 before posting. On
 * success, the reply's quality and bonus_frame are written onto the character, the unlocked skill
 * is added, an effect plays, and the popup closes, running its callback once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PopupUpgradeFollowerRedController : MzPopupController
{
    [SerializeField]
    private GameObject iconFollower;
    [SerializeField]
    private ItemObjectScript upgradeMaterial;
    [SerializeField]
    private UIButton btnUpgrade;
    [SerializeField]
    private UILabel lblNameChar;
    [SerializeField]
    private UILabel lblMaterial;

    private CharacterScript currentCharacter;

    private EventDelegate.Callback onCloseCallBack;

    public void ShowPopup(CharacterScript cha, EventDelegate.Callback onClose)
    {
        OnShowPopup();
        gameObject.SetActive(true);
        onCloseCallBack = onClose;
        currentCharacter = cha;
        // A null character closes at once, which still runs onClose.
        if (currentCharacter == null)
        {
            ClosePopup();
            return;
        }
        // Overwritten below, so the final state depends only on the material count: holding 3 of 5
        // disables it.
        btnUpgrade.isEnabled = currentCharacter.qualityNum == 4;
        ItemData materialData = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.follower_red_config.follower_red_material);
        ItemScript material = GameManager.playerUser.GetItemByParentId(materialData.id);
        AtlasManager.LoadSprite(iconFollower, Common.StrAvatarFollower(currentCharacter.characterData.code));
        lblNameChar.text = Common.StrColorQuality(currentCharacter.GetCharacterName, currentCharacter.qualityNum);
        StringBuilder materialDescription = new StringBuilder();
        materialDescription.AppendLine(materialData.GetItemDataName);
        // Shows held over required, using 0 when the player has none.
        materialDescription.AppendFormat("{0}/{1}", material == null ? 0 : material.quantity, GameManager.gameData.smithy_config.follower_red_config.follower_red_material_quantity);
        lblMaterial.text = materialDescription.ToString();
        upgradeMaterial.LoadItemData(materialData);
        btnUpgrade.isEnabled = material != null ? material.quantity >= GameManager.gameData.smithy_config.follower_red_config.follower_red_material_quantity : false;
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
        // Cleared after one call so a later close does not repeat it.
        if (onCloseCallBack != null)
        {
            onCloseCallBack();
            onCloseCallBack = null;
        }
    }

    private void RequestUpgradeFollower()
    {
        JSONObject jsonObj = new JSONObject();
        jsonObj.AddField("follower_id", currentCharacter.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRedFollowerPromote, jsonObj.ToString(), RequestUpgradeFollowerSuccess));
    }


    private void RequestUpgradeFollowerSuccess(string result)
    {
        Debug.Log(result);
        UpgradeFollowerRedResponse response = MzConverter.JsonToObject<UpgradeFollowerRedResponse>(result);
        CharacterScript characterRefresh = new CharacterScript();
        // characterRefresh ends up referring to currentCharacter, so the following field writes
        // change that object before it is stored.
        characterRefresh = currentCharacter;
        characterRefresh.qualityNum = response.character.qualityNum;
        characterRefresh.bonus_frame = response.character.bonus_frame;
        GameManager.playerUser.AddOrReplaceCharacter(characterRefresh);
        GameManager.playerUser.AddListSkillOnRefresh(new List<SkillScript>() { response.skill_unlock });

        HudEffectController.staticScript.RecruitFollowerEffect.ShowByName(Common.StrClassCreateThumb(currentCharacter.characterData.code));
        ClosePopup();
    }


    #region Events Handle

    public void OnClickBtnUpgrade()
    {
        if (currentCharacter == null)
            return;
        if (currentCharacter.qualityNum != 4)
            return;
        RequestUpgradeFollower();
    }
    #endregion

    private class UpgradeFollowerRedResponse
    {
        public CharacterScript character;
        public SkillScript skill_unlock;
    }
}

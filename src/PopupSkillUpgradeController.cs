/*
 * Shows one skill's current level and, below the level cap, its next-level value, and passes an
 * upgrade click on to a handler the caller supplies. ShowPopup stores the handler and fills the
 * widgets through LoadSkill. OnClickBtnUpgrade runs that handler at most once for each showing.
 */
using UnityEngine;

public class PopupSkillUpgradeController : MzPopupController
{
    #region PRIVATE MEMBERS

    public delegate void OnClickUpgrade();
    /// <summary>
    /// Replaced on every ShowPopup and cleared after the first click, so it only ever holds the
    /// handler for the skill now on screen.
    /// </summary>
    public OnClickUpgrade onClickUpgrade;

    #endregion

    #region PUBLIC MEMBERS

    public GameObject Image;
    public GameObject LblName;
    public GameObject LblDescription;
    public GameObject LblValue;
    public GameObject LblNewValue;
    public GameObject LblMana;

    public GameObject LblSkillPoint;
    public GameObject BtnUpgrade;

    public SkillScript skillScript;

    #endregion

    #region CLASS LIFETIME
    #endregion

    #region INITIALIZE DATA

    public void ShowPopup(SkillScript skill, OnClickUpgrade onClickUpgrade)
    {
        base.OnShowPopup();
        this.gameObject.SetActive(true);
        this.onClickUpgrade = onClickUpgrade;
        LoadSkill(skill);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
    }
    #endregion

    #region PUBLIC GET/SET
    #endregion

    #region CLASS PUBLIC METHODS

    void LoadSkill(SkillScript skill)
    {
        this.skillScript = skill;
        AtlasManager.LoadSprite(this.Image, skill.code);
        LblName.GetComponent<UILabel>().text = skill.GetNameWithLevel;
        LblMana.GetComponent<UILabel>().text = "[00adee]MP: " + skill.manaCost;

        // Below the cap the popup shows both the current and the next-level value. At the cap the
        // next-value label is hidden and a max-level note is added to the description instead.
        if (skill.level < GameSetting.MaxSkillLevel)
        {
            LblDescription.GetComponent<UILabel>().text = skill.skillData.SkillNameDescription(skill.level);
            LblValue.GetComponent<UILabel>().text = skill.skillData.SkillValueDescription(skill.level);
            LblNewValue.SetActive(true);
            LblNewValue.GetComponent<UILabel>().text = skill.skillData.SkillValueDescription(skill.level+1);
           
        }
        else
        {
            LblDescription.GetComponent<UILabel>().text = skill.skillData.SkillNameDescription(skill.level) + "\n[ffff00]" + GameText.Lbl_MaxLv + "[-]";
            LblValue.GetComponent<UILabel>().text = skill.skillData.SkillValueDescription(skill.level);
            LblNewValue.SetActive(false);

        }
        LblSkillPoint.GetComponent<UILabel>().text = GameText.Skl_Point + ": [00ff00]" + GameManager.playerUser.mainChar.skill_point;
        // Enabled only when the main character has at least one skill point and the skill is still
        // below GameSetting.MaxSkillLevel.
        BtnUpgrade.GetComponent<UIButton>().isEnabled = (GameManager.playerUser.mainChar.skill_point > 0) && skill.level < GameSetting.MaxSkillLevel;
    }

    #endregion

    #region CLASS PROTECTED METHODS
    #endregion

    #region CALLBACK METHODS

    public void OnClickBtnUpgrade()
    {
        if (this.onClickUpgrade != null)
        {
            this.onClickUpgrade();
            // Cleared after the call, so extra clicks before the next ShowPopup do nothing.
            this.onClickUpgrade = null;
        }
    }

    #endregion
}

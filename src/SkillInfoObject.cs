/*
 * Fills one row of an infinite scroll with a skill's icon, name and description. LoadItemInScroll
 * forwards the object only when it is a SkillScript, and LoadItem stores it and sets the widgets.
 */
using UnityEngine;

public class SkillInfoObject : InfiniteObject
{
    #region PRIVATE MEMBERS

    #endregion

    #region PUBLIC MEMBERS

    public GameObject SkillIcon;
    public GameObject LblName;
    public GameObject LblDescription;

    public SkillScript skillScript;

    #endregion

    #region CLASS LIFETIME
    #endregion

    #region INITIALIZE DATA
    #endregion

    #region PUBLIC GET/SET

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // The exact type comparison means a subclass of SkillScript is not displayed.
        if (obj.GetType() == typeof(SkillScript))
        {
            SkillScript skill = (SkillScript)obj;
            this.LoadItem(skill);

        }
    }
    private void LoadItem(SkillScript skill)
    {
        this.skillScript = skill;
        // skillScript is stored even when null; in that case the widgets keep whatever they showed
        // before.
        if (skill!=null)
        {
            SkillIcon.GetComponent<SkillObjectScript>().LoadIcon(skill);
            LblName.GetComponent<UILabel>().text = skill.name;
            LblDescription.GetComponent<UILabel>().text = skill.description;
        }
    }

    #endregion

    #region CLASS PUBLIC METHODS
    #endregion

    #region CLASS PROTECTED METHODS
    #endregion

    #region CALLBACK METHODS
    #endregion
}

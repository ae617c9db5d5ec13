/*
 * A slot widget that shows a skill icon, an empty "add" indicator, or a lock panel with its unlock
 * level. It is used both in scrolling lists through LoadItemInScroll and as fixed equip slots.
 * LoadIcon always clears the lock state, so a caller that wants a locked slot has to call
 * SetLockSlot after it.
 */
using UnityEngine;

public class SkillSlotObject : InfiniteObject
{
    public GameObject SkillIcon;
    public GameObject LblSlot;
    public GameObject Highlight;
    public GameObject LockGroup;
    public GameObject IconAdd;

    /// <summary>
    /// Set only by SetLockSlot and cleared by LoadIcon. The menu ignores clicks on a locked slot.
    /// </summary>
    public bool isLockSlot = false;

    public bool canClick
    {
        get
        {
            return !isLockSlot && skillScript != null;
        }
    }

    /// <summary>
    /// Read from the child icon, so it reflects the skill from the last LoadIcon call.
    /// </summary>
    public SkillScript skillScript
    {
        get
        {
            return SkillIcon.GetComponent<SkillObjectScript>().skillScript;
        }
    }

    /// <summary>
    /// Only objects of exactly the SkillScript type are drawn. Any other object leaves the previous
    /// icon in place.
    /// </summary>
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(SkillScript))
        {
            SkillScript skill = (SkillScript)obj;
            LoadIcon(skill);
        }
    }

    public override void ClearDataObject()
    {
        base.ClearDataObject();
    }

    /// <summary>
    /// Because isLockSlot has just been cleared, an empty slot shows IconAdd with its fade tween
    /// restarted from the beginning. The icon is greyed out when mainChar's level is below
    /// level_unlock.
    /// </summary>
    public void LoadIcon(SkillScript skill)
    {
        SkillIcon.GetComponent<SkillObjectScript>().LoadIcon(skill);
        LockGroup.SetActive(false);
        isLockSlot = false;
        if (skill != null)
        {
            SkillIcon.SetActive(true);
            IconAdd.SetActive(false);
            if (GameManager.playerUser.mainChar.level < skill.skillData.level_unlock)
            {
                SkillIcon.GetComponent<SkillObjectScript>().SetNotEnoughLevel();
            }
        }
        else
        {
            SkillIcon.SetActive(false);
            if (!isLockSlot)
            {
                IconAdd.SetActive(true);
                IconAdd.GetComponent<TweenAlpha>().ResetToBeginning();
                IconAdd.GetComponent<TweenAlpha>().PlayForward();
            }
            else
            {
                IconAdd.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hides the icon and the add indicator. A levelUnLock of 0 or less leaves the lock label
    /// empty.
    /// </summary>
    public void SetLockSlot(int levelUnLock = 0)
    {
        isLockSlot = true;
        LockGroup.SetActive(true);
        SkillIcon.SetActive(false);
        IconAdd.SetActive(false);
        if (levelUnLock > 0)
        {
            LockGroup.transform.Find("Label").GetComponent<UILabel>().text = string.Format(GameText.Skl_UnlockAtLevel, levelUnLock);
        }
        else
        {
            LockGroup.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        }

    }

}

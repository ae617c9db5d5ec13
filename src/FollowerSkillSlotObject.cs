/*
 * Scroll slot for one skill with three display states: a skill icon, an empty slot, or a locked
 * slot with an unlock label. LoadItemInScroll passes SkillScript items to LoadIcon, and
 * SetLockSlot switches the slot to locked. canClick combines the lock flag with the skill held by
 * the icon's SkillObjectScript.
 */
using UnityEngine;

public class FollowerSkillSlotObject : InfiniteObject
{
    public GameObject SkillIcon;
    public GameObject ToggleLock;
    public GameObject LockGroup;

    public bool isLockSlot;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        System.Type type = obj.GetType();
        if (type == typeof(SkillScript))
        {
            SkillScript skill = (SkillScript)obj;
            LoadIcon(skill);
        }
    }

    public override void ClearDataObject()
    {
        base.ClearDataObject();
    }

    public void LoadIcon(SkillScript skill)
    {
        LockGroup.SetActive(false);
        // ToggleLock is optional, and Unity's null check lets slots without it skip it.
        if (ToggleLock)
        {
            ToggleLock.SetActive(true);
        }
        SkillIcon.GetComponent<SkillObjectScript>().LoadIcon(skill);
        if (skill != null)
        {
            // isLockSlot is only cleared here, so a null skill leaves a slot that SetLockSlot
            // locked still locked.
            isLockSlot = false;
            SkillIcon.SetActive(true);
        }
        else
        {
            SkillIcon.SetActive(false);
            if (ToggleLock)
            {
                ToggleLock.SetActive(false);
            }
        }
    }

    public void SetLockSlot(int levelUnLock = 0)
    {
        isLockSlot = true;
        LockGroup.SetActive(true);
        SkillIcon.SetActive(false);
        if (ToggleLock)
        {
            ToggleLock.SetActive(false);
        }
        // For example, 10 gives MENUPU_LV + ". 10 " + MENUPU_OPEN, while zero or below clears the
        // label.
        if (levelUnLock > 0)
        {
            LockGroup.transform.Find("Label").GetComponent<UILabel>().text = GameText.MENUPU_LV + ". " + levelUnLock + " " + GameText.MENUPU_OPEN;
        }
        else
        {
            LockGroup.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
        }
    }

    public bool canClick
    {
        get
        {
            return !isLockSlot && skillScript != null;
        }
    }

    public SkillScript skillScript
    {
        get
        {
            return SkillIcon.GetComponent<SkillObjectScript>().skillScript;
        }
    }
}

/*
 * Renders one row of the achievement infinite scroll. When the scroll hands it an
 * AchievementProcess, it shows the icon, description and colored progress; for anything else it
 * clears itself. It keeps the process so the menu controller can read it on click and compare it
 * with the focused one, and SetFocus swaps the button's normal sprite.
 */
using UnityEngine;

public class AchievementObject : InfiniteObject
{
    public GameObject Image;
    public GameObject LblName;
    public GameObject LblDescription;

    public AchievementProcess process;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // Exact type comparison: only AchievementProcess itself is rendered, and any other object
        // blanks the row.
        if (obj.GetType() == typeof(AchievementProcess))
        {
            LoadAchievement((AchievementProcess)obj);
        }
        else
        {
            ClearDataObject();
        }
    }

    public override void ClearDataObject()
    {
        base.ClearDataObject();
        Image.SetActive(false);
        LblName.GetComponent<UILabel>().text = string.Empty;
        LblDescription.GetComponent<UILabel>().text = string.Empty;
    }

    public void LoadAchievement(AchievementProcess process)
    {
        this.process = process;
        // Focus is reset on every load because rows are reused for different entries.
        SetFocus(false);
        Image.SetActive(true);
        AtlasManager.LoadSprite(Image, process.achievementData.avatar);
        LblName.GetComponent<UILabel>().text = process.achievementData.description;
        LblDescription.GetComponent<UILabel>().text = string.Format("{0}{1}: {2}/{3}[-]", process.is_pass ? "[00ff00]" : "[ff0000]", GameText.LBL_COMPLETE, process.process, process.achievementData.goal);
    }

    public void SetFocus(bool focus)
    {
        gameObject.GetComponent<UIButton>().normalSprite = !focus ? "skill_list" : "map_box_3";
    }
}

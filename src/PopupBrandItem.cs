/*
 * One row in the title list: it shows an achievement's name and description and swaps its
 * background sprite to mark focus.
 */
using UnityEngine;

public class PopupBrandItem : InfiniteObject
{
    public UISprite sprBackground;
    public UILabel lblBrandName, lblDescription, lblStatus;
    [HideInInspector]
    public PopupBrandController.BrandItem brand;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // The match is on the exact runtime type; any other object leaves the labels and brand
        // unchanged.
        if (obj.GetType() != typeof(PopupBrandController.BrandItem)) { return; }
        brand = (PopupBrandController.BrandItem)obj;
        lblBrandName.text = brand.achievement_name;
        lblDescription.text = brand.achievement_description;
        // Each newly loaded row starts unfocused with the status label hidden.
        SetFocus(false);
        lblStatus.gameObject.SetActive(false);
    }

    public void SetFocus(bool focus)
    {
        if(focus)
        {
            sprBackground.spriteName = "map_box_3";
        }
        else
        {
            sprBackground.spriteName = "skill_list";
        }
    }

}

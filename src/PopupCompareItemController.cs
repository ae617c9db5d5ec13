/*
 * Shows an equipped item beside a candidate item and compares their meta_power. ShowPopup works
 * out a compare flag for each side (1 for higher, -1 for lower, 0 for equal or missing) and a
 * default icon, then LoadInfo fills each panel. The Change button appears only when a callback is
 * supplied. OnClickBtnChangeItem invokes that callback once with the candidate and then closes the
 * popup.
 */
using System.Text;
using UnityEngine;

public class PopupCompareItemController : MzPopupController
{
    public PopupSelectItemController.OnClickSubmit onChangeItem;
    public GameObject EquippedItemInfo;
    public GameObject SelectedItemInfo;
    public GameObject BtnChange;
    private ItemScript compareItem;

    public void ShowPopup(ItemScript equipped, ItemScript compareItem, PopupSelectItemController.OnClickSubmit onChangeItem = null)
    {
        OnShowPopup();
        gameObject.SetActive(true);
        this.compareItem = compareItem;
        this.onChangeItem = onChangeItem;
        if (BtnChange != null)
        {
            BtnChange.SetActive(onChangeItem != null);
        }
        // For example, equipped 120 against candidate 90 gives compare1 = 1 and compare2 = -1;
        // equal powers leave both at 0, so neither arrow shows.
        int compare1 = 0, compare2 = 0;
        string iconDes1 = string.Empty, iconDes2 = string.Empty;
        if (equipped != null && compareItem != null)
        {
            if (equipped.meta_power != compareItem.meta_power)
            {
                if (equipped.meta_power > compareItem.meta_power)
                {
                    compare1 = 1;
                    compare2 = -1;
                }
                else
                {
                    compare1 = -1;
                    compare2 = 1;
                }
            }
        }
        else
        {
            // This branch is reached when at least one item is null. Both flags stay 0, and a
            // present item supplies the default icon for its item type.
            if (equipped == null)
            {
                compare1 = 0;
            }
            else
            {
                iconDes1 = Common.GetIconDefaultByItemType(equipped.itemType);
            }
            if (compareItem == null)
            {
                compare2 = 0;
            }
            else
            {
                iconDes2 = Common.GetIconDefaultByItemType(compareItem.itemType);
            }
        }
        // The icons are crossed. If the equipped slot is empty and the candidate is a weapon, the
        // empty equipped panel shows the weapon type's default icon.
        LoadInfo(EquippedItemInfo, equipped, compare1, iconDes2);
        LoadInfo(SelectedItemInfo, compareItem, compare2, iconDes1);
    }


    /// <summary>
    /// The group must contain children named "Form - ItemObject", "LblName", "LblDescription",
    /// "ScrollInfo", "Line", "LblNull" and "IconArrow".
    /// </summary>
    void LoadInfo(GameObject Group, ItemScript item, int compare, string iconDefault)
    {
        Group.SetActive(true);
        Group.transform.Find("Form - ItemObject").GetComponent<ItemObjectScript>().LoadItem(item,true,iconDefault);
        if (item != null)
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine(item.GetItemName);
            builder.AppendFormat(GameText.MENUPU_CLASS + ": {0}[-]\n", "[ffff00]" + item.itemData.GetClassDescription);
            builder.AppendFormat(GameText.MENUPU_GENDER + ": [ffffff]{0}[-]\n", item.itemData.GetGenderDescription);
            Group.transform.Find("LblName").GetComponent<UILabel>().text = builder.ToString();
            // Only compare == 1 is green, so both an equal (0) and a lower (-1) meta_power are
            // shown in red.
            Group.transform.Find("LblDescription").GetComponent<UILabel>().text = string.Format("{0}: {1}[-]", GameText.METAPOWER, (compare == 1 ? "[00ff00]" : "[ff0000]") + item.meta_power);
            Group.transform.Find("ScrollInfo").GetChild(0).GetComponent<UILabel>().text = item.GetFullOptionDescription;
            Group.transform.Find("ScrollInfo").GetComponent<UIScrollView>().ResetPosition();
            Group.transform.Find("Line").gameObject.SetActive(true);
            Group.transform.Find("LblNull").gameObject.SetActive(false);
        }
        else
        {
            Group.transform.Find("LblName").GetComponent<UILabel>().text = string.Empty;
            Group.transform.Find("LblDescription").GetComponent<UILabel>().text = string.Empty;
            Group.transform.Find("ScrollInfo").GetChild(0).GetComponent<UILabel>().text = string.Empty;
            Group.transform.Find("ScrollInfo").GetComponent<UIScrollView>().ResetPosition();
            Group.transform.Find("Line").gameObject.SetActive(false);
            Group.transform.Find("LblNull").gameObject.SetActive(true);
        }
        // The arrow is hidden for 0; 1 shows the up sprite and -1 the down sprite.
        Group.transform.Find("IconArrow").gameObject.SetActive(compare != 0);
        Group.transform.Find("IconArrow").GetComponent<UISprite>().spriteName = (compare == 1 ? "skill_up_icon" : "skill_down_icon");
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    public void OnClickBtnChangeItem()
    {
        if (onChangeItem != null)
        {
            onChangeItem(compareItem);
            // The callback is cleared before closing, so a repeated click cannot apply the change
            // twice.
            onChangeItem = null;
        }
        ClosePopup();
    }
}

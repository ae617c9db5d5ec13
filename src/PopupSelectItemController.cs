/*
 * Lets the player pick one item from a list and passes it to a callback supplied by the caller.
 * ShowPopup fills an infinite scroll with SelectItemRowObject rows. When an equipped item is
 * given, the popup widens to show that item beside the selection. Clicking a row highlights it,
 * shows its details, colours the power of both items red or green by comparison, and disables the
 * select button if the item's class or gender does not fit. The callback is cleared after it
 * fires, so each ShowPopup produces at most one submission.
 */
using System.Collections.Generic;

using UnityEngine;

public class PopupSelectItemController : MzPopupController
{
    public delegate void OnClickSubmit(ItemScript item);

    /// <summary>
    /// Set to null right after it fires in OnClickBtnEquip and OnClickBtnSelect, so a second click
    /// cannot submit again.
    /// </summary>
    public OnClickSubmit onClickSubmit;
    public GameObject CurrentItem, SelectedItem, BtnSelect;
    public GameObject ItemScroll;
    public GameObject Highlight;
    public GameObject LblNoItem;
    public GameObject LblError;
    public CharacterClass charClass;
    public Gender gender;

    /// <summary>
    /// The last item passed to LoadItemInfo, whichever panel it went into; because
    /// OnClickItemInventory loads the clicked item last, focusItem ends up as the clicked item.
    /// </summary>
    private ItemScript focusItem;
    private ItemScript equippedItem;

    /// <summary>
    /// Fills the panel Group with the item's details, or hides the panel when item is null. color
    /// is the NGUI colour tag placed before the power value, and isOtherClass and isOtherGender
    /// turn the class and gender lines red instead of green.
    /// </summary>
    void LoadItemInfo(ItemScript item, GameObject Group, bool isOtherClass = false, bool isOtherGender = false, string color = "[ffff00]")
    {
        focusItem = item;
        // The arrow is hidden on every load; OnClickItemInventory turns it back on only when the
        // two powers differ.
        Group.transform.Find("IconArrow").gameObject.SetActive(false);

        if (item != null)
        {
            Group.SetActive(true);
            Group.transform.Find("Form - ItemObject").GetComponent<ItemObjectScript>().LoadItem(item);

            if (item.IsEquipment)
            {
                Group.transform.Find("LblName").GetComponent<UILabel>().text = item.GetItemName;

                System.Text.StringBuilder equipDetail = new System.Text.StringBuilder();
                equipDetail.AppendFormat(GameText.ITEM_EQUIP_CLASS + ": {0}[-]", (isOtherClass ? "[ff0000]" : "[00ff00]") + item.itemData.GetClassDescription);
                equipDetail.AppendFormat("\n" + GameText.ITEM_EQUIP_GENDER + ": {0}[-]", (isOtherGender ? "[ff0000]" : "[00ff00]") + item.itemData.GetGenderDescription);
                Group.transform.Find("LblDescription").GetComponent<UILabel>().text = equipDetail.ToString();

                Group.transform.Find("LblPower").gameObject.SetActive(true);
                Group.transform.Find("Line").gameObject.SetActive(true);
                Group.transform.Find("LblPower").GetComponent<UILabel>().text = string.Format("{1}: {0}[-]", (color + item.meta_power.ToString()), GameText.METAPOWER);
            }
            else
            {
                // Non-equipment items show name and description together in the name label, and
                // their power line and divider are hidden.
                System.Text.StringBuilder descriptionNotEquip = new System.Text.StringBuilder();
                descriptionNotEquip.AppendLine(item.GetItemName);
                descriptionNotEquip.Append(item.description);

                Group.transform.Find("LblDescription").GetComponent<UILabel>().text = string.Empty;
                Group.transform.Find("LblName").GetComponent<UILabel>().text = descriptionNotEquip.ToString();
                Group.transform.Find("LblPower").gameObject.SetActive(false);
                Group.transform.Find("Line").gameObject.SetActive(false);
            }

            Group.transform.Find("ScrollInfo").GetChild(0).GetComponent<UILabel>().text = item.GetFullOptionDescription;
            Group.transform.Find("ScrollInfo").GetComponent<UIScrollView>().ResetPosition();
        }
        else
        {
            Group.SetActive(false);
        }
    }

    public void ShowPopup(List<ItemScript> list, OnClickSubmit onSubmit, ItemScript equippedItem = null, CharacterClass charClass = CharacterClass.None, Gender gender = Gender.None)
    {
        OnShowPopup();
        this.charClass = charClass;
        this.gender = gender;
        this.equippedItem = equippedItem;

        LblNoItem.SetActive(list.IsNullOrEmpty());
        onClickSubmit = onSubmit;

        // SelectedItem is cleared first and CurrentItem loaded second, so focusItem holds
        // equippedItem, or null, until a row is clicked.
        LoadItemInfo(null, SelectedItem);
        LoadItemInfo(equippedItem, CurrentItem);
        LblError.SetActive(false);

        BtnSelect.SetActive(false);
        Highlight.SetActive(false);
        CurrentItem.SetActive(equippedItem != null);
        // The popup is 920 wide when the equipped-item panel is shown and 630 wide when it is not.
        GetComponent<UIWidget>().width = (equippedItem == null) ? 630 : 920;

        gameObject.SetActive(true);
        ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<ItemScript>(list);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Submits the row's own item straight away, skipping the highlight-then-select step that
    /// OnClickBtnSelect uses.
    /// </summary>
    public void OnClickBtnEquip(GameObject sender)
    {
        var item = sender.GetComponent<SelectItemRowObject>().itemScript;
        if (onClickSubmit != null)
        {
            onClickSubmit(item);
            onClickSubmit = null;
        }
        ClosePopup();
    }

    public void OnClickItemInventory(GameObject sender)
    {
        var item = sender.GetComponent<SelectItemRowObject>().itemScript;

        Highlight.SetActive(true);
        // Parenting the highlight to the clicked row keeps it on that row as the scroll moves.
        Highlight.transform.parent = sender.transform;
        Highlight.transform.position = sender.transform.position;
        // A mismatch counts only when both the item and the popup name a specific class; None on
        // either side fits. Example: an item with class Warrior and charClass None gives false.
        bool isOtherClass = (item.itemData.characterClass != CharacterClass.None) && (item.itemData.characterClass != charClass) && (charClass != CharacterClass.None);
        bool isOtherGender = (item.itemData.gender != Gender.None) && (item.itemData.gender != gender) && (gender != Gender.None);
        // This first load shows the clicked item with the default yellow power; the block below
        // reloads it when the powers differ.
        LoadItemInfo(item, SelectedItem, isOtherClass, false);
        BtnSelect.SetActive(true);

        // When the powers are equal, both panels keep the default yellow power and no arrows are
        // shown.
        if (equippedItem != null && item != null)
            if (item.meta_power != equippedItem.meta_power)
            {
                // Equal powers are already excluded, so >= acts as >. Example: equipped 100 and
                // clicked 120 gives the equipped item red with a down arrow and the new item green
                // with an up arrow.
                LoadItemInfo(equippedItem, CurrentItem, false, false, item.meta_power >= equippedItem.meta_power ? "[ff0000]" : "[00ff00]");
                LoadItemInfo(item, SelectedItem, isOtherClass, isOtherGender, item.meta_power <= equippedItem.meta_power ? "[ff0000]" : "[00ff00]");
                CurrentItem.transform.Find("IconArrow").gameObject.SetActive(true);
                SelectedItem.transform.Find("IconArrow").gameObject.SetActive(true);
                CurrentItem.transform.Find("IconArrow").GetComponent<UISprite>().spriteName = (item.meta_power >= equippedItem.meta_power ? "skill_down_icon" : "skill_up_icon");
                SelectedItem.transform.Find("IconArrow").GetComponent<UISprite>().spriteName = (item.meta_power <= equippedItem.meta_power ? "skill_down_icon" : "skill_up_icon");
            }

        // A class mismatch is checked before a gender mismatch, and either one disables the select
        // button.
        if (isOtherClass)
        {
            LblError.SetActive(true);
            LblError.GetComponent<UILabel>().text = string.Format("[ff0000]{0}[-]", GameText.MENUPU_CHOOSE_ITEM_NOT_FIT);
            BtnSelect.GetComponent<UIButton>().isEnabled = false;
        }
        else if (isOtherGender)
        {
            LblError.SetActive(true);
            LblError.GetComponent<UILabel>().text = string.Format("[ff0000]{0}[-]", GameText.MENUPU_CHOOSE_CLASS_NOT_FIT);
            BtnSelect.GetComponent<UIButton>().isEnabled = false;
        }
        else
        {
            LblError.SetActive(false);
            BtnSelect.GetComponent<UIButton>().isEnabled = true;
        }
    }

    public void OnClickBtnCompare()
    {
        // The same callback is handed to the compare popup, so choosing an item there still
        // reaches the original caller.
        if (equippedItem != null)
            PopupMenuController.staticScript.PopupCompare.ShowPopup(equippedItem, focusItem, onClickSubmit);
        else
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NoEquipAnyItem);
    }

    public void OnClickBtnSelect()
    {
        if (onClickSubmit != null)
        {
            onClickSubmit(focusItem);
            onClickSubmit = null;
        }
        ClosePopup();
    }
}

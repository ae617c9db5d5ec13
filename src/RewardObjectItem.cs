/*
 * Shows one reward item with its icon, name and a description line. LoadItemInScroll serves scroll
 * rows, and LoadItem is also called directly for the reward popup's fixed slots.
 */
using UnityEngine;

public class RewardObjectItem : InfiniteObject
{
    public GameObject ItemIcon;
    public GameObject LblName;
    public GameObject LblDescription;
    public ItemScript itemScript;
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(ItemScript))
        {
            ItemScript item = (ItemScript)obj;
            LoadItem(item);
        }
    }

    public void LoadItem(ItemScript item)
    {
        itemScript = item;
        ItemIcon.GetComponent<ItemObjectScript>().LoadItem(item,false);
        // Hides the icon's own quantity badge, since the count appears in the description label
        // instead.
        ItemIcon.GetComponent<ItemObjectScript>().LblQuantity.SetActive(false);
        LblName.GetComponent<UILabel>().text = item.GetItemName;
        // Checked in order: equipment shows its description; otherwise the first positive value
        // among added_quantity and quantity_long is shown, falling back to quantity even when it
        // is zero. Example: added_quantity 0 and quantity_long 5 show the quantity label followed
        // by ": 5".
        if(item.IsEquipment)
        {
			LblDescription.GetComponent<UILabel>().text = item.description;
        }
        else if (item.added_quantity > 0)
        {
            LblDescription.GetComponent<UILabel>().text = GameText.LBL_QUANTITY + ": " + item.added_quantity;
        }
        else if (item.quantity_long > 0)
        {
            LblDescription.GetComponent<UILabel>().text = GameText.LBL_QUANTITY + ": " + item.quantity_long;
        }
        else
        {
            LblDescription.GetComponent<UILabel>().text = GameText.LBL_QUANTITY + ": " + item.quantity;
        }
        
    }
}

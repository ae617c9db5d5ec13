/*
 * One row of the item-selection scroll; it keeps the ItemScript it shows, so
 * PopupSelectItemController's click handlers can read the item from the row.
 */
using UnityEngine;

public class SelectItemRowObject : InfiniteObject
{
    public GameObject ItemObject;

    public ItemScript itemScript;

    public void LoadItem(ItemScript item)
    {
        this.itemScript = item;
        ItemObject.GetComponent<ItemObjectScript>().LoadItem(item);
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        // An exact type check: objects of any other type, subclasses of ItemScript included, leave
        // the row's item unchanged.
        if (obj.GetType() == typeof(ItemScript))
        {
            var _itemScript = (ItemScript)obj;
            LoadItem(_itemScript);
        }
    }


}

/*
 * Scroll entry for one inventory item: the infinite scroll passes each data object in, and an
 * ItemScript is kept for clicks and drawn through ItemObject.
 */
using UnityEngine;

public class InventroyObjectScript : InfiniteObject
{
	public GameObject ItemObject;

	public ItemScript itemScript;

	public void LoadItem(ItemScript item)
	{
		this.itemScript = item;
		this.ItemObject.GetComponent<ItemObjectScript>().LoadItem(item, true, string.Empty);
	}

	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll(obj);
		// Matches only the exact ItemScript type, so any other object leaves the entry's previous
		// item in place.
		if (obj.GetType() == typeof(ItemScript))
		{
			ItemScript item = (ItemScript)obj;
			this.LoadItem(item);
		}
	}
}

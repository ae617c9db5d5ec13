/*
 * Renders one points-exchange recipe row. Reload shows each material with its owned count against
 * the required count, hides unused slots, and enables accept only when every requirement is met.
 * Unlike the exchange event rows, all materials come from inventory and no turn limit applies.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiEventItemDetail : InfiniteObject
{
	public GameObject GridItemRequire;

	public List<GameObject> ListItemRequire;

	public GameObject LblDetail;

	public GameObject ItemCombine;

	public GameObject BtnAccept;

	public MultiEventItemData _item = new MultiEventItemData();

	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll(obj);
		if (obj.GetType() == typeof(MultiEventItemData))
		{
			LoadData((MultiEventItemData)obj);
		}
	}

	private void LoadData(MultiEventItemData item)
	{
		_item = item;
		Reload();
	}

	public void Reload()
	{
		List<ItemScript> listItemMaterial = _item.ListItemMaterial;
		bool flag = true;
		// Cost slots are filled only up to the recipe's material count; the loop after this one
		// hides the rest.
		for (int i = 0; i < ListItemRequire.Count; i++)
		{
			if (i < listItemMaterial.Count)
			{
				ListItemRequire[i].transform.Find("Item").GetComponent<ItemObjectScript>().LoadItem(listItemMaterial[i], false);
				int num = 0;
				ItemScript itemScript = GameManager.playerUser.GetItemByParentId(_item.materials[i]);
				if (itemScript != null)
				{
					num = itemScript.quantity;
				}
				// A single shortfall, such as owning 3 of 5, disables the accept button.
				bool flag2 = num >= _item.quantity[i];
				ListItemRequire[i].transform.Find("Label").GetComponent<UILabel>().text = "[00ff00] " + (flag2 ? string.Empty : "[ff0000]") + num + "[-][00ff00]/" + _item.quantity[i] + "[-]";
				ListItemRequire[i].SetActive(true);
				if (!flag2)
				{
					flag = false;
				}
			}
		}
		DebugManager.staticScript.DebugLog(_item.MaxCanChange);
		BtnAccept.GetComponent<UIButton>().isEnabled = flag;
		if (listItemMaterial.Count < ListItemRequire.Count)
		{
			for (int j = listItemMaterial.Count; j < ListItemRequire.Count; j++)
			{
				ListItemRequire[j].SetActive(false);
			}
		}
		ItemCombine.GetComponent<ItemObjectScript>().LoadItem(_item.ItemExchange, false);
		// The detail label shows the points earned per trade, taken from the recipe's point field.
		LblDetail.GetComponent<UILabel>().text = string.Format("* {0} [ffff00] {1} {2}", GameText.EVT_MULTI_EVENT_RECEIVEPERTIME, _item.point, GameText.EVT_MULTI_EVENT_POINT);
	}
}

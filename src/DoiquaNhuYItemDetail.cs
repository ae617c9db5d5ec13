/*
 * Renders one exchange recipe row. LoadItemInScroll stores the recipe, and Reload fills each cost
 * slot with the material and the player's holding against the requirement. The accept button is
 * enabled only when every cost is met and turns remain. DoiquaNhuYManager calls Reload on active
 * rows again after a trade, so it reads current balances each time.
 */
using System.Collections.Generic;
using UnityEngine;

public class DoiquaNhuYItemDetail : InfiniteObject
{
	public GameObject GridItemRequire;

	public List<GameObject> ListItemRequire;

	public GameObject LblDetail;

	public GameObject ItemCombine;

	public GameObject BtnAccept;

	public DoiquaNhuYItemData _item = new DoiquaNhuYItemData();

	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll(obj);
		if (obj.GetType() == typeof(DoiquaNhuYItemData))
		{
			LoadData((DoiquaNhuYItemData)obj);
		}
	}

	private void LoadData(DoiquaNhuYItemData item)
	{
		_item = item;
		Reload();
	}

	public void Reload()
	{
		List<ItemScript> listItemMaterial = _item.ListItemMaterial;
		bool flag = true;
		for (int i = 0; i < ListItemRequire.Count; i++)
		{
			if (i < listItemMaterial.Count)
			{
				ListItemRequire[i].transform.Find("Item").GetComponent<ItemObjectScript>().LoadItem(listItemMaterial[i], false);
				long num = 0L;
				ItemScript itemScript;
				// Currencies are read from the player's balances and other materials from
				// inventory, counting 0 when the player has none.
				if (_item.materials[i].Equals("coin", System.StringComparison.OrdinalIgnoreCase))
				{
					num = GameManager.playerUser.player.coin;
				}
				else if (_item.materials[i].Equals("silver", System.StringComparison.OrdinalIgnoreCase))
				{
					num = GameManager.playerUser.player.silver;
				}
				else if (_item.materials[i].Equals("nganphieu", System.StringComparison.OrdinalIgnoreCase))
				{
					num = GameManager.playerUser.player.nganphieu;
				}
				else
				{
					itemScript = GameManager.playerUser.GetItemByParentId(_item.materials[i]);
					if (itemScript != null)
					{
						num = itemScript.quantity;
					}
				}
				bool flag2 = num >= _item.quantity[i];
				// Shows owned/required. For example, owning 7 of 10 gives a red 7 followed by a
				// green /10, while meeting the amount keeps the whole label green.
				ListItemRequire[i].transform.Find("Label").GetComponent<UILabel>().text = "[00ff00] " + (flag2 ? string.Empty : "[ff0000]") + num + "[-][00ff00]/" + _item.quantity[i] + "[-]";
				ListItemRequire[i].SetActive(true);
				if (!flag2)
				{
					flag = false;
				}
			}
		}
		if (_item.exchangeTurn >= _item.maxTurn)
		{
			flag = false;
		}
		BtnAccept.GetComponent<UIButton>().isEnabled = flag;
		// Slots beyond the recipe's material count are hidden, so a reused row drops the previous
		// recipe's extra costs.
		if (listItemMaterial.Count < ListItemRequire.Count)
		{
			for (int j = listItemMaterial.Count; j < ListItemRequire.Count; j++)
			{
				ListItemRequire[j].SetActive(false);
			}
		}
		ItemCombine.GetComponent<ItemObjectScript>().LoadItem(_item.ItemExchange, false);
		// The turn counter is red once exchangeTurn reaches maxTurn and yellow before that.
		if (_item.exchangeTurn >= _item.maxTurn)
		{
			LblDetail.GetComponent<UILabel>().text = string.Format("{0} [ff0000] {1}/{2}", GameText.EVT_DOIQUA_NHUY_MAXTURN, _item.exchangeTurn, _item.maxTurn);
		}
		else
		{
			LblDetail.GetComponent<UILabel>().text = string.Format("{0} [ffff00] {1}/{2}", GameText.EVT_DOIQUA_NHUY_MAXTURN, _item.exchangeTurn, _item.maxTurn);
		}
	}
}

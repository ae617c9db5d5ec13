/*
 * One points-exchange recipe. MaxCanChange and ListItemMaterial read the player's inventory on
 * every access, so their values follow current holdings.
 */
using UnityEngine;
using System.Collections.Generic;

public class MultiEventItemData
{
	public MultiEventItemData()
	{
	}

	public int index { get; set; }

	public int point { get; set; }

	public List<string> materials { get; set; }

	public List<int> quantity { get; set; }

	public string item { get; set; }

	public int time { get; set; }

	public int MaxCanChange
	{
		get
		{
			int max= 0;
			List<int> listMax = new List<int>();
			for(int i = 0 ; i < ListItemMaterial.Count ; i++)
			{
				ItemScript tmp = GameManager.playerUser.GetItemByParentId(ListItemMaterial[i].parent_id);
				if(tmp == null){
					listMax.Add(0);
					continue;
				}
				int quan = tmp.quantity;
				// Integer division gives the number of whole trades this material allows. For
				// example, 7 owned and 2 required gives 3.
				int tmpMax = (quan) / (quantity[i]);
				listMax.Add(tmpMax);
			}
			System.Comparison<int> c = new System.Comparison<int>(CompareInt);
			// After an ascending sort, the first entry is the limiting material: limits of 3 and 2
			// give 2. A recipe with no materials gives 0.
			listMax.Sort(c);
			if(listMax.Count >0)
			{
				max = listMax[0];
			}
			return max;
		}
	}

	private int CompareInt(int a,int b)
	{
		return a.CompareTo(b);
	}

	public List<ItemScript> ListItemMaterial
	{
		get
		{
			List<ItemScript> list = new List<ItemScript>();
			for (int i = 0; i < materials.Count; i++)
			{
				ItemScript owned = GameManager.playerUser.GetItemByParentId(materials[i]);
				// Each display item carries the owned quantity, or 0 when the player has none.
				ItemScript item = new ItemScript
				{
					parent_id = materials[i],
					quantity = ((owned != null) ? owned.quantity : 0)
				};
				list.Add(item);
			}
			return list;
		}
	}

	public ItemScript ItemExchange
	{
		get
		{
			return new ItemScript
			{
				parent_id = item
			};
		}
	}
}

/*
 * One exchange recipe. The materials and quantity lists are parallel, and the properties build
 * display items for the cost and the reward.
 */
using System.Collections.Generic;

public class DoiquaNhuYItemData
{
	public int index { get; set; }

	public List<string> materials { get; set; }

	public List<int> quantity { get; set; }

	public string item { get; set; }

	public int maxTurn { get; set; }

	public int exchangeTurn { get; set; }

	public List<ItemScript> ListItemMaterial
	{
		get
		{
			List<ItemScript> list = new List<ItemScript>();
			List<string> list2 = new List<string>
			{
				"COIN",
				"SILVER",
				"NGANPHIEU"
			};
			for (int i = 0; i < materials.Count; i++)
			{
				// Coin, silver and nganphieu match in any letter case and become special currency
				// items. Any other material becomes an inventory item keyed by parent id.
				ItemScript item = ((!list2.Contains(materials[i].ToUpper())) ? new ItemScript
				{
					parent_id = materials[i]
				} : ItemScript.createSpecialItem(materials[i]));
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

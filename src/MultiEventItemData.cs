using System.Collections.Generic;

/// <summary>
/// One point-exchange entry: materials and quantity are parallel lists.
/// </summary>
public class MultiEventItemData
{
	public int index { get; set; }

	public int point { get; set; }

	public List<string> materials { get; set; }

	public List<int> quantity { get; set; }

	public string item { get; set; }

	public int time { get; set; }

	/// <summary>
	/// The smallest owned/required ratio across materials, using integer division. Example: owning
	/// 7 of a 3-cost material and 10 of a 2-cost material gives min(2, 5) = 2. With no materials it
	/// returns int.MaxValue.
	/// </summary>
	public int MaxCanChange
	{
		get
		{
			int num = int.MaxValue;
			for (int i = 0; i < ListItemMaterial.Count; i++)
			{
				if (num >= ListItemMaterial[i].quantity / quantity[i])
				{
					num = ListItemMaterial[i].quantity / quantity[i];
				}
			}
			return num;
		}
	}

	public List<ItemScript> ListItemMaterial
	{
		get
		{
			// Builds a snapshot of owned quantities each time it is read, with 0 for items the
			// player lacks.
			List<ItemScript> list = new List<ItemScript>();
			for (int i = 0; i < materials.Count; i++)
			{
				ItemScript owned = GameManager.playerUser.GetItemByParentId(materials[i]);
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

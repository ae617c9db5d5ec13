/*
 * Holds an ordered chain of charm ids together with the missing and required charm counts.
 */
using UnityEngine;
using System.Collections.Generic;
public class UpgradeCuongHoaPhuData
{
	public List<string>  list_charm_id { get; set; }				// ds id 
	public int charm_miss { get; set; }							// charm thieu
	public int charm_require{ get; set; }						// charm yeu cau

	/**
	 * danh sách charm
	 */
	public List<UpgradeChpDetailData> ListCharmData
	{
		get
		{
			List<UpgradeChpDetailData> result =  new List<UpgradeChpDetailData>();
			// Each id from the second on becomes a row. Its item is that charm with the player's
			// held quantity, or 0 if none is held, and its requirement is the previous id. For ids
			// a, b, c this gives two rows: b from a and c from b.
			for (int i = 1; i < list_charm_id.Count; i++) // bắt đầu từ thứ 2 trở đi
			{
				UpgradeChpDetailData tempData = new UpgradeChpDetailData();
				ItemScript currentItemScript = GameManager.playerUser.GetItemByParentId(list_charm_id[i]);
				
				int stack = 0;
				if(currentItemScript != null)
					stack = currentItemScript.quantity;
				
				tempData.item = new ItemScript{parent_id = list_charm_id[i], quantity = stack};
				tempData.itemRequire = new ItemScript{parent_id = list_charm_id[i-1]};
				result.Add(tempData);
			}
			
			return result;
		}

	}
}

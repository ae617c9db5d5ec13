/*
 * Holds an ordered chain of crystal ids together with the missing and required crystal counts.
 */
using UnityEngine;
using System.Collections.Generic;
public class UpgradeThuyTinhData
{
	public List<string>  list_crystal_id { get; set; }				// ds id 
	public int crystal_miss { get; set; }							// thuy tinh thieu
	public int crystal_require{ get; set; }						// thuy tinh yeu cau

	/**
	 * danh sách Thủy tinh
	 */
	public List<UpgradeChpDetailData> ListCrystalData
	{
		get
		{
            List<UpgradeChpDetailData> result = new List<UpgradeChpDetailData>();
			// The list is rebuilt on every read, one row per step. Row i holds crystal i with the
			// current held count, or 0 if the player has none, and requires crystal i-1. Ids x, y
			// give a single row, y from x; one or zero ids give an empty list.
			for (int i = 1; i < list_crystal_id.Count; i++) // bắt đầu từ thứ 2 trở đi
			{
                UpgradeChpDetailData tempData = new UpgradeChpDetailData();
				ItemScript currentItemScript = GameManager.playerUser.GetItemByParentId(list_crystal_id[i]);
				
				int stack = 0;
				if(currentItemScript != null)
					stack = currentItemScript.quantity;
                tempData.item = new ItemScript { parent_id = list_crystal_id[i], quantity = stack };
                tempData.itemRequire = new ItemScript { parent_id = list_crystal_id[i - 1] };
				result.Add(tempData);
			}
			
			return result;
		}

	}
}

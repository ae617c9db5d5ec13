/*
 * Shows one daily quest entry in a scrolling list. When the scroll passes it a DailyQuestResult,
 * it fills the icon, name, colored progress, first reward item and point labels. Once progress
 * reaches the milestone, BtnLam is swapped for BtnNhan, which stays disabled after the reward is
 * claimed.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyQuestItemDetail : InfiniteObject
{
	 
	public GameObject Icon;
	public GameObject LblName;
	public GameObject LblProgess;
	public GameObject LblPoint;
	public GameObject LblQuantity;
	public GameObject ItemObject;
	public GameObject BtnNhan;
	public GameObject BtnLam;
	
	public DailyQuestResult _item = new DailyQuestResult();
	
	public override void LoadItemInScroll (object obj)
	{
	  base.LoadItemInScroll (obj);
		
		// The exact type check passes any other object, including subclasses, only to the base and
		// leaves the row unchanged.
		if(obj.GetType() == typeof(DailyQuestResult))
		{
			LoadItem(obj as DailyQuestResult);	
		}
	}
	
	private void LoadItem(DailyQuestResult item)
	{
		_item = item;
		AtlasManager.LoadSprite(Icon, DailyQuestManager.StaticScript.GetIdByKey(item.dailyQuestData.activity));
		NGUITools.MakePixelPerfect(Icon.transform);
		LblName.GetComponent<UILabel>().text = item.dailyQuestData.name;
		// For example, 5/5 or 6/5 counts as reached, but 4/5 does not.
		bool reached = item.process >= item.dailyQuestData.milestone;
		LblProgess.GetComponent<UILabel>().text = (reached ? "[00ff00]" : "[ff0000]") + GameText.LBL_PROGRESS + ": " + item.process + "/" + item.dailyQuestData.milestone;
        // The NGUI color tag is green when reached and red otherwise, and "[-]" closes it.
        LblProgess.GetComponent<UILabel>().text = string.Format("{0}{1}: {2}/{3}[-]", (reached ? "[00ff00]" : "[ff0000]"), GameText.LBL_PROGRESS, item.process, item.dailyQuestData.milestone);
		BtnLam.SetActive(!reached);
		BtnNhan.SetActive(reached); 
		if(reached)
		{
			BtnNhan.GetComponent<UIButton>().isEnabled = !item.is_rewarded;
			BtnNhan.transform.Find("Label").GetComponent<UILabel>().text = ((!item.is_rewarded) ?  GameText.LBL_CLAIM : GameText.LBL_CLAIMED);	
		}
		List<ItemScript> listItem = item.dailyQuestData.reward.listItemShow;
		string quantity = string.Empty;
		// This is cleared first so a reused row does not keep the previous quest's reward.
		ItemObject.GetComponent<ItemObjectScript>().ClearItem();
		
		// Only the first reward item is shown, and an empty list leaves the quantity blank.
		if(listItem.Count > 0)
		{
			quantity = "x" + listItem[0].quantity;
			ItemObject.GetComponent<ItemObjectScript>().LoadItem(listItem[0],false,string.Empty);
		}
		LblQuantity.GetComponent<UILabel>().text = quantity;
		LblPoint.GetComponent<UILabel>().text = string.Format("+{0} {1}", item.dailyQuestData.active_point, GameText.LBL_POINT);
	}
}

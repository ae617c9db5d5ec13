/*
 * Renders one recharge-gift row from a NapXuNhanQuaScript. It shows exactly one of three state
 * buttons by Stt, sets the title and fills fixed icon slots from the reward's items, hiding slots
 * left over. NapXuNhanQuaManager later reads the stored _item for claims and item popups.
 */
using UnityEngine;
using System.Collections.Generic;

public class NapXuNhanQuaItemRewardDetail : InfiniteObject {

	public GameObject BtnDaNhan;
	public GameObject BtnChuaDat;
	public GameObject BtnNhan;
	public GameObject LblTitle;

	//-- list item
	public List<GameObject> ListItem;
	public List<GameObject> ListItemName;

	public NapXuNhanQuaScript _item = new NapXuNhanQuaScript();

	public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(NapXuNhanQuaScript))
        {
            LoadData(obj as NapXuNhanQuaScript);
        }
    }
    //-- End of LoadItemScroll

    void LoadData(NapXuNhanQuaScript item)
    {
    	_item = item;
    	BtnDaNhan.SetActive(_item.Stt == NapXuNhanQuaScript.SttItem.Accepted);
    	BtnChuaDat.SetActive(_item.Stt == NapXuNhanQuaScript.SttItem.No);
    	BtnNhan.SetActive(_item.Stt == NapXuNhanQuaScript.SttItem.Yes);

    	LblTitle.GetComponent<UILabel>().text = _item.description;
    	//Item
    	List<ItemScript> listItems = item.reward.listItemShow;
    	// iDem counts filled slots, and the loop stops once all slots are used. For example, 5
    	// items with 3 slots fill 3 slots.
    	int iDem = 0;
    	for (int i = 0; i < listItems.Count; i++)
    	{
    		if (iDem >= ListItem.Count)
    		{
    			break;
    		}
    		ListItem[i].SetActive(true);
    		ListItem[i].GetComponent<ItemObjectScript>().LoadItem(listItems[i]);
    		ListItemName[i].GetComponent<UILabel>().text = "x" + listItems[i].quantity;

    		iDem++;
    	}
    	// Leftover slots are hidden and blanked, so a reused row shows no items from its previous
    	// data.
    	if (listItems.Count < ListItem.Count)
    	{
    		for (int i = listItems.Count; i < ListItem.Count; i++)
    		{
    			ListItem[i].SetActive(false);
    			ListItemName[i].GetComponent<UILabel>().text = string.Empty;
    		}
    	}
    }
}

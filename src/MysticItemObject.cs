/*
 * Fills one scroll row with a MysticItem. The base class gets the object first; then the row shows
 * the item's icon, its name and its three material slots with owned/required counts, and it
 * enables the forge button only when every requirement is met.
 */
using System.Collections.Generic;
using UnityEngine;


public class MysticItemObject : InfiniteObject
{
    public GameObject ItemObject;

    public GameObject LblName;

    public List<GameObject> listMaterial;

    public GameObject BtnForge;

    public MysticItem mysticItem;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        // This is an exact type match, so an object of any other type, including a subclass,
        // leaves the row untouched.
        if (obj.GetType() == typeof(MysticItem))
        {
            LoadItem((MysticItem)obj);
        }
    }

    void LoadItem(MysticItem item)
    {
        mysticItem = item;
        AtlasManager.LoadSprite(ItemObject.GetComponent<ItemObjectScript>().Image, item.code);
        ItemObject.GetComponent<ItemObjectScript>().LblLevel.SetActive(false);
        LblName.GetComponent<UILabel>().text = item.name;

        for (int i=0;i<3;i++)
        {
            ItemData itemData = GameManager.gameData.GetItemData(item.listParentIdMaterial[i]);
            if(itemData != null)
            {
                AtlasManager.LoadSprite(listMaterial[i], itemData.code);
                // The count is red when the player is short and green otherwise; e.g. 2 owned of 3
                // required gives "[ff0000]2[-]\3".
                listMaterial[i].transform.GetChild(0).GetComponent<UILabel>().text = (item.listQuantity[i] < item.listQuantityRequire[i] ? "[ff0000]" : "[00ff00]") + item.listQuantity[i] + "[-]\\" + item.listQuantityRequire[i];
            }
            else
            {
                // A material with no item data hides its slot.
                listMaterial[i].SetActive(false);
            }
        }

        BtnForge.GetComponent<UIButton>().isEnabled = item.canForge;

    }
}

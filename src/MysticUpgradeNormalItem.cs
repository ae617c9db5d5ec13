/*
 * A slot that shows an add icon when empty or the held item's icon when filled; validate reports
 * whether it holds an item with a non-empty id.
 */
using UnityEngine;

public class MysticUpgradeNormalItem : MonoBehaviour
{
    public GameObject IconAdd;

    public GameObject ItemObj;

    public ItemScript itemScript;

    public bool validate
    {
        get
        {
            if (itemScript == null || string.IsNullOrEmpty(itemScript.id))
            {
                return false;
            }

            return true;
        }
    }

    public void LoadData(ItemScript item)
    {
        itemScript = item;


        // A null item clears the slot, so the icons and itemScript stay consistent.
        if (itemScript != null)
        {
            IconAdd.SetActive(false);
            ItemObj.SetActive(true);
            ItemObj.GetComponent<ItemObjectScript>().LoadItem(item, true, "");
        }
        else
        {
            ClearData();
        }
    }

    public void ClearData()
    {
        IconAdd.SetActive(true);
        ItemObj.SetActive(false);
        itemScript = null;
    }
}

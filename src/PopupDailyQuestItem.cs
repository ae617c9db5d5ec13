/*
 * Shows one reward item with its icon, name and "x" quantity and makes itself visible; the close
 * handler only hides it again.
 */
using UnityEngine;

public class PopupDailyQuestItem : MonoBehaviour
{
    public GameObject LblName;
    public GameObject ItemObject;
    public GameObject LblQuantity;

    public void LoadItem(ItemScript item)
    {
        ItemObject.GetComponent<ItemObjectScript>().LoadItem(item, false, string.Empty);
        LblName.GetComponent<UILabel>().text = item.name;
        LblQuantity.GetComponent<UILabel>().text = "x" + item.quantity;
        gameObject.SetActive(true);
    }

    public void OnBtnCloseClick()
    {
        gameObject.SetActive (false);
    }
}

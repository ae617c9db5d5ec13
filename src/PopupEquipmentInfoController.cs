/*
 * Shows an item's icon, name, description and full option text in a scrollable popup, and
 * ClosePopup hides it.
 */
using UnityEngine;

public class PopupEquipmentInfoController : MzPopupController
{
    public GameObject ItemObject;
    public GameObject LblName;
    public GameObject LblDescription;
    public GameObject ScrollInfo;

    public void ShowPopup(ItemScript item)
    {
		// A null item leaves the popup hidden, and OnShowPopup is not called.
		if (item != null) {
			OnShowPopup ();
			gameObject.SetActive (true);
            ItemObject.GetComponent<ItemObjectScript>().LoadItem(item);
			LblName.GetComponent<UILabel> ().text = item.GetItemName;
			LblDescription.GetComponent<UILabel> ().text = item.GetItemDescription;
			ScrollInfo.transform.GetChild (0).GetComponent<UILabel> ().text = item.GetFullOptionDescription;
			// The scroll view is reset after the text changes, so each item's option list starts
			// from its beginning.
			ScrollInfo.GetComponent<UIScrollView> ().ResetPosition ();
		}
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }
}

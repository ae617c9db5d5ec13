/*
 * Shows the first-payment reward items in a scroll and sends the charge button to the VIP popup.
 * EnableMenu builds the item slots once, reusing the template for the first item and cloning it
 * for each further item, and records which sub-menu opened the menu. Slot names are two-digit
 * indices that OnViewItemDetail parses back into the reward list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FirstChargeManager : MzMenuController
{
	bool IsInit = false;

	public Transform PrefapItem;
	public Transform ScrollItemFirstReward;

	List<Transform> ListItemPrefap = new List<Transform> ();
	List<ItemScript> listItem = new List<ItemScript> ();

	int subMenu = 0;

	public override void EnableMenu (int subMenu = 0)
	{
		Init ();

		gameObject.SetActive (true);

		this.subMenu = subMenu;
	}

	void Init ()
	{
		// Slots are built only on the first EnableMenu call, so later calls reuse them as built.
		if (!IsInit) {
			IsInit = true;

			ListItemPrefap.Add (PrefapItem);
			PrefapItem.name = "00";

			List<ItemScript> items = GameManager.gameData.payment_first_reward.listItemShow;

			listItem = items;

			for (int i = 0; i < items.Count; i++) {
				Transform _tranChil = null;
				if (i == 0) {
					_tranChil = ListItemPrefap [0];
				} else {
					_tranChil = Instantiate (PrefapItem);
					_tranChil.parent = ScrollItemFirstReward;
					_tranChil.localScale = Vector3.one;
					// Names such as "01" parse back to index 1 in OnViewItemDetail.
					_tranChil.name = i.ToString ("00");

					ListItemPrefap.Add (_tranChil);
				}

				_tranChil.GetComponent<ItemObjectScript> ().LoadItem (items [i], true);

				// _tranChil is declared inside the loop, so each lambda captures its own slot.
				EventDelegate.Set (_tranChil.GetComponent<UIButton> ().onClick, () => {
					OnViewItemDetail (_tranChil.gameObject);
				});
			}
		}
	}

	public void OnBtnChargeClick ()
	{
		OnBtnCloseClick ();
		// Closes this menu first; the second argument is true only when the menu was opened with
		// subMenu 1.
		PopupMenuController.staticScript.PopupVip.ShowPopup (1, subMenu == 1);
	}

	public void OnBtnCloseClick ()
	{
		HomeMenuController.staticScript.OnClickCloseMenu ();
	}

	void OnViewItemDetail (GameObject obj)
	{
		int _index = int.Parse (obj.name);

		PopupMenuController.staticScript.PopupItemInfo.ShowPopup (listItem [_index], PopupItemInfoController.ItemInfoType.DetailInfo);
	}
}

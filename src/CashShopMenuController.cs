/*
 * Runs the mall menu. Enabling fetches the shop list, reads its "shop" field into listCashShop and
 * fills the scroll with the current tab's items. A buy click on the Exchange tab posts quantity 1
 * at once. On other tabs it opens a quantity popup whose callback checks funds and posts the
 * purchase. Success applies the reward, updates currency and local stock, and reloads the scroll.
 * focusItem carries the clicked item into these async callbacks.
 */
using UnityEngine;
using System.Collections.Generic;

public class CashShopMenuController : MzMenuController
{
	public enum MenuTab
	{
		Special = 1,
		Vip = 2,
		Exchange = 3
	}

	public GameObject CashShopScroll;
	public GameObject BtnTabSpecial;
	public GameObject BtnTabVip;
	public GameObject LblDescription;

	CashShopItem focusItem;
	/// <summary>
	/// Not reset in EnableMenu, so the last tab is kept when the menu reopens.
	/// </summary>
	MenuTab currentTab = MenuTab.Special;
	/// <summary>
	/// Remembered so the success callback can lower local stock by the amount requested.
	/// </summary>
	int buyingQuantity;

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (subMenu);
		LblDescription.SetActive (false);
		GetCashShopData ();
	}

	public override void DisableMenu ()
	{
		base.DisableMenu ();
	}

	/// <summary>
	/// Null until the first shop response arrives.
	/// </summary>
	List<CashShopItem> listCashShop{ get; set; }

	public void OnClickBtnTab (GameObject obj)
	{
		switch (obj.name) {
		case "BtnSpecial":
			SwitchMenuTab (MenuTab.Special);
			break;
		case "BtnVIP":
			SwitchMenuTab (MenuTab.Vip);
			break;
		case "BtnExchange":
			SwitchMenuTab (MenuTab.Exchange);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Rebuilt on every read, and each item lands in exactly one tab. EXCHANGE items go to
	/// Exchange. Other items go to Vip when vip_require is above 0 and to Special otherwise.
	/// </summary>
	List<CashShopItem> listitemInScroll {
		get {
			var shopitemList = new List<CashShopItem> ();
			if (currentTab == MenuTab.Exchange) {
				for (int i = 0; i < listCashShop.Count; i++) {
					if (listCashShop [i].cashShopType == CashShopItem.CashShopType.EXCHANGE) {
						shopitemList.Add (listCashShop [i]);
					}
				}
			} else if (currentTab == MenuTab.Vip) {
				for (int i = 0; i < listCashShop.Count; i++) {
					if (listCashShop [i].cashShopType != CashShopItem.CashShopType.EXCHANGE && listCashShop [i].vip_require > 0) {
						shopitemList.Add (listCashShop [i]);
					}
				}
			} else {
				for (int i = 0; i < listCashShop.Count; i++) {
					if (listCashShop [i].cashShopType != CashShopItem.CashShopType.EXCHANGE && listCashShop [i].vip_require <= 0) {
						shopitemList.Add (listCashShop [i]);
					}
				}
			}
			return shopitemList;
		}
	}

	void SwitchMenuTab (MenuTab menu)
	{
		// Clicking the current tab again does not reload the scroll.
		if (currentTab != menu) {
			currentTab = menu;
			LoadShopScroll ();
		}
	}

	#region Request

	void GetCashShopData ()
	{
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlMall, GetCashShopDataSuccess, null));
	}

	void GetCashShopDataSuccess (string result)
	{
		var jo = new JSONObject (result, -2, false, false);
		// Only the "shop" field is turned back into a string and read as the item list.
		listCashShop = MzConverter.JsonToObject<List<CashShopItem>> (jo.GetField ("shop").ToString ());
		LoadShopScroll ();
	}

	void LoadShopScroll ()
	{
		CashShopScroll.GetComponent<InfiniteScroll> ().LoadInfiniteScroll (listitemInScroll);
	}

	public void OnClinkBtnBuy (GameObject obj)
	{
		focusItem = obj.GetComponent<CashShopItemObject> ().itemData;
		// Exchange buys one at a time with no quantity popup.
		if (currentTab == MenuTab.Exchange) {
			var request = new JSONObject ();
			request.AddField ("product_id", focusItem.product_id);
			request.AddField ("quantity", 1);
			StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlMallBuy, request.ToString (), ExchangeItemSuccess));
		} else if (GameManager.playerUser.player.vip >= focusItem.vip_require) {
			PopupMenuController.staticScript.PopupUsingItem.ShowPopup (focusItem, BuyItem);
		}
	}

	void ExchangeItemSuccess (string result)
	{
		var reward = MzConverter.JsonToObject<RewardScript> (result);
		GameManager.playerUser.AddReward (reward);
		// Spends price units of the owned item whose parent id is the item's material.
		GameManager.playerUser.UsingItem (
			GameManager.playerUser.GetItemByParentId (focusItem.material_id),
			focusItem.price);

		PopupMenuController.staticScript.PopupReward.ShowPopup (reward, string.Empty, string.Empty);
		LoadShopScroll ();
	}

	void BuyItem (int currentQuantity)
	{
		// Equipment purchases stop without a request when availabelForItems rejects the quantity.
		if (focusItem.IsEquipment && !GameManager.playerUser.availabelForItems (currentQuantity)) {
			return;
		}

		if (focusItem.currency == Currency.NP) {
			//buy with nganphieu
			if (HomeMenuController.staticScript.CheckingEnoughNganPhieu (focusItem.price_discount * currentQuantity)) {
				buyingQuantity = currentQuantity;
				var request = new JSONObject ();
				request.AddField ("product_id", focusItem.product_id);
				request.AddField ("quantity", currentQuantity);
				StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlMallBuy, request.ToString (), BuyItemSuccess));
			}
		} else {
			//buy with coin
			if (HomeMenuController.staticScript.CheckingEnoughCoin (focusItem.price_discount * currentQuantity)) {
				buyingQuantity = currentQuantity;
				var request = new JSONObject ();
				request.AddField ("product_id", focusItem.product_id);
				request.AddField ("quantity", currentQuantity);
				StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlMallBuy, request.ToString (), BuyItemSuccess));
			}
		}
	}

	void BuyItemSuccess (string result)
	{
		var reward = MzConverter.JsonToObject<RewardScript> (result);
		GameManager.playerUser.AddReward (reward);	
		PopupMenuController.staticScript.PopupReward.ShowPopup (reward, string.Empty, string.Empty);

		GameManager.playerUser.SetCoinChange (reward.coin_change, false);
		GameManager.playerUser.SetNganPhieuChange (reward.nganphieu_change, false);
		// Local stock drops so the reloaded row is right before the next fetch; 5 available minus
		// 2 bought leaves 3.
		focusItem.available -= buyingQuantity;

		LoadShopScroll ();
	}

	public void OnClickShowInfoItem (GameObject obj)
	{
		// Item details are only requested on the Vip tab.
		if (currentTab == MenuTab.Vip) {
			focusItem = obj.GetComponent<CashShopItemObject> ().itemData;
			JSONObject data = new JSONObject ();
			data.AddField ("id", focusItem.product_id);
			StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlMallInfo, data.ToString (), ShowInfoSuccess));
		}
	}

	void ShowInfoSuccess (string result)
	{
		var reward = MzConverter.JsonToObject<RewardScript> (result);
		PopupMenuController.staticScript.PopupReward.ShowPopup (reward, focusItem.name, string.Empty);
	}

	#endregion
}

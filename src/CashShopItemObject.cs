/*
 * Fills one cash shop scroll row. LoadItemInScroll handles only objects whose exact type is
 * CashShopItem. It stores the item and fills the icon, name, description and buy button by shop
 * type. SPECIAL and VIP rows show price, discount and stock. Their buy button needs enough VIP and
 * stock above zero. EXCHANGE rows show material cost and owned count, and enable buying only with
 * enough material. The menu controller reads itemData back from the row on clicks.
 */
using System.Text;
using UnityEngine;

public class CashShopItemObject : InfiniteObject
{
	public GameObject ItemObject;
	public GameObject LblName;
	public GameObject LblDescription;
	public GameObject BtnBuy;
	public CashShopItem itemData;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		// The exact type check means subclasses of CashShopItem are not loaded.
		if (obj.GetType () == typeof(CashShopItem)) {
			LoadCashShopItem ((CashShopItem)obj);
		}
	}

	void LoadCashShopItem (CashShopItem item)
	{
		itemData = item;
		ItemObject.GetComponent<ItemObjectScript> ().LoadItem (itemData);
		LblName.GetComponent<UILabel> ().text = itemData.GetItemName;

		var tembStr = new StringBuilder ();
		// NP items get one currency tag and every other currency gets the other.
		string currency = item.currency == Currency.NP ? "[*ngp]" : "[*knb]";

		switch (item.cashShopType) {
		case CashShopItem.CashShopType.SPECIAL:
		case CashShopItem.CashShopType.VIP:
			// Equal prices show one price. Otherwise, for example, 100 is struck through and 80 is
			// shown as the discount.
			if (itemData.price_discount == itemData.price) {
				tembStr.AppendFormat ("{0}: [ffff00]{1}[-] {2}\n", GameText.LBL_PRICE, itemData.price, currency);
			} else {
				tembStr.AppendFormat ("{0}: [ffff00][s]{1}[/s][-] {2}\n", GameText.LBL_OLDPRICE, itemData.price, currency);
				tembStr.AppendFormat ("{0}: [ffff00]{1}[-] {2}\n", GameText.LBL_DISCOUNT, itemData.price_discount, currency);
			}
			// Stock is red at zero or below and green otherwise.
			tembStr.AppendFormat ("{0}: {1}[-]\n", GameText.LBL_REMAINQUANTITY, (itemData.available <= 0 ? "[ff0000]" : "[00ff00]") + itemData.available);
			LblDescription.GetComponent<UILabel> ().text = tembStr.ToString ();

			if (GameManager.playerUser.player.vip >= itemData.vip_require) {
				BtnBuy.GetComponent<UIButton> ().isEnabled = itemData.available > 0;
				BtnBuy.transform.GetChild (0).GetComponent<UILabel> ().text = itemData.available <= 0 ? GameText.LBL_OUTOFSTOCK : GameText.LBL_BUY;
			} else {
				BtnBuy.GetComponent<UIButton> ().isEnabled = false;
				BtnBuy.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.LBL_NOTCOMPLETE;
			}
			break;
		case CashShopItem.CashShopType.EXCHANGE:
			// These are the defaults. If the material data is not found, the row keeps the
			// missing-info text and a disabled button.
			LblDescription.GetComponent<UILabel> ().text = GameText.SYS_MissingInfo;
			BtnBuy.GetComponent<UIButton> ().isEnabled = false;
			BtnBuy.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.LBL_BUY;

			var itemMaterial = GameManager.gameData.GetItemData (item.material_id);
			if (itemMaterial != null) {
				var itemOwned = GameManager.playerUser.GetItemByParentId (item.material_id);
				var quantityOwned = itemOwned == null ? 0 : itemOwned.quantity;

				tembStr.AppendFormat ("{0}: [ffff00]{1}[-] {2}\n", GameText.LBL_PRICE, itemData.price, itemMaterial.GetItemDataName);
				tembStr.AppendFormat ("{0}: [ffff00]{1}[-]/{2}\n", GameText.CashShop_Owned, quantityOwned, itemData.price);
				LblDescription.GetComponent<UILabel> ().text = tembStr.ToString ();

				// The button only turns on when owned material covers the price; owning 3 against
				// a price of 5 leaves it disabled.
				if (quantityOwned >= itemData.price) {
					BtnBuy.GetComponent<UIButton> ().isEnabled = true;
				}
			}
			break;
		}
	}
}

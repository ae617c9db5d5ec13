/*
 * Draws one row of the bought-items history, showing the item, its full and paid prices with
 * matching discount tiers, the refund difference, and the bought badge once the event is no longer
 * open.
 */
using UnityEngine;

public class MuaChungItemHistory : InfiniteObject
{
	public MuaChungItemData _item = new MuaChungItemData ();

	public GameObject ItemObject;
	public GameObject LblDetail1;
	public GameObject LblDetail2;
	public GameObject LblDetail3;
	public GameObject GroupBuyed;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		if (obj.GetType () == typeof(MuaChungItemData)) {
			LoadData ((MuaChungItemData)obj);
		}
	}

	void LoadData(MuaChungItemData item)
	{
		_item = item;
		ItemObject.GetComponent<ItemObjectScript> ().LoadItem (item.item);
		LblDetail1.GetComponent<UILabel> ().text = string.Format (GameText.MUACHUNG_DES1, item.price, item.coin_paid, GetDiscount (item.coin_paid));
		LblDetail2.GetComponent<UILabel> ().text = string.Format (GameText.MUACHUNG_DES2, GetDiscount (item.currentPrice));
		// The difference is what was paid minus today's price, for example 1000 − 900 = 100.
		LblDetail3.GetComponent<UILabel> ().text = string.Format (GameText.MUACHUNG_DES3, item.coin_paid - item.currentPrice);
		GroupBuyed.SetActive (!item.inTimeEvent);
	}

	/// <summary>
	/// Converts a price into a percentage off the full price and snaps it to the nearest listed
	/// discount. For example, with price 1000, 900 gives 10%, and the list [5,10,20] returns 10.
	/// Ties keep the earlier entry, and an empty list returns -1.
	/// </summary>
	int GetDiscount(int price)
	{
		if (price == _item.price) {
			return 0;
		}
		float discount = 100f - (price * 100f / _item.price);
		int valueD = -1;
		float diff = 0f;
		for (int i = 0; i < _item.discount.Count; i++) {
			float diffTemp = Mathf.Abs(_item.discount [i] - discount);
			if (valueD == -1 || diffTemp < diff) {
				valueD = _item.discount [i];
				diff = diffTemp;
			}
		}
		return valueD;
	}
}

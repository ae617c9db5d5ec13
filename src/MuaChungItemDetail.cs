/*
 * Draws one group-buy row in the infinite scroll. It sorts the term and discount lists ascending
 * and scales the progress bar and milestone markers over 250 pixels against the largest term. It
 * also shows the current and struck-out prices and enables buying only for unpaid items while the
 * event is open.
 */
using UnityEngine;
using System.Collections.Generic;

public class MuaChungItemDetail : InfiniteObject
{
	public GameObject ItemObject;
	public GameObject ProgressBar;
	public Transform ListMilestone;
	public List<Transform> ListPrefap;

	public GameObject LblPriceOld;
	public GameObject LblPriceNow;
	public GameObject BtnBuy;

	public MuaChungItemData _data;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		// Only an exact MuaChungItemData is loaded; any other object leaves the row unchanged.
		if (obj.GetType () == typeof(MuaChungItemData)) {
			LoadData ((MuaChungItemData)obj);
		}
	}

	void LoadData(MuaChungItemData data)
	{
		_data = data;
		ReloadData ();
	}

	void ReloadData()
	{
		ItemObject.GetComponent<ItemObjectScript> ().LoadItem (_data.item);
		System.Comparison<int> CompareValue = new System.Comparison<int> (CompareListInt);
		// The sort is in place, so it also reorders the shared item data that currentPrice and
		// other views read.
		_data.term.Sort (CompareValue);
		_data.discount.Sort (CompareValue);

		// The largest threshold sets full scale. With a max of 100 and user_paid 40 the value is
		// 0.4, the position is 100 and the bar height is 110.
		int totalMax = _data.term[_data.term.Count - 1];
		float value = _data.user_paid / (totalMax * 1f);
		int newPosition = GetPositionNewByValue (value);
		int newHeightBar = newPosition + 10;
		ProgressBar.GetComponent<UISprite> ().height = newHeightBar;
		// The bar is hidden below a height of 27, which means a position under 17 pixels.
		ProgressBar.SetActive (newHeightBar >= 27);

		LblPriceNow.GetComponent<UILabel> ().text = _data.currentPrice.ToString() + " " + GameText.LBL_COIN;
		// The [s] tag is always written; the old price appears after it only when a discount
		// applies.
		LblPriceOld.GetComponent<UILabel> ().text = "[s]" + (_data.currentPrice != _data.price ? _data.price.ToString () + " " + GameText.LBL_COIN : string.Empty);

		for (int i = 0; i < _data.term.Count; i++) {
			int totalBuyDisplay = _data.term [i];
			float valueTemp = totalBuyDisplay / (totalMax * 1f);
			int newPositionTemp = GetPositionNewByValue (valueTemp);
			Transform prefap = GetPrefapAtIndex (i);
			prefap.gameObject.SetActive (true);
			prefap.localPosition = new Vector3 (newPositionTemp, 0, 0);
			prefap.Find ("Count").GetComponent<UILabel> ().text = totalBuyDisplay.ToString();
			prefap.Find ("Sale").GetComponent<UILabel> ().text = "-" + _data.discount [i].ToString() + "%";
			// The connecting line is hidden on the last milestone.
			prefap.Find ("Line").gameObject.SetActive (i < _data.term.Count - 1);
		}

		if (_data.term.Count < ListPrefap.Count) {
			for (int i = _data.term.Count; i < ListPrefap.Count; i++) {
				ListPrefap [i].gameObject.SetActive (false);
			}
		}

		// Buying needs both no prior payment and an open event.
		BtnBuy.GetComponent<UIButton>().isEnabled = _data.coin_paid <= 0 && _data.inTimeEvent;
	}

	int GetPositionNewByValue(float value)
	{
		float absPosition = 0f;
		// Only values above 1 are clamped, so user_paid beyond the largest term fills the full 250
		// pixels.
		if (value > 1f) {
			value = 1f;
		}
		absPosition = 250f * value;
		return Mathf.CeilToInt (absPosition);
	}

	private int CompareListInt(int a, int b)
	{
		return a.CompareTo (b);
	}

	Transform GetPrefapAtIndex(int index)
	{
		// The marker pool grows by cloning the first marker under the same parent, so ListPrefap
		// must hold at least one entry.
		if (index >= ListPrefap.Count) {
			Transform temp = GameObject.Instantiate (ListPrefap [0]) as Transform;
			temp.parent = ListPrefap [0].parent;
			temp.localScale = new Vector3 (1f, 1f, 1f);
			ListPrefap.Add (temp);
			return temp;
		} 
		return ListPrefap [index];
	}

	public void OnBtnViewItemClick()
	{
		if (_data != null) {
			ItemScript _item = _data.item;
            PopupMenuController.staticScript.PopupItemInfo.ShowPopup(_item, PopupItemInfoController.ItemInfoType.DetailInfo);
		}
	}
}

/*
 * Runs the group-buy event menu. On enable it registers itself as StaticScript, decides from the
 * event window whether buying is open, shows the window and requests the item config. The config
 * fills the infinite scroll through ListItem, which stamps each item with the open state. Buying
 * posts the item's id and, on success, records the paid price and grants the reward. The trade
 * button opens a popup listing only the items already paid for.
 */
using UnityEngine;
using System.Collections.Generic;

public class MuaChungManager : MzMenuController
{
	public static MuaChungManager StaticScript;

	public MuaChungViewData _data = new MuaChungViewData();

	public GameObject LblTimeDetail;
	public GameObject ScrollMuaChung;

	string textDetail = GameText.MUACHUNG_TIME;

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (subMenu);
		// Only the first enabled instance is registered; ListItem reads inTime through this static
		// reference.
		if (StaticScript == null)
			StaticScript = this;

		System.DateTime startEvent = SuKienManager.StaticScript.GetTimeStartEvent(SuKienManager.EventMenu.MuaChung);
		System.DateTime endEvent = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.MuaChung);
		// Both bounds are exclusive, so the exact start or end instant counts as outside the
		// event.
		if (TimeServerController.StaticScript.Now < endEvent && TimeServerController.StaticScript.Now > startEvent) {
			inTime = true;
		} else {
			inTime = false;
		}
		LblTimeDetail.GetComponent<UILabel> ().text = string.Format (textDetail, GetTimeDetail (startEvent), GetTimeDetail (endEvent));

		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlGroupOnConfigView, OnRequestGetViewSuccess));
	}

	protected bool inTime = false;
	private string GetTimeDetail(System.DateTime timeEnd)
	{
		// Formats hour, day and month, so 14:00 on 5 March gives "14h - 05/03".
		return timeEnd.Hour.ToString ("00") + "h - " + timeEnd.Day.ToString ("00") + "/" + timeEnd.Month.ToString ("00");
	}

	private void OnRequestGetViewSuccess(string result)
	{
		_data = MzConverter.JsonToObject<MuaChungViewData> (result);
		ReloadDataScrollView ();
	}

	private void ReloadDataScrollView()
	{
		ScrollMuaChung.GetComponent<InfiniteScroll> ().LoadInfiniteScroll (_data.ListItem);
	}

	public void OnBtnTradeClick()
	{
		PopupSuKienManager.StaticScript.MuaChungPopup.ShowPopup (_data.ListItemBuyed, inTime, _data.repay);
	}

	public class MuaChungViewData
	{
		public MuaChungViewData(){}

		public bool repay {get;set;}

		/// <summary>
		/// Keeps the items with a positive coin_paid, after ListItem has refreshed their
		/// inTimeEvent.
		/// </summary>
		public List<MuaChungItemData> ListItemBuyed 
		{
			get{
				List<MuaChungItemData> temp = ListItem;
				List<MuaChungItemData> temp2 = new List<MuaChungItemData> ();
				for (int i = 0; i < temp.Count; i++) {
					if (temp [i].coin_paid > 0) {
						temp2.Add (temp [i]);
					}
				}
				return temp2;
			}
		}

		public List<MuaChungItemData> config {get;set;}
		/// <summary>
		/// Every read overwrites inTimeEvent on the config objects themselves and returns a new
		/// list of those same objects.
		/// </summary>
		public List<MuaChungItemData> ListItem {
			get{ 
				List<MuaChungItemData> temp = new List<MuaChungItemData> ();
				foreach (var item in config) {
					item.inTimeEvent = MuaChungManager.StaticScript.inTime;
					temp.Add (item);
				}
				return temp;
			}
		}
	}

	public class MuaChungViewItemData
	{
		public MuaChungViewItemData(){ }

		public string groupon_id { get; set; }
		public int coin_paid { get; set; }
		public int user_paid { get; set; }
	}

	GameObject lastItemSelect;
	public void OnBtnBuyItemClick(GameObject obj)
	{
		// The clicked row is kept so that OnBuyItemSuccess can find which item was bought. No
		// request is sent when coins are short.
		lastItemSelect = obj;
		MuaChungItemData _itemData = obj.GetComponent<MuaChungItemDetail> ()._data;
		
        if (HomeMenuController.staticScript.CheckingEnoughCoin(_itemData.currentPrice))
        {
            JSONObject paras = new JSONObject();
            paras.AddField("groupon_id", _itemData.id);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlGroupOnConfigBuy, paras.ToString(), OnBuyItemSuccess));
        }
	}

	private void OnBuyItemSuccess(string result)
	{
		//cap nhat lai list item
		MuaChungItemData _itemBuy = lastItemSelect.GetComponent<MuaChungItemDetail> ()._data;
		for (int i = 0; i < _data.config.Count; i++) {
			if (_data.config [i].id.Equals (_itemBuy.id)) {
				// The recorded paid amount is the item's currentPrice at that moment, which later
				// drives the refund difference in the history popup.
				_data.config [i].coin_paid = _itemBuy.currentPrice;
				break;
			}
		}
		ReloadDataScrollView ();

        RewardScript _result = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward (_result);
        PopupMenuController.staticScript.PopupReward.ShowPopup(_result, string.Empty, string.Empty);
	}

	public void OnBtnHelpClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.GROUPON));
	}
}

public class MuaChungData
{
	public MuaChungData(){ }
}

public class MuaChungItemData
{
	public MuaChungItemData(){ }

	public string id { get; set; }
	public ItemScript item { get; set; }
	public List<int> term { get; set; }
	public List<int> discount { get; set; }
	public int price { get; set; }
	public int coin_paid { get; set; }
	public int user_paid { get; set; }

	/// <summary>
	/// Picks the last term index whose threshold user_paid has reached. For example, term
	/// [10,50,100], discount [5,10,20], price 1000 and user_paid 60 give index 1 and 900. With
	/// user_paid 5 no tier is reached and the full price is returned.
	/// </summary>
	public int currentPrice
	{
		get{ 
			int currentIndex = -1;
			for (int i = 0; i < term.Count; i++) {
				if (term [i] <= user_paid) {
					currentIndex = i;
				}
			}
			if (currentIndex < 0) {
				return price; 
			}
			// The result is rounded up: a price of 999 at 5% off is 949.05, which becomes 950.
			return Mathf.CeilToInt (price - (price * discount [currentIndex] * 0.01f));
		}
	}

	public bool inTimeEvent { get; set; }
}

/*
 * Runs the exchange event menu. Opening it fetches the config, stores it in the shared game data
 * and lists each recipe in the scroll. Clicking accept on a row records that row in _lastObjFocus.
 * The trade count, chosen directly or through the trade popup, is kept in _countTrade. The
 * exchange response handler reads both fields to deduct the spent costs locally, advance the row's
 * turn count and redraw every visible row. Both fields are set only before the request, so the
 * handler acts on the row and count most recently set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DoiquaNhuYManager : MzMenuController
{
	public GameObject LblTitle;

	public GameObject Banner;

	public GameObject LblTimeDetail;

	public GameObject LblCurrentPoint;

	public GameObject ScrollDoiquaNhuY;

	public GameObject _lastObjFocus;

	private int _countTrade;

	private DoiquaNhuYData _data = new DoiquaNhuYData();

	private void Start()
	{
		// Hides the menu at startup if it was left active in the scene.
		if (base.gameObject.activeInHierarchy)
		{
			base.gameObject.SetActive(false);
		}
	}

	public override void EnableMenu(int subMenu = 0)
	{
		base.EnableMenu(subMenu);
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlEventDoiquaNhuYGetInfo, OnRequestGetViewSuccess));
	}

	private void OnRequestGetViewSuccess(string result)
	{
		JSONObject jSONObject = new JSONObject(result, -2, false, false);
		// Only the config field of the response is parsed. ReloadData later sets each entry's
		// index through GetListItemExchange.
		_data = MzConverter.JsonToObject<DoiquaNhuYData>(jSONObject.GetField("config").ToString());
		GameManager.gameData.event_doiquanhuy = _data;
		ReloadData();
	}

	public void OnBtnHelperClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.DOIQUA_NHUY));
	}

	public void OnBtnAcceptRewardClick(GameObject obj)
	{
		_lastObjFocus = obj;
		DoiquaNhuYItemData itemValidate = obj.GetComponent<DoiquaNhuYItemDetail>()._item;
		// The remaining turns decide the flow. With none, nothing happens; with one, the trade
		// runs at once; with more, the popup opens capped at the remainder. For example, maxTurn 5
		// with 2 used offers up to 3.
		int num = itemValidate.maxTurn - itemValidate.exchangeTurn;
		if (num <= 0)
		{
			return;
		}
		if (num == 1)
		{
			TradeItem(1);
		}
		else if (num > 1)
		{
			DoiquaNhuYItemData itemValidate2 = _lastObjFocus.GetComponent<DoiquaNhuYItemDetail>()._item;
			PopupMenuController.staticScript.PopupTradeItem.ShowPopup(itemValidate2.ItemExchange, num, OnTradeItem);
		}
	}

	private void OnTradeItem(int num)
	{
		DoiquaNhuYItemData itemValidate = _lastObjFocus.GetComponent<DoiquaNhuYItemDetail>()._item;
		int num2 = itemValidate.maxTurn - itemValidate.exchangeTurn;
		// The popup's choice is checked again against the remaining turns before the request is
		// sent.
		if (num <= num2 && num > 0)
		{
			TradeItem(num);
		}
	}

	private void TradeItem(int quantity)
	{
		_countTrade = quantity;
		DoiquaNhuYItemData itemValidate = _lastObjFocus.GetComponent<DoiquaNhuYItemDetail>()._item;
		JSONObject jSONObject = new JSONObject();
		// The server identifies the recipe by its list position, as set by GetListItemExchange.
		jSONObject.AddField("index", itemValidate.index);
		jSONObject.AddField("quantity", quantity);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEventDoiquaNhuYTrade, jSONObject.ToString(), OnRequestExchangeItemSuccess));
	}

	public void OnBtnViewRankClick()
	{
	}

	private void OnRequestExchangeItemSuccess(string result)
	{
		DoiquaNhuYItemData itemValidate = _lastObjFocus.GetComponent<DoiquaNhuYItemDetail>()._item;
		RewardScript rewardScript = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(rewardScript);
		PopupMenuController.staticScript.PopupReward.ShowPopup(rewardScript, string.Empty, string.Empty);
		// Costs are removed locally by multiplying each requirement by the trade count. For
		// example, 5 coin over 3 trades records a change of -15. Each currency change is passed
		// with remain set to -1.
		for (int i = 0; i < itemValidate.materials.Count; i++)
		{
			if (itemValidate.materials[i].Equals("coin", StringComparison.OrdinalIgnoreCase))
			{
				CoinChange change = new CoinChange
				{
					change = -itemValidate.quantity[i] * _countTrade,
					remain = -1
				};
				GameManager.playerUser.SetCoinChange(change);
				continue;
			}
			if (itemValidate.materials[i].Equals("silver", StringComparison.OrdinalIgnoreCase))
			{
				SilverChange change2 = new SilverChange
				{
					Change = -itemValidate.quantity[i] * _countTrade,
					Remain = -1L
				};
				GameManager.playerUser.SetSilverChange(change2);
				continue;
			}
			if (itemValidate.materials[i].Equals("nganphieu", StringComparison.OrdinalIgnoreCase))
			{
				NganPhieu_Change change3 = new NganPhieu_Change
				{
					change = -itemValidate.quantity[i] * _countTrade,
					remain = -1
				};
				GameManager.playerUser.SetNganPhieuChange(change3);
				continue;
			}
			GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemValidate.materials[i]), itemValidate.quantity[i] * _countTrade);
		}
		// The row's data object is updated in place, so the Reload calls below show the new turn
		// count.
		itemValidate.exchangeTurn += _countTrade;
		ReloadText();
		List<GameObject> listItemInScroll = ScrollDoiquaNhuY.GetComponent<InfiniteScroll>().listItemInScroll;
		// All active rows are reloaded, because the spent currencies and items also change the
		// holdings shown for other recipes.
		for (int j = 0; j < listItemInScroll.Count; j++)
		{
			if (listItemInScroll[j] != null && listItemInScroll[j].activeSelf)
			{
				listItemInScroll[j].GetComponent<DoiquaNhuYItemDetail>().Reload();
			}
		}
	}

	private void ReloadData()
	{
		ReloadText();
		ScrollDoiquaNhuY.GetComponent<InfiniteScroll>().LoadInfiniteScroll(_data.GetListItemExchange());
	}

	private void ReloadText()
	{
		DateTime timeStartEvent = SuKienManager.StaticScript.GetTimeStartEvent(SuKienManager.EventMenu.DOIQUA_NHUY);
		DateTime timeEndEvent = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.DOIQUA_NHUY);
		LblTimeDetail.GetComponent<UILabel>().text = string.Format("{0}: {1} {2} \n {3}", GameText.EVT_DOIQUA_NHUY_TIMEOPEN, MzConverter.EventTimeToString(timeStartEvent), GameText.EVT_DOIQUA_NHUY_TO, MzConverter.EventTimeToString(timeEndEvent), GameText.EVT_DOIQUA_NHUY_COLLECT_TO_GETREWARD);
	}
}

/*
 * Runs the points-exchange event menu. Opening it fetches the config, stores it in shared game
 * data and lists the recipes. Accept caps trades by MaxCanChange, the number of trades the
 * player's materials cover. The success handler adds the recipe's points per trade to the player's
 * event points, deducts materials and redraws visible rows. The clicked row and the count are kept
 * in _lastObjFocus and _countTrade between the request and its response.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MultiEventManager : MzMenuController
{
	public GameObject LblTitle;

	public GameObject Banner;

	public GameObject LblTimeDetail;

	public GameObject LblCurrentPoint;

	public GameObject ScrollMultiEvent;

	public GameObject _lastObjFocus;

	private int _countTrade;

	private MultiEventData _data = new MultiEventData();

	/// <summary>
	/// Reads and writes the player's event point total directly, so changes made here appear
	/// wherever that field is read.
	/// </summary>
	private int CurrentPoint
	{
		get
		{
			return GameManager.playerUser.player.point_event;
		}
		set
		{
			GameManager.playerUser.player.point_event = value;
		}
	}

	public override void EnableMenu(int subMenu = 0)
	{
		base.EnableMenu(subMenu);
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlEventExchangeItemUpdate, OnRequestGetViewSuccess));
	}

	private void OnRequestGetViewSuccess(string result)
	{
		JSONObject jSONObject = new JSONObject(result, -2, false, false);
		_data = MzConverter.JsonToObject<MultiEventData>(jSONObject.GetField("config").ToString());
		GameManager.gameData.event_exchange = _data;
		ReloadData();
	}

	public void OnBtnHelperClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.EXCHANGE));
	}

	public void OnBtnAcceptRewardClick(GameObject obj)
	{
		_lastObjFocus = obj;
		// With zero affordable trades nothing happens; with one, the trade runs at once; with
		// more, the popup opens capped at that count.
		int maxCanChange = obj.GetComponent<MultiEventItemDetail>()._item.MaxCanChange;
		if (maxCanChange <= 0)
		{
			return;
		}
		if (maxCanChange == 1)
		{
			TradeItem(1);
		}
		if (maxCanChange > 1)
		{
			MultiEventItemData itemValidate = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item;
			PopupMenuController.staticScript.PopupTradeItem.ShowPopup(itemValidate.ItemExchange, maxCanChange, OnTradeItem);
		}
	}

	private void OnTradeItem(int num)
	{
		// The limit is recomputed from current inventory, so the popup's choice is checked against
		// holdings at the moment of confirming.
		int maxCanChange = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item.MaxCanChange;
		if (num <= maxCanChange && num > 0)
		{
			TradeItem(num);
		}
	}

	private void TradeItem(int quantity)
	{
		_countTrade = quantity;
		MultiEventItemData itemValidate = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item;
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("index", itemValidate.index);
		jSONObject.AddField("quantity", quantity);
		// The index sent is the list position set by GetListItemExchange.
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEventExchangeItem, jSONObject.ToString(), OnRequestExchangeItemSuccess));
	}

	public void OnBtnViewRankClick()
	{
		PopupSuKienManager.StaticScript.MultiEventPopup.EnableMenu();
	}

	private void OnRequestExchangeItemSuccess(string result)
	{
		MultiEventItemData itemValidate = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item;
		// Points are added locally; for example, 5 points per trade over 3 trades adds 15.
		CurrentPoint += itemValidate.point * _countTrade;
		RewardScript rewardScript = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(rewardScript);
		PopupMenuController.staticScript.PopupReward.ShowPopup(rewardScript, string.Empty, string.Empty);
		for (int i = 0; i < itemValidate.materials.Count; i++)
		{
			// Each material drops by the required amount times the trade count; for example, 2 per
			// trade over 3 trades uses 6.
			GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemValidate.materials[i]), itemValidate.quantity[i] * _countTrade);
		}
		// ReloadText also refreshes the point label with the new total.
		ReloadText();
		List<GameObject> listItemInScroll = ScrollMultiEvent.GetComponent<InfiniteScroll>().listItemInScroll;
		// All active rows reload, because the shared materials change what other recipes can
		// afford.
		for (int j = 0; j < listItemInScroll.Count; j++)
		{
			if (listItemInScroll[j] != null && listItemInScroll[j].activeSelf)
			{
				listItemInScroll[j].GetComponent<MultiEventItemDetail>().Reload();
			}
		}
	}

	private void ReloadData()
	{
		ReloadText();
		ScrollMultiEvent.GetComponent<InfiniteScroll>().LoadInfiniteScroll(_data.GetListItemExchange());
	}

	private void ReloadText()
	{
		LblCurrentPoint.GetComponent<UILabel>().text = string.Format("{0}: [ffff00]{1}[-]", GameText.EVT_MULTI_EVENT_ACCUMULATE, CurrentPoint);
		DateTime timeStartEvent = SuKienManager.StaticScript.GetTimeStartEvent(SuKienManager.EventMenu.EXCHANGE);
		DateTime timeEndEvent = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.EXCHANGE);
		LblTimeDetail.GetComponent<UILabel>().text = string.Format("{0}: {1} {2} \n {3}", GameText.EVT_MULTI_EVENT_TIMEOPEN, MzConverter.EventTimeToString(timeStartEvent), GameText.EVT_MULTI_EVENT_TO, MzConverter.EventTimeToString(timeEndEvent), GameText.EVT_MULTI_EVENT_COLLEC_TO_GETREWARD);
	}
}

/*
 * Shows the multi-event ranking popup. Opening it shows the parent container, the player's own
 * event points and requests the top ranks. Rank slots are filled in order, and slots past the
 * returned entries get a zero placeholder. A null response or list counts as empty, so every slot
 * is cleared.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMultiEventManager : MonoBehaviour {

	public GameObject CurrentPoint;
	private RankExchange listRank = new RankExchange();
	public List<Transform> ListRankObj;

	public void EnableMenu()
	{
		PopupSuKienManager.StaticScript.EnablePopup();
		gameObject.SetActive(true);
		// Points come from the cached player data at open time, not from the rank response.
		CurrentPoint.GetComponent<UILabel>().text = string.Format("{0}: [ffff00]{1}[-]",GameText.EVT_MULTI_EVENT_ACCUMULATE,GameManager.playerUser.player.point_event);

		// No failure callback is given, so slots keep their previous text on a failed request.
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlEventExchangeRank,OnRequestGetRankSuccess,null));
	}

	void OnRequestGetRankSuccess(string result)
	{
		listRank = MzConverter.JsonToObject<RankExchange>(result);
		if(listRank == null || listRank.tops == null)
		{
			listRank = new RankExchange();
			listRank.tops = new List<RankExchangeData>();
		}
		for(int i = 0 ; i < ListRankObj.Count ; i++)
		{
			if(listRank.tops.Count > i)
			{
				LoadRank(ListRankObj[i],listRank.tops[i]);
			}
		}
		if(listRank.tops.Count < ListRankObj.Count)
		{
			for(int i = listRank.tops.Count ; i < ListRankObj.Count ; i++)
			{
				ClearRank(ListRankObj[i]);
			}
		}
	}

	void LoadRank(Transform group,RankExchangeData value)
	{
		group.Find("LblDetail").GetComponent<UILabel>().text = string.Format(
			"{0} \n {1}: [ffff00]{2}[-]",value.name,
			GameText.EVT_MULTI_EVENT_ALLPOINT,value.point_event
		);
	}

	void ClearRank(Transform group)
	{
		group.Find("LblDetail").GetComponent<UILabel>().text = string.Format(
			"\n {0}: [ffff00]0[-]",
			GameText.EVT_MULTI_EVENT_ALLPOINT
		);
	}

	/// <summary>
	/// The button's name is parsed as an index into reward_top, and names that are not numbers do
	/// nothing.
	/// </summary>
	public void OnBtnViewRankClick(GameObject obj)
	{
		int index = -1;
		if(int.TryParse(obj.name,out index))
		{
			PopupMenuController.staticScript.PopupReward.ShowPopup(GameManager.gameData.event_exchange.reward_top[index]);
		}
	}

	/// <summary>
	/// Hides this popup first, then the shared container.
	/// </summary>
	public void OnBtnClosePopupClick()
	{
		gameObject.SetActive(false);
		PopupSuKienManager.StaticScript.DisablePopup();
	}

	class RankExchange
	{
		public List<RankExchangeData> tops{get;set;}
	}

	class RankExchangeData
	{
		public string name{get;set;}

		public int point_event{get;set;}
	}
}

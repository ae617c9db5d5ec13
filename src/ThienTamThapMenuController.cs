/*
 * Drives the menu for a room-by-room climbing mode. Enabling the menu clears the labels and
 * buttons, fetches view info from the server, and LoadViewIndex renders the current room, score,
 * remaining turns and the reward items of the next room. Button handlers first check local
 * conditions (turns left, coins, buys left). They then either pass the next room to the battle
 * controller or send reset, buy-turn or ranking requests. The success callbacks parse the JSON
 * reply, patch the cached viewInfo and render again, so viewInfo must be loaded before Fight,
 * Reset or Buy can be used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ThienTamThapMenuController : MzMenuController
{	
	#region AnimationMenu
	[SerializeField]
	private UILabel LblCurrentLevel;
	
	[SerializeField]
	private UILabel LblScore;
	
	[SerializeField]
	private UILabel LblInfo;
	
	[SerializeField]
	private UILabel LblTurnRemain;
	
	[SerializeField]
	private UIButton BtnFight;
	
	[SerializeField]
	private UIButton BtnReset;
	
	[SerializeField]
	private UIButton BtnRanking;
	
	[SerializeField]
	private UIButton BtnRankingServer;
	
	[SerializeField]
	private UIButton BtnBuyTurn;
	
	[SerializeField]
	private GameObject Avatar;
	
	[SerializeField]
	private GameObject ItemObject;
	
	[SerializeField]
	private GameObject GroupReward;
	#endregion
	
	/// <summary>
	/// Pool of reward item instances under GroupReward, reused on each render. It grows when a room
	/// shows more items than before and is never shrunk; spare entries are just hidden.
	/// </summary>
	List<GameObject> listReward = new List<GameObject>();

	#region Structure
	
	private enum StatusMenu
	{
		Viewing,
		OnAttack
	}
	
	/// <summary>
	/// Cached server state. max_room counts cleared rooms and also serves as the index of the next
	/// room in tower_config.room. turn is the fights left, turn_buy the purchases left, and
	/// time_pass is formatted with TicksToString.
	/// </summary>
	class ViewInfo
	{
		public int turn;
		public int max_room;
		public int time_pass;
		public int turn_buy;
	}
	
	class BuyTurnResult
	{
		public CoinChange coin_change;
		public int turn;
	}
	
	class ResetTowerResult
	{
		public CoinChange coin_change;
	}
		
	class ThienTamThapRank
	{
		#region properties
        public string pid { get; set; }
        public string name { get; set; }
		public string code { get; set; }
		public string clan { get; set; }
		public int level { get; set; }
		public string server { get; set; }
		public int tower { get; set; }
		public int time { get; set; }
		#endregion
	}
	#endregion
	
    ViewInfo viewInfo;
    /// <summary>
    /// Set to OnAttack when a fight starts and back to Viewing in EndBattle.
    /// </summary>
    StatusMenu statusMenu;

	#region Lifecycle
	public override void InitMenu()
    {
	    #region EventHandle;
        EventDelegate.Set(BtnFight.onClick, OnClickBtnFight);
        EventDelegate.Set(BtnReset.onClick, OnClickBtnReset);
        EventDelegate.Set(BtnRanking.onClick, OnClickBtnRanking);
        EventDelegate.Set(BtnRankingServer.onClick, OnClickBtnRankingServer);
        EventDelegate.Set(BtnBuyTurn.onClick, OnClickBtnBuyTurn);
		#endregion

        // Sorting by index makes list position match max_room, so after 3 rooms are cleared
        // room[3] is the next one by index.
        if (GameManager.gameData.tower_config != null)
        {
            GameManager.gameData.tower_config.room.Sort(
                (x1, x2) => x1.index.CompareTo(x2.index)
            );
        }
        base.InitMenu();
    }
	
    public override void EnableMenu(int subMenu = 0)
    {
        // Clearing before the request hides stale values and keeps Fight, Reset and Buy hidden
        // until a reply has filled viewInfo.
        ClearView();
        base.EnableMenu(subMenu);
		if (GameManager.gameData.tower_config != null)
		{
        	RequestViewIndex();
		}
        else
        {
			HomeMenuController.staticScript.OnClickCloseMenu();
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.NextVersionUpdate);
        }
    }
    public override void DisableMenu()
    {
        base.gameObject.SetActive(false);
    }
	
	private static ThienTamThapMenuController _staticScript;
    public static ThienTamThapMenuController StaticScript
    {
        get
        {
            return _staticScript;
        }
    }
	
    void Awake()
    {
        // The last instance to wake becomes the one reachable through StaticScript.
        _staticScript = this;
    }
	#endregion
	
    void ClearView()
    {
        LblCurrentLevel.text = string.Empty;
        LblScore.text = string.Empty;
        LblTurnRemain.text = string.Empty;
		BtnBuyTurn.gameObject.SetActive(false);
		BtnFight.gameObject.SetActive(false);
		BtnReset.gameObject.SetActive(false);
    }

    void LoadViewIndex()
    {
        // A max_room beyond the room list closes the menu and logs the problem.
        if (viewInfo.max_room > GameManager.gameData.tower_config.room.Count)
        {
			HomeMenuController.staticScript.OnClickCloseMenu();
            DebugManager.staticScript.DebugLog("viewInfo.max_room: out of range");
        }

        // Tang Thap
        LblCurrentLevel.text = string.Format(GameText.TTT_CurrentLevel,
                Mathf.Clamp(viewInfo.max_room + 1, 0, GameManager.gameData.tower_config.CountRoom),
                GameManager.gameData.tower_config.CountRoom);
        LblScore.text = string.Format(GameText.TTT_Score, viewInfo.max_room, MzConverter.TicksToString(viewInfo.time_pass));
        LblTurnRemain.text = string.Format(GameText.TTT_TurnRemain, Common.StrColorCode(viewInfo.turn.ToString(), "00ff00"));
		// Buy appears only at zero or fewer turns. Fight and Reset are shown on opposite sides of
		// the same test, so exactly one of them is visible.
		BtnBuyTurn.gameObject.SetActive(viewInfo.turn <= 0);
        BtnFight.gameObject.SetActive(viewInfo.max_room < GameManager.gameData.tower_config.CountRoom);
        BtnReset.gameObject.SetActive(viewInfo.max_room >= GameManager.gameData.tower_config.CountRoom);
        
        // The reward shown belongs to room[max_room], the room still to fight. The group is hidden
        // once every room is cleared, since that index would be past the last room.
        if (viewInfo.max_room >= GameManager.gameData.tower_config.CountRoom)
        {
			GroupReward.SetActive(false);
        }
        else if (GameManager.gameData.tower_config.room[viewInfo.max_room].reward != null)
        {
			RewardScript reward = GameManager.gameData.tower_config.room[viewInfo.max_room].reward;
			GroupReward.SetActive(true);
			
			// Hiding every pooled item first keeps extras from a room with more rewards out of
			// view.
			for (int i = 0; i < listReward.Count; i++)
			{
				listReward[i].SetActive(false);
			}
			
			for (int i = 0; i < reward.listItemShow.Count; i++)
			{
				if (i < listReward.Count)
				{
					listReward[i].GetComponent<ItemObjectScript>().LoadItem(reward.listItemShow[i], true);
					listReward[i].SetActive(true);
				}
				else 
				{
					// New items are parented under GroupReward at unit scale so the grid lays them
					// out like pooled ones.
					GameObject obj = (GameObject)Instantiate(ItemObject);
					obj.transform.parent = GroupReward.transform;
					obj.transform.localScale = new Vector3(1, 1, 1);
					obj.GetComponent<ItemObjectScript>().LoadItem(reward.listItemShow[i], true);
					obj.SetActive(true);
					listReward.Add(obj);
				}
			}
			
			// The grid is laid out again after items are turned on or off.
			GroupReward.GetComponent<UIGrid>().Reposition();
        }
        else
        {
			GroupReward.SetActive(false);
        }
    }

    /// <summary>
    /// A win reloads the whole menu through EnableMenu and returns before the HUD call. A loss only
    /// refreshes the view info. If the menu is inactive, only the HUD is restored.
    /// </summary>
    public void EndBattle(bool winTower)
    {
        statusMenu = StatusMenu.Viewing;
        if (this.gameObject.activeSelf)
        {            
            if (winTower)
            {
                EnableMenu();
                return;
            }
            else
            {
                RequestViewIndex();
            }
        }
        HudController.staticScript.SetHudCommon(true);
    }

    void RequestViewIndex()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapView,
            RequestViewIndexSuccess));
    }
    void RequestViewIndexSuccess(string result)
    {
        viewInfo = MzConverter.JsonToObject<ViewInfo>(result);
        LoadViewIndex();
    }

    /// <summary>
    /// No request is sent here. One turn is taken locally and room[max_room] goes to the battle
    /// controller. Callers reach this only when turn &gt; 0, and Fight shows only while max_room
    /// &lt; CountRoom.
    /// </summary>
    void RequestJoinFight()
    {
        statusMenu = StatusMenu.OnAttack;
		
        viewInfo.turn--; // giả lập turn
		
        BattleThienTamThapController.StaticScript.ShowBattleThienTamThap(GameManager.gameData.tower_config.room[viewInfo.max_room]);
    }
	
    void RequestJoinFightSuccess(string result)
    {
		
    }

    void RequestViewBattle()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapBattle,
            RequestViewBattleSuccess));
    }
	
    void RequestViewBattleSuccess(string result)
    {
		
    }

    void RequestResetThap()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapReset,
            RequestResetThapSuccess));
    }
    /// <summary>
    /// After a reset reply, progress and time are zeroed locally, the coin change from the reply is
    /// applied, and the view is rendered again, which brings Fight back and hides Reset.
    /// </summary>
    void RequestResetThapSuccess(string result)
    {
        ResetTowerResult resetResult = MzConverter.JsonToObject<ResetTowerResult>(result);

        viewInfo.max_room = 0; // giả lập đặt về 0
        viewInfo.time_pass = 0; // giả lập đặt về 0
        GameManager.currentUser.SetCoinChange(resetResult.coin_change);

        LoadViewIndex();
    }

    void RequestBuyTurn()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapBuyTurn,
            RequestBuyTurnSuccess));
    }

    /// <summary>
    /// The number of turns bought comes from the reply and is added to turn. One buy is taken from
    /// turn_buy, so after turn_buy reaches zero further buys are refused in OnClickBtnBuyTurn.
    /// </summary>
    void RequestBuyTurnSuccess(string result)
    {
        BuyTurnResult buyRequest = MzConverter.JsonToObject<BuyTurnResult>(result);

        viewInfo.turn_buy--; // giả lập giảm turn_buy
        viewInfo.turn += buyRequest.turn; // giả lập turn mua sắm
        GameManager.currentUser.SetCoinChange(buyRequest.coin_change);

        LoadViewIndex();
    }

    void RequestRanking()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapRanking,
           RequestRankingSuccess));
    }
    /// <summary>
    /// Ranks come from list order in the reply's "tops" array, so the first entry gets rank 1. Each
    /// entry's description reuses the score format with its tower count and time.
    /// </summary>
    void RequestRankingSuccess(string result)
    {
		JSONObject jsonObject = new JSONObject(result, -2, false, false);
        List<ThienTamThapRank> dataList = MzConverter.JsonToObject<List<ThienTamThapRank>>(jsonObject.GetField("tops").ToString());
		
		List<SingleRankingDetailScript> dataShow = new List<SingleRankingDetailScript>();
		
		for (int i = 0; i < dataList.Count; i++)
		{
			SingleRankingDetailScript singleRankingDetail = new SingleRankingDetailScript();
			singleRankingDetail.rank = i + 1;
			singleRankingDetail.id = dataList[i].pid;
			singleRankingDetail.name = dataList[i].name;
			singleRankingDetail.code = dataList[i].code;
			singleRankingDetail.clan = dataList[i].clan;
			singleRankingDetail.level = dataList[i].level;
			singleRankingDetail.description = string.Format(GameText.TTT_Score, dataList[i].tower, MzConverter.TicksToString(dataList[i].time));
			dataShow.Add(singleRankingDetail);
		}
		
		PopupMenuController.staticScript.PopupSingleRanking.ShowPopup(dataShow);
    }
    /// <summary>
    /// The server ranking reply is handled by the same callback as the normal ranking.
    /// </summary>
    void RequestRankingServer()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapRankingServer,
           RequestRankingSuccess));
    }
    void RequestRankingServerSuccess(string result)
    {

    }

    #region Handle Event
    void OnClickBtnRanking()
    {
        RequestRanking();
    }
    void OnClickBtnRankingServer()
    {
        RequestRankingServer();
    }
    void OnClickBtnFight()
    {
        // Without turns a message is shown and no fight starts.
        if (viewInfo.turn > 0)
            RequestJoinFight();
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.TTT_OutOfTurn);
        }
    }
    void OnClickBtnReset()
    {
        // Only when the coin check passes is the confirm dialog shown, with RequestResetThap
        // passed as its callback and the reset price in the message.
        if (HomeMenuController.staticScript.CheckingEnoughCoin(GameManager.gameData.tower_config.price_reset))
        {
            string message = string.Format(GameText.TTT_ResetTowerMessage, GameManager.gameData.tower_config.price_reset);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(message, RequestResetThap);
        }
    }
    void OnClickBtnBuyTurn()
    {
        // A purchase needs buys left and then enough coins. The confirm message shows the price
        // and the buys remaining, and RequestBuyTurn is passed as its callback.
        if (viewInfo.turn_buy > 0)
        {
            if (HomeMenuController.staticScript.CheckingEnoughCoin(GameManager.gameData.tower_config.price_buy_turn))
            {
                string message = string.Format(GameText.TTT_BuyTurnMessage, GameManager.gameData.tower_config.price_buy_turn, viewInfo.turn_buy);
                SystemManager.staticScript.ConfirmMessage.ShowMessage(message, RequestBuyTurn);
            }
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.TTT_OutOfBuyTurn);
        }
    }
    #endregion

    static Comparison<ThienTamThapRoom> roomComparison;
}

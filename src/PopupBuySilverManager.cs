/*
 * Popup for buying silver with coin, where a number of turns are free and each paid turn costs
 * more than the last. ShowPopup makes it visible and fetches the milestones already claimed.
 * ReloadData then recomputes price, silver and remaining turns from player and game data and
 * rebuilds the milestone bar. A purchase posts the new turn total; the reply's reward is applied
 * and the local turn counter is advanced before the view reloads. Claiming a milestone posts its
 * id and records it as received.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupBuySilverManager : MonoBehaviour {
	public static PopupBuySilverManager StaticScript;

	public GameObject LblDetail;
	public GameObject LblSilverBuy;
	public GameObject LblKnbNeed;
	public GameObject LblTurnBuy;
	public GameObject BtnBuyAll;
	public GameObject BtnBuy1;
	public GameObject LblFreeDetail;
	public GameObject LblTotalPoint;
	public GameObject ProgressBar;
	public Transform PrefapReward;
	public Transform GridListItem;
	public GameObject bgProgressBar;

	private List<Transform> listPrefapReward = new List<Transform>();
	private int turnBuy;
	/// <summary>
	/// Id of the milestone claim in flight, added to the claimed list when the reply comes.
	/// </summary>
	private string rewardBonusSend = string.Empty;
	/// <summary>
	/// Holds the claimed milestone ids and the points shown on the bar; it is replaced whenever
	/// server info arrives.
	/// </summary>
	private DailyQuestResultFirst _result = new DailyQuestResultFirst();

	// Use this for initialization
	void Awake () {
		StaticScript = this;
	}

	#region Data
	int baseSilver{
		get { return GameManager.gameData.base_order_chieutai[0]; }
	}
	int baseCoin{
		get { return GameManager.gameData.base_order_chieutai[1]; }
	}
	int basePercent{
		get { return GameManager.gameData.base_percent_chieutai; }
	}
	/// <summary>
	/// Price of the next turn: free while the turns used are below the free count, then rising by
	/// baseCoin each turn. With 2 free turns, 3 used and baseCoin 10: (3-2+1)*10 = 20.
	/// </summary>
	int CoinNeed{
		get { 
			if (GameManager.playerUser.player.turn_chieutai < GameManager.gameData.turn_free_chieutai)
				return 0;
			
			int coinNeedInTurn = GameManager.playerUser.player.turn_chieutai - GameManager.gameData.turn_free_chieutai;
			return (coinNeedInTurn+1)*baseCoin;
		}
	}
	/// <summary>
	/// Turns still buyable, clamped at zero when the counter exceeds the cap.
	/// </summary>
	int turnFree{
		get{ 
			int turn = maxTurn - currentTurn;
			return turn <= 0 ? 0 : turn;
		}
	}

	int maxTurn{
		get{ 
			var vip = GameManager.gameData.vips.Find(x=>x.vip == GameManager.playerUser.player.vip);
			return vip.max_turn_chieutai;
		}
	}

    int currentTurn
    {
        get
        {
            return GameManager.playerUser.player.turn_chieutai;
        }
    }
    int pointBonus
    {
        get
        {
            return GameManager.gameData.point_each_buy_silver;
        }
    }
    #endregion

    #region ShowPopup

    public void ShowPopup()
	{
		this.gameObject.SetActive(true);		
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlBuySilverInfo,OnGetDataSuccess));
	}
	private void OnGetDataSuccess(string result)
	{
		var _result = MzConverter.JsonToObject<InfoResultBuySilver>(result);
		// Only the claimed list is taken from the server; the points are filled in by ReloadData.
		this._result = new DailyQuestResultFirst(){bonus_reward_received = _result.list_milestone_received};

		ReloadData();
	}
    public class InfoResultBuySilver
    {
        public List<string> list_milestone_received { get; set; }

    }
    void ReloadData()
    {
        _result.user_active_point = currentTurn * pointBonus;

        var vip = GameManager.gameData.vips.Find(x => x.vip == GameManager.playerUser.player.vip);
        LblDetail.GetComponent<UILabel>().text = string.Format(GameText.TextBuySilver, GameManager.playerUser.player.vip, vip.max_turn_chieutai);
        int silver= 0;
        int KNB = 0;
        BtnBuy1.GetComponent<UIButton>().isEnabled = turnFree > 0;
        BtnBuyAll.GetComponent<UIButton>().isEnabled = turnFree > 0;
        if (turnFree > 0)
        {
            silver = GetSilverInTurn(currentTurn + 1);
            KNB = CoinNeed;
        }

        LblSilverBuy.GetComponent<UILabel>().text = Common.ConverSilverToString(silver);
        LblKnbNeed.GetComponent<UILabel>().text ="[ffff00]"+GameText.LBL_PRICE+": "+KNB + " "+GameText.EVT_NTL_KNB;
        LblTurnBuy.GetComponent<UILabel>().text = GameText.MENUPOPUP_BALANCE_TURN + ": " + turnFree;

        LblFreeDetail.GetComponent<UILabel>().text = GameText.MENUPU_TURN_PER_DAY + " " + GameManager.gameData.turn_free_chieutai +" "+GameText.MENUPU_TURNBUY_SILVER+" [ffff00]+ " + pointBonus + " " + GameText.EVT_MULTI_EVENT_POINT;
        ReloadInfoGroupProgressBar();
    }
    void ReloadInfoGroupProgressBar() {
        LblTotalPoint.GetComponent<UILabel>().text = _result.user_active_point.ToString();
        foreach (var v in listPrefapReward)
            v.gameObject.SetActive(false);

        var list = _result.CreateQuestRewardBonus(GameManager.gameData.milestone_buy_silver,DailyQuestRewardBonusDetail.TypeParent.BuySilver);

        // Milestones are placed along the bar by their value relative to the largest milestone,
        // which also scales the progress value.
        int heightProgressBar = this.bgProgressBar.GetComponent<UISprite>().height;
        float maxPoint = 0;
        for (int i = 0; i < GameManager.gameData.milestone_buy_silver.Count; i++) {
            if (GameManager.gameData.milestone_buy_silver[i].milestone > maxPoint)
                maxPoint = GameManager.gameData.milestone_buy_silver[i].milestone;		
        }

        float off = 0;
        for(int i =0;i<list.Count;i++){
            Transform prefap = GetPrefapReward();
            // Markers are nudged 12 units up at the bottom, not at all at the middle, and 12 down
            // at the top. With height 200 and a largest milestone of 100, a milestone of 100 sits
            // at 200-12 = 188.
            float posY = heightProgressBar*list[i].milestone/maxPoint;
            if (posY < heightProgressBar / 2f)
                off = 12 - 12 * (posY/ heightProgressBar / 2);
            else
                off =  -12 *((posY- heightProgressBar / 2f)/ (heightProgressBar/2f));
            prefap.localPosition = new Vector3(0,posY+off,0);
            // Even entries open to the right and odd ones to the left.
            prefap.GetComponent<DailyQuestItemRewardDetail>().Direc = i % 2 == 0 ? DailyQuestItemRewardDetail.Direction.Right : DailyQuestItemRewardDetail.Direction.Left;
            prefap.GetComponent<DailyQuestItemRewardDetail>().LoadReward(list[i]);
            prefap.gameObject.SetActive(true);
        }

        ProgressBar.GetComponent<UIProgressBar>().value = _result.user_active_point / maxPoint;
    }
	public void DisablePopup()
	{
		this.gameObject.SetActive(false);
		// Closing passes the remaining buyable turns to the SILVER_BUY notification.
		NotificationController.staticScript.SetNotif(VLNotificationType.SILVER_BUY,turnFree);
	}
	/// <summary>
	/// Sums the price of every remaining paid turn and skips any free turns not yet used. With 2
	/// free turns, a cap of 5, 3 used and baseCoin 10, the remaining turns cost 20 and 30, so 50 is
	/// shown for confirmation.
	/// </summary>
	public void OnBtnBuyAllClick()
	{
		int coinSpent = 0;
		int temp = currentTurn - GameManager.gameData.turn_free_chieutai;
		int maxtemp = maxTurn - GameManager.gameData.turn_free_chieutai;

		temp = temp>=0?temp:0;

		for (int i = temp; i < maxtemp; i++) {
			coinSpent += (i+1)*baseCoin;
		}

		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPOPUP_NEED2+" [ffff00] " + 
			coinSpent + " "+GameText.EVT_NTL_KNB+"[-] "+GameText.MENUPU_FOR_USE, OnBtnYesClick);
	}
	void OnBtnYesClick(){
		BuySilver(maxTurn-currentTurn);
	}
	public void OnBtnBuy1Click()
	{
		BuySilver(1);
	}
	private void BuySilver(int total){
		// Characters below level 10 get a message, and no request is sent.
		if (GameManager.playerUser.mainChar.level < 10) {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_LEVEL_REQUIRE);
			return;
		}
		var value = new JSONObject ();
		// The server receives the target turn total, not the number of turns bought.
		value.AddField ("amount_turn", GameManager.currentUser.player.turn_chieutai + total);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBuySilver,value.ToString(),OnRequestBuySuccess));
		// Kept for the reply handler, which adds it to the local turn counter; only the latest
		// purchase's count is held.
		turnBuy = total;
	}
	private void OnRequestBuySuccess(string result)
	{
		var reward = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(reward);
		// The local counter is advanced here so turnFree, the price and the points update without
		// a refetch.
		GameManager.playerUser.player.turn_chieutai += turnBuy;
		List<string> listReward = new List<string>();
		if (reward.silver_change != null)
		{
			// Gains show in green with a plus sign and losses in red with their own minus sign; a
			// zero change adds no line.
			if(reward.silver_change.Change>0)
			{
				listReward.Add(GameText.LBL_REWARDSILVER+": [00ff00]+"+reward.silver_change.Change);
			}
			if(reward.silver_change.Change<0)
			{
				listReward.Add(GameText.LBL_REWARDSILVER+": [ff0000]"+reward.silver_change.Change);
			}
		}

		if (reward.coin_change != null)
		{
			if(reward.coin_change.change>0)
			{
				listReward.Add(GameText.EVT_NTL_KNB+": [00ff00]+"+reward.coin_change.change);
			}
			if(reward.coin_change.change<0)
			{
				listReward.Add(GameText.EVT_NTL_KNB+": [ff0000]"+reward.coin_change.change);
			}
		}
		SystemManager.staticScript.DialogMessage.ShowMessage(listReward, true);
		ReloadData();
	}
	#endregion

	/// <summary>
	/// Silver grows with character level and turn number. At level 12, with baseSilver 1000, turn 1
	/// and 10 percent: 1000 + ceil(2*1000*1*0.1) = 1200.
	/// </summary>
	int GetSilverInTurn(int num){
		return baseSilver + Mathf.CeilToInt((GameManager.playerUser.mainChar.level / 6f) * baseSilver * num*(basePercent / 100f));
	}

	Transform GetPrefapReward(){
		// Reuses any hidden marker before creating a new one; ReloadInfoGroupProgressBar hides
		// them all first.
		var obj = listPrefapReward.Find(x=>x.gameObject.activeSelf == false);
		if (obj != null)
			return obj;

		Transform prefapReward = Instantiate(PrefapReward) as Transform;
		prefapReward.transform.parent = GridListItem;
		// Assigning parent keeps the world scale, so the local scale is reset to 1.
		prefapReward.localScale = new Vector3 (1, 1, 1);  

		listPrefapReward.Add (prefapReward);

		return prefapReward;
	}

	public void GetRewardBonus(string id)
	{
		rewardBonusSend = id;
		var value = new JSONObject ();
		value.AddField ("id", id);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBuySilverGetRewardBonus,value.ToString(),OnGetRewardBonusSuccess));
	}
	private void OnGetRewardBonusSuccess(string result)
	{
		var reward = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(reward);	
		PopupMenuController.staticScript.PopupReward.ShowPopup(reward,string.Empty,string.Empty);
		// Adding the id lets the rebuilt milestone list see this reward as received.
		_result.bonus_reward_received.Add (rewardBonusSend);

		ReloadData ();
	}
}

/*
 * Drives the PvP menu in two modes, Normal and Server, which share one screen, one set of rival
 * slots and one PvpData snapshot. Opening the menu or switching tabs sets pvpMode, and LoadPvpMenu
 * asks the server for the join data of that mode. LoadPvpSucceed stores the reply in pvpData, and
 * RefreshPvpInfo then fills the rival slots, the player panel and the turn buttons from it. Later
 * actions such as refresh, buying turns, fighting and the history and ranking popups all read
 * pvpData and branch on pvpMode, so they assume a join reply has already arrived. The data classes
 * at the end match the JSON replies.
 */
using UnityEngine;
using System.Collections.Generic;


public class PvpMenuController : MzMenuController
{
    /// <summary>
    /// The numeric values double as the subMenu argument of EnableMenu: 0 opens Normal and 1 opens
    /// Server.
    /// </summary>
    public enum PvpMode
    {
        Normal,
        Server
    };
    /// <summary>
    /// Selects the request URLs, the opponent ordering and the labels used by every later call
    /// until the next tab switch.
    /// </summary>
    PvpMode pvpMode = PvpMode.Normal;
    
    /// <summary>
    /// Set in Awake so other scripts can reach the single menu instance.
    /// </summary>
    public static PvpMenuController StaticScript;
    public GameObject PvpView;
    /// <summary>
    /// Fixed rival slots, each carrying a PvpPlayerObject; slots beyond the number of opponents are
    /// hidden.
    /// </summary>
    public List<GameObject> listPlayer;
    public GameObject LblRank;
    public GameObject LblName;
    public GameObject Avatar;
    public UILabel LblPoint;
    public UILabel LblDesPoint;
    public UILabel LblHint;
    public GameObject LblTurnRemain;
    public GameObject BtnHistory;
    public GameObject BtnRanking;
    public GameObject BtnExchange;
    public GameObject BtnRefresh;
    public GameObject BtnBuyTurn;
    private PvpData pvpData;
    private GameObject enemyAtk;
    private PvpMode2 modeDisplay;

    void Awake()
    {
        StaticScript = this;
    }
    void Start()
    {
        LblDesPoint.text = GameText.LBL_REWARDPVP;
        EventDelegate.Set(this.BtnHistory.GetComponent<UIButton>().onClick, this.OnClickBtnHistory);
        EventDelegate.Set(this.BtnRanking.GetComponent<UIButton>().onClick, this.OnClickBtnRaking);
    }

    /// <summary>
    /// Any subMenu value other than 1 falls through to Normal mode. The view is hidden until the
    /// new join reply arrives, so stale data from the other mode never shows.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {		
        base.EnableMenu(0);
	    PvpView.SetActive(false);
        if ((PvpMode)subMenu == PvpMode.Server)
            OnClickTabPvp();
        else
            OnClickTabNormal();
    }

    /// <summary>
    /// Reloads the current mode without touching the tabs or the Exchange button binding.
    /// </summary>
    public override void ReopenMenu()
    {
        base.EnableMenu(0);
        PvpView.SetActive(false);
        LoadPvpMenu();
    }

    /// <summary>
    /// Assigning pvpMode must come before LoadPvpMenu, because the request URL and the later
    /// RefreshPvpInfo both read it.
    /// </summary>
    void SwitchMode(PvpMode mode)
    {
        pvpMode = mode;
        LblHint.gameObject.SetActive(mode == PvpMode.Normal);
        LblMenuTitle.text = mode == PvpMode.Normal ? GameText.Title_Pvp : GameText.Title_PvpServer;
        LoadPvpMenu();
    }
    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    /// <summary>
    /// Shared success callback for join and Normal refresh, so both replace the whole snapshot and
    /// only then reveal the view.
    /// </summary>
    private void LoadPvpSucceed(string result)
    {
        pvpData = MzConverter.JsonToObject<PvpData>(result);
        RefreshPvpInfo();
        PvpView.SetActive(true);
    }

    /// <summary>
    /// Normal mode sorts pvpData.opponents in place by ascending rank and shows them all in slot
    /// order. Server mode passes the opponents and 3 to MzUtilities.RandomList and sorts that
    /// result by chaos point, highest first. Each slot i is filled from entry i while the list has
    /// one, and is hidden otherwise.
    /// </summary>
    void RefreshPvpInfo()
    {
        List<Rival> listTmp = new List<Rival>();
        System.Comparison<Rival> compareRivalByRank = new System.Comparison<Rival>(CompareRivalByRank);
        System.Comparison<Rival> compareRivalByChaoPoint = new System.Comparison<Rival>(CompareRivalByChaoPoint);
        if (pvpMode == PvpMode.Normal)
        {
            pvpData.opponents.Sort(compareRivalByRank);
            listTmp = pvpData.opponents;
        }
        else
        {
            listTmp = MzUtilities.RandomList<Rival>(pvpData.opponents, 3);
            listTmp.Sort(compareRivalByChaoPoint);
        }
        for (int i = 0; i < listPlayer.Count; i++)
        {
            
            if (listTmp != null && listTmp.Count > i)
            {
                listPlayer[i].SetActive(true);
                listPlayer[i].GetComponent<PvpPlayerObject>().LoadRival(listTmp[i], pvpMode);
            }
            else
            {
                listPlayer[i].SetActive(false);
            }
        }

        // The player panel is rebuilt from GameManager.playerUser, not from the reply, so it shows
        // the player's current character and currency.
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(GameManager.playerUser.mainChar.characterData.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = GameManager.playerUser.mainChar.level.ToString();
        LblRank.GetComponent<UILabel>().text = pvpData.rank.ToString();
        // The currency label differs by mode: credit from the player record in Normal, chaos_point
        // from the reply in Server.
        if (pvpMode == PvpMode.Normal)
        {
            LblDesPoint.text = GameText.LBL_REWARDPVP;
            LblPoint.text = GameManager.playerUser.player.credit.ToString();
        }
        else if (pvpMode == PvpMode.Server)
        {
            LblDesPoint.text = GameText.LBL_REWARDPVPSERVER;
            LblPoint.text = pvpData.chaos_point.ToString();
        }
        string name = GameManager.playerUser.player.name + "\n";
        name += GameText.METAPOWER + ": [D7801A]" + GameManager.playerUser.mainChar.numMetaPower;
        LblName.GetComponent<UILabel>().text = name;
        // A turn count of zero or below is shown as a red 0. The buy button appears only at
        // exactly 0 and the refresh button only above 0, so a negative count shows neither.
        LblTurnRemain.GetComponent<UILabel>().text = GameText.Pvp_TurnRemain + (pvpData.turn_remain <= 0 ? "[ff0000] 0[-]" : "[00ff00] " + pvpData.turn_remain + "[-]");
        BtnBuyTurn.SetActive(pvpData.turn_remain == 0);
        BtnRefresh.SetActive(pvpData.turn_remain > 0);
    }

    int CompareRivalByRank(Rival r1, Rival r2)
    {
        return r1.rank.CompareTo(r2.rank);
    }

    /// <summary>
    /// Negates the comparison to sort in descending order: for chaos points 10 and 20,
    /// 10.CompareTo(20) is -1, negated to 1, so the rival with 20 comes first.
    /// </summary>
    int CompareRivalByChaoPoint(Rival r1, Rival r2)
    {
        return -r1.chaos_point.CompareTo(r2.chaos_point);
    }
	private void LoadPvpMenu()
	{		
        if (pvpMode == PvpMode.Normal)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpJoin, LoadPvpSucceed));
        }
        else if (pvpMode == PvpMode.Server)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpSvJoin, LoadPvpSucceed));
        }
    }

    /// <summary>
    /// Normal mode asks the server for a new opponent list. Server mode sends no request and only
    /// reruns RefreshPvpInfo on the data it already holds.
    /// </summary>
    public void OnClickBtnRefresh()
    {
        if (pvpMode == PvpMode.Normal)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpRefresh, LoadPvpSucceed));
        }
        else if (pvpMode == PvpMode.Server)
        {
            RefreshPvpInfo();
        }
    }
    public void OnClickBtnBuyturn()
    {
        if (pvpMode == PvpMode.Normal)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.Pvp_ConfirmPvpBuyTurn, 5, GameManager.gameData.prices.turn_fighting), BuyTurnPvp);
        }
        else if (pvpMode == PvpMode.Server)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.Pvp_ConfirmPvpBuyTurn, 5, GameManager.gameData.prices.turn_fighting), BuyTurnPvp);
        }
    }
    /// <summary>
    /// Runs as the confirm callback once the player accepts the price shown in the dialog.
    /// </summary>
    void BuyTurnPvp()
    {
        //Then buy
        if (pvpMode == PvpMode.Normal)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpBuyTurn, OnBuySuccess));
        }
        else if (pvpMode == PvpMode.Server)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpSvBuyTurn, OnBuySuccess));
        }
    }
    /// <summary>
    /// Only turn_remain is copied into the stored snapshot. Rank and opponents keep their old
    /// values, and the coin change is applied when the reply carries one.
    /// </summary>
    void OnBuySuccess(string result)
    {
        PvpBuyTurn response = MzConverter.JsonToObject<PvpBuyTurn>(result);
        if (response.coin_change != null)
            GameManager.playerUser.SetCoinChange(response.coin_change);
        pvpData.turn_remain = response.turn_remain;
        RefreshPvpInfo();
    }

    /// <summary>
    /// Checks run in order: there must be turns left, the rival must not be the player, and in
    /// Normal mode the rival's rank number must be lower than the player's. For example, at rank 30
    /// a rival of rank 25 can be fought, but ranks 30 or 40 are refused. Server mode skips the rank
    /// check.
    /// </summary>
    public void OnClickBtnFight(GameObject sender)
    {
        if (pvpData.turn_remain <= 0)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.Pvp_OutOfTurn);
            return;
        }
        if (sender.GetComponent<PvpPlayerObject>().rival.id.Equals(GameManager.playerUser.player.id))
        {
            return;
        }

        if (pvpData.rank <= sender.GetComponent<PvpPlayerObject>().rival.rank && pvpMode == PvpMode.Normal)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.Pvp_CantFightWeaker);
            return;
        }

        // Remembers the clicked slot so later callbacks can read the rival's name.
        enemyAtk = sender;
        JSONObject obj = new JSONObject();
        obj.AddField("player_id", sender.GetComponent<PvpPlayerObject>().rival.id);
        obj.AddField("combat_mode", CombatMode.FIGHTING.ToString());
        string param = obj.ToString();
        if (pvpMode == PvpMode.Normal)
        {
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPvpFight, param, RequestPvpFightSucceed));
        }
        else if (pvpMode == PvpMode.Server)
        {
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPvpSvFight, param, RequestPvpFightSucceed));
        }

    }

    void RequestPvpFightMode2Succeed(string result)
    {
        PvpMode2 pvpMode2 = MzConverter.JsonToObject<PvpMode2>(result);
        pvpMode2.whoami.userScript.MarkEquippedItem();
        pvpMode2.opponent.userScript.MarkEquippedItem();
        BattleSimulator.StaticScript.LoadBattle(pvpMode2.whoami.userScript, pvpMode2.opponent.userScript, CombatMode.FIGHTING);
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_VersusWith, enemyAtk.GetComponent<PvpPlayerObject>().rival.name));
        HomeMenuController.staticScript.OnClickCloseMenu();
        HudController.staticScript.SwitchToBattleView(true);
        modeDisplay = pvpMode2;
    }

    /// <summary>
    /// A win is decided only by matching the winner id against the player's id.
    /// </summary>
    void OnCbFinish(string winner, float time)
    {
        bool win = winner.Equals(GameManager.playerUser.player.id);
        DebugManager.staticScript.DebugLog(win ? "Win.... " : "Lose....");
    }

    void OnCbStart(List<BattleCharacterObject> listCharObj)
    {

    }

    /// <summary>
    /// rankChange is the old rank minus the rank in the fight reply. Going from 50 to 42 gives 8,
    /// so a positive value means a move toward rank 1.
    /// </summary>
    private void RequestPvpFightSucceed(string result)
    {
        BattlePvpScript pvpFightScript = MzConverter.JsonToObject<BattlePvpScript>(result);
        int rankChange = pvpData.rank - pvpFightScript.rank;
        BattlePvpController.StaticScript.ShowBattlePvp(pvpFightScript.battle, rankChange, "Hoa Sơn", null);
        HomeMenuController.staticScript.OnClickCloseMenu();
        HomeMenuController.staticScript.OnClickCloseMenu();
        HudController.staticScript.OnClickBtnBattleHome();
    }



    public void OnClickBtnHelper()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.HOASON));
    }
    public void OnClickBtnExchange()
    {
        HomeMenuController.staticScript.OpenShopSubMenu(ShopMenu.PvpShop);
    }
    public void OnClickBtnHistory()
    {
        
        PopupMenuController.staticScript.PopupPvpHistory.ShowPopup(pvpData.logs);
    }
    public void OnClickBtnRaking()
    {
        if (pvpMode == PvpMode.Normal)
        {
            PopupMenuController.staticScript.PopupRanking.ShowPopup();
        }
        else
        {
            PopupMenuController.staticScript.PopupRanking.ShowPopupPvpServer();
        }
    }

    public GameObject TabNormal;
    public GameObject TabServer;
    /// <summary>
    /// Each tab rebinds the shared Exchange button: Normal opens the PvP shop, and Server opens the
    /// server reward popup.
    /// </summary>
    public void OnClickTabNormal()
    {
        TabNormal.GetComponent<UIToggle>().Set(true);
        SwitchMode(PvpMode.Normal);
        EventDelegate.Set(this.BtnExchange.GetComponent<UIButton>().onClick, this.OnClickBtnExchange);
    }
    public void OnClickTabPvp()
    {
        TabServer.GetComponent<UIToggle>().Set(true);
        SwitchMode(PvpMode.Server);
        EventDelegate.Set(this.BtnExchange.GetComponent<UIButton>().onClick, this.OnClickPvpServerReward);
    }
    public GameObject PopupReward;
    class PvpServerRewardData
    {
        public List<RewardScript> rewards;
    };
    /// <summary>
    /// Caches the server reward list after the first successful request. Later clicks reopen the
    /// popup without a new request, since nothing shown here resets it.
    /// </summary>
    PvpServerRewardData pvpServerReward;

    public void OnClickPvpServerReward()
    {
        if (pvpServerReward == null)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpSvReward, GetPvpServerRewardSuccess));
        }
        else
        {
            PopupReward.SetActive(true);
        }
    }
    public void OnClickBtnClosePopupReward()
    {
        PopupReward.SetActive(false);
    }
    void GetPvpServerRewardSuccess(string result)
    {
        pvpServerReward = MzConverter.JsonToObject<PvpServerRewardData>(result);
        PopupReward.SetActive(true);
    }

    /// <summary>
    /// The clicked object's name is parsed as the index into the cached reward list, so the reward
    /// buttons must be named 0, 1, 2 and so on to match the list order.
    /// </summary>
    public void OnClickBtnRewardPvp(GameObject obj){
        int index = MzConverter.SafeConvertStringToInt(obj.name);
        PopupMenuController.staticScript.PopupReward.ShowPopup(pvpServerReward.rewards[index], string.Empty, string.Empty);
    }
}
/// <summary>
/// Reply of the join and refresh requests. rank, turn_remain and chaos_point belong to the player,
/// and opponents and logs fill the slots and the history popup.
/// </summary>
public class PvpData
{
    public int rank { get; set; }
    public List<Rival> opponents { get; set; }
    public List<PvpHistory> logs { get; set; }
    public string next_turn { get; set; }
    public int turn_remain { get; set; }
    public int chaos_point{get;set;}
}

/// <summary>
/// Reply of a turn purchase; coin_change may be absent and is then skipped.
/// </summary>
public class PvpBuyTurn
{
    public int turn_remain { get; set; }
    public CoinChange coin_change { get; set; }
}
public class Rival
{
    public string id { get; set; }
    public string code { get; set; }
    public string name { get; set; }
    public int vip { get; set; }
    public int level { get; set; }
    public string str_silver { get; set; }
    public int coin { get; set; }
    public int rank { get; set; }
    public int meta_power { get; set; }
    public int credit {get;set;}
    public int chaos_point { get; set; }
}

/// <summary>
/// One history entry; time arrives as a string, and longTime converts it with
/// SafeConvertStringToLong.
/// </summary>
public class PvpHistory
{
    public string id;
    public string opponent_id;
    public string code;
    public string opponent_name;
    public string clan_name;
    public int level;
    public int range_change;
    public string time;
    public bool win;
    public long longTime
    {
        get
        {
            return MzConverter.SafeConvertStringToLong(time);
        }
    }
}

/*
 * Runs a clan war lane fight: a WebSocket streams clan scores while each attack is sent as an HTTP
 * post and played through BattleBossHkController. ShowPopup builds the lane boss data, opens the
 * socket and starts the battle view; OnOpen and the first socket message set the status and may
 * start the first fight. While the status is Waiting, Update counts timeNextFight down and then
 * calls BeginBossFight. RequestBattleSuccess plays the MOB or PK result, schedules the next fight
 * and sets Fighting; the battle view's callbacks return the status to Waiting. Auto-revival
 * shortens the wait and adds a paid "revival" command, and EndBossFight tears everything down.
 */
using BestHTTP.WebSocket;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PopupClanWarFightingController : MzPopupController
{
    /// <summary>
    /// Shape of the battle post response; combat_mode "MOB" or "PK" selects how
    /// RequestBattleSuccess plays and schedules it.
    /// </summary>
    public class ClanWarBattle
    {
        public BattleDetailScript battle { get; set; }

        public CoinChange coin_change { get; set; }

        public bool is_die { get; set; }

        public long total_score { get; set; }

        public int count { get; set; }

        public string combat_mode { get; set; }
    }

    /// <summary>
    /// Socket message; only cmd ("update" or "endgame") and clans are read here.
    /// </summary>
    public class ClanWarWsMessage
    {
        public string cmd;

        public long time;

        public int cluster_id;

        public string castle_id;

        public List<ClanWarClanInfo> clans;
    }

    /// <summary>
    /// Per-clan scores with one stat entry per lane, sorted by lane and then indexed by
    /// selectedLane.
    /// </summary>
    public class ClanWarClanInfo
    {
        public string clan_id;

        public List<ClanWarStat> stat;
    }

    public class ClanWarStat
    {
        public int lane;

        public int count_member;

        public long score;
    }

    /// <summary>
    /// Checkbox looks: Check is on, None is off, Lock is off and not clickable.
    /// </summary>
    private enum AutoButtonState
    {
        Check,
        None,
        Lock
    }

    /// <summary>
    /// Normal waits _timePerFightNormal between fights; Revival waits _timePerKnbFight and asks the
    /// server to revive, costing reviveCost coins.
    /// </summary>
    private enum AutoMode
    {
        Normal,
        Revival
    }

    public enum BossFightStatus
    {
        Ready,
        Fighting,
        Waiting,
        PvpBattle,
        EndBossNextTurn
    }

    public UILabel LblTitle;

    public ClanAvatarObject ClanAvatar1;

    public ClanAvatarObject ClanAvatar2;

    public UILabel LblInfo1;

    public UILabel LblInfo2;

    public UILabel LblDamage1;

    public UILabel LblDamage2;

    public UILabel LblPlayerCount;

    public UILabel LblPlayerDamage;

    public UILabel LblCost;

    public UIButton BtnRevive;

    public UIButton CheckBoxRevive;

    public GameObject ViewBossFight;

    public GameObject BtnOnFighting;

    /// <summary>
    /// Whether the fight panel is slid in; SetViewBossFighting keeps it in step with the tween.
    /// </summary>
    private bool onShowPopup;

    /// <summary>
    /// Seconds loaded into _countTimeAfterClick whenever a fight starts; Update counts it down.
    /// </summary>
    private float TimePerClick = 2f;

    private float TimeWaiting = 30f;

    /// <summary>
    /// Seconds Update waits for OnOpen before treating the connection as failed.
    /// </summary>
    private float timeoutJoinBoss = 5f;

    /// <summary>
    /// Replaced in ShowPopup by the boss time_combat plus 2, i.e. 32.
    /// </summary>
    private float _timePerFightNormal = 30f;

    private float _timePerKnbFight = 3f;

    private ClanWarJoinData clanWarJoinData;

    private WebSocket bossWs;

    private ClanBiddingInfo clan1;

    private ClanBiddingInfo clan2;

    private int selectedLane;

    /// <summary>
    /// Read from game data on each use, so price changes apply without reopening.
    /// </summary>
    private int reviveCost => GameManager.gameData.prices.boss_hk_revival;

    /// <summary>
    /// Wait before the next fight: 32 seconds in Normal after ShowPopup, 3 in Revival.
    /// </summary>
    private float TimePerFight
    {
        get
        {
            if (autoMode == AutoMode.Normal)
            {
                return _timePerFightNormal;
            }
            return _timePerKnbFight;
        }
    }

    private float _countTimeAfterClick;

    /// <summary>
    /// False until the first socket message sets up the boss; EndBossFight clears it for the next
    /// session.
    /// </summary>
    private bool getFirstMessage;

    private RewardScript _tmpReward;

    private CharacterScript bossScript;

    private BossInfoData bossInfoData;

    /// <summary>
    /// Each assignment has side effects: the revive button is enabled only in Waiting,
    /// RefreshAutoMode may drop Revival when coins ran short, and Waiting then locks the checkbox,
    /// overriding the look RefreshAutoMode just set.
    /// </summary>
    private BossFightStatus bossFightStatus
    {
        get
        {
            return _bossFightStatus;
        }
        set
        {
            _bossFightStatus = value;
            BtnRevive.GetComponent<UIButton>().isEnabled = (value == BossFightStatus.Waiting);
            RefreshAutoMode();
            switch (value)
            {
                case BossFightStatus.Waiting:
                    SetAutoButton(AutoButtonState.Lock);
                    break;
            }
        }
    }

    private BossFightStatus _bossFightStatus;

    private const int timeCombat = 30;

    private bool tryJoinBoss;

    private float _countdownJoinBoss;

    /// <summary>
    /// Set after the first OnOpen; later opens rebuild the wait from nextFightStamp instead of
    /// starting Ready.
    /// </summary>
    private bool alreadyFightBoss;

    /// <summary>
    /// Time of the next allowed fight in milliseconds on the server clock, as the stamp arithmetic
    /// and the division by 1000 in OnOpen show.
    /// </summary>
    private long nextFightStamp;

    /// <summary>
    /// Seconds left before Update starts the next fight while Waiting.
    /// </summary>
    private float timeNextFight;

    private AutoMode autoMode;

    private bool keepPos;

    private void SetAutoButton(AutoButtonState state)
    {
        switch (state)
        {
            case AutoButtonState.Check:
                CheckBoxRevive.GetComponent<UIButton>().normalSprite = "checkbox_active";
                CheckBoxRevive.GetComponent<UIButton>().isEnabled = true;
                break;
            case AutoButtonState.None:
                CheckBoxRevive.GetComponent<UIButton>().normalSprite = "checkbox_none";
                CheckBoxRevive.GetComponent<UIButton>().isEnabled = true;
                break;
            case AutoButtonState.Lock:
                CheckBoxRevive.GetComponent<UIButton>().normalSprite = "checkbox_lock";
                CheckBoxRevive.GetComponent<UIButton>().isEnabled = false;
                break;
        }
    }

    /// <summary>
    /// Revival survives only while the player can pay reviveCost; otherwise the mode falls back to
    /// Normal and the checkbox shows off.
    /// </summary>
    private void RefreshAutoMode()
    {
        if (autoMode == AutoMode.Revival)
        {
            if (GameManager.playerUser.player.coin < reviveCost)
            {
                SetAutoButton(AutoButtonState.None);
                autoMode = AutoMode.Normal;
            }
            else
            {
                SetAutoButton(AutoButtonState.Check);
            }
        }
        else
        {
            SetAutoButton(AutoButtonState.None);
        }
    }

    /// <summary>
    /// Only the checkbox and revive button are wired here; the battle view callbacks are passed in
    /// ShowPopup.
    /// </summary>
    private void Start()
    {
        EventDelegate.Set(CheckBoxRevive.GetComponent<UIButton>().onClick, OnClickAutoRevival);
        EventDelegate.Set(BtnRevive.GetComponent<UIButton>().onClick, OnClickRevive);
    }

    /// <summary>
    /// Boss data is built only while bossInfoData is null, so the lane boss stays fixed until
    /// EndBossFight clears it. A socket is opened only when none exists; otherwise the hidden popup
    /// is simply shown again. The object itself is activated in OnOpen for a new connection.
    /// </summary>
    public void ShowPopup(ClanWarJoinData joinData, ClanBiddingInfo clan_atk, ClanBiddingInfo clan_def, int lane)
    {
        clan1 = clan_atk;
        clan2 = clan_def;
        clanWarJoinData = joinData;
        selectedLane = lane;
        UpdatePlayerDamage(joinData.count, joinData.total_score);
        if (bossInfoData == null)
        {
            bossInfoData = new BossInfoData
            {
                boss_id = GameSetting.ListClanWarBossId[selectedLane],
                time_combat = timeCombat
            };
            bossScript = GameManager.gameData.GetMobById(bossInfoData.boss_id);
            // 30 + 2 gives 32 seconds of normal wait.
            _timePerFightNormal = bossInfoData.time_combat + 2;
        }
        ViewBossFight.SetActive(value: true);
        if (bossWs == null)
        {
            SystemManager.staticScript.LoadingScreen.SetActive(true);
            ResetAutoMode();
            OpenConnection();
            // The battle view reports back through CallFinishBattle, onResendPerHit and
            // OnResponPvp, and uses the map named for this lane.
            BattleBossHkController.StaticScript.ShowBattleClanWar(bossInfoData.boss_id, CallFinishBattle, 1000, 1000, isWaitNext: true, isShowTime: true, onResendPerHit, bossScript, OnResponPvp, GameSetting.ListClanWarMapName[selectedLane]);
            UpdateBtnOnFighting(BossFightStatus.Ready);
        }
        else
        {
            base.gameObject.SetActive(value: true);
        }
        SetViewBossFighting(isShow: true);
        ClanAvatar1.LoadClan(clan_atk);
        ClanAvatar2.LoadClan(clan_def);
        // Both clans show zero until the first "update" message arrives.
        UpdateInfoClan(clan_atk.clan_id, 0, 0.0);
        UpdateInfoClan(clan_def.clan_id, 0, 0.0);
        LblTitle.text = ((bossScript == null) ? string.Empty : bossScript.name);
    }

    /// <summary>
    /// An id is matched against both clans and ignored if it is neither; the member count, out of
    /// 50, appears only for the player's own clan.
    /// </summary>
    private void UpdateInfoClan(string id, int member, double damage)
    {
        if (clan1.clan_id.Equals(id))
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendFormat("[ffff00]{0}[-]\n", clan1.FullName);
            if (id.Equals(GameManager.playerUser.player.clan))
            {
                stringBuilder.AppendFormat("{0}: [00ff00]{1}/50[-]", GameText.CLAN_THANHVIEN, member);
            }
            LblInfo1.text = stringBuilder.ToString();
            LblDamage1.text = MzConverter.DoubleToShortString(damage);
        }
        if (clan2.clan_id.Equals(id))
        {
            StringBuilder stringBuilder2 = new StringBuilder();
            stringBuilder2.AppendFormat("[ffff00]{0}[-]\n", clan2.FullName);
            if (id.Equals(GameManager.playerUser.player.clan))
            {
                stringBuilder2.AppendFormat("{0}: [00ff00]{1}/50[-]", GameText.CLAN_THANHVIEN, member);
            }
            LblInfo2.text = stringBuilder2.ToString();
            LblDamage2.text = MzConverter.DoubleToShortString(damage);
        }
    }

    public void OnClickHudBossFighting()
    {
        SetViewBossFighting(!onShowPopup);
    }

    private void SetViewBossFighting(bool isShow)
    {
        if (isShow)
        {
            onShowPopup = true;
            ViewBossFight.GetComponent<TweenPosition>().PlayForward();
            BtnOnFighting.GetComponent<UIButton>().normalSprite = "bt_bangchien_close";
        }
        else
        {
            onShowPopup = false;
            ViewBossFight.GetComponent<TweenPosition>().PlayReverse();
            BtnOnFighting.GetComponent<UIButton>().normalSprite = "bt_bangchien_open";
        }
    }

    /// <summary>
    /// While a socket is open, closing only slides the panel out so the fight keeps running;
    /// otherwise the object is deactivated.
    /// </summary>
    public override void ClosePopup()
    {
        base.ClosePopup();
        if (bossWs != null)
        {
            SetViewBossFighting(isShow: false);
        }
        else
        {
            base.gameObject.SetActive(value: false);
        }
    }

    /// <summary>
    /// bossWs is set to null before ClosePopup, so the popup is deactivated rather than just slid
    /// out; clearing bossInfoData lets the next ShowPopup pick a new lane boss.
    /// </summary>
    public void EndBossFight()
    {
        if (bossWs != null)
        {
            bossWs.Close();
            ResetAutoMode();
        }
        bossWs = null;
        bossInfoData = null;
        getFirstMessage = false;
        ClosePopup();
    }

    /// <summary>
    /// Leaving Revival pushes nextFightStamp later by (32 - 3) seconds; the cast truncates the
    /// float difference to 29 before multiplying, giving 29000 ms.
    /// </summary>
    private void ResetAutoMode()
    {
        if (autoMode != AutoMode.Normal)
        {
            autoMode = AutoMode.Normal;
            SetAutoButton(AutoButtonState.None);
            nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000L;
        }
    }

    /// <summary>
    /// Called by the battle view when a mob fight ends: waits the current mode's delay, then Update
    /// starts the next fight.
    /// </summary>
    private void CallFinishBattle(object sender, object data)
    {
        timeNextFight = TimePerFight;
        bossFightStatus = BossFightStatus.Waiting;
    }

    private void onResendPerHit(object sender, object data)
    {
    }

    /// <summary>
    /// Keeps any positive wait already set by RequestBattleSuccess for a PK, otherwise waits 1
    /// second.
    /// </summary>
    private void OnResponPvp(object sender, object data)
    {
        if (timeNextFight <= 0f)
        {
            timeNextFight = 1f;
        }
        bossFightStatus = BossFightStatus.Waiting;
    }

    /// <summary>
    /// If OnOpen does not clear tryJoinBoss within 5 seconds, OnError stops the battle view. While
    /// Waiting, the rounded countdown is shown; at zero a fight is requested and a 2 second wait
    /// set, so a request that does not reach RequestBattleSuccess is retried every 2 seconds
    /// instead of every frame.
    /// </summary>
    private void Update()
    {
        if (tryJoinBoss)
        {
            if (_countdownJoinBoss > 0f)
            {
                _countdownJoinBoss -= Time.deltaTime;
            }
            else
            {
                tryJoinBoss = false;
                _countdownJoinBoss = 0f;
                OnError(null, null);
            }
        }
        if (_countTimeAfterClick > 0f)
        {
            _countTimeAfterClick -= Time.deltaTime;
        }
        if (timeNextFight > 0f)
        {
            timeNextFight -= Time.deltaTime;
        }
        if (bossFightStatus == BossFightStatus.Waiting)
        {
            if (timeNextFight <= 0f)
            {
                timeNextFight = 0f;
            }
            // Rounded to whole seconds, e.g. 2.4 shows "2".
            UpdateBtnOnFighting(BossFightStatus.Waiting, Mathf.RoundToInt(timeNextFight).ToString());
            if (timeNextFight <= 0f)
            {
                BeginBossFight();
                timeNextFight = 2f;
            }
        }
    }

    /// <summary>
    /// Fighting shows a red status without a time, Waiting a yellow status with the time, and any
    /// other status clears both labels found by the child names "LblTime" and "LblStatus".
    /// </summary>
    private void UpdateBtnOnFighting(BossFightStatus status, string time = "")
    {
        string t = string.Empty;
        if (status == BossFightStatus.Fighting)
        {
            t = string.Format("[ff0000]{0}[-]", GameText.MENUPU_FIGHTING);
            time = string.Empty;
        }
        else if (status == BossFightStatus.Waiting)
        {
            t = string.Format("[ffff00]{0}[-]", GameText.MENUPU_WAIT_FOR_HEAL);
        }
        else
        {
            t = string.Empty;
            time = string.Empty;
        }
        BtnOnFighting.transform.Find("LblTime").GetComponent<UILabel>().text = time;
        BtnOnFighting.transform.Find("LblStatus").GetComponent<UILabel>().text = t;
    }

    /// <summary>
    /// The session token is appended to the socket path; the log lines print the path without it.
    /// </summary>
    private string UrlWsBoss => GameAPI.websocket + "/clan/war/socket/" + ServerManager.token;

    /// <summary>
    /// Handlers are attached before Open so none are missed, and the join timeout starts with the
    /// attempt.
    /// </summary>
    private void OpenConnection()
    {
        bossWs = new WebSocket(new Uri(UrlWsBoss));
        bossWs.OnOpen += OnOpen;
        bossWs.OnMessage += OnMessageReceived;
        bossWs.OnClosed += OnClosed;
        bossWs.OnError += OnError;
        bossWs.StartPingThread = true;
        tryJoinBoss = true;
        _countdownJoinBoss = timeoutJoinBoss;
        DebugManager.staticScript.DebugLog("Try connect ClanWar fight: " + GameAPI.websocket + "/clan/war/socket/");
        bossWs.Open();
    }

    /// <summary>
    /// On a reconnect the wait is rebuilt from nextFightStamp, e.g. 40000 ms ahead gives 40
    /// seconds; long division drops the fraction, and a past stamp gives a non-positive wait that
    /// Update starts at once. The loading screen is shown again and hidden only by the first
    /// message.
    /// </summary>
    private void OnOpen(WebSocket ws)
    {
        tryJoinBoss = false;
        DebugManager.staticScript.DebugLog("Connect ClanWar fight: " + GameAPI.websocket + "/clan/war/socket/");
        SystemManager.staticScript.LoadingScreen.SetActive(false);
        base.gameObject.SetActive(value: true);
        if (alreadyFightBoss)
        {
            timeNextFight = (nextFightStamp - MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now)) / 1000;
            bossFightStatus = BossFightStatus.Waiting;
        }
        else
        {
            bossFightStatus = BossFightStatus.Ready;
        }
        SystemManager.staticScript.LoadingScreen.SetActive(value: true);
        alreadyFightBoss = true;
    }

    private void OnMessageReceived(WebSocket ws, string message)
    {
        DebugManager.staticScript.DebugLog("ClanWar Message: " + message);
        OnReceiveNewMessage(message);
    }

    private void OnClosed(WebSocket ws, ushort code, string message)
    {
        DebugManager.staticScript.DebugLog("Close connection ClanWar fight - Hẹn gặp lại lần sau :3");
        BattleBossHkController.StaticScript.StopBossHk();
    }

    /// <summary>
    /// Also called by the join timeout with both arguments null, which just logs " - ".
    /// </summary>
    private void OnError(WebSocket ws, Exception ex)
    {
        DebugManager.staticScript.DebugLogError(ws + " - " + ex);
        BattleBossHkController.StaticScript.StopBossHk();
    }

    /// <summary>
    /// The first message puts the boss in the battle view at full health, hides the loading screen
    /// and starts a fight if no wait is pending. Every message pins the displayed HP to
    /// int.MaxValue. On "update" each clan's stats are sorted by lane so that index selectedLane
    /// matches lane numbers starting at 0 without gaps; "endgame" stops the battle view; other
    /// commands are ignored.
    /// </summary>
    private void OnReceiveNewMessage(string data)
    {
        if (!getFirstMessage)
        {
            BattleBossHkController.StaticScript.ChangeBoss(bossInfoData.boss_id, bossScript, (int)bossScript.TotalHealth, (int)bossScript.TotalHealth);
            SystemManager.staticScript.LoadingScreen.SetActive(false);
            getFirstMessage = true;
            if (timeNextFight <= 0f)
            {
                BeginBossFight();
            }
        }
        BattleBossHkController.StaticScript.UpdateHpBoss(bossScript.id, int.MaxValue, int.MaxValue);
        ClanWarWsMessage clanWarWsMessage = MzConverter.JsonToObject<ClanWarWsMessage>(data);
        string cmd = clanWarWsMessage.cmd;
        if (!(cmd == "update"))
        {
            if (cmd == "endgame")
            {
                BattleBossHkController.StaticScript.StopBossHk();
            }
        }
        else
        {
            for (int i = 0; i < clanWarWsMessage.clans.Count; i++)
            {
                clanWarWsMessage.clans[i].stat.Sort((ClanWarStat x, ClanWarStat y) => x.lane.CompareTo(y.lane));
            }
            for (int j = 0; j < clanWarWsMessage.clans.Count; j++)
            {
                UpdateInfoClan(clanWarWsMessage.clans[j].clan_id, clanWarWsMessage.clans[j].stat[selectedLane].count_member, clanWarWsMessage.clans[j].stat[selectedLane].score);
            }
        }
    }

    private void BeginBossFight()
    {
        CallStartBattle(autoMode);
    }

    /// <summary>
    /// When the player can pay, toggles the mode and moves nextFightStamp 29000 ms earlier on
    /// entering Revival or later on leaving it, matching the shorter or longer wait.
    /// </summary>
    private void OnClickAutoRevival()
    {
        if (GameManager.playerUser.player.coin >= reviveCost)
        {
            if (autoMode == AutoMode.Normal)
            {
                nextFightStamp -= (long)(_timePerFightNormal - _timePerKnbFight) * 1000L;
            }
            else if (autoMode == AutoMode.Revival)
            {
                nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000L;
            }
            autoMode = ((autoMode == AutoMode.Revival) ? AutoMode.Normal : AutoMode.Revival);
            SetAutoButton((autoMode == AutoMode.Revival) ? AutoButtonState.Check : AutoButtonState.None);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
        }
    }

    /// <summary>
    /// One-off paid revival; the button is clickable only while Waiting.
    /// </summary>
    private void OnClickRevive()
    {
        if (GameManager.playerUser.player.coin >= reviveCost)
        {
            CallStartBattle(AutoMode.Revival);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
        }
    }

    private void UpdatePlayerDamage(int count, long totalDamage)
    {
        LblPlayerCount.GetComponent<UILabel>().text = $"{GameManager.playerUser.player.name} {GameText.MENUPU_BOSS_KILL} [00ff00]{count}[-] {GameText.EVT_MCTB_TURN}";
        LblPlayerDamage.GetComponent<UILabel>().text = totalDamage.ToString();
    }

    /// <summary>
    /// Nothing is sent unless the socket is open. In Revival without enough coins, a message is
    /// shown and the post still goes out without the "revival" command, as a normal fight.
    /// </summary>
    private void CallStartBattle(AutoMode mode)
    {
        if (bossWs != null && bossWs.IsOpen)
        {
            JSONObject jSONObject = new JSONObject();
            jSONObject.AddField("clan_war_session_id", clanWarJoinData.clan_war_session_id);
            switch (mode)
            {
                case AutoMode.Revival:
                    if (GameManager.playerUser.player.coin < reviveCost)
                    {
                        SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
                    }
                    else
                    {
                        jSONObject.AddField("cmd", "revival");
                    }
                    break;
            }
            if (DebugManager.staticScript.DebugBossSendMessage)
            {
                DebugManager.staticScript.DebugLog("Send message: " + jSONObject.ToString());
            }
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanWarBattle, jSONObject.ToString(), RequestBattleSuccess));
        }
    }

    private void StartABatlleNew()
    {
        RefreshAutoMode();
        bossFightStatus = BossFightStatus.Fighting;
        _countTimeAfterClick = TimePerClick;
        UpdateBtnOnFighting(BossFightStatus.Fighting);
    }

    /// <summary>
    /// Applies the coin change, then schedules by mode. For MOB the stamp is now + time_combat +
    /// TimePerFight * 1000 + 10000, e.g. 30000 ms in Normal gives now + 72000, and CallFinishBattle
    /// sets the countdown later. For PK a survivor waits time_combat / 1000 + 7, e.g. 37 seconds,
    /// and a dead player also waits TimePerFight, e.g. 30 + 32 + 7 = 69.
    /// </summary>
    private void RequestBattleSuccess(string result)
    {
        ClanWarBattle clanWarBattle = MzConverter.JsonToObject<ClanWarBattle>(result);
        GameManager.playerUser.SetCoinChange(clanWarBattle.coin_change);
        switch (clanWarBattle.combat_mode)
        {
            case "MOB":
                keepPos = false;
                BattleBossHkController.StaticScript.AttackBoss(new BattleFinishResult
                {
                    battle = clanWarBattle.battle,
                    coin_change = clanWarBattle.coin_change
                });
                nextFightStamp = MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now) + clanWarBattle.battle.time_combat + (int)TimePerFight * 1000 + 10000;
                break;
            case "PK":
                // A surviving player keeps their position in the PvP view.
                keepPos = !clanWarBattle.is_die;
                BattleBossHkController.StaticScript.ShowBattlePvp(new BattleFinishResult
                {
                    battle = clanWarBattle.battle,
                    coin_change = clanWarBattle.coin_change
                }, keepPos);
                if (!clanWarBattle.is_die)
                {
                    timeNextFight = clanWarBattle.battle.time_combat / 1000 + 7;
                    nextFightStamp = MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now) + clanWarBattle.battle.time_combat + 10000;
                }
                else
                {
                    timeNextFight = clanWarBattle.battle.time_combat / 1000 + (int)TimePerFight + 7;
                    nextFightStamp = MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now) + clanWarBattle.battle.time_combat + (int)TimePerFight * 1000 + 10000;
                }
                break;
        }
        // Marks the fight as running so Update stops its countdown until a battle view callback
        // sets Waiting again.
        StartABattle(AutoMode.Revival);
        UpdatePlayerDamage(clanWarBattle.count, clanWarBattle.total_score);
    }

    /// <summary>
    /// Has no effect once the socket has closed, leaving the status as it was.
    /// </summary>
    private void StartABattle(AutoMode mode)
    {
        if (bossWs != null && bossWs.IsOpen)
        {
            RefreshAutoMode();
            bossFightStatus = BossFightStatus.Fighting;
            _countTimeAfterClick = TimePerClick;
            UpdateBtnOnFighting(BossFightStatus.Fighting);
        }
    }
}

/*
 * Runs the client side of a shared boss fight. A WebSocket connection receives boss state and
 * battle events, while each attack is requested through an HTTP POST and then played by
 * BattleBossHkController. ShowPopup opens the socket and the battle view, and OnOpen plus the
 * first join or update message hide the loading screen and may send the first attack. The battle
 * controller's finish callback starts a countdown in Update that sends the next attack when it
 * reaches zero. The auto mode picked with the toggles decides which command each automatic attack
 * sends and shortens the wait, and nextFightStamp keeps the next allowed attack time across
 * reconnects.
 */
using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using UnityEngine;

public class PopupBossSatThuController : MzPopupController
{
    /// <summary>
    /// Slide-out panel whose position tween is played forward or back by SetViewBossFighting.
    /// </summary>
    public GameObject ViewBossFight;
    public GameObject BtnOnFighting;
    public GameObject HpBar;

    /// <summary>
    /// Auto-mode toggles and manual attack buttons; in both lists index 0 belongs to Revival and
    /// index 1 to xDamage, as wired in Start.
    /// </summary>
    public List<GameObject> listToggleAuto;
    public List<GameObject> listBtnFightMode;

    public UILabel LblCostLeft;
    public UILabel LblCostRight;

    private bool onShowPopup;

    /// <summary>
    /// Non-null from OpenConnection until EndBossFight. ShowPopup uses it to tell a fresh session
    /// from a reopened popup, and every send path checks that it is open first.
    /// </summary>
    private WebSocket bossWs;
    /// <summary>
    /// Switching into or out of Revival or xDamage moves nextFightStamp by the difference of the
    /// two wait times, so the stamp follows the wait of the current mode.
    /// </summary>
    private AutoMode autoMode = AutoMode.Normal;
    /// <summary>
    /// Replaced in ShowPopup by the boss's time_combat plus 2, which gives 32 with the built-in 30.
    /// </summary>
    private float _timePerFightNormal = 30;
    private float _timePerKnbFight = 3;
    /// <summary>
    /// Seconds to wait after a battle ends before the next automatic attack: _timePerFightNormal in
    /// Normal mode, 3 in either paid auto mode.
    /// </summary>
    private float TimePerFight { get { return autoMode == AutoMode.Normal ? _timePerFightNormal : _timePerKnbFight; } }
    private float TimePerClick = 2f;
    private float TimeWaiting = 30f;
    /// <summary>
    /// Which command an attack sends: Normal sends battle, Revival sends revival and xDamage sends
    /// xDamage.
    /// </summary>
    private enum AutoMode
    {
        Normal,
        Revival,
        xDamage
    }
    /// <summary>
    /// Look of one auto toggle: Check shows it ticked and clickable, None unticked and clickable,
    /// Lock shows the lock sprite and disables the button.
    /// </summary>
    private enum AutoButtonState
    {
        Check,
        None,
        Lock
    }

    /// <summary>
    /// Thời điểm có thể ấn đánh boss tiếp theo. (Thời điểm hiện tại + cả 2 thời gian trên)
    /// </summary>
    private long nextFightStamp;

    /// <summary>
    /// Prices are read from game data on each access, so labels and coin checks follow the current
    /// price table.
    /// </summary>
    private int reviveCost { get { return GameManager.gameData.prices.boss_hk_revival; } }
    private int xDamageCost { get { return GameManager.gameData.prices.boss_hk_xdamage; } }

    /// <summary>
    /// Đi đánh boss hay không
    /// </summary>
    private bool alreadyFightBoss;
    /// <summary>
    /// Thời gian phải chờ để đánh nextBattle tiếp theo
    /// </summary>
    private float timeNextFight = 0f;

    private float _countTimeAfterClick;

    public enum BossFightStatus
    {
        Ready,
        Fighting,
        Waiting,
        PvpBattle,
        EndBossNextTurn
    }

    private BossFightStatus _bossFightStatus;

    /// <summary>
    /// Setting the status also refreshes the buttons. The manual Revival and xDamage buttons work
    /// only while Waiting, and RefreshAutoMode redraws the toggles and may drop an auto mode the
    /// player can no longer pay for.
    /// </summary>
    private BossFightStatus bossFightStatus
    {
        get { return _bossFightStatus; }
        set
        {
            this._bossFightStatus = value;

			listBtnFightMode [0].GetComponent<UIButton>().isEnabled = (value == BossFightStatus.Waiting);
			listBtnFightMode [1].GetComponent<UIButton>().isEnabled = (value == BossFightStatus.Waiting);
			RefreshAutoMode();
			switch (value) {
			case BossFightStatus.Ready:
				break;
			case BossFightStatus.Fighting:
				break;
			case BossFightStatus.Waiting:
				// Locked after RefreshAutoMode has run, so Waiting always ends with both toggles
				// disabled, whatever mode is active, and the mode cannot be changed from them
				// during the countdown.
				SetAutoButton(0, AutoButtonState.Lock);
				SetAutoButton(1, AutoButtonState.Lock);
				break;
			}
        }
    }

    /// <summary>
    /// False until the first join or update message of a connection has displayed the boss; reset
    /// in EndBossFight so the next session shows it again.
    /// </summary>
    private bool getFirstMessage;
    /// <summary>
    /// Reward decoded from the last battle, revival or xDamage message; combined with the
    /// finish_battle reward when that message arrives.
    /// </summary>
    private RewardScript _tmpReward;

    private CharacterScript bossScript;

    /// <summary>
    /// Null before the first ShowPopup and again after EndBossFight; ShowPopup builds new boss data
    /// only while it is null.
    /// </summary>
    private BossInfoData bossInfoData;

    /// <summary>
    /// bossInfoData is built once per session from GameManager.AssassinId with a 30 second combat
    /// time. A first open also shows the loading screen, clears any auto mode, connects, and starts
    /// the battle view with CallFinishBattle as its end-of-battle callback. A reopen while the
    /// socket still exists only reactivates the object.
    /// </summary>
    public void ShowPopup()
    {
        base.OnShowPopup();

        LblCostLeft.text = reviveCost.ToString();
        LblCostRight.text = xDamageCost.ToString();

        if (bossInfoData == null)
        {
            bossInfoData = new BossInfoData()
            {
                boss_id = GameManager.AssassinId,
                time_combat = 30
            };

            bossScript = GameManager.gameData.GetMobById(bossInfoData.boss_id);

            _timePerFightNormal = bossInfoData.time_combat + 2;
        }

        ViewBossFight.SetActive(true);

        if (bossWs == null)
        {
            SystemManager.staticScript.LoadingScreen.SetActive(true);
            ResetAutoMode();
            OpenConnection();
            BattleBossHkController.StaticScript.ShowBattleBossSatThu(bossInfoData.boss_id, CallFinishBattle, 1000, 1000, true, true, null, bossScript);
            // Ready has no case in UpdateBtnOnFighting, so this clears both status labels.
            UpdateBtnOnFighting(BossFightStatus.Ready);
        }
        else
        {
            gameObject.SetActive(true);
        }

        SetViewBossFighting(true);
    }

    /// <summary>
    /// Only hides the object. The socket and its handlers stay alive, so a later ShowPopup takes
    /// its reopen branch and reuses them.
    /// </summary>
    public override void ClosePopup ()
	{
		base.ClosePopup ();
		this.gameObject.SetActive (false);
	}
	
	/// <summary>
	/// Closes the socket, restores Normal mode, and clears bossInfoData and getFirstMessage so the
	/// next ShowPopup builds a new session. alreadyFightBoss stays true, so the next connection's
	/// OnOpen waits for nextFightStamp instead of starting Ready.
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
        this.getFirstMessage = false;

        this.ClosePopup();
    }

    /// <summary>
    /// Join timeout: armed by OpenConnection, counted down in Update and cleared by OnOpen. If it
    /// runs out first, the failure goes through OnError.
    /// </summary>
    private bool tryJoinBoss = false;
    private float _countdownJoinBoss = 0f;
    private float timeoutJoinBoss = 5f;
    /// <summary>
    /// Per-frame timers. The join countdown raises a connection error when it runs out. While
    /// Waiting, timeNextFight is shown as rounded seconds, and once it reaches zero the next attack
    /// is requested.
    /// </summary>
    void Update()
    {
        if (tryJoinBoss)
        {
            if (_countdownJoinBoss > 0)
            {
                _countdownJoinBoss -= Time.deltaTime;
            }
            else
            {
                tryJoinBoss = false;
                _countdownJoinBoss = 0;
                // Both arguments are null here, so OnError logs only the separator, shows the
                // generic connection error and stops the boss battle.
                OnError(null, null);
            }
        }

        if (_countTimeAfterClick > 0)
        {
            _countTimeAfterClick -= Time.deltaTime;
        }

        if (timeNextFight > 0)
        {
            timeNextFight -= Time.deltaTime;
        }

        if (bossFightStatus == BossFightStatus.Waiting)
        {
            if (timeNextFight <= 0)
            {
                // Clamped so the label never shows a negative count; for example -0.02 becomes 0
                // and displays "0".
                timeNextFight = 0;
            }
            UpdateBtnOnFighting(BossFightStatus.Waiting, Mathf.RoundToInt(timeNextFight).ToString());
            if (timeNextFight <= 0)
            {
                BeginBossFight();
                // Re-arms the timer so that, if the status is still Waiting, another request goes
                // out only 2 seconds later instead of on every frame until a reply moves the
                // status to Fighting.
                timeNextFight = 2f;
            }
        }
    }

    /// <summary>
    /// Join URL with the session token as its last path segment; the debug logs in OpenConnection
    /// and OnOpen print the URL without it.
    /// </summary>
    string UrlWsBoss { get { return GameAPI.websocket + "/ass/join/" + ServerManager.token; } }

    void StopFightingBossSatThu()
    {

    }

    /// <summary>
    /// On websocket connected, this function will be called
    /// </summary>
    /// <param name="ws"></param>
    private void OnOpen(WebSocket ws)
    {
        // Connected in time, so the join timeout stops.
        tryJoinBoss = false;
        _countdownJoinBoss = 0f;

        DebugManager.staticScript.DebugLog("Connect boss sat thu: " + GameAPI.websocket + "/ass/join/");
        SystemManager.staticScript.LoadingScreen.SetActive(false);
        this.gameObject.SetActive(true);

        if (this.alreadyFightBoss)
        {
            // Reconnect path: the time left until nextFightStamp. Both values are treated as
            // milliseconds, and the long division drops the fraction, so 12800 ahead gives 12
            // seconds. A stamp already past gives a negative value, which Update clamps to 0
            // before attacking at once.
            this.timeNextFight = ((this.nextFightStamp - MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now)) / 1000);
            this.bossFightStatus = BossFightStatus.Waiting;
        }
        else
        {
            this.bossFightStatus = BossFightStatus.Ready;
        }

        // The loading screen comes back after the state is set and stays until the first join or
        // update message hides it.
        SystemManager.staticScript.LoadingScreen.SetActive(true);
        // Every later open, including one after EndBossFight, takes the reconnect path above.
        this.alreadyFightBoss = true;
    }

    /// <summary>
    ///   Tạo connection với server websocket && Bắt đầu join ket nối
    /// </summary>
    void OpenConnection()
    {
        // All handlers are attached before Open is called, so events from this connection reach
        // them.
        this.bossWs = new WebSocket(new Uri(UrlWsBoss));
        this.bossWs.OnOpen += OnOpen;
        this.bossWs.OnMessage += OnMessageReceived;
        this.bossWs.OnClosed += OnClosed;
        this.bossWs.OnError += OnError;
        this.bossWs.StartPingThread = true;
        DebugManager.staticScript.DebugLog("Try cnnect boss fight: " + GameAPI.websocket + "/ass/join/");
        tryJoinBoss = true;
        this.bossWs.Open();
        // Set in the same call as tryJoinBoss, before any Update runs, so the timeout starts at 5
        // seconds rather than expiring on the next frame at 0.
        _countdownJoinBoss = this.timeoutJoinBoss;
    }

    /// <summary>
    /// Error while connecting, the message can be retrieved from the error.Message propety
    /// </summary>
    /// <param name="ws"></param>
    /// <param name="ex"></param>
    void OnError(WebSocket ws, Exception ex)
    {
        // Called by the socket on errors and by Update, with both arguments null, when the join
        // times out.
        DebugManager.staticScript.DebugLogError(ws + " - " + ex);
        SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.BossSatThu_ConnectionError, null);
        BattleBossHkController.StaticScript.StopBossHk();
    }

    /// <summary>
    /// Khi 1 thông điệp đc chuyền xuống
    /// </summary>
    void OnMessageReceived(WebSocket ws, string message)
    {
        if (DebugManager.staticScript.DebugBossUpdate)
        {
            DebugManager.staticScript.DebugLog("Boss Sat Thu: " + message);
        }
        this.OnReceiveNewMessage(message);
    }

    /// <summary>
    /// Parses the text once as WsBossMessage to read cmd, then again as the command type that
    /// matches it. An unrecognised cmd maps to Update.
    /// </summary>
    void OnReceiveNewMessage(string data)
    {
        var message = MzConverter.JsonToObject<WsBossMessage>(data);
        var messageType = message.messageType;

        switch (messageType)
        {
            case WsBossMessageType.Join:
                WsBossMessage.JoinCommand joinMessage = MzConverter.JsonToObject<WsBossMessage.JoinCommand>(data);
                //Boss chưa đc hiển thị thì yều cầu tại server('_'!)
                if (getFirstMessage == false)
                {
	                // The first message of a connection shows the boss at full TotalHealth, and
	                // later update messages correct the bar. An attack goes out here only if no
	                // wait remains; after a reconnect with time left, the Update countdown starts
	                // it instead.
	                BattleBossHkController.StaticScript.ChangeBoss(bossInfoData.boss_id, bossScript, (int) bossScript.TotalHealth, (int)bossScript.TotalHealth);
                    SystemManager.staticScript.LoadingScreen.SetActive(false);
                    getFirstMessage = true;
                    if (timeNextFight <= 0)
                    {
                        this.BeginBossFight();
                    }
                }
                break;
            case WsBossMessageType.Update:
                WsBossMessage.UpdateCommand updateMessage = MzConverter.JsonToObject<WsBossMessage.UpdateCommand>(data);
                
                RefreshViewWhenReceiveUpdateCommand(updateMessage);
                //Boss chưa đc hiển thị thì yều cầu tại server('_'!)
                if (getFirstMessage == false)
                {
                    // Same first-message handling as for join, done after the health bar has been
                    // refreshed from this update.
                    BattleBossHkController.StaticScript.ChangeBoss(bossInfoData.boss_id, bossScript, (int)bossScript.TotalHealth, (int)bossScript.TotalHealth);
                    SystemManager.staticScript.LoadingScreen.SetActive(false);
                    getFirstMessage = true;

                    if (timeNextFight <= 0)
                    {
                        this.BeginBossFight();
                    }
                }
                break;
            case WsBossMessageType.Error:
                WsBossMessage.ErrorCommand errorMessage = MzConverter.JsonToObject<WsBossMessage.ErrorCommand>(data);
                this.HandleError(errorMessage);
                break;
            case WsBossMessageType.End:
                // End and last hit both clear the stored boss and map ids before stopping the
                // battle.
                GameManager.AssassinId = string.Empty;
                GameManager.AssassinMapId = string.Empty;
                BattleBossHkController.StaticScript.StopBossHk();
                break;
            case WsBossMessageType.LastHit:
                GameManager.AssassinId = string.Empty;
                GameManager.AssassinMapId = string.Empty;

                var lastHitMessage = MzConverter.JsonToObject<WsBossMessage.LastHitCommand>(data);
                const int showStatus = 3;
                var lastHitMessageDisplay = string.Format("{0} {1} {2} {3}", GameText.MENUPU_PLAYER,
                                                          lastHitMessage.player_name,
                                                          GameText.MENUPU_PLAYER_KILL_BOSS, bossScript.name);
                SystemManager.staticScript.NewsMessage.ShowMessage(lastHitMessageDisplay, showStatus);

                BattleBossHkController.StaticScript.StopBossHk();
                break;
            case WsBossMessageType.BeginBattle:

                var beginBattleMessage = MzConverter.JsonToObject<WsBossMessage.BeginBattleCommand>(data);
                // The battle reward is kept until finish_battle arrives; the log shown here
                // carries no win flag or reward.
                this._tmpReward = beginBattleMessage.GetRewardBattle;
                HudController.staticScript.ShowEndBattle(new BattleLog()
                {
                    logType = BattleLog.LogBattleType.BossHk,
                    monsterName = bossScript.name
                });
                //Bắt đầu tấn công boss
                this.StartABattle(AutoMode.Normal);
                break;
            case WsBossMessageType.Revival:
                var beginBattleRevivalMessage = MzConverter.JsonToObject<WsBossMessage.BeginBattleCommand>(data);
                this._tmpReward = beginBattleRevivalMessage.GetRewardBattle;

                HudController.staticScript.ShowEndBattle(new BattleLog()
                {
                    logType = BattleLog.LogBattleType.BossHk,
                    monsterName = bossScript.name
                });

                //Bắt đầu tấn công boss
                this.StartABattle(AutoMode.Revival);
                break;
            case WsBossMessageType.XDamage:
                var beginBattleXDamageMessage = MzConverter.JsonToObject<WsBossMessage.BeginBattleCommand>(data);
                this._tmpReward = beginBattleXDamageMessage.GetRewardBattle;
                HudController.staticScript.ShowEndBattle(new BattleLog()
                {
                    logType = BattleLog.LogBattleType.BossHk,
                    monsterName = bossScript.name
                });
                //Bắt đầu tấn công boss
                this.StartABattle(AutoMode.xDamage);
                break;
            case WsBossMessageType.FinishBattle:
                var lastChildHitBossMessageResponse = MzConverter.JsonToObject<WsBossMessage.FinishBattleCommand>(data);
                
                // Rewards are granted only when both parts exist. RewardBattleDetail builds
                // rewardReceive, which is added to the player, and rewardAutoSell, whose items are
                // listed in the win log.
                if (this._tmpReward != null && lastChildHitBossMessageResponse.GetRewardBattle != null)
                {
                    var rewardBattleDetail = new RewardBattleDetail(this._tmpReward, lastChildHitBossMessageResponse.GetRewardBattle);
                    GameManager.playerUser.AddReward(rewardBattleDetail.rewardReceive);

                    HudController.staticScript.ShowEndBattle(new BattleLog()
                    {
                        isWin = true,
                        reward = rewardBattleDetail.rewardReceive,
                        listItemAutoSell = rewardBattleDetail.rewardAutoSell.items,
                        logType = BattleLog.LogBattleType.BossHk,
                        monsterName = bossScript.name					});
                }
                break;
            // Steal messages are recognised but have no handling here.
            case WsBossMessageType.Steal:
                break;
            case WsBossMessageType.LostPoint:
                WsBossMessage.LostPointCommand lostPointMessageResponse = MzConverter.JsonToObject<WsBossMessage.LostPointCommand>(data);
                // The server's own lost-point text is shown as it is.
                SystemManager.staticScript.DialogMessage.ShowMessage(lostPointMessageResponse.message);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Kết nối bị đóng
    /// </summary>
    void OnClosed(WebSocket ws, UInt16 code, string message)
    {
        DebugManager.staticScript.DebugLog("Close connection boss fight - Hẹn gặp lại lần sau :3");
        // Any close of the connection stops the boss battle view.
        BattleBossHkController.StaticScript.StopBossHk();
    }

    void RefreshViewWhenReceiveUpdateCommand(WsBossMessage.UpdateCommand message)
    {
        // The guard prevents division by zero when both values are 0. Example: health 750 and
        // health_lost 250 fill the bar to 0.75 and pass a maximum of 1000 to the battle
        // controller.
        if (message.health + message.health_lost > 0)
        {
            HpBar.GetComponent<UISlider>().value = (float)message.health / (float)(message.health + message.health_lost);

            BattleBossHkController.StaticScript.UpdateHpBoss(bossInfoData.boss_id, message.health, message.health + message.health_lost);
        }
    }

    /// <summary>
    /// Only the waiting-time and missing-coin codes show a dialog; any other error message is
    /// dropped.
    /// </summary>
    void HandleError(WsBossMessage.ErrorCommand message)
    {
        switch (message.errorCode)
        {
            case WsBossErrorCode.WaitingTime:
                SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_WAITING_FOR_HEAL);
                break;

            case WsBossErrorCode.MissingCoin:
                SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Leaves a paid auto mode. It adds the wait difference back to nextFightStamp, for example (32
    /// - 3) * 1000 = 29000, then unticks both toggles. Does nothing in Normal mode.
    /// </summary>
    void ResetAutoMode()
    {
        if (autoMode != AutoMode.Normal)
        {
            // The cast applies to the float difference before multiplying, so fractional seconds
            // are dropped.
            nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
            autoMode = AutoMode.Normal;

            SetAutoButton(0, AutoButtonState.None);
            SetAutoButton(1, AutoButtonState.None);
        }
    }

    /// <summary>
    /// Toggles the slide-out panel from the HUD button.
    /// </summary>
    public void OnClickHudBossFighting()
    {
        SetViewBossFighting(!onShowPopup);
    }

    /// <summary>
    /// Requests an attack in the current auto mode; CallStartBattle falls back to a normal attack
    /// when coin is short.
    /// </summary>
    private void BeginBossFight()
    {
        CallStartBattle(autoMode);
    }

    /// <summary>
    /// onShowPopup records which way the panel tween last played, so OnClickHudBossFighting can
    /// reverse it.
    /// </summary>
    void SetViewBossFighting(bool isShow)
    {
        if (isShow)
        {
            onShowPopup = true;
            ViewBossFight.GetComponent<TweenPosition>().PlayForward();
            BtnOnFighting.GetComponent<UIButton>().normalSprite = "bt_boss_st_close";
        }
        else
        {
            onShowPopup = false;
            ViewBossFight.GetComponent<TweenPosition>().PlayReverse();
            BtnOnFighting.GetComponent<UIButton>().normalSprite = "bt_boss_st_open";
        }
        
    }

    /// <summary>
    /// Both lists need at least two entries for this wiring.
    /// </summary>
    void Start()
    {
        EventDelegate.Set(listToggleAuto[0].GetComponent<UIButton>().onClick, OnClickAutoRevival);
        EventDelegate.Set(listToggleAuto[1].GetComponent<UIButton>().onClick, OnClickAutoXDamage);

        EventDelegate.Set(listBtnFightMode[0].GetComponent<UIButton>().onClick, OnClickRevive);
        EventDelegate.Set(listBtnFightMode[1].GetComponent<UIButton>().onClick, OnClickXDamage);
    }

    void SetAutoButton(int i, AutoButtonState state)
    {
		switch (state)
        {
			case AutoButtonState.Check:
                listToggleAuto[i].GetComponent<UIButton>().normalSprite = "checkbox_active";
                listToggleAuto[i].GetComponent<UIButton>().isEnabled = true;
                break;

			case AutoButtonState.None:
                listToggleAuto[i].GetComponent<UIButton>().normalSprite = "checkbox_none";
                listToggleAuto[i].GetComponent<UIButton>().isEnabled = true;
                break;
			
			case AutoButtonState.Lock:
                listToggleAuto[i].GetComponent<UIButton>().normalSprite = "checkbox_lock";
                listToggleAuto[i].GetComponent<UIButton>().isEnabled = false;
                break;
        }
    }

    /// <summary>
    /// Redraws the toggles from autoMode, and the toggle of the other mode is always unticked. If
    /// the player can no longer afford the active auto mode, the mode drops back to Normal and its
    /// toggle is unticked.
    /// </summary>
    void RefreshAutoMode()
    {
        if(autoMode == AutoMode.Revival)
        {
            SetAutoButton(1, AutoButtonState.None);
            if(GameManager.playerUser.player.coin < reviveCost)
            {
                SetAutoButton(0, AutoButtonState.None);
                autoMode = AutoMode.Normal;
            }
            else
            {
                SetAutoButton(0, AutoButtonState.Check);
            }
        }
        else
            if(autoMode == AutoMode.xDamage)
        {
            SetAutoButton(0, AutoButtonState.None);
            if(GameManager.playerUser.player.coin < xDamageCost)
            {
                SetAutoButton(1, AutoButtonState.None);
                autoMode = AutoMode.Normal;
            }
            else
            {
                SetAutoButton(1, AutoButtonState.Check);
            }
        }
        else
        {
            SetAutoButton(0, AutoButtonState.None);
            SetAutoButton(1, AutoButtonState.None);
        }
    }

    /// <summary>
    /// Auto bang hoi sinh
    /// </summary>
    void OnClickAutoRevival()
    {
        // Entering Revival from Normal moves nextFightStamp 29000 earlier, given the 32 and 3
        // second waits, and leaving it adds that back. Switching from xDamage keeps the stamp,
        // because both paid modes use the same short wait. The coin check covers turning the mode
        // on and turning it off.
        if(GameManager.playerUser.player.coin >= reviveCost)
        {
            if(autoMode == AutoMode.Normal)
            {
                nextFightStamp -= (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
            }
            else
                if(autoMode == AutoMode.Revival)
            {
                nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
            }
            // Clicking the active mode turns it off; otherwise the mode becomes Revival, from
            // Normal or from xDamage.
            autoMode = autoMode == AutoMode.Revival ? AutoMode.Normal : AutoMode.Revival;
            SetAutoButton(1, AutoButtonState.None);
            SetAutoButton(0, autoMode == AutoMode.Revival ? AutoButtonState.Check : AutoButtonState.None);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
        }
    }

    /// <summary>
    /// Auto bang x2 damage
    /// </summary>
    void OnClickAutoXDamage()
    {
        // Same toggling as OnClickAutoRevival, applied to xDamage and toggle index 1.
        if(GameManager.playerUser.player.coin >= xDamageCost)
        {
            if (autoMode == AutoMode.Normal)
            {
                nextFightStamp -= (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
            }
            else
                if (autoMode == AutoMode.xDamage)
            {
                nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
            }
            autoMode = autoMode == AutoMode.xDamage ? AutoMode.Normal : AutoMode.xDamage;
            SetAutoButton(0, AutoButtonState.None);
            SetAutoButton(1, autoMode == AutoMode.xDamage ? AutoButtonState.Check : AutoButtonState.None);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
        }
    }

    /// <summary>
    /// Bang hoi sinh
    /// </summary>
    void OnClickRevive()
    {
        // One-off paid attack from the manual button, which is enabled only while Waiting;
        // autoMode is left unchanged.
        if(GameManager.playerUser.player.coin >= reviveCost)
        {
            this.CallStartBattle(AutoMode.Revival);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
        }
    }

    /// <summary>
    /// Bang x2 damage
    /// </summary>
    void OnClickXDamage()
    {
        if(GameManager.playerUser.player.coin >= xDamageCost)
        {
            this.CallStartBattle(AutoMode.xDamage);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
        }
    }

    /// <summary>
    /// Plays an attack announced by the server's battle, revival or xDamage message, and only while
    /// the socket is open. Paid modes deduct their price from the local coin count and refresh the
    /// HUD, and xDamage hits for 110 instead of 100. RefreshAutoMode runs after the deduction, so
    /// an auto mode the player can no longer pay for is dropped here.
    /// </summary>
    private void StartABattle(AutoMode mode)
    {
        if (bossWs != null && bossWs.IsOpen)
        {
            int damage = 100;
            switch (mode)
            {
                case AutoMode.Revival:
                    GameManager.playerUser.player.coin -= reviveCost;
                    HudController.staticScript.RefreshHud();
                    break;
                case AutoMode.xDamage:
                    damage = 110;
                    GameManager.playerUser.player.coin -= xDamageCost;
                    HudController.staticScript.RefreshHud();
                    break;
            }
            RefreshAutoMode();
            //Attack boss with specific damage
            BattleBossHkController.StaticScript.AttackBoss(damage);
            this.bossFightStatus = BossFightStatus.Fighting;
            this._countTimeAfterClick = this.TimePerClick;
            this.UpdateBtnOnFighting(BossFightStatus.Fighting);
        }
    }

    /// <summary>
    /// Gọi cmd đánh boss
    /// </summary>
    private void CallStartBattle(AutoMode mode)
    {
        // The attack goes out as an HTTP POST to GameAPI.UrlBossAssFight, but only while the
        // socket is open. Paid commands are checked against coin again; when coin is short a
        // dialog is shown and a normal battle is sent instead, so 40 coin against a price of 50
        // sends "battle".
        if (bossWs != null && bossWs.IsOpen)
        {
            JSONObject jsonCallBossHkWs = new JSONObject();
            switch (mode)
            {
                case AutoMode.Normal:
                    jsonCallBossHkWs.AddField("cmd", "battle");
                    break;

                case AutoMode.Revival:
                    if(GameManager.playerUser.player.coin >= reviveCost)
                    {
						jsonCallBossHkWs.AddField("cmd", "revival");
					}
                    else
                    {
						SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
						jsonCallBossHkWs.AddField("cmd", "battle");
					}
                    break;

				case AutoMode.xDamage:
					if (GameManager.playerUser.player.coin >= xDamageCost)
					{
						jsonCallBossHkWs.AddField("cmd", "xDamage");
					}
					else
					{
						SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
						jsonCallBossHkWs.AddField("cmd", "battle");
					}
					break;
            }

            if (DebugManager.staticScript.DebugBossSendMessage)
            {
                DebugManager.staticScript.DebugLog("Send message: " + jsonCallBossHkWs.ToString());
            }
            StartCoroutine(RequestManager.staticScript.RequestPost(
                                                        GameAPI.UrlBossAssFight,
                                                        jsonCallBossHkWs.ToString(),
                                                        OnRequestBattleBossSuccess,
                                                        OnRequestBattleBossFailed));
        }
    }

    /// <summary>
    /// Applies the server's coin change, plays the returned battle, and records when the next
    /// attack is allowed: now plus the battle's time_combat plus the current wait in milliseconds,
    /// which adds 32000 in Normal mode or 3000 in an auto mode.
    /// </summary>
    void OnRequestBattleBossSuccess(string result)
    {
        var battleBossResult = MzConverter.JsonToObject<BattleFinishResult>(result);
        GameManager.playerUser.SetCoinChange(battleBossResult.coin_change, false);

        BattleBossHkController.StaticScript.AttackBoss(battleBossResult, false);

        this.nextFightStamp = MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now) + battleBossResult.battle.time_combat + ((int)this.TimePerFight * 1000);

        this.StartABatlleNew();
    }

    void OnRequestBattleBossFailed(RequestResult result)
    {
        RequestManager.ShowErrorMessage(result);
        // One specific server error code also stops the boss battle; any other failure only shows
        // its message.
        if (result.errorMessage.code.Equals("error.100104"))
        {
            BattleBossHkController.StaticScript.StopBossHk();
        }
    }

    /// <summary>
    /// Shared tail of a successful attack request: redraws the toggles, enters Fighting and shows
    /// the fighting label.
    /// </summary>
    private void StartABatlleNew()
    {
        RefreshAutoMode();
        this.bossFightStatus = BossFightStatus.Fighting;
        this._countTimeAfterClick = this.TimePerClick;
        this.UpdateBtnOnFighting(BossFightStatus.Fighting);
    }

    /// <summary>
    /// End-of-battle callback passed to ShowBattleBossSatThu. It starts the Waiting countdown at
    /// TimePerFight, 32 or 3 seconds, which Update turns into the next attack.
    /// </summary>
    private void CallFinishBattle(object sender, object data)
    {
        timeNextFight = this.TimePerFight;
        this.bossFightStatus = BossFightStatus.Waiting;
    }

    /// <summary>
    /// Writes the LblTime and LblStatus children of BtnOnFighting, and the status text is wrapped
    /// in NGUI colour tags. Only Waiting keeps the time text; Fighting and every other state clear
    /// it.
    /// </summary>
    void UpdateBtnOnFighting(BossFightStatus status, string time = "")
    {
        string statusText = string.Empty;
        switch (status)
        {
            case BossFightStatus.Fighting:
                statusText = string.Format("[ff0000]{0}[-]", GameText.MENUPU_FIGHTING);
                time = string.Empty;
                break;
            case BossFightStatus.Waiting:
                statusText = string.Format("[ffff00]{0}[-]", GameText.MENUPU_WAIT_FOR_HEAL);
                break;
            default:
                statusText = string.Empty;
                time = string.Empty;
                break;
        }

        BtnOnFighting.transform.Find("LblTime").GetComponent<UILabel>().text = time;
        BtnOnFighting.transform.Find("LblStatus").GetComponent<UILabel>().text = statusText;
    }
}

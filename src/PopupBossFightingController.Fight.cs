/*
 * Drives the boss-fight panel: it opens a BestHTTP WebSocket to the boss server, turns incoming
 * JSON messages into HP, ranking, reward and boss-change updates, and starts each fight by posting
 * a battle command over HTTP. The bossFightStatus setter is the only place that shows or hides
 * BtnFight, GroupWaiting and GroupOnFighting. Update runs four timers: the join timeout, the click
 * cooldown, the countdown to the next fight and the steal countdown. A fight goes from Ready or
 * Waiting through CallStartBattle to Fighting, until the battle view calls CallFinishBattle and
 * the countdown restarts. Auto modes choose a paid revival or extra-damage fight and shorten the
 * wait, shifting nextFightStamp so a reconnect can recompute the remaining wait.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System;

public partial class PopupBossFightingController : MzPopupController
{
	public GameObject ViewBossFight;

	public GameObject BtnOnFighting;

	public GameObject HpBar;
	public GameObject LblRecentFight;
	public GameObject LblTop10Name;
	public GameObject LblTop10Damage;
	public GameObject LblTime;
	public GameObject LblPlayerDamage;
	public GameObject LblPlayerCountFight;

	public List<GameObject> listToggleAuto;
	public List<GameObject> listBtnFightMode;

	public UILabel LblCostLeft;
	public UILabel LblCostRight;

	public GameObject BtnFight;
	public GameObject GroupWaiting;
	public GameObject GroupOnFighting;

	/// <summary>
	/// Seconds of click cooldown set each time a fight starts; Update counts _countTimeAfterClick
	/// down from it.
	/// </summary>
	float TimePerClick = 2;
	float TimeWaiting = 30;

	private int reviveCost
	{
		get
		{
			return GameManager.gameData.prices.boss_hk_revival;
		}
	}
	private int xDamageCost
	{
		get
		{
			return GameManager.gameData.prices.boss_hk_xdamage;
		}
	}


	float _countTimeAfterClick = 0;
	/// <summary>
	/// True once the cooldown has run out, at zero or below.
	/// </summary>
	private bool canClick
	{
		get {
			if(_countTimeAfterClick <= 0)
				return true;
			return false;
		}
	}


	/// <summary>
	/// Seconds to wait between fights: the boss's combat time plus 2 in Normal mode (30 until
	/// ShowPopup sets it), otherwise the fixed 3 seconds shared by both paid modes.
	/// </summary>
	private float TimePerFight
	{
		get
		{
			switch(autoMode)
			{
			case AutoMode.Normal:
				return _timePerFightNormal;
			case AutoMode.Revival:
				return _timePerKnbFight;
			case AutoMode.xDamage:
				return _timePerKnbFight;
			default:
				return _timePerKnbFight;
			}
		}
	}


	float timeNextFight = 0;
	BossFightStatus _bossFightStatus;
	private AutoMode autoMode;
	public BossFightStatus bossFightStatus{
		get{
			return _bossFightStatus;
		}
		set{
			_bossFightStatus = value;

			BtnFight.SetActive(false);
			GroupWaiting.SetActive(false);
			GroupOnFighting.SetActive(false);

			// Revive and extra-damage buttons can be pressed only while waiting for the next
			// fight.
			listBtnFightMode[0].GetComponent<UIButton>().isEnabled = (value == BossFightStatus.Waiting);
			listBtnFightMode[1].GetComponent<UIButton>().isEnabled = (value == BossFightStatus.Waiting);
			// RefreshAutoMode runs before the switch so that the Lock set for Waiting overrides
			// the Check or None it assigns to the checkboxes.
			RefreshAutoMode();

			switch(value)
			{
			case BossFightStatus.Ready:
				BtnFight.SetActive(true);
				break;
			case BossFightStatus.Fighting:
				GroupOnFighting.SetActive(true);
				break;
			case BossFightStatus.Waiting:
				SetAutoButton(0,AutoButtonState.Lock);
				SetAutoButton(1,AutoButtonState.Lock);
				break;
			case BossFightStatus.PvpBattle:
				// Entering a PvP battle forces the score tab back into view.
				ScoreTab.GetComponent<UIToggle>().value = true;
				break;
			}
		}
	}

	public bool onShowPopup = false;

	BestHTTP.WebSocket.WebSocket bossWs;
	/// <summary>
	/// Same test as the bossWs != null checks in ShowPopup, ClosePopup and EndBossFight, so it is
	/// true from OpenConnection until EndBossFight, even before the socket opens.
	/// </summary>
	public bool onFightingBoss
	{
		get{
			return bossWs != null;
		}
	}

	/// <summary>
	/// Reward snapshot from the last BeginBattle, Revival or XDamage message; FinishBattle combines
	/// it with the final reward.
	/// </summary>
	private RewardScript _tmpReward = null;

	/// <summary>
	/// Set by the first Join or Update message of a connection and cleared in EndBossFight, so each
	/// new connection hides its loading screen once.
	/// </summary>
	private bool getFirstMessage = false;

	private CharacterScript bossScript;

	private BossInfoData bossInfoData;

	/// <summary>
	/// Wraps the text in NGUI colour tags for ranks 0 to 2, e.g. i = 1 gives "[ff00ff]name[-]";
	/// ranks 3 and up come back unchanged.
	/// </summary>
	private string ColorForTopDamage(string name, int i)
	{
		switch (i)
		{
		case 0:
			return "[ffff00]"+ name +"[-]";
		case 1:
			return "[ff00ff]"+ name +"[-]";
		case 2:
			return "[00aeff]"+ name +"[-]";
		default:
			return name;
		}
	}


	/// <summary>
	/// Normal-mode wait in seconds, replaced by time_combat + 2 in ShowPopup; the 3-second value
	/// below serves both paid modes.
	/// </summary>
	private float _timePerFightNormal = 30;
	private float _timePerKnbFight = 3;

	/// <summary>
	/// Wires the two auto checkboxes to toggle handlers and the two mode buttons to one-off paid
	/// fights.
	/// </summary>
	void Start()
	{
		EventDelegate.Set(listToggleAuto[0].GetComponent<UIButton>().onClick, OnClickAutoRevival);
		EventDelegate.Set(listToggleAuto[1].GetComponent<UIButton>().onClick, OnClickAutoXDamage);

		EventDelegate.Set(listBtnFightMode[0].GetComponent<UIButton>().onClick, OnClickRevive);
		EventDelegate.Set(listBtnFightMode[1].GetComponent<UIButton>().onClick, OnClickXDamage);
	}

	/// <summary>
	/// Maps a checkbox state to its sprite; only Lock also disables the button.
	/// </summary>
	void SetAutoButton(int i, AutoButtonState state)
	{
		switch(state)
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
	/// Re-applies the checkbox sprites for the current auto mode and drops back to Normal when the
	/// player's coins fall below that mode's cost.
	/// </summary>
	void RefreshAutoMode()
	{
		switch(autoMode)
		{
		case AutoMode.Revival:
			SetAutoButton(1,AutoButtonState.None);
			
			if(GameManager.playerUser.player.coin < reviveCost)
			{
				SetAutoButton(0,AutoButtonState.None);	
				
				autoMode = AutoMode.Normal;
			}
			
			else
				SetAutoButton(0,AutoButtonState.Check);
			
			break;
		case AutoMode.xDamage:
			SetAutoButton(0,AutoButtonState.None);
			if(GameManager.playerUser.player.coin < xDamageCost)
			{
				SetAutoButton(1,AutoButtonState.None);

				autoMode = AutoMode.Normal;
			}
			
			else
				SetAutoButton(1,AutoButtonState.Check);
			
			break;
		default:
			SetAutoButton(0,AutoButtonState.None);
			SetAutoButton(1,AutoButtonState.None);
			break;
		}


	}

	/// <summary>
	/// Toggles auto revival. Paid modes wait 3 seconds instead of the normal wait, so
	/// nextFightStamp moves by the difference: with the defaults 30 and 3, turning it on from
	/// Normal pulls the stamp 27000 earlier and turning it off pushes it 27000 later; switching
	/// over from xDamage leaves it unchanged because both paid modes share the same wait.
	/// </summary>
	void OnClickAutoRevival()
	{
		if(GameManager.playerUser.player.coin >= reviveCost)
		{

			if(autoMode == AutoMode.Normal)
			{
				nextFightStamp -= (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
			}
			else if(autoMode == AutoMode.Revival)
			{
				nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
			}
            autoMode = (autoMode == AutoMode.Revival) ? AutoMode.Normal : AutoMode.Revival;

			SetAutoButton(1,AutoButtonState.None);
            SetAutoButton(0,(autoMode == AutoMode.Revival) ? AutoButtonState.Check : AutoButtonState.None);
		}
		else
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
		}
	}

	/// <summary>
	/// Mirror of OnClickAutoRevival for the extra-damage mode, with the same stamp shift.
	/// </summary>
	void OnClickAutoXDamage()
	{
		if(GameManager.playerUser.player.coin >= xDamageCost)
		{
			if(autoMode == AutoMode.Normal)
			{
				nextFightStamp -= (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
			}
			else if(autoMode == AutoMode.xDamage)
			{
				nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
			}


			autoMode = (autoMode == AutoMode.xDamage) ? AutoMode.Normal : AutoMode.xDamage;

			SetAutoButton(0,AutoButtonState.None);
			SetAutoButton(1,(autoMode == AutoMode.xDamage ) ? AutoButtonState.Check : AutoButtonState.None);
		}
		else
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
		}
	}



	/// <summary>
	/// Opens or re-shows the panel. A null bossInfo keeps the earlier bossInfoData, which must
	/// already be set before the first connection because the battle view is created from its
	/// boss_id.
	/// </summary>
	public void ShowPopup(BossInfoData bossInfo = null)
	{
		base.OnShowPopup();

		LblCostLeft.text = reviveCost.ToString();
		LblCostRight.text = xDamageCost.ToString();

		if(bossInfo != null)
		{
			bossInfoData = bossInfo;
			bossScript = GameManager.gameData.GetMobById(bossInfoData.boss_id);
			// E.g. time_combat 20 gives a 22-second normal wait.
			_timePerFightNormal = bossInfoData.time_combat + 2;
		}
		
		ViewBossFight.SetActive(true);

		// With no socket a new session starts: loading screen, auto mode reset, socket open and
		// battle view setup; otherwise the running session is simply shown again.
		if(bossWs == null)
		{
			SystemManager.staticScript.LoadingScreen.SetActive(true, string.Empty);

			ResetAutoMode();
			OpenConnection();

			// CallFinishBattle and OnResponPvp are the battle view's hooks back into this panel's
			// fight and steal timers.
			BattleBossHkController.StaticScript.ShowBattleBossHk(bossInfoData.boss_id, CallFinishBattle, 1000, 1000, true, true, onResendPerHit, GenerateBossLevel(1), OnResponPvp, string.Empty);
			UpdateBtnOnFighting(BossFightStatus.Ready,string.Empty);
		}
		else
		{
			base.gameObject.SetActive(true);
		}

		SetViewBossFighting(true);
	}

	/// <summary>
	/// Returns to Normal and adds back the 27000 (with defaults) that turning a paid mode on had
	/// pulled off nextFightStamp.
	/// </summary>
	void ResetAutoMode()
	{
		if(autoMode != AutoMode.Normal)
		{
			autoMode = AutoMode.Normal;
			SetAutoButton(0, AutoButtonState.None);
			SetAutoButton(1, AutoButtonState.None);
			
			nextFightStamp += (long)(_timePerFightNormal - _timePerKnbFight) * 1000;
		}
	}

	void onResendPerHit(System.Object sender, System.Object data)
	{
	}

	public void OnClickHudBossFighting()
	{
		SetViewBossFighting(!onShowPopup);
	}

	/// <summary>
	/// Slides the panel in or out with its TweenPosition and swaps the HUD button sprite;
	/// onShowPopup records which side it is on.
	/// </summary>
	private void SetViewBossFighting(bool isShow)
	{
		if(isShow)
		{
			onShowPopup = true;
			ViewBossFight.GetComponent<TweenPosition>().PlayForward();
			BtnOnFighting.GetComponent<UIButton>().normalSprite = "bt_boss_hk_close";
		}
		else
		{
			onShowPopup = false;
			ViewBossFight.GetComponent<TweenPosition>().PlayReverse();
			BtnOnFighting.GetComponent<UIButton>().normalSprite = "bt_boss_hk_open";
		}
	}
	
	/// <summary>
	/// While a socket exists the panel only slides away and the object stays active, so Update
	/// keeps running the timers; without one the object is deactivated.
	/// </summary>
	public override void ClosePopup()
	{
		base.ClosePopup();
		if(bossWs != null)
		{
			SetViewBossFighting(false);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sends the absolute value of a hit's damage, passed in as sender, as a damage command; it
	/// calls bossWs.Send directly, so the socket must exist.
	/// </summary>
	private void CallSingleAttackDamage(System.Object sender, System.Object data)
	{
		int _attackDamage = (int)sender;
		JSONObject damageObj = new JSONObject();
		damageObj.AddField("cmd", "damage");
		damageObj.AddField("damage", Mathf.Abs(_attackDamage));
		
		bossWs.Send(damageObj.ToString());
		if(DebugManager.staticScript.DebugBossSendMessage)
			DebugManager.staticScript.DebugLog("Send message: " + damageObj.ToString());
	}
	
	
	/// <summary>
	/// Posts the fight request over HTTP only while the socket is open; otherwise nothing is sent
	/// and the status is unchanged. A paid mode the player cannot afford shows a message and is
	/// sent as a plain battle command.
	/// </summary>
	void CallStartBattle(AutoMode mode)
	{
		if(bossWs != null && bossWs.IsOpen)
		{
			JSONObject battleObj = new JSONObject();

			switch(mode)
			{
			case AutoMode.Normal:
				battleObj.AddField("cmd", "battle");
				break;
			case AutoMode.Revival:
				if(GameManager.playerUser.player.coin >= reviveCost)
				{
					battleObj.AddField("cmd", "revival");
				}
				else
				{
					SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
					battleObj.AddField("cmd", "battle");
				}
				break;
			case AutoMode.xDamage:
				if(GameManager.playerUser.player.coin >= xDamageCost)
				{
					battleObj.AddField("cmd", "xDamage");
				}
				else
				{
					SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
					battleObj.AddField("cmd", "battle");
				}
				break;
			}
			
			if(DebugManager.staticScript.DebugBossSendMessage)
				DebugManager.staticScript.DebugLog("Send message: " + battleObj.ToString());
			
			StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBossFight, battleObj.ToString(), OnRequestBattleBossSuccess, null, -1));
		}
	}

	/// <summary>
	/// Applies the server's fight result: coin change, the hit on the boss, the time the next fight
	/// is allowed and the damage labels.
	/// </summary>
	void OnRequestBattleBossSuccess(string result)
	{
		BattleFinishResult bs = MzConverter.JsonToObject<BattleFinishResult>(result);

		GameManager.playerUser.SetCoinChange(bs.coin_change, false);
		BattleBossHkController.StaticScript.AttackBoss(bs, false);
		
		// Adds time_combat and the mode's wait times 1000 to the server clock; in a paid mode the
		// wait part is 3 * 1000 = 3000.
		nextFightStamp = MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now) + bs.battle.time_combat + (int)TimePerFight * 1000;

		UpdatePlayerDamage(bs.count, bs.total_score);

		StartABatlleNew();
	}

	/// <summary>
	/// Shared tail of a started fight: re-check the auto mode, switch to Fighting, start the click
	/// cooldown and mark the HUD button.
	/// </summary>
	private void StartABatlleNew()
	{
		RefreshAutoMode();
		bossFightStatus = BossFightStatus.Fighting;
		
		_countTimeAfterClick = TimePerClick;
		UpdateBtnOnFighting(BossFightStatus.Fighting, string.Empty);
	}

	/// <summary>
	/// Starts a fight announced by the socket: paid modes take their cost from the local coin count
	/// and refresh the HUD, and the attack uses skill value 100, or 110 for xDamage.
	/// </summary>
	private void StartABattle(AutoMode mode)
	{
		if(bossWs != null && bossWs.IsOpen)
		{
			int modeSkill = 100;
			switch(mode)
			{
			case AutoMode.Revival:
				GameManager.playerUser.player.coin -= reviveCost;
				HudController.staticScript.RefreshHud();
				break;
			case AutoMode.xDamage:
				modeSkill = 110;
				GameManager.playerUser.player.coin -= xDamageCost;
				HudController.staticScript.RefreshHud();
				break;
			}

			RefreshAutoMode();

			BattleBossHkController.StaticScript.AttackBoss(modeSkill);
			bossFightStatus = BossFightStatus.Fighting;

			_countTimeAfterClick = TimePerClick;

			UpdateBtnOnFighting(BossFightStatus.Fighting, string.Empty);
		}
	}

	/// <summary>
	/// Battle view callback when a fight ends; the next fight waits TimePerFight seconds, counted
	/// down in Update.
	/// </summary>
	private void CallFinishBattle(System.Object sender, System.Object data)
	{
		timeNextFight = TimePerFight;

		bossFightStatus = BossFightStatus.Waiting;
	}

	/// <summary>
	/// After a PvP battle the steal list is shown again in timePerSteal seconds, and a countdown
	/// already at zero is raised to 1 so the next fight starts a second later rather than on this
	/// frame.
	/// </summary>
	private void OnResponPvp(System.Object sender, System.Object data)
	{
		_countdownSteal = timePerSteal;
		_needCountdownSteal = true;

		if(timeNextFight <= 0)
			timeNextFight = 1;
		bossFightStatus = BossFightStatus.Waiting;
	}


	CharacterScript GenerateBossLevel(int level)
	{
		CharacterScript boss = GameManager.gameData.GetMobById(bossInfoData.boss_id);
		CharacterScript mobClone =  boss.Clone() as CharacterScript;
		
		return mobClone;
	}
	
	/// <summary>
	/// The time text is kept only for Waiting; every other status clears it, and only Fighting and
	/// Waiting get a coloured status text.
	/// </summary>
	void UpdateBtnOnFighting(BossFightStatus status, string time = "")
	{
		
		string tmpStatus = string.Empty;
		
		if(status == BossFightStatus.Fighting)
		{
			tmpStatus = string.Format("[ff0000]{0}[-]",GameText.MENUPU_FIGHTING);
			time = string.Empty;
		}
		else if(status == BossFightStatus.Waiting)
		{
			tmpStatus = string.Format("[ffff00]{0}[-]",GameText.MENUPU_WAIT_FOR_HEAL);
		}
		else
		{
			tmpStatus = string.Empty;
			time = string.Empty;
		}
		
		BtnOnFighting.transform.Find("LblTime").GetComponent<UILabel>().text = time;
		BtnOnFighting.transform.Find("LblStatus").GetComponent<UILabel>().text = tmpStatus;
	}

	/// <summary>
	/// Dispatches one socket message: the JSON is read once for its type, then read again as the
	/// matching command class.
	/// </summary>
	private void OnReceiveNewMessage(string data)
	{
		WsBossMessage message = MzConverter.JsonToObject<WsBossMessage>(data);
		
		WsBossMessageType command = message.messageType;
		switch (command)
		{
		case WsBossMessageType.Join:
			WsBossMessage.JoinCommand join = MzConverter.JsonToObject<WsBossMessage.JoinCommand>(data);
			UpdatePlayerDamage(join.count, join.total_score);
			// The first Join or Update of a connection hides the loading screen that OnOpen showed
			// again and, if no wait is pending, requests a fight at once.
			if (!getFirstMessage)
			{
				// Join sets up the boss at its current level with its full health as both current
				// and maximum.
				BattleBossHkController.StaticScript.ChangeBoss(bossInfoData.boss_id, GenerateBossLevel(join.boss_level), (int)GenerateBossLevel(join.boss_level).TotalHealth, (int)GenerateBossLevel(join.boss_level).TotalHealth);
				SystemManager.staticScript.LoadingScreen.SetActive(false, string.Empty);
				getFirstMessage = true;
				if(timeNextFight <= 0)
				{
					BeginBossFight();
				}
			}
			break;
		case WsBossMessageType.Update:
			WsBossMessage.UpdateCommand update = MzConverter.JsonToObject<WsBossMessage.UpdateCommand>(data);
			RefreshViewWhenReceiveUpdateCommand(update);
			if (!getFirstMessage)
			{
				SystemManager.staticScript.LoadingScreen.SetActive(false, string.Empty);
				getFirstMessage = true;
				if(timeNextFight <= 0)
				{
					BeginBossFight();
				}
			}
			break;
		case WsBossMessageType.Error:
			WsBossMessage.ErrorCommand error = MzConverter.JsonToObject<WsBossMessage.ErrorCommand>(data);
			HandleError(error);
			break;
		case WsBossMessageType.End:
			BattleBossHkController.StaticScript.StopBossHk();
			break;
		case WsBossMessageType.LastHit:
			WsBossMessage.LastHitCommand last = MzConverter.JsonToObject<WsBossMessage.LastHitCommand>(data);
			// Announces the kill; the level shown is next_boss_level - 1, e.g. 5 announces Lv.4.
			// bossScript comes from ShowPopup.
			string tmpString = string.Format("{0} {1} {2} {3}",GameText.MENUPU_PLAYER,last.player_name, GameText.MENUPU_PLAYER_KILL_BOSS, bossScript.name + " " + GameText.MENUPU_LV + "." + (last.next_boss_level-1).ToString());
			
			SystemManager.staticScript.NewsMessage.ShowMessage(tmpString, 1);
			BattleBossHkController.StaticScript.ChangeBoss(bossInfoData.boss_id, GenerateBossLevel(last.next_boss_level), (int)GenerateBossLevel(last.next_boss_level).TotalHealth, (int)GenerateBossLevel(last.next_boss_level).TotalHealth);
			break;
		case WsBossMessageType.BeginBattle:
			WsBossMessage.BeginBattleCommand begin = MzConverter.JsonToObject<WsBossMessage.BeginBattleCommand>(data);
			// Each begin-type message stores its reward snapshot for the FinishBattle message that
			// follows.
			_tmpReward = begin.GetRewardBattle;
			
			HudController.staticScript.ShowEndBattle(new BattleLog{logType = BattleLog.LogBattleType.BossHk,  monsterName = bossScript.name});
			StartABattle(AutoMode.Normal);
			
			break;
		case WsBossMessageType.Revival:
			WsBossMessage.BeginBattleCommand revival = MzConverter.JsonToObject<WsBossMessage.BeginBattleCommand>(data);
			_tmpReward = revival.GetRewardBattle;
			
			HudController.staticScript.ShowEndBattle(new BattleLog{logType = BattleLog.LogBattleType.BossHk,  monsterName = bossScript.name});
			StartABattle(AutoMode.Revival);
			break;
		case WsBossMessageType.XDamage:
			WsBossMessage.BeginBattleCommand xDamage = MzConverter.JsonToObject<WsBossMessage.BeginBattleCommand>(data);
			_tmpReward = xDamage.GetRewardBattle;
			HudController.staticScript.ShowEndBattle(new BattleLog{logType = BattleLog.LogBattleType.BossHk, monsterName = bossScript.name});
			StartABattle(AutoMode.xDamage);
			break;
		case WsBossMessageType.FinishBattle:
			WsBossMessage.FinishBattleCommand finish = MzConverter.JsonToObject<WsBossMessage.FinishBattleCommand>(data);
			
			UpdatePlayerDamage(finish.count, finish.total_score);
			
			// A reward is granted only when both snapshots exist; otherwise FinishBattle only
			// updates the damage labels.
			if(_tmpReward != null && finish.GetRewardBattle != null)
			{
				RewardBattleDetail reward = new RewardBattleDetail(_tmpReward, finish.GetRewardBattle);
				
				GameManager.playerUser.AddReward(reward.rewardReceive);
				HudController.staticScript.ShowEndBattle(new BattleLog{isWin=true,reward =reward.rewardReceive, listItemAutoSell=reward.rewardAutoSell.items, logType = BattleLog.LogBattleType.BossHk, monsterName = bossScript.name});
			}
			break;
		case WsBossMessageType.Steal:
			// Steal lists pushed by the socket go through the same handler as the HTTP list
			// request.
			OnGetListStealSuccess(data);
			break;
		case WsBossMessageType.LostPoint:
			WsBossMessage.LostPointCommand lost = MzConverter.JsonToObject<WsBossMessage.LostPointCommand>(data);
			
			SystemManager.staticScript.DialogMessage.ShowMessage(lost.message);
			break;
		}
	}

	private void HandleError(WsBossMessage.ErrorCommand message)
	{
		WsBossErrorCode error = message.errorCode;
		switch (error)
		{
		case WsBossErrorCode.MissingCoin:
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
			break;
		case WsBossErrorCode.PlayerNotReady:
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_WAITING_FOR_HEAL);
			break;
		}
	}

	/// <summary>
	/// Ends the session: closes the socket, undoes the auto-mode stamp shift and clears
	/// getFirstMessage; with bossWs now null, ClosePopup deactivates the object.
	/// </summary>
	public void EndBossFight()
	{
		if (bossWs != null)
		{
			bossWs.Close();
			ResetAutoMode();
		}
		bossWs = null; 
		getFirstMessage = false;
		ClosePopup();
	}

	private void UpdatePlayerDamage(int count, int totalDamage)
	{
		LblPlayerCountFight.GetComponent<UILabel>().text = string.Format("{0} {1} [00ff00]{2}[-] {3}", GameManager.playerUser.player.name, GameText.MENUPU_BOSS_KILL, count, GameText.EVT_MCTB_TURN);
		LblPlayerDamage.GetComponent<UILabel>().text = totalDamage.ToString();
	}

	/// <summary>
	/// Rebuilds recent fights (up to 3 lines), the top 10 and the HP bar from an Update message; a
	/// null or empty list leaves its label as it was.
	/// </summary>
	private void RefreshViewWhenReceiveUpdateCommand(WsBossMessage.UpdateCommand message)
	{
		if (!MzUtilities.IsNullOrEmpty(message.history))
		{
			StringBuilder history = new StringBuilder();
			for (int i = 0; i < 3; i++)
			{
				if (i < message.history.Count)
				{
					history.AppendLine(string.Format("[00aeff]{0}[-] {1} [00ff00]{2}[-], {3} [ff0000]{4}[-]",
					                                 message.history[i].name, GameText.MENUPU_KILL_TURN, message.history[i].count,
					                                 GameText.MENUPU_DAMAGE, message.history[i].total_score));
				}
			}
			LblRecentFight.GetComponent<UILabel>().text = history.ToString();
		}

		if (!MzUtilities.IsNullOrEmpty(message.top))
		{
			StringBuilder nameTops = new StringBuilder();
			StringBuilder damageTops = new StringBuilder();
			for (int i = 0; i < 10; i++)
			{
				if (i < message.top.Count)
				{
					// The format string goes through ColorForTopDamage first; its tags hold no
					// braces, so {0} to {2} still fill in, e.g. rank 1 "A" at level 7 becomes
					// "[ffff00]1. A - Lv.7" with a newline inside the tag.
					nameTops.AppendFormat(ColorForTopDamage("{0}. {1} - Lv.{2}\n", i), (i + 1).ToString(), message.top[i].name, message.top[i].level);
				}
				else
				{
					// Ranks with no entry still print their number so the name column always has
					// 10 rows, while the damage column lists only existing entries.
					nameTops.AppendLine(ColorForTopDamage((i + 1).ToString() + ". ", i));
				}

				if (i < message.top.Count)
				{
					damageTops.AppendLine(ColorForTopDamage(message.top[i].total_score.ToString(), i));
				}
			}

			nameTops.Append("[-]");
			damageTops.Append("[-]");

			LblTop10Name.GetComponent<UILabel>().text = nameTops.ToString();
			LblTop10Damage.GetComponent<UILabel>().text = damageTops.ToString();
		}

		// Guards the division: health 750 with 250 lost gives 0.75; a zero total skips both the
		// bar and the battle view.
		if ((message.health + message.health_lost) > 0)
		{
			HpBar.GetComponent<UISlider>().value = ((float)message.health) / ((float)(message.health + message.health_lost));


			BattleBossHkController.StaticScript.UpdateHpBoss(bossInfoData.boss_id,message.health,message.health + message.health_lost);
		}
	}

	/// <summary>
	/// Socket address made of the websocket base, "/boss/" and the session token.
	/// </summary>
	string UrlWsBoss
	{
		get{
			return GameAPI.websocket + "/boss/" + ServerManager.token;
		}
	}

	/// <summary>
	/// Registers the handlers and ping thread before Open, and arms the join timeout that Update
	/// counts down and OnOpen cancels.
	/// </summary>
	private void OpenConnection()
	{
		bossWs = new BestHTTP.WebSocket.WebSocket(new Uri(UrlWsBoss));

		bossWs.OnOpen += OnOpen;
		bossWs.OnMessage += OnMessageReceived;
		bossWs.OnClosed += OnClosed;
		bossWs.OnError += OnError;
		bossWs.StartPingThread = true;

		DebugManager.staticScript.DebugLog("Try cnnect boss fight: " + UrlWsBoss);
		
		tryJoinBoss = true;

		bossWs.Open();
		_countdownJoinBoss = timeoutJoinBoss;

	}

	void Update()
	{
		if(tryJoinBoss)
		{
			if(_countdownJoinBoss > 0)
			{
				_countdownJoinBoss -= Time.deltaTime;

			}
			else
			{
				// No OnOpen within timeoutJoinBoss seconds is reported through OnError with a null
				// socket and exception.
				tryJoinBoss = false;
				_countdownJoinBoss = 0;
				OnError(null, null);
			}
		}

		if(_countTimeAfterClick > 0)
		{
			_countTimeAfterClick -= Time.deltaTime;
		}
		
		if(timeNextFight > 0)
		{
			timeNextFight -= Time.deltaTime;
		}
		
		// While waiting, the rounded countdown shows on both labels; at zero a fight is requested
		// and the countdown set to 2, so the request repeats every 2 seconds until a response
		// moves the status away from Waiting.
		if (_bossFightStatus == BossFightStatus.Waiting) 
		{
			if(timeNextFight <= 0)
					timeNextFight = 0;

			LblTime.GetComponent<UILabel>().text = Mathf.RoundToInt(timeNextFight).ToString();

			UpdateBtnOnFighting(BossFightStatus.Waiting, Mathf.RoundToInt(timeNextFight).ToString());
			
			if(timeNextFight <= 0)
			{
				BeginBossFight();
				timeNextFight = 2;
			}
		}

		// Steal countdown: shows the remaining whole seconds, then shows the last received steal
		// list once when it reaches zero.
		if(_needCountdownSteal == true && _countdownSteal > 0)
		{
			_countdownSteal -= Time.deltaTime;
			
			LblStealStatus.GetComponent<UILabel>().text = string.Format("[ffff00]{0} ... {1}[-]",GameText.MENUPU_TIME_WAIT, (int)_countdownSteal);
		}
		if(_needCountdownSteal == true && _countdownSteal <= 0)
		{
			_needCountdownSteal = false;
			ShowStealList(lastStealData);
		}
	}

	private void OnMessageReceived(BestHTTP.WebSocket.WebSocket ws, string message)
	{
		if (DebugManager.staticScript.DebugBossUpdate)
		{
			DebugManager.staticScript.DebugLog("Boss Message: " + message);
		}
		OnReceiveNewMessage(message);
	}

	private void OnClosed(BestHTTP.WebSocket.WebSocket ws, UInt16 code, string message)
	{
		DebugManager.staticScript.DebugLog("Close connection boss fight - Hẹn gặp lại lần sau :3");
		BattleBossHkController.StaticScript.StopBossHk();
	}

	/// <summary>
	/// Also reached from the join timeout with both arguments null.
	/// </summary>
	private void OnError(BestHTTP.WebSocket.WebSocket ws, System.Exception ex)
	{
		DebugManager.staticScript.DebugLogError(ws + " - " + ex);
		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_BOSS_CONNECTION_ERROR, null);
		BattleBossHkController.StaticScript.StopBossHk();
	}

	/// <summary>
	/// Cancels the join timeout and shows the panel. The loading screen is shown again at the end
	/// and stays until the first Join or Update message.
	/// </summary>
	private void OnOpen(BestHTTP.WebSocket.WebSocket ws)
	{
		tryJoinBoss = false;
		_countdownJoinBoss = 0;
		
		DebugManager.staticScript.DebugLog("Connect boss fight: " + UrlWsBoss);

		SystemManager.staticScript.LoadingScreen.SetActive(false, string.Empty);
		base.gameObject.SetActive(true);

		UpdatePlayerDamage(0, 0);

		if(alreadyFightBoss)
		{
			// The stamp difference is divided by 1000 in long arithmetic, e.g. 12500 gives 12
			// seconds; a stamp already passed gives zero or less, which Update treats as due.
			timeNextFight = (nextFightStamp - MzConverter.DatetimeToUnixTime(TimeServerController.StaticScript.Now)) / 1000;
			bossFightStatus = BossFightStatus.Waiting;
		}
		else
		{
			bossFightStatus = BossFightStatus.Ready;
		}

		SystemManager.staticScript.LoadingScreen.SetActive(true, string.Empty);

		alreadyFightBoss = true;
	}

	/// <summary>
	/// Set after the first successful open, so later opens resume the countdown instead of starting
	/// in Ready.
	/// </summary>
	bool alreadyFightBoss = false;
	/// <summary>
	/// Kept in the units of DatetimeToUnixTime, which the division by 1000 in OnOpen treats as
	/// milliseconds.
	/// </summary>
	long nextFightStamp = 0;

	private void BeginBossFight()
	{
		CallStartBattle(autoMode);
	}

	public void OnClickBtnFight()
	{
		BeginBossFight();
	}


	/// <summary>
	/// One-off paid fight; the coin check is repeated in CallStartBattle.
	/// </summary>
	void OnClickRevive()
	{
		if(GameManager.playerUser.player.coin >= reviveCost)
		{
			CallStartBattle(AutoMode.Revival);
		}
		else
		{
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
		}
	}


	void OnClickXDamage()
	{
		if(GameManager.playerUser.player.coin >= xDamageCost)
		{
			CallStartBattle(AutoMode.xDamage);
		}
		else
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NotEnoughCoin);
		}
	}

	public enum BossFightStatus
	{
		Ready,
		Fighting,
		Waiting,
		PvpBattle, 
		EndBossNextTurn
	}

	/// <summary>
	/// Normal is the free fight; Revival and xDamage are paid and sent as the "revival" and
	/// "xDamage" commands.
	/// </summary>
	private enum AutoMode
	{
		Normal,
		Revival,
		xDamage
	}


	private enum AutoButtonState
	{
		Check,
		None,
		Lock
	}
}

/*
 * Drives a clan mining tab with two views: one for the player's own clan mine, with its timers and
 * action buttons, and one listing up to four rival mines to raid. ShowMe fetches the state from
 * the server into miningInfo. Each later server reply either replaces miningInfo or patches fields
 * in it, and ReloadMiningView then rebuilds labels, buttons and countdowns from it. Timers
 * registered with TimeServerController call GetViewMining again when they expire, so the view
 * re-syncs with the server. ShowMe must run first, because it sets controller and the item data
 * that the other methods read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class PopupClan_Tab_ClanMining : PopupClan_BaseTab
{
	/// <summary>
	/// Server reply of the mining view. is_owner gates the whole mine panel and is_master shows
	/// BtnFunc1. turn and turn_steal are counts checked against the configured maxima. time_end,
	/// compared with the server time, decides whether the mine counts as active.
	/// </summary>
	public class MiningInfo
	{
		[JsonProperty(PropertyName = "is_owner")]
		public bool is_owner { get; set;}
		[JsonProperty(PropertyName = "is_master")]
		public bool is_master { get; set;}
		[JsonProperty(PropertyName = "time_end")]
		public long time_end { get; set;}
		[JsonProperty(PropertyName = "dedicate")]
		public int dedicate { get; set;}
		[JsonProperty(PropertyName = "turn")]
		public int turn { get; set;}
		[JsonProperty(PropertyName = "turn_steal")]
		public int turn_steal { get; set;}
		[JsonProperty(PropertyName = "mine")]
		public ClanMyMine my_mine { get; set;}
		[JsonProperty(PropertyName = "mines")]
		public List<StealMine> mines { get; set;}
		[JsonProperty(PropertyName = "logs")]
		public List<VanTieuLogBattle> logs { get; set;}
	}
	
	public enum ClanMyMineStatus
	{
		START,
		WAITING,
		END
	}
	
	public class ClanMyMine
	{
		[JsonProperty(PropertyName = "id")]
		public string id { get; set; }
		[JsonProperty(PropertyName = "level")]
		public int level { get; set; }
		[JsonProperty(PropertyName = "stealer")]
		public object stealer { get; set; }
		[JsonProperty(PropertyName = "status")]
		public string status { get; set; }
		/// <summary>
		/// Maps the server's status string. Anything other than the three known words, null
		/// included, falls back to END, which offers the start-mining button.
		/// </summary>
		public ClanMyMineStatus MineStatus {
			get {
				switch (status) {
				case "END":
					return ClanMyMineStatus.END;
				case "START":
					return ClanMyMineStatus.START;
				case "WAITING":
					return ClanMyMineStatus.WAITING;
				}
				return ClanMyMineStatus.END;
			}
		}
		[JsonProperty(PropertyName = "end_time")]
		public long end_time { get; set; }
		[JsonProperty(PropertyName = "protect_time")]
		public long protect_time { get; set; }
		[JsonProperty(PropertyName = "dedicate")]
		public int dedicate { get; set; }
	}
	
	public class StealMine
	{
		[JsonProperty(PropertyName = "id")]
		public string id { get; set; }
		[JsonProperty(PropertyName = "name")]
		public string name { get; set; }
		[JsonProperty(PropertyName = "server")]
		public string server { get; set; }
		[JsonProperty(PropertyName = "level")]
		public int level { get; set; }
	}
	
	/// <summary>
	/// Selects which of the two groups SwitchView shows; the current choice is kept in
	/// currentState.
	/// </summary>
	public enum MiningState
	{
		Mining,
		Steal
	}
	
	public GameObject GroupMinging;
	public GameObject GroupStealing;
	public GameObject PrefabMine;
	/// <summary>
	/// Built lazily on the first steal view from PrefabMine itself plus three clones. That gives
	/// four slots, matching the four positions RefreshStealList draws.
	/// </summary>
	List<GameObject> ListPrefabMine;

	public UIGrid GridButton;
	public UIButton BtnFunc1;
	public UIButton BtnFunc2;
	public UIButton BtnFunc3;
	public UIButton BtnBack;
	public UIButton BtnRefresh;
	public UIButton BtnProtect;
	public UIButton BtnLog;
	public GameObject ImageMine;
	public UILabel LblQuyBang;
	public UILabel LblTimeRemain;
	public UILabel LblMineLevel;
	public UILabel LblMessage;
	public UILabel DesTimeMining;
	public UILabel LblTimeMining;
	public UILabel LblProtectTime;

	MiningInfo miningInfo;
	MiningState currentState;
	ItemData dtlItemData;
	ItemScript dtlItemScript;
	/// <summary>
	/// Ten candidate local positions for mine buttons in the steal view. RefreshStealList picks
	/// four of them on each refresh.
	/// </summary>
	List<Vector3> listMinePos = new List<Vector3> {
		new Vector3(-281, 6, 0),
		new Vector3(224, 40, 0),
		new Vector3(-64f, 94, 0),
		new Vector3(-104, -79, 0),
		new Vector3(138, -110, 0),
		new Vector3(-228, 121, 0),
		new Vector3(282, -80, 0),
		new Vector3(90, 96, 0),
		new Vector3(22, -26, 0),
		new Vector3(-245, -111, 0)
	};
	
	string timerProtect = "clanProtectMine";
	string timerActiveMine = "clanActiveMine";
	string timerMining = "clanMining";
	
	/// <summary>
	/// Each of these limits and prices reads the loaded clan config and falls back to 5 while
	/// clan_config is null.
	/// </summary>
	int turn_mining_max {
		get {
			if (GameManager.gameData.clan_config != null) {
				return GameManager.gameData.clan_config.turn_mining;
			}
			return 5;
		}
	}
	
	int turn_steal_max {
		get {
			if (GameManager.gameData.clan_config != null) {
				return GameManager.gameData.clan_config.turn_steal_max;
			}
			return 5;
		}
	}
	
	int price_protect_mine {
		get {
			if (GameManager.gameData.clan_config != null) {
				return GameManager.gameData.clan_config.price_protect_mine;
			}
			return 5;
		}
	}
	
	int price_fast_mine {
		get {
			if (GameManager.gameData.clan_config != null) {
				return GameManager.gameData.clan_config.price_fast_mine;
			}
			return 5;
		}
	}

	public void ShowMe(PopupClanController controller)
	{
		this.controller = controller;
		dtlItemData = GameManager.gameData.GetItemData(GameManager.gameData.clan_config.dtl_id); //DayTruyenLinh

		ClearView();
		// EventDelegate.Set replaces the button's handler list, so calling ShowMe again still
		// leaves a single handler. The confirmation shows price_protect_mine and calls
		// RequestProtectMine only on acceptance.
		EventDelegate.Set(BtnProtect.onClick, delegate {
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.ClanMine_ConfirmProtect, price_protect_mine), RequestProtectMine);
		});

		Show();
		GetViewMining();
	}

	void ClearView () {
		LblQuyBang.text = string.Empty;
		LblMineLevel.text = string.Empty;
		LblMessage.text = string.Empty;
		LblTimeRemain.text = string.Empty;
		DesTimeMining.text = string.Empty;
		LblTimeMining.text = string.Empty;
		LblProtectTime.text = string.Empty;

		BtnProtect.gameObject.SetActive(false);
		BtnFunc1.gameObject.SetActive(false);
		BtnFunc2.gameObject.SetActive(false);
		BtnFunc3.gameObject.SetActive(false);
		BtnLog.gameObject.SetActive(false);
	}


	/// <summary>
	/// Also called by both timer-end callbacks. The reply replaces miningInfo wholesale rather than
	/// patching it.
	/// </summary>
	void GetViewMining () {
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningView, GetViewMiningSuccess));
	}

	void GetViewMiningSuccess (string result) {
		miningInfo = MzConverter.JsonToObject<MiningInfo>(result);
		ReloadMiningView();
	}

	/// <summary>
	/// Records the state and rebuilds only the matching group. The other group is hidden inside
	/// each reload method.
	/// </summary>
	void SwitchView (MiningState state) {
		currentState = state;
		switch (state) {
		case MiningState.Mining:
			ReloadMiningView();
			break;
		case MiningState.Steal:
			ReloadStealView();
			break;
		}
	}


#region Button Steal
	/// <summary>
	/// Hides the three function buttons and turns Back and Refresh into this view's controls.
	/// Refresh only reshuffles the cached miningInfo.mines; it makes no new server call.
	/// </summary>
	void ReloadStealView () {
		GroupMinging.SetActive(false);
		GroupStealing.SetActive(true);

		BtnFunc1.gameObject.SetActive(false);
		BtnFunc2.gameObject.SetActive(false);
		BtnFunc3.gameObject.SetActive(false);

		BtnBack.gameObject.SetActive(true);
		BtnBack.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_Back;
		EventDelegate.Set(BtnBack.onClick, BackToMiningView);

		BtnRefresh.gameObject.SetActive(true);
		BtnRefresh.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_Refresh;
		EventDelegate.Set(BtnRefresh.onClick, RefreshStealList);

		GridButton.Reposition();

		// The clone is given the prefab's parent and then reset to unit scale, so it sits in the
		// same container at the prefab's scale.
		if (ListPrefabMine == null) {
			ListPrefabMine = new List<GameObject>();
			ListPrefabMine.Add(PrefabMine);
			for (int i = 0; i < 3; i++) {
				GameObject clone = GameObject.Instantiate<GameObject>(PrefabMine);
				clone.transform.parent = PrefabMine.transform.parent;
				clone.transform.localScale = new Vector3(1f, 1f, 1f);
				ListPrefabMine.Add(clone);
			}

			// Each slot passes its own GameObject to the handler. The handler reads the object's
			// name, which RefreshStealList sets to the mine id.
			EventDelegate.Set(ListPrefabMine[0].GetComponent<UIButton>().onClick, delegate {OnClickBtnStealMine(ListPrefabMine[0]);});
			EventDelegate.Set(ListPrefabMine[1].GetComponent<UIButton>().onClick, delegate {OnClickBtnStealMine(ListPrefabMine[1]);});
			EventDelegate.Set(ListPrefabMine[2].GetComponent<UIButton>().onClick, delegate {OnClickBtnStealMine(ListPrefabMine[2]);});
			EventDelegate.Set(ListPrefabMine[3].GetComponent<UIButton>().onClick, delegate {OnClickBtnStealMine(ListPrefabMine[3]);});
		}
		RefreshStealList();
	}

	/// <summary>
	/// A raid needs at least one of the item in dtlItemScript (refreshed by ReloadMiningView) and
	/// turn_steal below the maximum. With a maximum of 5 and turn_steal at 5, only the out-of-turn
	/// message appears. Without the item, the message names it through a new ItemScript built from
	/// dtlItemData.
	/// </summary>
	void OnClickBtnStealMine (GameObject obj) {
		if (dtlItemScript != null && dtlItemScript.quantity > 0) {
			if (miningInfo.turn_steal < turn_steal_max) {
				RequestStealMine(obj.name);
			} else {
				SystemManager.staticScript.DialogMessage.ShowMessage(GameText.ClanMine_OutOfTurnStealing);
			}
		} else {
			SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughQuantityItem, new ItemScript(dtlItemData).GetItemName));
		}
	}

	/// <summary>
	/// The mine id taken from the slot's name is posted as the "id" field.
	/// </summary>
	void RequestStealMine (string id) {
		JSONObject param = new JSONObject();
		param.AddField("id", id);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanMiningSteal, param.ToString(), RequestStealMineSuccess));
	}

	/// <summary>
	/// The reward is added and one item consumed immediately, before the battle plays. The reward
	/// popup only appears in the battle's end callback, and only when the player's id is the
	/// winner. The menus are then disabled and the HUD switches to the battle view.
	/// </summary>
	void RequestStealMineSuccess (string result) {
		VanTieuMenuController.CuopTieuResult cuop = MzConverter.JsonToObject<VanTieuMenuController.CuopTieuResult>(result);
		BattlePvpController.StaticScript.ShowBattlePvp(cuop.battle, 0, GameText.VT_Rob, delegate {
			ShowCuopTieuReward(cuop);
		});
		
		if (cuop.battle.winner.Equals(GameManager.playerUser.player.id)) {
			GameManager.playerUser.AddReward(cuop.reward);
		}
		GameManager.playerUser.UsingItem(dtlItemScript, 1);
		
		HomeMenuController.staticScript.DisableAllMenu();
		HudController.staticScript.SwitchToBattleView(true);
	}

	void ShowCuopTieuReward (VanTieuMenuController.CuopTieuResult _lastCuopTieu) {
		if (_lastCuopTieu.battle.winner.Equals(GameManager.playerUser.player.id)) {
			PopupMenuController.staticScript.PopupReward.ShowPopup(_lastCuopTieu.reward, GameText.Lbl_Reward, string.Empty);
		}
	}

	void BackToMiningView () {
		SwitchView(MiningState.Mining);
	}


	/// <summary>
	/// Needs ListPrefabMine already built by ReloadStealView and a non-null mines list. Slot i
	/// shows mines[i] when it exists and is hidden otherwise. The name's quality color is level
	/// minus 1, clamped to 0..4, so level 7 gives 4 and level 0 gives 0.
	/// </summary>
	void RefreshStealList () {

		List<Vector3> listPos = MzUtilities.RandomList<Vector3>(listMinePos, 4);

		for (int i = 0; i < ListPrefabMine.Count; i++) {
			if (i < miningInfo.mines.Count) {
				ListPrefabMine[i].SetActive(true);
				ListPrefabMine[i].name = miningInfo.mines[i].id;
				ListPrefabMine[i].transform.GetChild(0).GetComponent<UILabel>().text = Common.StrColorQuality(miningInfo.mines[i].name, Mathf.Clamp(miningInfo.mines[i].level - 1, 0, 4));
				ListPrefabMine[i].transform.localPosition = listPos[i];
			} else {
				ListPrefabMine[i].SetActive(false);
			}
		}
	}

#endregion
#region Button Mining
	/// <summary>
	/// Blanks text only. Button visibility is left for ReloadMiningView to set.
	/// </summary>
	void ClearMiningView () {
		LblQuyBang.text = string.Empty;
		LblTimeRemain.text = string.Empty;
		LblMineLevel.text = string.Empty;
		LblMessage.text = string.Empty;
		DesTimeMining.text = string.Empty;
		LblTimeMining.text = string.Empty;
		LblProtectTime.text = string.Empty;
	}

	/// <summary>
	/// Rebuilds the mining group from miningInfo and then takes one of three branches: not an
	/// owner, owner with an active mine, or owner needing activation. It re-reads the player's item
	/// first, so the steal check sees the current quantity.
	/// </summary>
	void ReloadMiningView () {
		ClearMiningView();
		GroupMinging.SetActive(true);
		GroupStealing.SetActive(false);

		dtlItemScript = GameManager.playerUser.GetItemByParentId(dtlItemData.id);

		//label quyet bang
		LblQuyBang.text = string.Format(GameText.ClanMine_QuyBang, controller.playerClan.dedicate);
	
		BtnFunc3.gameObject.SetActive(true);
		// With a maximum of 5 and turn_steal 2, this gives " [00ff00]3/5[-]". From 5 upward the
		// colour is red and the count is clamped to 0.
		string remain3 = string.Format(" {0}{1}/{2}[-]", (turn_steal_max - miningInfo.turn_steal <= 0)?"[ff0000]":"[00ff00]", Mathf.Clamp(turn_steal_max - miningInfo.turn_steal, 0, int.MaxValue), turn_steal_max);
		BtnFunc3.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_Steal + remain3;
		EventDelegate.Set(BtnFunc3.onClick, delegate {
			SwitchView(MiningState.Steal);
		});

		BtnLog.gameObject.SetActive(true);
		EventDelegate.Set(BtnLog.onClick, OnClickBtnLog);

		if (miningInfo.is_owner) {
			BtnFunc1.gameObject.SetActive(miningInfo.is_master);

			// The mine is treated as active only when my_mine exists and time_end is still in the
			// future. Otherwise the else branch offers activation.
			if (miningInfo.my_mine != null && miningInfo.time_end > TimeServerController.StaticScript.TimestampNow) {
				// While protection runs, the protect button is hidden and a countdown shows
				// instead. Once protection has lapsed, the button is offered again.
				if (miningInfo.my_mine.protect_time > TimeServerController.StaticScript.TimestampNow) {
					BtnProtect.gameObject.SetActive(false);
					//Set time protect
					TimeServerController.TimerInfo protectTimer = new TimeServerController.TimerInfo();
					protectTimer.timerId = timerProtect;
					protectTimer.timeEnd = miningInfo.my_mine.protect_time;
					protectTimer.CallbackEverySecond = delegate(long timeStampNow) {
						string remainText = MzConverter.UnixTimeStampToStringRemain(miningInfo.my_mine.protect_time - timeStampNow);
						LblProtectTime.text = string.Format(GameText.ClanMine_TimeProtectRemain, remainText);
					};
					protectTimer.CallbackWhenTimerEnds = delegate {
						LblProtectTime.text = string.Empty;
					};
					
					TimeServerController.StaticScript.AddTimer(protectTimer);
				} else {
					BtnProtect.gameObject.SetActive(true);
					LblProtectTime.text = string.Empty;	
				}

				EventDelegate.Set(BtnFunc1.onClick, RequestUpgradeMine);
				BtnFunc1.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_Upgrade;

				BtnFunc2.gameObject.SetActive(true);

				//Set image mine
				AtlasManager.LoadSprite(ImageMine, "daomo_thumb_cap" + miningInfo.my_mine.level);
				ImageMine.GetComponent<UISprite>().MakePixelPerfect();
				
				//Set label mine level
				LblMineLevel.gameObject.SetActive(true);
				LblMineLevel.text = Common.StrColorQuality(string.Format(GameText.ClanMine_MineLevel, miningInfo.my_mine.level), miningInfo.my_mine.level - 1);
				LblMessage.text = GameText.ClanMine_Mes1;

				// Counts down the active period. On expiry, TimerActiveEnd re-fetches the whole
				// view.
				TimeServerController.TimerInfo timerActiveMineTime = new TimeServerController.TimerInfo();
				timerActiveMineTime.timerId = timerActiveMine;
				timerActiveMineTime.timeEnd = miningInfo.time_end;
				timerActiveMineTime.CallbackEverySecond = CountdownTimeActive;
				timerActiveMineTime.CallbackWhenTimerEnds = TimerActiveEnd;
				TimeServerController.StaticScript.AddTimer(timerActiveMineTime);

				switch(miningInfo.my_mine.MineStatus) {
				case ClanMyMineStatus.START:
					{
						//Set remain time
						DesTimeMining.text = GameText.ClanMine_DesTimeMining;
						LblTimeMining.text = "00:00:00";
						
						// A START mine whose end_time has already passed is marked WAITING locally
						// and offered as claimable. This avoids showing a finished countdown.
						if (miningInfo.my_mine.end_time > TimeServerController.StaticScript.TimestampNow) {
							TimeServerController.TimerInfo timerMiningTime = new TimeServerController.TimerInfo();
							timerMiningTime.timerId = timerMining;
							timerMiningTime.timeEnd = miningInfo.my_mine.end_time;
							timerMiningTime.CallbackEverySecond = CountdownTimeMining;
							timerMiningTime.CallbackWhenTimerEnds = TimerMiningEnd;
							TimeServerController.StaticScript.AddTimer(timerMiningTime);
							
							EventDelegate.Set(BtnFunc2.onClick, RequestFastMining);
							BtnFunc2.transform.GetChild(0).GetComponent<UILabel>().text = price_fast_mine + "[*knb] " + GameText.ClanMine_CompleteNow;
						} else {
							miningInfo.my_mine.status = "WAITING";
							DesTimeMining.text = GameText.ClanMine_DesMiningComplete;
							LblTimeMining.text = string.Empty;
							EventDelegate.Set(BtnFunc2.onClick, RequestClaimReward);
							BtnFunc2.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_ClaimReward;
						}
					}
					break;
				case ClanMyMineStatus.WAITING:
					{
						DesTimeMining.text = GameText.ClanMine_DesMiningComplete;
						LblTimeMining.text = string.Empty;
						EventDelegate.Set(BtnFunc2.onClick, RequestClaimReward);
						BtnFunc2.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_ClaimReward;
					}
					break;
				case ClanMyMineStatus.END:
					{
						DesTimeMining.text = string.Empty;
						LblTimeMining.text = string.Empty;
						EventDelegate.Set(BtnFunc2.onClick, RequestStartMining);
						// With turn_mining_max 5 and turn 5, the label reads red 0/5; with turn 3
						// it reads green 2/5.
						string remain2 = string.Format(" {0}{1}/{2}", (turn_mining_max - miningInfo.turn <= 0)?"[ff0000]":"[00ff00]", Mathf.Clamp(turn_mining_max - miningInfo.turn, 0, int.MaxValue), turn_mining_max);
						BtnFunc2.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_Mining + remain2;
					}
					break;
				}
			} else {
				EventDelegate.Set(BtnFunc1.onClick, RequestActiveMine);
				BtnFunc1.transform.GetChild(0).GetComponent<UILabel>().text = GameText.ClanMine_Active;

				BtnFunc2.gameObject.SetActive(false);
				BtnProtect.gameObject.SetActive(false);

				LblTimeRemain.text = string.Empty;
				DesTimeMining.text = string.Empty;
				LblTimeMining.text = string.Empty;
				AtlasManager.LoadSprite(ImageMine, "daomo_thumb_disable");
				ImageMine.GetComponent<UISprite>().MakePixelPerfect();
				LblMineLevel.gameObject.SetActive(false);
				LblMessage.text = GameText.ClanMine_Mes2;
			}
			
			

		} else {
			// A non-owner keeps only the steal and log buttons.
			BtnFunc1.gameObject.SetActive(false);
			BtnFunc2.gameObject.SetActive(false);
			BtnProtect.gameObject.SetActive(false);
			DesTimeMining.text = string.Empty;
			LblTimeRemain.text = string.Empty;
			LblTimeMining.text = string.Empty;
			AtlasManager.LoadSprite(ImageMine, "daomo_thumb_disable");
			ImageMine.GetComponent<UISprite>().MakePixelPerfect();
			LblMineLevel.gameObject.SetActive(false);
			LblMessage.text = GameText.ClanMine_NeedCastle;
		}
		// The button grid is repositioned after the visibility changes above, so the remaining
		// buttons are laid out again.
		GridButton.Reposition();
	}

	/// <summary>
	/// Called every second with the server time. It shows time_end minus that time as remaining
	/// text.
	/// </summary>
	void CountdownTimeActive (long timeStampNow){
		string timeText = MzConverter.UnixTimeStampToStringRemain(miningInfo.time_end - timeStampNow);
		LblTimeRemain.text = string.Format(GameText.ClanMine_TimeActiveMiningRemain, timeText);
	}
	
	void TimerActiveEnd () {
		GetViewMining();
	}

	/// <summary>
	/// Counts down my_mine.end_time. When the timer ends, TimerMiningEnd re-fetches the view, which
	/// moves the status on.
	/// </summary>
	void CountdownTimeMining (long timeStampNow) {
		string timeText = MzConverter.UnixTimeStampToStringRemain(miningInfo.my_mine.end_time - timeStampNow);
		LblTimeMining.text = timeText;
	}
	
	void TimerMiningEnd () {	
		GetViewMining();
	}

	void RequestActiveMine () {
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningActiveMine, RequestActiveMineSuccess));
	}

	/// <summary>
	/// Only dedicate and time_end are copied from the reply. The active branch of ReloadMiningView
	/// also needs my_mine, which the earlier view fetch supplied.
	/// </summary>
	void RequestActiveMineSuccess(string result) {
		MiningInfo clanMiningInfo = MzConverter.JsonToObject<MiningInfo>(result);
		controller.playerClan.dedicate = clanMiningInfo.dedicate;
		miningInfo.time_end = clanMiningInfo.time_end;
		ReloadMiningView();
	}

	void RequestUpgradeMine () {
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningUpgrade, RequestUpgradeMineSuccess));
	}

	/// <summary>
	/// The level is raised by one locally rather than read from the reply. Only the clan's dedicate
	/// comes from the server.
	/// </summary>
	void RequestUpgradeMineSuccess (string result) {
		MiningInfo clanMiningInfo = MzConverter.JsonToObject<MiningInfo>(result);
		controller.playerClan.dedicate = clanMiningInfo.dedicate;
		miningInfo.my_mine.level++;
		ReloadMiningView();
	}

	/// <summary>
	/// The turn limit is checked on the client before any request is sent.
	/// </summary>
	void RequestStartMining () {
		if (miningInfo.turn < turn_mining_max) {
			controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningStart, RequestStartMiningSuccess));
		} else {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.ClanMine_OutOfTurnMining);
		}
	}

	/// <summary>
	/// Only the reply's "mine" field is parsed. It replaces my_mine, and the turn count is raised
	/// locally.
	/// </summary>
	void RequestStartMiningSuccess (string result) {
		JSONObject jsonObject = new JSONObject(result);
		ClanMyMine clanMyMine = MzConverter.JsonToObject<ClanMyMine>(jsonObject.GetField("mine").ToString());
		miningInfo.my_mine = clanMyMine;
		miningInfo.turn += 1;
		ReloadMiningView();
	}

	/// <summary>
	/// The request is sent only if the player accepts the confirmation showing price_fast_mine.
	/// </summary>
	void RequestFastMining () {
		SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.ClanMine_ConfirmCompleteNow, price_fast_mine), delegate {
			controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningFast, RequestFastMiningSuccess));
		});
	}

	/// <summary>
	/// Applies the coin change and reward, then marks the mine END. It also removes the mining
	/// timer by id, so its end callback no longer triggers a re-fetch.
	/// </summary>
	void RequestFastMiningSuccess (string result) {
		RewardMining rewardMining = MzConverter.JsonToObject<RewardMining>(result);
		GameManager.playerUser.SetCoinChange(rewardMining.coin_change, false);
		GameManager.playerUser.AddReward(rewardMining.reward);
		PopupMenuController.staticScript.PopupReward.ShowPopup(rewardMining.reward, string.Empty, string.Empty);
		miningInfo.my_mine.status = "END";
		TimeServerController.StaticScript.RemoveTimer(timerMining);
		ReloadMiningView();
	}

	void RequestClaimReward () {
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningReward, RequestClaimRewardSuccess));
	}

	/// <summary>
	/// After the reward is added and shown, the status becomes END. The rebuilt view then offers a
	/// new start with the remaining turns.
	/// </summary>
	void RequestClaimRewardSuccess (string result) {		
		RewardScript rw = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(rw);
		PopupMenuController.staticScript.PopupReward.ShowPopup(rw, string.Empty, string.Empty);
		miningInfo.my_mine.status = "END";
		ReloadMiningView();
	}

	/// <summary>
	/// Reply shape of the fast-mining request.
	/// </summary>
	public class RewardMining { 
		[JsonProperty(PropertyName = "coin_change")]
		public CoinChange coin_change { get; set; }
		[JsonProperty(PropertyName = "reward")]
		public RewardScript reward { get; set; } 
	}	

	/// <summary>
	/// Shows the logs from the most recent full view fetch. The actions in this tab do not update
	/// them.
	/// </summary>
	void OnClickBtnLog()
	{
		PopupMenuController.staticScript.PopupVanTieuHistory.ShowPopup(miningInfo.logs);
	} 
#endregion

	void RequestProtectMine () {
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanMiningProtect, RequestProtectMineSuccess));
	}

	/// <summary>
	/// Copies protect_time and the clan's dedicate from the reply. If protect_time is in the
	/// future, the rebuilt view hides the protect button and starts the protection countdown.
	/// </summary>
	void RequestProtectMineSuccess (string result) {
		ClanMyMine clanMyMine = MzConverter.JsonToObject<ClanMyMine>(result);
		miningInfo.my_mine.protect_time = clanMyMine.protect_time;
		controller.playerClan.dedicate = clanMyMine.dedicate;
		ReloadMiningView();
	}
}

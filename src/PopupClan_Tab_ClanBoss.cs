/*
 * Runs the clan boss tab. ShowMe checks the clan level and requests the boss view, and
 * OnRequestViewSuccess parses the reply into viewData, which every later handler reads and
 * changes. RefreshAllData chooses between the waiting panel and the ready panel from the boss
 * status and the player's clan position. ShowBossInIndexBoss and RefreshListPoint then fill the
 * labels, the HP bar and the preview model for the boss at indexBoss. The button handlers wired in
 * OnRunFirstTime check clan fund or personal dedication locally before sending refresh, select or
 * fight requests, and their success callbacks deduct the cost locally and redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PopupClan_Tab_ClanBoss:PopupClan_BaseTab
{
 
	public UILabel LblPrice;
	public GameObject groupWaiting;
	public List<UILabel> ListLblPointRefresh;
	public PopupVlpCharPreview PreviewCharacter;
	public GameObject groupReady;
	public GameObject LblBossName;
	public GameObject Lbl5Onion;
	public GameObject ProgressBarHp;
	public GameObject LblPointChoose;
	public GameObject LblPointFight;
	public GameObject groupButtonReady;
	public GameObject groupButtonActive;
	public GameObject LblTurnRemain;
	public GameObject LblFighting;
	public GameObject groupButtonKilled;
	public GameObject btnRefreshWaiting;
	public GameObject btnPrevBoss;
	public GameObject btnNextBoss;
	public GameObject btnChoose;
	public GameObject btnRefreshReady;
	public GameObject btnRefreshKilled;
	public GameObject btnFight;
	public GameObject btnViewReward;
	public GameObject btnViewRank;
	
	/// <summary>
	/// Reads and writes the player's own dedication directly on the player object held by
	/// GameManager, so a deduction here changes that shared value and not a local copy.
	/// </summary>
	private int currentDedicate {
		get { return GameManager.playerUser.player.dedicate;}
		set { GameManager.playerUser.player.dedicate = value;}
	}
	/// <summary>
	/// Clan fund as cached on the selected clan; the refresh and select checks compare against it
	/// and the success handlers subtract from it.
	/// </summary>
	private int clanDedicate {
		get { return controller.selectedClan.dedicate;}
	}
	private int pointDedicateNeedRefreshBoss {
		get{ return GameManager.gameData.prices.clan.refresh_boss;}
	}
	private int pointDedicateNeedFightBoss {
		get{ return GameManager.gameData.prices.clan.each_boss_fighting;}
	}

	/// <summary>
	/// The player's vip value is used directly as an index into the vips list.
	/// </summary>
	private int maxTurnFight {
		get{ return GameManager.gameData.vips[GameManager.playerUser.player.vip].turn_boss_clan_free;}
	}
	#region Class Data Json
	/// <summary>
	/// Shape of the JSON returned by the view and refresh requests.
	/// </summary>
	private class ClanBossViewData
	{
		public List<BossInfo> list_boss_info { get; set;}
		public int count_turn_boss { get; set;} 
		public string status { get; set;} 
		public int health_remain { get; set;} 

		/// <summary>
		/// Maps the server's status string to TypeBoss. Any unknown or null string reads as END,
		/// and the setter writes the matching string back, so status and Stt always agree.
		/// </summary>
		public TypeBoss Stt
		{
			get {
				
				switch (status) {
				case "WAITING":return TypeBoss.WAITING;
				case "END":	   return TypeBoss.END;
				case "ACTIVE": return TypeBoss.ACTIVE;
				case "KILLED": return TypeBoss.KILLED;
				default:	   return TypeBoss.END;
				}
			}
			set
			{
				switch(value)
				{
				case TypeBoss.ACTIVE:	status = "ACTIVE";	break;
				case TypeBoss.END:		status = "END";break;
				case TypeBoss.WAITING:	status = "WAITING";break;
				case TypeBoss.KILLED:	status = "KILLED";break;
				default:			status = "END";break;
				}
			}
		}
	}
	private class BossInfo
	{
		public string boss_id { get; set;} 
		public int dedicate_require { get; set;} 
		public List<RewardBossInfo> reward_info { get; set;} 
		/// <summary>
		/// Builds a new list on every read, pairing each reward's name with its reward for the
		/// reward list popup.
		/// </summary>
		public List<RewardListData> rewardListData {
			get{

				List<RewardListData> info = new List<RewardListData>();
				for (int i = 0; i < reward_info.Count; i++) {
					info.Add(new RewardListData(){description = reward_info[i].name, reward = reward_info[i].reward});
				}
				return info;
			}
		}

		/// <summary>
		/// Looks up the boss character in the game data mob list by matching id; List.Find returns
		/// null when nothing matches.
		/// </summary>
		public CharacterScript bossScript {
			get{return GameManager.gameData.mobs.Find(x=>x.id.Equals(boss_id));}
		}
	}

	private class RewardBossInfo
	{
		public string name { get; set;}
		public RewardScript reward { get; set;}
	}

	private class InfoFightBoss
	{
		public int health_remain { get; set;}
		public RewardScript reward { get; set;}
	}
	private class TopDamageData
	{
		public List<LastFighting> tops { get; set;} 
	}
	#endregion
	enum TypeBoss
	{
		END,
		WAITING,
		ACTIVE,
		KILLED
	}

	private ClanBossViewData viewData;

	public void ShowMe(PopupClanController controller)
	{
		this.controller = controller;
		// Below the configured clan level only a message is shown, and no request is sent.
		if(controller.selectedClan.level < GameManager.gameData.game_config.level_require_boss_clan){
			SystemManager.staticScript.DialogMessage.ShowMessage(string.Concat(GameText.MENUPU_GUILD_LVGUILD, " ",GameManager.gameData.game_config.level_require_boss_clan, " ", GameText.MENUPU_GUILD_LVUNLOCK));
			return;
		}
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanBossView,OnRequestViewSuccess, null, -1));
	}

	private void OnRequestViewSuccess(string result)
	{
		// The tab is shown before the reply is parsed and the panels are filled.
		Show();
		viewData = MzConverter.JsonToObject<ClanBossViewData>(result);
		PreviewCharacter.Visible = true;
		RefreshAllData();
	}

	private void RefreshAllData()
	{
		// b selects the waiting panel. That happens when the event has ended, or when a boss is
		// waiting to be chosen and the player is not Master. Example: status WAITING and position
		// Master gives b false, so the Master gets the ready panel with the boss list and the
		// choose button.
		bool b = viewData.Stt == TypeBoss.END || (viewData.Stt == TypeBoss.WAITING && controller.selectedClan.MyPositionInClan != ClanDetails.ClanPosition.Master);
		groupWaiting.SetActive(b);
		groupReady.SetActive(!b);
		
		btnRefreshWaiting.SetActive(controller.selectedClan.MyPositionInClan == ClanDetails.ClanPosition.Master);
		btnRefreshReady.SetActive(controller.selectedClan.MyPositionInClan == ClanDetails.ClanPosition.Master);
		btnRefreshKilled.SetActive(controller.selectedClan.MyPositionInClan == ClanDetails.ClanPosition.Master);
		// The rank button is disabled only while the status is WAITING.
		btnViewRank.GetComponent<UIButton>().isEnabled = viewData.Stt != TypeBoss.WAITING;

		if (!b) {
			groupButtonActive.SetActive (viewData.Stt == TypeBoss.ACTIVE);
			groupButtonReady.SetActive (viewData.Stt == TypeBoss.WAITING);
			groupButtonKilled.SetActive (viewData.Stt == TypeBoss.KILLED);
			// The index is reset on every full refresh, so it stays in range after the boss list
			// is replaced, for example when selecting a boss shrinks the list to one entry.
			indexBoss = 0;
			ShowBossInIndexBoss ();
		}

		RefreshListPoint();
	}
	/// <summary>
	/// Position in viewData.list_boss_info of the boss on screen; the prev and next buttons move it
	/// and wrap around at both ends.
	/// </summary>
	private int indexBoss = 0;
	void ShowBossInIndexBoss()
	{
		CharacterScript bossScript = viewData.list_boss_info[indexBoss].bossScript;

		LoadInfoNormal(bossScript);
		UpdateHpBar ();

		// The previous model is unloaded first so that browsing replaces it; a killed boss shows
		// no model at all.
		PreviewCharacter.UnloadSect();
		if (viewData.Stt != TypeBoss.KILLED) {
			PreviewCharacter.LoadBySect(bossScript.characterData.code);
		}

	}

	void UpdateHpBar()
	{
		CharacterScript bossScript = viewData.list_boss_info[indexBoss].bossScript;

		double maxHp = bossScript.TotalHealth;

		// WAITING shows a full bar plus the selection cost, ACTIVE shows the health the server
		// reports, and KILLED shows an empty bar.
		if (viewData.Stt == TypeBoss.WAITING) {
			LoadInfoProgressHp(maxHp, maxHp);
			LblPointChoose.GetComponent<UILabel>().text = string.Concat("[ffff00]",viewData.list_boss_info[indexBoss].dedicate_require," ", GameText.EVT_MULTI_EVENT_POINT);
		}
		if (viewData.Stt == TypeBoss.ACTIVE) {
			LoadInfoProgressHp(viewData.health_remain, maxHp);
			
		}
		if (viewData.Stt == TypeBoss.KILLED) {
			LoadInfoProgressHp(0, maxHp);
		}
	}

	private void LoadInfoNormal(CharacterScript characterScript)
	{
		Lbl5Onion.GetComponent<UILabel>().text = string.Concat("[ffff00]",GameText.MENUPU_GUILD_BOSS_TYPE ," ",characterScript._FiveElementsToString);
		LblBossName.GetComponent<UILabel>().text = string.Concat(characterScript.name," - ",GameText.MENUPU_LV, characterScript.level);
	}

	private void LoadInfoProgressHp(double currentHp, double maxHp)
	{
		// The ratio is rounded to two decimals by formatting and then parsing it back. Example:
		// 7534 of 10000 gives "0.75", so the bar value is 0.75.
		float progress = float.Parse((currentHp / maxHp).ToString("0.00"));
		ProgressBarHp.GetComponent<UIProgressBar>().value = progress;
		// The label shows whole numbers, for example "7534/10000".
		ProgressBarHp.transform.Find("LblHp").GetComponent<UILabel>().text = currentHp.ToString("0") + "/" + maxHp.ToString("0");
	}
	
	void RefreshListPoint()
	{
		for (int i = 0; i < ListLblPointRefresh.Count; i++) {
			ListLblPointRefresh[i].text = string.Concat("[ffff00]",pointDedicateNeedRefreshBoss ,"[-] ", GameText.EVT_MULTI_EVENT_POINT);
		}
		string labelReward = GameText.MENUPU_GUILD_FUND + ": ";
		// The price label shows the clan fund, except while a boss is ACTIVE; then it shows the
		// player's own dedication, which is what fighting spends.
		int point = clanDedicate;
		if (viewData.Stt == TypeBoss.ACTIVE) {
			labelReward = GameText.LBL_REWARDCLANPOINT + ": ";
			point = currentDedicate;
		}
		
		LblPrice.text = string.Concat(labelReward, "[ffff00]",point, " ", GameText.EVT_MULTI_EVENT_POINT);
		
		LblPointFight.GetComponent<UILabel>().text = "[ffff00]" + pointDedicateNeedFightBoss.ToString("0") +" " + GameText.EVT_MULTI_EVENT_POINT;

		// Example: 5 free turns and 6 used gives -1, which the label shows as 0, and the fight
		// button is disabled.
		int leftTurn = maxTurnFight - viewData.count_turn_boss;

		LblTurnRemain.GetComponent<UILabel>().text = string.Concat(GameText.MENUPOPUP_BALANCE_TURN, ": ", leftTurn >=0 ?leftTurn: 0);
		
		btnFight.GetComponent<UIButton>().isEnabled = leftTurn > 0;
	}


	/// <summary>
	/// Ham duoc goi tu Clangcotroller de gan cac su kien cho cac button
	/// </summary>
	public override void OnRunFirstTime()
	{
		EventDelegate.Set(btnRefreshWaiting.GetComponent<UIButton>().onClick,OnBtnRefreshWaitingClick);

		EventDelegate.Set(btnChoose.GetComponent<UIButton>().onClick,OnBtnChooseClick);
		// All three refresh buttons share one handler.
		EventDelegate.Set(btnRefreshReady.GetComponent<UIButton>().onClick,OnBtnRefreshWaitingClick);
		EventDelegate.Set(btnRefreshKilled.GetComponent<UIButton>().onClick,OnBtnRefreshWaitingClick);

		EventDelegate.Set(btnPrevBoss.GetComponent<UIButton>().onClick, OnBtnPrevBossClick);
		EventDelegate.Set(btnNextBoss.GetComponent<UIButton>().onClick, OnBtnNextBossClick);

		EventDelegate.Set(btnFight.GetComponent<UIButton>().onClick, OnBtnFightClick);
		EventDelegate.Set(btnViewReward.GetComponent<UIButton>().onClick, OnBtnViewReward);
		EventDelegate.Set(btnViewRank.GetComponent<UIButton>().onClick, OnBtnViewRankClick);
	}
	private void OnBtnRefreshWaitingClick()
	{
		// The check uses the locally cached clan fund before any request is sent.
		if (controller.selectedClan.dedicate < pointDedicateNeedRefreshBoss) {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_FUND_NOT_ENOUGH);
			return;
		}

		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanBossRefresh, OnRequestRefreshSuccess,null, -1));
	}
	private void OnRequestRefreshSuccess(string result)
	{
		// The cost is subtracted locally after success rather than being read from the response.
		controller.selectedClan.dedicate -= pointDedicateNeedRefreshBoss;
		ClanBossViewData map = MzConverter.JsonToObject<ClanBossViewData>(result);
		// Only the new boss list is taken from the reply; the status is forced to WAITING whatever
		// the reply's status field holds.
		viewData.list_boss_info = map.list_boss_info;
		viewData.Stt = TypeBoss.WAITING;
		RefreshAllData();
	}
	private void OnBtnChooseClick()
	{
		// The requirement compared is that of the boss currently on screen.
		if (controller.selectedClan.dedicate < viewData.list_boss_info[indexBoss].dedicate_require) {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_FUND_NOT_ENOUGH);
			return;
		}
		JSONObject data = new JSONObject();
		data.AddField("boss_id", viewData.list_boss_info[indexBoss].boss_id);
		controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanBossSelect, data.ToString(), OnRequestSelectBossSuccess,null, -1));
	}
	private void OnRequestSelectBossSuccess(string result)
	{
		// The chosen boss's cost must be read here, before indexBoss is reset further down.
		controller.selectedClan.dedicate -= viewData.list_boss_info[indexBoss].dedicate_require;
		viewData.Stt = TypeBoss.ACTIVE;
		// model is the same object as viewData, so the next line replaces viewData's list with
		// just the chosen boss, which is why indexBoss then becomes 0.
		ClanBossViewData model = viewData;

		model.list_boss_info = new List<BossInfo>(){viewData.list_boss_info[indexBoss]};
		indexBoss = 0;
		// Remaining health starts at the boss's full health, rounded to a whole number.
		viewData.health_remain = int.Parse(viewData.list_boss_info[indexBoss].bossScript.TotalHealth.ToString("0"));
		RefreshAllData();
	}

	private void OnBtnPrevBossClick()
	{
		// Stepping back from 0 wraps to the last boss.
		indexBoss--;
		if (indexBoss < 0) {
			indexBoss = viewData.list_boss_info.Count - 1;
		}
		ShowBossInIndexBoss();
	}
	private void OnBtnNextBossClick()
	{
		indexBoss++;
		if (indexBoss >= viewData.list_boss_info.Count) {
			indexBoss = 0;
		}
		ShowBossInIndexBoss();
	}

	#region Fight
	private void OnBtnFightClick()
	{
		// Fighting is paid from the player's own dedication, not from the clan fund.
		if (currentDedicate < pointDedicateNeedFightBoss) {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_DEDICATION_NOTENOUGH);
			return;
		}
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanBossFight, OnRequestFightBossResultSuccess,null, -1));
	}

	private void OnRequestFightBossResultSuccess(string result)
	{
		// The server's battle result goes to the boss battle controller, which plays the fight and
		// later calls OnRespon.
		BattleFinishResult battle =MzConverter.JsonToObject<BattleFinishResult>(result);
		CharacterScript boss = viewData.list_boss_info[indexBoss].bossScript;

		// Current and maximum health are passed as ints, with the maximum rounded from
		// TotalHealth.
		BattleBossHkController.StaticScript.ShowBattleBossHk(boss.id, OnRespon,viewData.health_remain, int.Parse(boss.TotalHealth.ToString("0")),false);
		BattleBossHkController.StaticScript.UpdateHpBoss(boss.id, viewData.health_remain,int.Parse(boss.TotalHealth.ToString("0")));
		BattleBossHkController.StaticScript.AttackBoss(battle,false);
	}
	
	void OnRequestAttackBOsSuccess(string result)
	{
		CharacterScript boss = viewData.list_boss_info[indexBoss].bossScript;
		BattleBossHkController.StaticScript.ShowBattleBossHk(boss.id, OnRespon,viewData.health_remain, int.Parse(boss.TotalHealth.ToString("0")),false);
		BattleBossHkController.StaticScript.UpdateHpBoss(boss.id, viewData.health_remain,int.Parse(boss.TotalHealth.ToString("0")));
		BattleBossHkController.StaticScript.AttackBoss(100);
	}

	/// <summary>
	/// Runs when the battle view reports back; it moves on to the next battle and restores the
	/// fight button.
	/// </summary>
	private void OnRespon(object sender, object data)
	{
		BattleManager.StaticScript.ShowNextBattle();
		LblFighting.SetActive(false);
		btnFight.SetActive(true);
	}
	/// <summary>
	/// Applies a fight result locally: counts the turn, deducts the fight cost and takes the
	/// remaining health from the response.
	/// </summary>
	private void OnRequestFightBossSuccess(string result)
	{
		viewData.count_turn_boss ++;
		currentDedicate -= pointDedicateNeedFightBoss;
		
		InfoFightBoss info = MzConverter.JsonToObject<InfoFightBoss>(result);
		
		viewData.health_remain = info.health_remain;
		
		// Health of zero or below marks the boss KILLED and resets the turn count.
		if (viewData.health_remain <= 0) {
			viewData.Stt = TypeBoss.KILLED;
			viewData.count_turn_boss = 0;
		}
		
		
		if(info.reward != null)
		{
			PopupMenuController.staticScript.PopupReward.ShowPopup(info.reward);
			GameManager.playerUser.AddReward(info.reward);
		}

		// A kill needs a full redraw to switch to the killed buttons; otherwise only the counters
		// and the HP bar change.
		if (viewData.Stt == TypeBoss.KILLED) {
			RefreshAllData(); 
		} else {
			RefreshListPoint();
			UpdateHpBar();
		}
	}
	#endregion

	private void OnBtnViewReward()
	{
		// The preview model is hidden while the reward popup is open; OnClosePopup shows it again
		// unless the boss is killed.
		PreviewCharacter.Visible = false;
		PopupMenuController.staticScript.PopupListReward.ShowPopup(viewData.list_boss_info[indexBoss].rewardListData, OnClosePopup);
	}

	void OnClosePopup(System.Object sender, System.Object data)
	{
		PreviewCharacter.Visible = viewData.Stt != TypeBoss.KILLED;
	}

	private void OnBtnViewRankClick()
	{
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanTopDamage, OnRequestViewRankSuccess,null, -1));
	}

	private void OnRequestViewRankSuccess(string result)
	{
		DebugManager.staticScript.DebugLog(result);
		TopDamageData top = MzConverter.JsonToObject<TopDamageData>(result);
		PopupMenuController.staticScript.PopupTopDamage.ShowPopup(top.tops);
	}

	public override void Hide ()
	{
		// The loaded model is unloaded before the tab hides, so it does not stay in the preview.
		PreviewCharacter.UnloadSect();
		base.Hide ();
	}
}

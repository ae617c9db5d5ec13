using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Daily quest screen (GameMenu.DailyQuest): today's quests with their progress, one
/// DailyQuestItemDetail row each. A finished quest's reward and activity points are claimed from
/// its row; an unfinished one's row leads to the menu where its activity is done.
/// </summary>
public class DailyQuestManager : MzMenuController
{
	public static DailyQuestManager StaticScript;

	public InfiniteScroll ScrollQuest;
	public UILabel LblActivePoint;

	private DailyQuestResultFirst _result = new DailyQuestResultFirst();

	/// <summary>
	/// The quest whose claim was sent last, marked as claimed when the answer comes.
	/// </summary>
	private DailyQuestResult _claimQuest;

	void Awake()
	{
		StaticScript = this;
	}

	public override void InitMenu()
	{
		MenuName = GameText.Guide_NhiemVuHangNgay;
		base.InitMenu();
	}

	public override void EnableMenu(int subMenu = 0)
	{
		base.EnableMenu(subMenu);
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDailyQuestView, OnGetDataSuccess));
	}

	/// <summary>
	/// The badge counts the finished quests left unclaimed.
	/// </summary>
	public override void DisableMenu()
	{
		base.DisableMenu();
		int count = 0;
		for (int i = 0; i < _result.quests.Count; i++)
		{
			if (_result.quests[i].IsReached && !_result.quests[i].is_rewarded)
			{
				count++;
			}
		}
		NotificationController.staticScript.SetNotif(VLNotificationType.DAILY_QUEST, count);
	}

	private void OnGetDataSuccess(string result)
	{
		DailyQuestResultFirst data = MzConverter.JsonToObject<DailyQuestResultFirst>(result);
		_result = data ?? new DailyQuestResultFirst();
		if (_result.quests == null)
		{
			_result.quests = new List<DailyQuestResult>();
		}
		// Quests missing from the game data cannot be drawn.
		_result.quests.RemoveAll(x => x == null || x.dailyQuestData == null);
		ReloadData();
	}

	private void ReloadData()
	{
		LblActivePoint.text = _result.user_active_point.ToString();
		InfiniteScrollLoadOption option = new InfiniteScrollLoadOption();
		option.onUpdateObject = OnUpdateQuestObject;
		ScrollQuest.LoadInfiniteScroll(_result.quests, option);
	}

	/// <summary>
	/// Rows are reused, so their buttons are bound again each time a row gets a quest.
	/// </summary>
	private void OnUpdateQuestObject(GameObject obj)
	{
		DailyQuestItemDetail detail = obj.GetComponent<DailyQuestItemDetail>();
		EventDelegate.Set(detail.BtnNhan.GetComponent<UIButton>().onClick, () => { OnBtnNhanClick(obj); });
		EventDelegate.Set(detail.BtnLam.GetComponent<UIButton>().onClick, () => { OnBtnLamClick(obj); });
		UIButton btnItem = detail.ItemObject.GetComponent<UIButton>();
		if (btnItem != null)
		{
			EventDelegate.Set(btnItem.onClick, () => { OnBtnItemClick(obj); });
		}
	}

	public void OnBtnNhanClick(GameObject obj)
	{
		DailyQuestResult quest = obj.GetComponent<DailyQuestItemDetail>()._item;
		if (!quest.IsReached || quest.is_rewarded)
		{
			return;
		}
		_claimQuest = quest;
		JSONObject data = new JSONObject();
		data.AddField("id", quest.id);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlDailyQuestReward, data.ToString(), OnClaimSuccess));
	}

	private void OnClaimSuccess(string result)
	{
		RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
		if (reward != null)
		{
			GameManager.playerUser.AddReward(reward);
			PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);
		}
		_claimQuest.is_rewarded = true;
		_result.user_active_point += _claimQuest.dailyQuestData.active_point;
		ReloadData();
	}

	/// <summary>
	/// Closes this screen and opens the one where the quest's activity is done; an activity with no
	/// screen only closes it.
	/// </summary>
	public void OnBtnLamClick(GameObject obj)
	{
		string key = obj.GetComponent<DailyQuestItemDetail>()._item.dailyQuestData.activity;
		HomeMenuController.staticScript.OnClickCloseMenu();
		if (key == "CHANGE_SILVER")
		{
			PopupMenuController.staticScript.PopupBuySilver.ShowPopup();
			return;
		}
		HomeMenuController.GameMenu menu = GetMenuByKey(key);
		if (menu != HomeMenuController.GameMenu.None)
		{
			HomeMenuController.staticScript.TryEnableMenu(menu, 0);
		}
	}

	public void OnBtnItemClick(GameObject obj)
	{
		RewardScript reward = obj.GetComponent<DailyQuestItemDetail>()._item.dailyQuestData.reward;
		if (reward != null && !MzUtilities.IsNullOrEmpty(reward.listItemShow))
		{
			PopupMenuController.staticScript.PopupDailyQuestItem.LoadItem(reward.listItemShow[0]);
		}
	}

	public void OnBtnCloseClick()
	{
		HomeMenuController.staticScript.OnClickCloseMenu();
	}

	/// <summary>
	/// Icon of an activity key. A key with no icon of its own is taken as the icon's name.
	/// </summary>
	public string GetIdByKey(string key)
	{
		switch (key)
		{
		case "KILL_MOB":
		case "BOSS_MAP":
			return "thumb_alert_vuotai";
		case "DA_TAU":
			return "thumb_alert_datau";
		case "PARTY":
			return "thumb_alert_thietthap";
		case "HOA_SON":
			return "thumb_alert_hoason";
		case "BOSS_HK":
			return "thumb_alert_bosshk";
		case "TONG_KIM":
			return "thumb_alert_tongkim";
		case "CUONG_HOA":
			return "thumb_alert_cuonghoa";
		case "THOREN_REN":
			return "thumb_alert_thoren";
		case "VAN_TIEU":
			return "thumb_alert_vantieu";
		case "DOAN_CHU":
			return "thumb_alert_doanchu";
		case "CHANGE_SILVER":
			return "thumb_alert_muabac";
		case "CLAN_DEDICATE":
			return "thumb_alert_bossbang";
		}
		return key ?? string.Empty;
	}

	private HomeMenuController.GameMenu GetMenuByKey(string key)
	{
		switch (key)
		{
		case "KILL_MOB":
		case "BOSS_MAP":
			return HomeMenuController.GameMenu.MapMenu;
		case "DA_TAU":
			return HomeMenuController.GameMenu.QuestMenu;
		case "PARTY":
			return HomeMenuController.GameMenu.PartyMenu;
		case "HOA_SON":
			return HomeMenuController.GameMenu.PvpMenu;
		case "BOSS_HK":
			return HomeMenuController.GameMenu.BossHoangKim;
		case "TONG_KIM":
			return HomeMenuController.GameMenu.TongKim;
		case "CUONG_HOA":
			return HomeMenuController.GameMenu.CharacterInfo;
		case "THOREN_REN":
			return HomeMenuController.GameMenu.BlacksmithMenu;
		case "VAN_TIEU":
			return HomeMenuController.GameMenu.VanTieu;
		case "DOAN_CHU":
			return HomeMenuController.GameMenu.DoanChu;
		case "CLAN_DEDICATE":
			return HomeMenuController.GameMenu.Clan;
		}
		return HomeMenuController.GameMenu.None;
	}
}

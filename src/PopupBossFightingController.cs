/*
 * Handles robbing other players during the boss event: it fetches a list of targets, shows it on
 * the steal tab once any cooldown ends, and posts a steal that puts the panel into a PvP battle.
 * _needCountdownSteal and _countdownSteal are shared with Update and OnResponPvp, which decide
 * when the list may be shown again.
 */
using BestHTTP;
using BestHTTP.WebSocket;
using UnityEngine;

public partial class PopupBossFightingController
{
	private WsBossMessage.StealCommand lastStealData;

	private bool _needCountdownSteal = false;
	private float _countdownSteal = 0;

	/// <summary>
	/// Seconds before the list returns after a PvP response (timePerSteal) or after a successful
	/// steal request (estimateTimePerSteal).
	/// </summary>
	private float timePerSteal = 20;
	private float estimateTimePerSteal = 30;

	public GameObject ScoreTab;
	public GameObject StealTab;
	public GameObject StealScroll;
	public GameObject LblStealStatus;

	/// <summary>
	/// Robbing is refused while fighting or in a PvP battle, and the score tab is selected again;
	/// otherwise the list is hidden and requested anew.
	/// </summary>
	public void OnClickBtnSteal()
	{
		if (bossFightStatus == BossFightStatus.Fighting || bossFightStatus == BossFightStatus.PvpBattle){
			ScoreTab.GetComponent<UIToggle>().value = true;
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_CANNOT_ROB);
		}else{
			LblStealStatus.SetActive(true);
			LblStealStatus.GetComponent<UILabel>().text = GameText.MENUPU_UPDATING;
			ClearStealList();
			SendCommandGetListSteal();
		}
	}

	/// <summary>
	/// Fills the scroll only while the steal tab is the selected one.
	/// </summary>
	void ShowStealList(WsBossMessage.StealCommand data)
	{
		if (StealTab.GetComponent<UIToggle>().value == true)
		{
			LblStealStatus.SetActive(false);
			StealScroll.SetActive(true);
			StealScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll<WsBossStealPlayer>(data.players);
		}
	}

	void ClearStealList()
	{
		StealScroll.SetActive(false);
	}

	void SendCommandGetListSteal()
	{
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlBossListSteal, OnGetListStealSuccess, null, -1));
	}

	/// <summary>
	/// Keeps the latest list; during a steal countdown it stays hidden until Update shows it at
	/// zero.
	/// </summary>
	void OnGetListStealSuccess(string result)
	{
		lastStealData = MzConverter.JsonToObject<WsBossMessage.StealCommand>(result);
		if (_needCountdownSteal == false)
		{
			ShowStealList(lastStealData);
		}else{
			ClearStealList();
		}
	}

	public void OnClickSteal(GameObject obj)
	{
		// Only allowed while waiting for the next fight.
		if (bossFightStatus != BossFightStatus.Waiting){
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_CANNOT_ROB);
			return;
		}
		WsBossStealPlayer stealPlayer = obj.GetComponent<BossStealPlayerObject>().stealPlayer;
		JSONObject stealObj = new JSONObject();
		stealObj.AddField("id", stealPlayer.id);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBossSteal, stealObj.ToString(), OnRequestStealSuccess, null, -1));
	}

	/// <summary>
	/// Starts the 30-second cooldown and the PvP status before showing the battle; a point_receive
	/// of zero or less reports failure, otherwise the points gained.
	/// </summary>
	void OnRequestStealSuccess(string result)
	{
		_countdownSteal = estimateTimePerSteal;
		_needCountdownSteal = true;

		bossFightStatus = BossFightStatus.PvpBattle;

		var battle = MzConverter.JsonToObject<BattleFinishResult>(result);
		BattleBossHkController.StaticScript.ShowBattlePvp(battle, false);
		SystemManager.staticScript.DialogMessage.ShowMessage((battle.point_receive <= 0 ) ? GameText.MENUPU_ROB_FAIL : string.Format("{0} {1} {2}", GameText.MENUPU_ROB_SUCCESS, battle.point_receive, GameText.EVT_MULTI_EVENT_POINT));
		
		ScoreTab.GetComponent<UIToggle>().value = true;
	}
}

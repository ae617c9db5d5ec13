/*
 * Handles battles in TONG_KIM combat mode, where a server-decided mob battle can be followed by a
 * PvP replay. OnLoadSuccess starts mob finding, and OnStartBattle requests the result with the
 * current session id. A response without a battle triggers a retry 4 seconds later. Once the
 * replay finishes, WaitForContinue applies rewards, logs server and client timing, collects cubes,
 * and hands over to ReloadData. ReloadData either finds the next mob or replays battle_pk as PvP,
 * then returns to mob finding. _typeBt switches between TRAIN and PVP to choose the battle being
 * reported, and _sendRqStartSuccess holds each replay until its response arrives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleTongKimController : BattleInterfaceController
{
    #region STATIC_INSTANCE

	public static BattleTongKimController StaticScript;
    /// <summary>
    /// The two values are fixed at 0 and 1.
    /// </summary>
    public enum StatusP{Tong = 0, Kim = 1}
	#endregion

    #region OthersVariables
    /// <summary>
    /// Set by ShowBattleTongKim.
    /// </summary>
    public StatusP SttPlayer = StatusP.Kim;
	/// <summary>
	/// TRAIN during a mob battle and PVP during a battle_pk replay. WaitForContinue uses it to pick
	/// which battle to report.
	/// </summary>
	private BattleResultType _typeBt;
	/// <summary>
	/// Time.time when the replay is shown. It is used to measure client-side battle length.
	/// </summary>
	float timeStart;
    #endregion

	bool testPkTK = false;
    #region UnityMethod
    void Awake()
    {
        // contruct staticScript
        StaticScript = this;
    }
    #endregion

    #region API

    /// <summary>
    /// Most recent battle log. It is shown in the Tống Kim popup when a request fails.
    /// </summary>
    InfoTkLogDetail lastLog = new InfoTkLogDetail();

	public override void OnLoadSuccess(object sender, object data)
	{
        // Only starts mob finding; the base OnLoadSuccess is not called here.
        BattleManager.StaticScript.FindMob(0f);
	}

    string lastPlayerAtk = string.Empty;

	public override void OnStartBattle(List<string> listId, string name)
	{
		_sendRqStartSuccess = false;
        nameMob = name;
        // Kept so that WaitForResendBattle can repeat the request with the same ids.
        listIdMob = listId;
        // The last argument is a JSON fragment that starts with a comma and carries
        // TongKimManager.SessionId. The room id is empty in this mode.
        RequestStartBattle(listId, string.Empty, CombatMode.TONG_KIM, GameAPI.UrlBattleTkResult, ",\"tongkim_session_id\":\""+TongKimManager.SessionId+"\"");
		_typeBt = BattleResultType.TRAIN;
	}

    /// <summary>
    /// When false, FinishBattle skips the finish request and reloads straight away. ReloadData
    /// clears it when a PvP replay starts.
    /// </summary>
    bool battleNormal = true;

    BattleFinishResult battleDisplay = new BattleFinishResult();

    System.Collections.Generic.List<string> listIdMob = new System.Collections.Generic.List<string>();
	public override void OnRequestStartBattleResultSuccess(string result)
	{
		base.OnRequestStartBattleResultSuccess(result);
		battleDisplay = MzConverter.JsonToObject<BattleFinishResult>(result);
        // The gate opens only when the response contains a battle. Otherwise it stays closed, so
        // WaitForShowBattle keeps waiting while the request is retried.
        if(battleDisplay != null && battleDisplay.battle != null)
        {
            PopupMenuController.staticScript.PopupTongKim.LoadLog(battleDisplay.log);
            lastLog = battleDisplay.log;
            _sendRqStartSuccess = true;
        }
        else
        {
            StartCoroutine(WaitForResendBattle());
        }
    }

    IEnumerator WaitForResendBattle()
    {
        // Retries after 4 seconds with the stored ids and the current session id.
        yield return new WaitForSeconds(4f);
        RequestStartBattle(listIdMob, string.Empty, CombatMode.TONG_KIM, GameAPI.UrlBattleTkResult, ",\"tongkim_session_id\":\"" + TongKimManager.SessionId + "\"");
    }

	public override void OnRequestStartBattleResultFail(RequestResult result)
	{
		base.OnRequestStartBattleResultFail(result);
		BattleManager.StaticScript.ShowNextBattle();
        PopupMenuController.staticScript.PopupTongKim.ShowResult(lastLog);
        PopupMenuController.staticScript.PopupTkInfoBattle.ClosePopup();
        // This one error code shows a fixed confirm message. Any other error shows the server's
        // message.
        if(result.errorMessage.code.Equals("error.100174"))
        {
            SystemManager.staticScript.ConfirmMessage.
                ShowMessage("Tống Kim đã kết thúc");
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(result.errorMessage.message);
        }
	}

	public override void RunToEnemySuccess()
	{
		// Unlike the start, the base call comes before the wait coroutine here.
		base.RunToEnemySuccess();
		StartCoroutine(WaitForShowBattle());
	}

	IEnumerator WaitForShowBattle()
	{
		while(!_sendRqStartSuccess)
			yield return null;
        BattleManager.StaticScript.LoadRewardOfBattle(
            battleDisplay.reward ?? new RewardScript(), 
            battleDisplay.equipment_sell);
        
		BattleManager.StaticScript.ShowBattleResultNew(
            battleDisplay.battle, BattleResultType.TRAIN);
		
		// Timing starts when the replay is shown, not when the request was sent.
		timeStart = Time.time;
        HudController.staticScript.ShowBeginBattle(new BattleLog { monsterName = nameMob, logType = BattleLog.LogBattleType.TongKim });
	}

    private void OnRequestBattleStartFail(RequestResult result)
    {
        BattleManager.StaticScript.ShowNextBattle();
        PopupMenuController.staticScript.PopupTongKim.ShowResult(lastLog);
        PopupMenuController.staticScript.PopupTkInfoBattle.ClosePopup();
        if(result.errorMessage.code.Equals("error.100174"))
        {
            SystemManager.staticScript.ConfirmMessage.
                ShowMessage("Tống Kim đã kết thúc");
        }
    }

    private void OnRequestBattleStartSuccess(string result)
    {
        BattleActionScript data = MzConverter.JsonToObject<BattleActionScript>(result);
        _sendRqStartSuccess = true;
    }

	public override void OnFinishBattle(string winner, float time)
	{
        // Does not call the base method. It computes isWin and continues in WaitForContinue.
        isWin = winner.Equals(GameManager.playerUser.player.id);
        StartCoroutine(WaitForContinue());
	}

    IEnumerator WaitForContinue()
    {
        isBattlePlaying = false;
        // timeEnd is in seconds and timeServer sums time_sleep over SLEEP actions. The log
        // multiplies the client value by 1000, so 2.5 s prints as 2500.
        float timeEnd = Time.time - timeStart;
        double timeServer = 0;
        for (int i = 0; i < battleDisplay.battle.action.Count; i++)
        {
            if (battleDisplay.battle.action[i].action.Equals("SLEEP"))
            {
                timeServer += battleDisplay.battle.action[i].time_sleep;
            }
        }

        DebugManager.staticScript.
            DebugLog("time server: " + timeServer + ", time client: " + timeEnd*1000 + " - (ms)");
        // Reports the mob battle while _typeBt is TRAIN and battle_pk otherwise.
        BattleManager.StaticScript.AddRewardFinishBattle(battleDisplay,
            _typeBt == BattleResultType.TRAIN ? battleDisplay.battle : battleDisplay.battle_pk, 
            nameMob, BattleLog.LogBattleType.TongKim);
        PopupMenuController.staticScript.PopupTkInfoBattle.LoadInfo(battleDisplay); 
        if (battleDisplay.reward != null)
            GameManager.playerUser.AddReward(battleDisplay.reward);

        if (!BattleManager.StaticScript.CharacterMain.
            GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }

        // After a win, timeGetItem is the cube pickup time; after a loss the cubes are disabled
        // and it stays 0.
        float timeGetItem = 0;
        if (isWin)
        {
            timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
        }
        else
        {
            BattleCubeManager.staticScript.DisableAllCube();
        }

        yield return new WaitForSeconds(timeGetItem);

        // WaitBeforeContinue waits timeGetItem again, so a 1.5 s pickup delays ReloadData by 3 s
        // in total. The mob is recreated after the first wait.
        StartCoroutine(WaitBeforeContinue(timeGetItem, battleDisplay));
        BattleMapManager.staticScript.ReCreateMob();
    }

	/// <summary>
	/// On a normal battle it sends the finish request. After a PvP replay it shows the end log
	/// under the last attacker's name, resets the flag, revives the main character if needed,
	/// reloads characters, and resumes finding.
	/// </summary>
	IEnumerator FinishBattle(string winner, float time)
	{
		yield return null;
		if(battleNormal) StartCoroutine(WaitForSendRqFinish( winner, time));
		else
		{
            HudController.staticScript.ShowEndBattle(new BattleLog { isWin = isWin, reward = new RewardScript(), logType = BattleLog.LogBattleType.TongKim, monsterName = lastPlayerAtk });
			battleNormal = true;
			// neu nv chinh chet thi phuc sinh nv chinh
			if(!BattleManager.StaticScript.CharacterMain.
	            GetComponent<BattleCharacterManager>().Alive)
	        {
	            BattleManager.StaticScript.ResetCharToTelePoint();
	        }
			yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
			BattleManager.StaticScript.FindMob(0f);
		}
	}

	/// <summary>
	/// Waits for the start response, then posts is_win and time_combat, for example 1200 becomes
	/// "1200ms", with no loading screen. A failure goes to OnRequestBattleStartFail.
	/// </summary>
	IEnumerator WaitForSendRqFinish(string winner, float time)
	{
		while(!_sendRqStartSuccess)
			yield return null;
		isWin = winner.Equals(GameManager.playerUser.player.id);
		JSONObject json = new JSONObject();
		json.AddField("is_win", isWin);
		json.AddField("time_combat", time + "ms");
        StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(GameAPI.UrlTongKimFinishBattle, json.ToString(), 
            		OnRequestBattleFinishSuccess, OnRequestBattleStartFail));
	}

	/// <summary>
	/// Applies the reward from the finish response and stores its log. The revive and cube steps
	/// match WaitForContinue, but there is only one wait before ReloadData.
	/// </summary>
	private void OnRequestBattleFinishSuccess(string result)
	{
        BattleFinishResult data = MzConverter.JsonToObject<BattleFinishResult>(result);
        if (data.reward != null)
            GameManager.playerUser.AddReward(data.reward);

        PopupMenuController.staticScript.PopupTkInfoBattle.LoadInfo(data);
        lastLog = data.log;
        if (!BattleManager.StaticScript.CharacterMain.
            GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        float timeGetItem = 0;
        if(isWin)
        {
			timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
        }
        else
        {
            BattleCubeManager.staticScript.DisableAllCube();
        }
        StartCoroutine(WaitBeforeContinue(timeGetItem, data));
        BattleMapManager.staticScript.ReCreateMob();
	}

    IEnumerator WaitBeforeContinue(float time, BattleFinishResult finishDetail)
	{
        yield return new WaitForSeconds(time);
        StartCoroutine(ReloadData());
	}

    /// <summary>
    /// If a PvP replay just ended, or there is no battle_pk, it returns to TRAIN and finds a mob,
    /// waiting 1 s first after PvP. Otherwise it replays battle_pk as PVP against the second
    /// player's name.
    /// </summary>
    IEnumerator ReloadData()
	{
        yield return null;
        if(_typeBt == BattleResultType.PVP ||
           battleDisplay.battle_pk == null)
        {
            if(_typeBt == BattleResultType.PVP) yield return new WaitForSeconds(1f);
            _typeBt = BattleResultType.TRAIN;
            BattleManager.StaticScript.FindMob(0f);
        }
        else
        {
            // The PvP replay carries no reward and no equipment.
            BattleManager.StaticScript.LoadRewardOfBattle(new RewardScript(), new List<ItemScript>());
            battleNormal = false;
            _typeBt = BattleResultType.PVP;
            BattleManager.StaticScript.ShowBattleResultNew(
                battleDisplay.battle_pk, BattleResultType.PVP);
            // Replaced with an empty reward so the PvP pass through WaitForContinue does not apply
            // the mob reward again.
            battleDisplay.reward = new RewardScript();
            nameMob = battleDisplay.battle_pk.players[1].name;
            HudController.staticScript.ShowBeginBattle(new BattleLog { monsterName = nameMob, logType = BattleLog.LogBattleType.TongKim });
        }
	}

    /// <summary>
    /// Reloads the map characters from the second player's list.
    /// </summary>
    IEnumerator ShowBattleResult(BattleDetailScript battle)
    {
        yield return StartCoroutine(BattleMapManager.staticScript.
            ReloadCharInBattle(battle.players[1].characters));
    }

    /// <summary>
    /// Logs the game object names joined by ", ", for example "A, B, C".
    /// </summary>
    void OnCallBackStart(List<BattleCharacterObject> listCharacterObj)
    {
        string strLog = string.Empty;
        for (int i = 0; i < listCharacterObj.Count; i++)
        {
            strLog += (i == 0 ? string.Empty : ", ") + listCharacterObj[i].gameObject.name;
        }
        DebugManager.staticScript.DebugLog(strLog);
    }
    #endregion
    /// <summary>
    /// Stops coroutines, resets the Tống Kim battle status to Normal, closes the info popup and
    /// disables cubes. No reward is applied here.
    /// </summary>
    public override void OnDestroyObj(object sender, object data)
    {
        base.OnDestroyObj(sender, data);
        StopAllCoroutines();
        TongKimManager.staticScript.SttBattle = TongKimManager.StatusBattle.Normal;
		PopupMenuController.staticScript.PopupTkInfoBattle.ClosePopup();
		BattleCubeManager.staticScript.DisableAllCube();
    }

    /// <summary>
    /// Stores the side, passes the mob ids to BattleManager and shows the important-battle view.
    /// </summary>
    public void ShowBattleTongKim(List<string> listMob, StatusP stt)
    {
        this.SttPlayer = stt;
        BattleManager.StaticScript.ShowBattleTongKim(listMob, this);
        BattleManager.StaticScript.ShowBattleImportant();
    }
}

/*
 * Runs a chain of tower battles where the server decides each fight and the client replays it on
 * the battle map. ShowBattleThienTamThap stores a room and hands its mob ids to BattleManager.
 * OnLoadSuccess joins the fight, or skips the join request when the room follows a cleared one,
 * and then starts mob finding. Update calls AutoSearchMob if no mob is found within 6 seconds.
 * OnStartBattle requests the battle, and RunToEnemySuccess waits on _sendRqStartSuccess before
 * replaying it. OnFinishBattle applies rewards and then, from the server's status string, ends the
 * run, reloads for the next mob or loads the next room.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleThienTamThapController : BattleInterfaceController
{
    #region STATIC_INSTANCE

	/// <summary>
	/// Assigned in Awake, so it holds whichever instance ran Awake last.
	/// </summary>
	public static BattleThienTamThapController StaticScript;

	#endregion

    #region OthersVariables
    [HideInInspector]
    public int NumMobAttack = 1;
    /// <summary>
    /// Position in roomData.mob_ids of the mob to display. It is reset to 0 for each room and
    /// advanced after every finished battle.
    /// </summary>
    private int indexMobDisplay = 0;
	/// <summary>
	/// True from OnLoadSuccess until EndThisBattle. OnDestroyObj uses it to decide whether the menu
	/// controller still has to be told that the battle ended.
	/// </summary>
	private bool isPlaying = false;
    #endregion

    public CharacterScript CharacterWillDisplay
    {
        get
        {
            // Clamps the index so the last mob keeps being shown once the list is exhausted. For
            // example, with 3 ids an index of 3 becomes 2. With an empty list the index becomes
            // -1, and the indexer throws.
            if (indexMobDisplay >= roomData.mob_ids.Count) indexMobDisplay = roomData.mob_ids.Count - 1;
            return GameManager.gameData.GetMobById(roomData.mob_ids[indexMobDisplay]);
        }
    }

    /// <summary>
    /// Seconds spent searching for a mob. It only grows while isFinding is true and is reset to 0
    /// whenever finding restarts.
    /// </summary>
    private float timeFindMob;
    private bool isFinding = false;
    private float maxTime = 6f;

    /// <summary>
    /// Set when a TOWER_SUCCESS result chains into the next room, so that the following
    /// OnLoadSuccess skips the join request.
    /// </summary>
    private bool alreadyInRoom = false;

    private ThienTamThapRoom roomData = new ThienTamThapRoom();
    /// <summary>
    /// Last battle response. Both the replay and the reward code read it, including OnDestroyObj.
    /// </summary>
    private TTTBattleResult battleDisplay = new TTTBattleResult();
    #region UnityMethod
    void Awake()
    {
        // contruct staticScript
        StaticScript = this;
    }
    #endregion

    void Update()
    {
        if(isFinding)
        {
            timeFindMob += Time.deltaTime;
            // The comparison is strictly greater, so with maxTime at 6 the fallback runs on the
            // first frame past 6 seconds. It runs only once, because OnStartBattle clears
            // isFinding.
            if (timeFindMob > maxTime)
            {
                AutoSearchMob();
            }
        }
    }

    /// <summary>
    /// Forces a battle when searching times out. It stops finding, sends the battle request with no
    /// ids and an empty name, starts waiting for the response, and passes null to MobDie.
    /// </summary>
    private void AutoSearchMob()
    {
        BattleManager.StaticScript.StopFindMob();
        OnStartBattle(new List<string>(), string.Empty);
        RunToEnemySuccess();
        BattleMapManager.staticScript.MobDie(null);
    }

    #region API
    // khi trong màn hình battle 
    public void ShowBattleThienTamThap(ThienTamThapRoom roomData)
    {
        // Each room starts displaying from its first mob.
        indexMobDisplay = 0;

        this.roomData = roomData;
        BattleManager.StaticScript.ShowBattleThienTamThap(roomData.mob_ids, this);
        BattleManager.StaticScript.ShowBattleImportant();
        HudController.staticScript.SetHudCommon(false);
    }

    public override void OnLoadSuccess(object sender, object data)
    {
        isPlaying = true;
        // isPlaying is set before the base call so that OnDestroyObj sees a running battle from
        // this point on.
        base.OnLoadSuccess(sender, data);
        if (!alreadyInRoom)
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapJoinFight, RequestJoinFightSuccess, OnRequestSelectTowerFail));
        else RequestJoinFightSuccess(string.Empty);
        // Cleared after each use, so only the load right after a cleared room skips the join
        // request.
        alreadyInRoom = false;
    }

    /// <summary>
    /// The response body is ignored. Finding starts at once and the 6-second timer begins from
    /// zero.
    /// </summary>
    private void RequestJoinFightSuccess(string result)
    {
        BattleManager.StaticScript.FindMob(0);
        isFinding = true;
        timeFindMob = 0f;
    }

    private void OnRequestSelectTowerFail(RequestResult result)
    {EndThisBattle();}

    public override void OnStartBattle(List<string> listId, string name)
    {
        isFinding = false;
        // Cleared so that WaitForSendRqSuccess blocks until the response for this particular
        // battle has been parsed.
        _sendRqStartSuccess = false;
        nameMob = name;

        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlThienTamThapBattle, RequestViewBattleSuccess, RequestViewBattleFailed));
        HudController.staticScript.ShowBeginBattle(new BattleLog { monsterName = name, logType = BattleLog.LogBattleType.Normal });
    }

    private void RequestViewBattleSuccess(string result)
    {
        battleDisplay = MzConverter.JsonToObject<TTTBattleResult>(result);
        _sendRqStartSuccess = true;
        // Shows the title followed by the next room, for example "<title> - 4" when next_room is
        // 4.
        string stt = string.Format("{0} - {1}", GameText.Title_ThienTamThap, battleDisplay.next_room);
        HudInfoCurrentMap.StaticScript.LoadInfo(stt, string.Empty);
    }
    private void RequestViewBattleFailed(RequestResult result)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(result.errorMessage.message);
        EndThisBattle();
    }

    public override void RunToEnemySuccess()
    {
        // The wait coroutine is started before the base call, and it replays nothing until
        // RequestViewBattleSuccess sets the flag.
        StartCoroutine(WaitForSendRqSuccess());
        base.RunToEnemySuccess();
    }

    IEnumerator WaitForSendRqSuccess()
    {
        while (!_sendRqStartSuccess)
            yield return null;
        isBattlePlaying = true;
        BattleManager.StaticScript.LoadRewardOfBattle(battleDisplay.reward ?? new RewardScript(), battleDisplay.equipment_sell);

        // fix bug khi mainchar đứng ko bị hiện bar máu
        if (!battleDisplay.battle.players[0].characters[0].id.Equals(GameManager.playerUser.mainChar.id))
        {
            // Looks up the main character in the first player's list and swaps it into slot 0. For
            // example, [A, M, B] becomes [M, A, B]. If the main character is absent, FindIndex
            // returns -1 and the order is left unchanged.
            int index = battleDisplay.battle.players[0].
                characters.FindIndex(x => x.id.Equals(GameManager.playerUser.mainChar.id));
            if (index >= 0)
            {
                CharacterScript temp = battleDisplay.battle.players[0].characters[index];
                CharacterScript main = battleDisplay.battle.players[0].characters[0];
                battleDisplay.battle.players[0].characters[index] = main;
                battleDisplay.battle.players[0].characters[0] = temp;
            }
        }

        BattleManager.StaticScript.ShowBattleResultNew(battleDisplay.battle, BattleResultType.TRAIN);
    }

    /// <summary>
    /// Waits until the characters have been reloaded before finding the next mob, then restarts the
    /// search timer.
    /// </summary>
    IEnumerator ReloadData()
    {
        yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
        BattleManager.StaticScript.FindMob(0f);
        isFinding = true;
        timeFindMob = 0f;
    }

    public override void OnFinishBattle(string winner, float time)
    {
        base.OnFinishBattle(winner, time);
        // This value comes from the winner argument. WaitForContinue recomputes it from the
        // server's battle winner.
        isWin = winner.Equals(GameManager.playerUser.player.id);

        // Advances to the next mob. CharacterWillDisplay clamps the index when it runs past the
        // end.
        indexMobDisplay++;
        BattleMapManager.staticScript.ReCreateMob();
        StartCoroutine(WaitForContinue());
    }

    IEnumerator WaitForContinue()
    {
        // Clearing the flag here means OnDestroyObj will not apply the same reward a second time.
        isBattlePlaying = false;
        if (battleDisplay.reward != null)
            GameManager.playerUser.AddReward(battleDisplay.reward);
        isWin = battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id);
        BattleManager.StaticScript.AddRewardFinishBattle(battleDisplay, 
                battleDisplay.battle, nameMob, BattleLog.LogBattleType.Normal);
        // A loss ends the run before the status is looked at.
        if (!isWin)
        {
            EndThisBattle();
            yield break;
        }

        switch (battleDisplay.battleStatus)
        {
            // Reaching the top of the tower, a failure, or any unrecognised status string all end
            // the run.
            case TTTBattleResult.BattleStatus.MAX_TOWER:
            case TTTBattleResult.BattleStatus.FAIL:
            case TTTBattleResult.BattleStatus.UNKNOWN:
                EndThisBattle();
                break;
            case TTTBattleResult.BattleStatus.NEXT_BATTLE:
                // Revives the main character at the teleport point if it died, then collects items
                // and looks for the next mob.
                if (!BattleManager.StaticScript.CharacterMain.
                    GetComponent<BattleCharacterManager>().Alive)
                {
                    BattleManager.StaticScript.ResetCharToTelePoint();
                }
                StartCoroutine(GetItemAndStartFindMob(battleDisplay));
                yield return null;
                break;
            case TTTBattleResult.BattleStatus.TOWER_SUCCESS:
                // next_room is 1-based. For example, 3 with CountRoom 10 loads room[2], while 0 or
                // 11 ends the run.
                if (battleDisplay.next_room > 0 && battleDisplay.next_room <= GameManager.gameData.tower_config.CountRoom)
                {
                    // Set before loading the room so that the next OnLoadSuccess skips the join
                    // request.
                    alreadyInRoom = true;
                    ShowBattleThienTamThap(GameManager.gameData.tower_config.room[battleDisplay.next_room - 1]);
                }
                else
                    EndThisBattle();
                yield return null;
                break;
        }
    }

    /// <summary>
    /// Shared exit path. It tells the menu controller the battle ended with false, stops counting
    /// this as playing, moves BattleManager on, and clears the chained-room flag.
    /// </summary>
    void EndThisBattle()
    {
        ThienTamThapMenuController.StaticScript.EndBattle(false);
        isPlaying = false;
        BattleManager.StaticScript.ShowNextBattle();
        alreadyInRoom = false;
    }

	/// <summary>
	/// After a win it waits for the cube pickup time returned by ComeAndGetYourLove. After a loss
	/// it disables the cubes and waits 0 seconds. If is_pass_room is set the run ends; otherwise
	/// data reloads for the next mob.
	/// </summary>
	IEnumerator GetItemAndStartFindMob(BattleFinishResult infoReward)
	{
		float timeGetItem = 0;
		if(isWin)
		{
			timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
		}
		else
		{
			BattleCubeManager.staticScript.DisableAllCube();
		}
		
		yield return new WaitForSeconds(timeGetItem);
        if (infoReward.is_pass_room)
        {
            EndThisBattle();
            // The reward popup opens only when there are items to list, and only after the run has
            // ended.
            if (infoReward.reward.listItemShow.Count > 0)
            PopupMenuController.staticScript.PopupReward.ShowPopup(
                infoReward.reward, string.Empty, string.Empty);
        }
        else
        StartCoroutine(ReloadData());
	}

   #endregion
	/// <summary>
	/// Stops all pending coroutines so that no wait resumes after teardown. If a replay was still
	/// running, its reward and log are applied here instead of in WaitForContinue.
	/// </summary>
	public override void OnDestroyObj(object sender, object data)
	{
		base.OnDestroyObj(sender, data);
		StopAllCoroutines();
        if (isPlaying)
        {
            ThienTamThapMenuController.StaticScript.EndBattle(false);
            isPlaying = false;
        }
		if(isBattlePlaying) 
		{
			isBattlePlaying = false;
			if(battleDisplay.reward != null)
				GameManager.playerUser.AddReward(battleDisplay.reward);
			BattleManager.StaticScript.AddRewardFinishBattle(battleDisplay, 
                battleDisplay.battle, nameMob, BattleLog.LogBattleType.Normal);
			BattleCubeManager.staticScript.DisableAllCube();
		}
	}

    /// <summary>
    /// Battle response with two extra fields: a status string that selects the next step and a
    /// 1-based next room number.
    /// </summary>
    private class TTTBattleResult : BattleFinishResult
    {
        public enum BattleStatus
        {
            NEXT_BATTLE,
            TOWER_SUCCESS, 
            MAX_TOWER,
            FAIL,
            UNKNOWN,
        }

        public string status;

        public BattleStatus battleStatus
        {
            get
            {
                try
                {
                    // Any exception thrown by the conversion yields UNKNOWN, which WaitForContinue
                    // treats as the end of the run.
                    return MzUtilities.ToEnum<BattleStatus>(status, true);
                }
                catch
                {
                    return BattleStatus.UNKNOWN;
                }
            }
        }

        public int next_room;
    }
}

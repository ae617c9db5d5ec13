/*
 * Runs a party tower room, where the player fights alongside another party member. ShowBattleToDoi
 * stores the tower data and hands its mob ids to BattleManager. OnLoadSuccess posts the room id
 * and starts mob finding, with AutoSearchMob as a fallback after 6 seconds. OnStartBattle goes
 * through the base RequestStartBattle in PARTY mode. The parsed response gates the replay in
 * WaitForSendRqSuccess, which also labels the second character as the partner. After each fight,
 * rewards are applied and the room either ends (is_pass_room) or reloads for the next mob. Every
 * exit goes through GodTowerMenuController.EndBattle and BattleManager.ShowNextBattle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleToDoiController : BattleInterfaceController
{
    #region STATIC_INSTANCE

	public static BattleToDoiController StaticScript;

	#endregion

    #region OthersVariables
    [HideInInspector]
    public int NumMobAttack = 1;
    /// <summary>
    /// Position in _towerData.list_mob_id of the mob to display. It is reset per room and advanced
    /// after each finished battle.
    /// </summary>
    private int indexMobDisplay = 0;
	/// <summary>
	/// True from OnLoadSuccess until the run ends. OnDestroyObj uses it to decide whether to notify
	/// the menu controller.
	/// </summary>
	private bool isPlaying = false;
    #endregion

    private PartyTowerData _towerData = new PartyTowerData();
    public CharacterScript CharacterWillDisplay
    {
        get
        {
            // Clamps to the last mob, so 2 ids with an index of 5 shows index 1. An empty list
            // gives -1, and the indexer throws.
            if (indexMobDisplay >= _towerData.list_mob_id.Count) indexMobDisplay = _towerData.list_mob_id.Count - 1;
            return GameManager.gameData.GetMobById(_towerData.list_mob_id[indexMobDisplay]);
        }
    }
    public bool IsBoss { get { return _towerData.is_boss; } }
    private float timeFindMob;
    /// <summary>
    /// While true, Update adds frame time to timeFindMob. Once it passes 6 seconds, AutoSearchMob
    /// starts a battle without a found mob.
    /// </summary>
    private bool isFinding = false;
    private float maxTime = 6f;
    private BattleFinishResult battleDisplay = new BattleFinishResult();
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
            if (timeFindMob > maxTime)
            {
                // Fires once, because OnStartBattle clears isFinding.
                AutoSearchMob();
            }
        }
    }

    /// <summary>
    /// Timeout path. It stops finding, sends the battle request with no ids and an empty name,
    /// starts waiting for the response, and passes null to MobDie.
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
    public void ShowBattleToDoi(PartyTowerData towerdata)
    {
        // Each room starts displaying from its first mob.
        indexMobDisplay = 0;
        _towerData = towerdata;
        BattleManager.StaticScript.ShowBattleToDoi(towerdata.list_mob_id, this);
        BattleManager.StaticScript.ShowBattleImportant();
    }

    public override void OnLoadSuccess(object sender, object data)
    {
        isPlaying = true;
        base.OnLoadSuccess(sender, data);
        // Request body is {"room_id": <tower id>}. Only a successful response starts mob finding.
        JSONObject js = new JSONObject();
        js.AddField("room_id", _towerData.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPartySelectTower,
            js.ToString(), OnRequestSelectTowerSuccess, OnRequestSelectTowerFail));
    }

    private void OnRequestSelectTowerSuccess(string result)
    {
		BattleManager.StaticScript.FindMob(0f);
        isFinding = true;
        timeFindMob = 0f;
    }

    /// <summary>
    /// A failed room selection ends the battle without clearing isPlaying.
    /// </summary>
    private void OnRequestSelectTowerFail(RequestResult result)
    {
        GodTowerMenuController.StaticScript.EndBattle(false);
        BattleManager.StaticScript.ShowNextBattle();
    }

    public override void OnStartBattle(List<string> listId, string name)
    {
        isFinding = false;
        // Cleared so the replay waits for this battle's response and not an earlier one.
        _sendRqStartSuccess = false;
        nameMob = name;
        // Sends the mob ids, the room id, PARTY mode and the result URL. The response comes back
        // through the overrides below.
        RequestStartBattle(listId, _towerData.id, CombatMode.PARTY, GameAPI.UrlBattlePartyResult);
        HudController.staticScript.ShowBeginBattle(new BattleLog{monsterName = name, logType = BattleLog.LogBattleType.Normal});
    }

    public override void OnRequestStartBattleResultSuccess(string result)
    {
        // The base handler runs first, then the body is parsed into battleDisplay before the flag
        // releases the waiting replay.
        base.OnRequestStartBattleResultSuccess(result);
        battleDisplay = MzConverter.JsonToObject<BattleFinishResult>(result);
        _sendRqStartSuccess = true;
    }

    public override void OnRequestStartBattleResultFail(RequestResult result)
    {
        base.OnRequestStartBattleResultFail(result);
        GodTowerMenuController.StaticScript.EndBattle(false);
        SystemManager.staticScript.DialogMessage.ShowMessage(result.errorMessage.message);
        BattleManager.StaticScript.ShowNextBattle();
    }

    public override void RunToEnemySuccess()
    {
        StartCoroutine(WaitForSendRqSuccess());
        base.RunToEnemySuccess();
    }

    /// <summary>
    /// Polls once per frame until the battle response has been parsed.
    /// </summary>
    IEnumerator WaitForSendRqSuccess()
    {
        while (!_sendRqStartSuccess)
            yield return null;
        isBattlePlaying = true;
        BattleManager.StaticScript.LoadRewardOfBattle(battleDisplay.reward ?? new RewardScript(), battleDisplay.equipment_sell);

        // fix bug khi mainchar đứng ko bị hiện bar máu
        if (!battleDisplay.battle.players[0].characters[0].id.Equals(GameManager.playerUser.mainChar.id))
        {
            // Swaps the main character into slot 0. For example, [P, M] becomes [M, P]. If the
            // main character is absent, FindIndex returns -1 and nothing moves.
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

        // Needs at least two characters in the first player's list. Whoever sits in slot 1 after
        // the swap is marked as another player's character and given the party player's name.
        battleDisplay.battle.players[0].characters[1].isOtherPlayer = true;

        battleDisplay.battle.players[0].characters[1].name = GameManager.partyUser.player.name;

        BattleManager.StaticScript.ShowBattleResultNew(battleDisplay.battle, BattleResultType.TRAIN);
    }

    /// <summary>
    /// The reload has to finish before the next search starts and the timer resets.
    /// </summary>
    IEnumerator ReloadData()
    {
        yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
        BattleManager.StaticScript.FindMob(0f);
        isFinding = true;
        timeFindMob = 0f;
    }

    /// <summary>
    /// Sets _sendRqStartSuccess, which releases any coroutine polling on it.
    /// </summary>
    private void OnRequestStartBattleSuccess(string result)
    {
        BattleActionScript data = MzConverter.JsonToObject<BattleActionScript>(result);
        _sendRqStartSuccess = true;
    }

    private void OnRequestStartBattleFai(RequestResult result)
    {
        GodTowerMenuController.StaticScript.EndBattle(false);
        BattleManager.StaticScript.ShowNextBattle();
    }

    public override void OnFinishBattle(string winner, float time)
    {
        base.OnFinishBattle(winner, time);
        // Recomputed in WaitForContinue from the server's winner field.
        isWin = winner.Equals(GameManager.playerUser.player.id);
        indexMobDisplay++;
        BattleMapManager.staticScript.ReCreateMob();
        StartCoroutine(WaitForContinue());
    }

    /// <summary>
    /// Applies the reward and log once, and clears isBattlePlaying so OnDestroyObj does not repeat
    /// it. A loss ends the run. A win revives the main character if needed, then hands over to
    /// GetItemAndStartFindMob, which checks is_pass_room.
    /// </summary>
    IEnumerator WaitForContinue()
    {
        isBattlePlaying = false;
        if (battleDisplay.reward != null)
            GameManager.playerUser.AddReward(battleDisplay.reward);
        isWin = battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id);
        BattleManager.StaticScript.AddRewardFinishBattle(battleDisplay, 
            battleDisplay.battle, nameMob, BattleLog.LogBattleType.Normal);
        if (!isWin)
        {
            GodTowerMenuController.StaticScript.EndBattle(false);
            isPlaying = false;
            BattleManager.StaticScript.ShowNextBattle();
            yield break;
        }

        if (!BattleManager.StaticScript.CharacterMain.
            GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        StartCoroutine(GetItemAndStartFindMob(battleDisplay));
        yield return null;
    }

    /// <summary>
    /// Waits for the start response, then posts {"is_win": ...} to the party finish URL.
    /// </summary>
    IEnumerator SendRequestFinishBattle()
    {
        while(!_sendRqStartSuccess)
            yield return null;

        JSONObject json = new JSONObject();
        json.AddField("is_win", isWin);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPartyFinishBattle,
            json.ToString(), OnRequestFinishBattleSuccess, OnRequestFinishBattleFai));
    }

    /// <summary>
    /// Applies the reward from the finish response. It then follows the same loss, revive and
    /// continue steps as WaitForContinue, but with the finish data.
    /// </summary>
    private void OnRequestFinishBattleSuccess(string result)
    {
        var data = MzConverter.JsonToObject<BattleFinishResult>(result);
        if (data.reward != null)
            GameManager.playerUser.AddReward(data.reward);
        if (!isWin)
        {
            GodTowerMenuController.StaticScript.EndBattle(false);
            isPlaying = false;
            BattleManager.StaticScript.ShowNextBattle();
            return;
        }

        if (!BattleManager.StaticScript.CharacterMain.
            GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        StartCoroutine(GetItemAndStartFindMob(data));
    }

	/// <summary>
	/// After a win it waits for the cube pickup time; after a loss the cubes are disabled and the
	/// wait is 0. is_pass_room ends the room, otherwise data reloads for the next mob.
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
            // Clearing the room is the one exit that reports true to the menu controller.
            GodTowerMenuController.StaticScript.EndBattle(true);
            isPlaying = false;
            BattleManager.StaticScript.ShowNextBattle();

            // The popup opens only when the reward has items to list.
            if (infoReward.reward.listItemShow.Count > 0)
            PopupMenuController.staticScript.PopupReward.ShowPopup(
                infoReward.reward, string.Empty, string.Empty);
        }
        else
            StartCoroutine(ReloadData());
	}

    private void OnRequestFinishBattleFai(RequestResult result)
    {
        GodTowerMenuController.StaticScript.EndBattle(false);
        isPlaying = false;
        BattleManager.StaticScript.ShowNextBattle();
    }

   #endregion
	/// <summary>
	/// Stops coroutines first so no pending wait runs after teardown. A replay still in progress
	/// gets its reward and log applied here, and the cubes are disabled.
	/// </summary>
	public override void OnDestroyObj(object sender, object data)
	{
		base.OnDestroyObj(sender, data);
		StopAllCoroutines();
        if (isPlaying)
        {
            GodTowerMenuController.StaticScript.EndBattle(false);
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
    /// Response shape holding only a reward and the room-pass flag.
    /// </summary>
    private class InfoRqFinishBattle
    {
        public RewardScript reward { get; set; }
        public bool is_pass_room { get; set; }
    }
}

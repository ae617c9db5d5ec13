/*
 * Runs a chain of automatic fights against the mobs listed in the golden pig config: join the room
 * on the server, search for a mob, fetch each fight's result from the server, play it back through
 * BattleManager, then either stop or search again. ShowBattleSanHeo starts the chain and
 * OnLoadSuccess sends the join request. OnStartBattle fetches the result while the hero runs to
 * the mob, and WaitForSendRqSuccess holds playback until that response has arrived. OnFinishBattle
 * applies the reward and, after a win in a room that is not passed, loops back through ReloadData
 * to searching. A lost fight, a failed request or a passed room ends the run through
 * EndThisBattle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// M t c.
/// </summary>
public class BattleSanHeoController : BattleInterfaceController
{
    public static BattleSanHeoController StaticScript;

    /// <summary>
    /// Gets the character will display.
    /// </summary>
    /// <value>The character will display.</value>
    public CharacterScript CharacterWillDisplay
    {
        get
        {
            // Clamps the index to the last mob once more fights have finished than there are mob
            // ids, and writes the clamp back into indexMobDisplay; with three mob ids and an index
            // of 5 the property returns the mob for mob_ids[2].
            if (indexMobDisplay >= roomData.mob_ids.Count)
            {
                this.indexMobDisplay = roomData.mob_ids.Count - 1;
            }
            return GameManager.gameData.GetMobById(roomData.mob_ids[indexMobDisplay]);
        }
    }

    /// <summary>
    /// Replaced by the game data's golden pig config each time ShowBattleSanHeo runs.
    /// </summary>
    SanHeoConfig roomData = new SanHeoConfig();
    /// <summary>
    /// Holds the latest server result parsed in RequestViewBattleSuccess; the finish, reward and
    /// destroy paths all read from it.
    /// </summary>
    TTTBattleResult battleDisplay = new TTTBattleResult();

    /// <summary>
    /// Advanced by one in OnFinishBattle and reset to 0 when a new run starts.
    /// </summary>
    int indexMobDisplay = 0;

    /// <summary>
    /// so luong mob tan cong, khong phu thuoc tbl
    /// </summary>
    [HideInInspector]
    public int NumMobAttack = 1;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        StaticScript = this;
    }

    /// <summary>
    /// True from the join request until EndThisBattle, so OnDestroyObj tells SanHeoVangManager the
    /// run ended only when it has not been told already.
    /// </summary>
    bool isPlaying = false;
    /// <summary>
    /// Shows the battle tower.
    /// </summary>
    public void ShowBattleSanHeo()
    {
        roomData = GameManager.gameData.golden_pig_config;
        indexMobDisplay = 0;
        BattleManager.StaticScript.ShowBattleSanHeo(roomData.mob_ids, this);
        BattleManager.StaticScript.ShowBattleImportant();
        HudController.staticScript.SetHudCommon(false);
    }

    public override void OnLoadSuccess(object sender, object data)
    {
        isPlaying = true;
        base.OnLoadSuccess(sender, data);
        // Searching for mobs begins only after the server accepts the join; a failed join ends the
        // run at once.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlSanHeoJoin
                    , RequestJoinFightSuccess, OnRequestSelectTowerFail));
    }

    void RequestJoinFightSuccess(string result)
    {
        BattleManager.StaticScript.FindMob();
        isFinding = true;
        // Restarting the timer gives Update a fresh maxTime window before it forces a fight.
        timeFindMob = 0;
    }

    void OnRequestSelectTowerFail(RequestResult result)
    {
        EndThisBattle();
    }

    public override void OnStartBattle(List<string> listId, string name)
    {
        isFinding = false;
        // Cleared before the request goes out so WaitForSendRqSuccess waits for this fight's
        // result rather than reusing the previous one.
        this._sendRqStartSuccess = false;
        this.nameMob = name;

        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlSanHeoBattle
            , RequestViewBattleSuccess, RequestViewBattleFailed));

        HudController.staticScript.ShowBeginBattle(new BattleLog()
            {
                monsterName = name,
                logType = BattleLog.LogBattleType.Normal
            });
    }

    void RequestViewBattleSuccess(string result)
    {
        battleDisplay = MzConverter.JsonToObject<TTTBattleResult>(result);
        // Set only after battleDisplay is assigned, so the waiting coroutine reads the new result.
        this._sendRqStartSuccess = true;
    }

    void RequestViewBattleFailed(RequestResult result)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(result.errorMessage.message);
        EndThisBattle();
    }

    /// <summary>
    /// chay den Mob, sau khi chay den. cho xoa BattleRunning thanh Battle
    /// </summary>
    public override void RunToEnemySuccess()
    {
        // If the result has already arrived, the coroutine runs to its end before
        // base.RunToEnemySuccess is called.
        StartCoroutine(WaitForSendRqSuccess());
        base.RunToEnemySuccess();
    }

    IEnumerator WaitForSendRqSuccess()
    {
        // Polls once per frame; a failed request never sets the flag and ends the run through
        // RequestViewBattleFailed instead.
        while(!_sendRqStartSuccess)
        {
            yield return null;
        }
        isBattlePlaying = true;
        BattleManager.StaticScript.LoadRewardOfBattle(battleDisplay.reward??new RewardScript(), battleDisplay.equipment_sell);

        // Choi Toi The 1 nhan vat thi phai kiem tra xem 
        // battleDisplay.battle.players[0] co char la GameManager.playerUser.mainChar.id ko.
        // Neu ko thi la loi, vi 1 char canh
        if (!battleDisplay.battle.players[0].characters[0].id.Equals(GameManager.playerUser.mainChar.id))
        {
            // Playback expects the player's main character at index 0, so when the server lists it
            // elsewhere it is swapped with the first entry: [a, main, b] becomes [main, a, b]. If
            // it is absent, the order stays.
            int indexMain = battleDisplay.battle.players[0].characters.FindIndex(x=>x.id.Equals(GameManager.playerUser.mainChar.id));
            if(indexMain >= 0)
            {
                CharacterScript temp = battleDisplay.battle.players[0].characters[indexMain];

                battleDisplay.battle.players[0].characters[indexMain] = battleDisplay.battle.players[0].characters[0];
                battleDisplay.battle.players[0].characters[0] = temp;
            }
        }
        BattleManager.StaticScript.ShowBattleResultNew(battleDisplay.battle, BattleResultType.TRAIN);
    }

    IEnumerator ReloadData()
    {
        yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
        BattleManager.StaticScript.FindMob();
        isFinding = true;
        timeFindMob = 0;
    }

    /// <summary>
    /// Raises the finish battle event.
    /// </summary>
    /// <param name="winner">Winner.</param>
    public override void OnFinishBattle(string winner, float time)
    {
        base.OnFinishBattle(winner, time);
        isWin = winner.Equals(GameManager.playerUser.player.id);
        // Moves CharacterWillDisplay on to the next mob id whether or not the fight was won.
        this.indexMobDisplay++;
        BattleMapManager.staticScript.ReCreateMob();
        StartCoroutine(WaitForContinue());
    }

    IEnumerator WaitForContinue()
    {
        isBattlePlaying = false;
        //cap nhat reward cho GameManager.playerUser
        if (battleDisplay.reward != null)
        {
            GameManager.playerUser.AddReward(battleDisplay.reward);
        }
        // Recomputed from the stored server result, which takes over from the winner argument
        // given to OnFinishBattle.
        isWin = battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id);
        BattleManager.StaticScript.AddRewardFinishBattle(battleDisplay, battleDisplay.battle, this.nameMob, BattleLog.LogBattleType.Normal);
        // A loss ends the whole run; no cube rewards are collected and no further search starts.
        if (!isWin)
        {
            EndThisBattle();
            yield break;
        }
        // After a win the main character may still have died during playback, so it is moved back
        // to the teleport point before the next search.
        if (!BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        StartCoroutine(GetItemAndStartFindMob(battleDisplay));
        yield return null;
    }

    private void EndThisBattle()
    {
        SanHeoVangManager.StaticScript.EndBattle(false);
        isPlaying = false;
        BattleManager.StaticScript.ShowNextBattle();
    }

    IEnumerator GetItemAndStartFindMob(BattleFinishResult infoReward)
    {
        float timeGetItem = 0;
        //phan thuong
        if (isWin)
        {
            // The wait below lasts for the time returned by ComeAndGetYourLove, so the next step
            // starts only after the items are collected.
            timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
        }
        else
        {
            BattleCubeManager.staticScript.DisableAllCube();
        }
        yield return new WaitForSeconds(timeGetItem);

        #region Xử lý next_map
        // A passed room stops the chain and shows the reward popup only when it has items to list;
        // otherwise the reloaded characters search for the next mob.
        if (infoReward.is_pass_room)
        {
			EndThisBattle();
            if (infoReward.reward.listItemShow.Count > 0)
            {
                PopupMenuController.staticScript.PopupReward.ShowPopup(infoReward.reward);
            }
            yield break;
        }
        else
        {
            StartCoroutine(ReloadData());
        }

        #endregion
    }

    /// <summary>
    /// Stopping the coroutines here cancels WaitForContinue, so the reward of a fight still playing
    /// is applied in this method instead, and the run is reported as ended if it was still active.
    /// </summary>
    public override void OnDestroyObj(object sender, object data)
    {
        base.OnDestroyObj(sender, data);
        StopAllCoroutines();
        if (isPlaying)
        {
            SanHeoVangManager.StaticScript.EndBattle(false);
            isPlaying = false;
        }
        if (isBattlePlaying)
        {
            isBattlePlaying = false;
            //cap nhat reward cho GameManager.playerUser
            if (battleDisplay.reward != null)
            {
                GameManager.playerUser.AddReward(battleDisplay.reward);
            }
            BattleManager.StaticScript.AddRewardFinishBattle(battleDisplay, battleDisplay.battle, this.nameMob, BattleLog.LogBattleType.Normal);
            BattleCubeManager.staticScript.DisableAllCube();
        }

    }

    #region Tay Du Ky

    float timeFindMob = 0;
    /// <summary>
    /// Seconds of searching after which Update stops waiting for a mob and forces the next fight
    /// itself.
    /// </summary>
    private float maxTime = 6;
    bool isFinding = false;

    private void Update()
    {
        if (this.isFinding)
        {
            this.timeFindMob += Time.deltaTime;
            if (this.timeFindMob > maxTime)
            {
                AutoSearchMob();
            }
        }
    }

    private void AutoSearchMob()
    {
        //goi request
        BattleManager.StaticScript.StopFindMob();
        // OnStartBattle clears isFinding, so Update triggers this only once per search; the empty
        // name becomes the mob name in the battle log.
        OnStartBattle(new List<string>(), string.Empty);
        //Stop luon demo battle start;
        this.RunToEnemySuccess();
        //ly xu ly sau khi server tra ve
        BattleMapManager.staticScript.MobDie(null);
    }
    #endregion

    /// <summary>
    /// battle result. xai cho SanHeo;
    /// </summary>
    private class TTTBattleResult : BattleFinishResult
    {
        public enum BattleStatus
        {
            /// <summary>
            /// dánh bình thường sang ải môn
            /// </summary>
            NEXT_BATTLE,
            TOWER_SUCCESS,
            /// <summary>
            /// Max tòa tháp rồi gà =D
            /// </summary>
            MAX_TOWER,
            FAIL,
            /// <summary>
            /// loi gi day do ai biet.
            /// </summary>
            UNKNOWN
        }

        /// <summary>
        /// string ve battle ma con vat an.
        /// </summary>
        public string status;
        public int next_room;

        /// <summary>
        /// Parses status into BattleStatus; any exception from the parse yields UNKNOWN instead of
        /// propagating.
        /// </summary>
        public BattleStatus battleStatus
        {
            get
            {
                try
                {
                    return MzUtilities.ToEnum<BattleStatus>(status, true);
                }
                catch
                {
                    return BattleStatus.UNKNOWN;
                }
            }
        }
    }
}

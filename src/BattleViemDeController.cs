/*
 * Plays queued battle results one at a time and reports how each one ends. ShowBattleViemDe
 * collects every character of the battle's players, asks BattleManager to load them, and appends
 * the result. Once loading succeeds, a coroutine waits one second and starts playback of the
 * oldest entry. At the end, or when the view is destroyed mid-battle, ShowLastLogBattle posts the
 * end log and drops that entry. OnFinishBattle also grants the reward on a win and moves on to the
 * next battle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleViemDeController : BattleInterfaceController
{
    private List<BattleFinishResult> listBattleDisplay = new List<BattleFinishResult>();
    private bool battlePlaying;

    public static BattleViemDeController StaticScript;

    /// <summary>
    /// The oldest queued result, since entries are appended at the end and removed from the front.
    /// </summary>
    private BattleFinishResult LastBattle
    {
        get
        {
            return listBattleDisplay[0];
        }
    }

    private void Awake()
    {
        StaticScript = this;
    }

    public void ShowBattleViemDe(BattleFinishResult battle)
    {
        List<CharacterScript> listCharacter = new List<CharacterScript>();
        for (int i = 0; i < battle.battle.players.Count; i++)
        {
            listCharacter.AddRange(battle.battle.players[i].characters);
        }

        BattleManager.StaticScript.ShowBattleViemDe(this, listCharacter);
        listBattleDisplay.Add(battle);
    }

    public override void OnLoadSuccess(object sender, object data)
    {
        base.OnLoadSuccess(sender, data);
        StartCoroutine(WaitForStartBattle());
    }

    private IEnumerator WaitForStartBattle()
    {
        yield return new WaitForSeconds(1f);
        BattleManager.StaticScript.ShowBattleResultType2(LastBattle.battle, true, true);
        battlePlaying = true;

        // The opponent name shown in the log comes from the first character of the second player.
        CharacterData mob = GameManager.gameData.GetCharacterData(LastBattle.battle.players[1].characters[0].parent_id);
        BattleLog lastLog = new BattleLog() { monsterName = mob.name, logType = BattleLog.LogBattleType.PvP };
        HudController.staticScript.ShowBeginBattle(lastLog);
    }

    public override void OnFinishBattle(string winner, float time)
    {
        base.OnFinishBattle(winner, time);
        // A win means the winner id matches the first player's id.
        bool isWin = LastBattle.battle.winner.Equals(LastBattle.battle.players[0].id);
        if (isWin)
        {
            PopupMenuController.staticScript.PopupReward.ShowPopup(LastBattle.reward ?? new RewardScript(), string.Empty, string.Empty);
            GameManager.playerUser.AddReward(LastBattle.reward);
        }
        ShowLastLogBattle();
        BattleManager.StaticScript.ShowNextBattle();
    }

    public override void OnDestroyObj(object sender, object data)
    {
        base.OnDestroyObj(sender, data);
        // Only a battle still playing gets its end log here, so a battle already closed by
        // OnFinishBattle is not logged twice.
        if(battlePlaying)
        {
            ShowLastLogBattle();
        }
    }

    private void ShowLastLogBattle()
    {
        CharacterData mob = GameManager.gameData.GetCharacterData(LastBattle.battle.players[1].characters[0].parent_id);
        bool isWin = LastBattle.battle.winner.Equals(LastBattle.battle.players[0].id);
        HudController.staticScript.ShowEndBattle(new BattleLog() { isWin = isWin, reward = LastBattle.reward ?? new RewardScript(), logType = BattleLog.LogBattleType.PvP, monsterName = mob.name});

        battlePlaying = false;
        listBattleDisplay.RemoveAt(0);
    }
}

/*
 * Plays a scripted boss fight that the player always loses, by building a fake battle record and
 * handing it to the boss-battle controller. ShowBattleCinematic hides damage numbers, blocks a
 * second run with isShowBattleCinematic, and starts WaitForLoadSuccess. That coroutine waits for
 * BattleManager.isLoadSuccess. It then registers the boss at 10000 hp, attacks with the record
 * from GetBtCinematic, starts the battle and hides the loading screen. OnCallBack, passed to
 * BattleBossHkController, ends the run: it clears the guard, calls the caller's callback, shows
 * the next battle, pauses it and turns damage numbers back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// With this attribute Awake also runs in the editor outside play mode, so StaticScript is set
/// there too.
/// </summary>
[ExecuteInEditMode]
public class BattleCinematicController : MonoBehaviour
{
    /// <summary>
    /// Holds whichever instance ran Awake last; a later instance overwrites it.
    /// </summary>
    public static BattleCinematicController StaticScript;

    /// <summary>
    /// The caller's callback, stored once loading is done and invoked by OnCallBack with null
    /// arguments.
    /// </summary>
    private OnBossHkRespon eventCallBack;

    /// <summary>
    /// Set when a cinematic starts and cleared only in OnCallBack, so further requests are ignored
    /// until the boss controller calls back.
    /// </summary>
    private bool isShowBattleCinematic;

    private void Awake()
    {
        StaticScript = this;
    }

    public void ShowBattleCinematic(OnBossHkRespon eventCallWhenFinishBattle)
    {
        // Damage numbers stay hidden for the whole cinematic; OnCallBack turns them back on.
        BattleManager.ShowDmg = false;
        // The boss is looked up in the game data by this fixed id.
        string idBoss = "56498d0fd9b38b2366912ecf";
        CharacterScript characterBoss = GameManager.gameData.GetMobById(idBoss);
        this.ShowBattleCinematic(idBoss, characterBoss, eventCallWhenFinishBattle);
    }

    public void ShowBattleCinematic(string bossId, CharacterScript charScript, OnBossHkRespon eventCallWhenFinishBattle)
    {
        // A cinematic is already running or waiting to load, so this request is dropped.
        if (this.isShowBattleCinematic)
        {
            return;
        }
        this.isShowBattleCinematic = true;
        base.StartCoroutine(this.WaitForLoadSuccess(bossId, charScript, eventCallWhenFinishBattle));
    }

    private IEnumerator WaitForLoadSuccess(string bossId, CharacterScript charScript, OnBossHkRespon eventCallWhenFinishBattle)
    {
        // Polls once per frame with no timeout; the coroutine stays here until the flag is set or
        // the object stops it.
        while (!BattleManager.isLoadSuccess)
        {
            yield return null;
        }
        this.eventCallBack = eventCallWhenFinishBattle;
        // OnCallBack is handed over here so the boss controller can report the end of the fight;
        // the 10000 values match the hp update on the next line.
        BattleBossHkController.StaticScript.ShowBattleBossHk(bossId, this.OnCallBack, 10000, 10000, true, true, null, charScript, null, "cinematic");
        BattleBossHkController.StaticScript.UpdateHpBoss(bossId, 10000, 10000);
        Debug.Log("Load battle 1");
        // The whole fight is scripted locally; see GetBtCinematic for the three actions it
        // contains.
        BattleDetailScript battle = this.GetBtCinematic(charScript);
        Debug.Log("Load battle 2");
        BattleBossHkController.StaticScript.AttackBoss(new BattleFinishResult
        {
            battle = battle
        }, false);
        // The battle is started before the loading screen is hidden, so the first visible frame
        // already shows the fight.
        BattleManager.StartBattle();
        SystemManager.staticScript.LoadingScreenWithBackground.SetActive(false, string.Empty);
        Debug.Log("Load battle 3");

        yield break;
    }

    /// <summary>
    /// Builds a two-player record: the player's main character, then the given boss. It holds three
    /// actions: the player hits the boss for 20 to 39, the boss hits back for the player's full
    /// health, and an END action names the boss as winner. Example: player health 1234.6 rounds to
    /// 1235, so the second action shows damage -1235 and leaves the player at hp 0 with die set.
    /// </summary>
    private BattleDetailScript GetBtCinematic(CharacterScript bossId)
    {
        // Formatting with "0" rounds to a whole number before parsing, e.g. 1234.6 becomes "1235"
        // and then 1235; the result is used as both the player's hp and the damage that kills
        // them.
        int dameTest = int.Parse(GameManager.playerUser.mainChar.TotalHealth.ToString("0"));

        BattleDetailScript battle = new BattleDetailScript();
        battle.players = new List<BattlePlayerDetail>();
        battle.players.Add(new BattlePlayerDetail
        {
            id = GameManager.playerUser.player.id,
            name = GameManager.playerUser.player.name,
            characters = new List<CharacterScript>
            {
                GameManager.playerUser.mainChar
            }
        });

        // The parameter is a character despite its name; it supplies the boss's id, name and
        // health.
        CharacterScript characterScript = bossId;
        battle.players.Add(new BattlePlayerDetail
        {
            id = characterScript.id,
            name = characterScript.name,
            characters = new List<CharacterScript>
            {
                characterScript
            }
        });
        battle.action = new List<BattleActionScript>();

        battle.action.Add(new BattleActionScript
        {
            action = "ATTACK",
            sequence_id = 1,
            type = "PHYSICAL",
            attacker = new BattleAttackerDetail
            {
                id = GameManager.playerUser.mainChar.id,
                hp = dameTest,
                maxHp = dameTest,
                display = new BattleActionType2Display
                {
                   code = new List<string>()
                }
            },
            defenders = new List<BattleDefendersDetail>
            {
                new BattleDefendersDetail
                {
                    // The boss is shown at full health; the hit's damage is negative, and
                    // Random.Range with ints excludes 40, so it lies between -20 and -39.
                    id = characterScript.id,
                    mp = 1,
                    maxMp = 1,
                    die = false,
                    hp = int.Parse(characterScript.TotalHealth.ToString("0")),
                    maxHp = int.Parse(characterScript.TotalHealth.ToString("0")),
                    display = new BattleActionType2Display
                    {
                        damage = -UnityEngine.Random.Range(20, 40),
                        code = new List<string>(),
                    }
                }
            }
        });
        battle.action.Add(new BattleActionScript
        {
            action = "ATTACK",
            sequence_id = 2,
            type = "PHYSICAL",
            attacker = new BattleAttackerDetail
            {
                id = characterScript.id,
                hp = int.Parse(characterScript.TotalHealth.ToString("0")),
                maxHp = int.Parse(characterScript.TotalHealth.ToString("0")),
                display = new BattleActionType2Display
                {
                    code = new List<string>()
                }
            },
            defenders = new List<BattleDefendersDetail>
            {
                new BattleDefendersDetail
                {
                    // The player is the defender here and is marked dead at hp 0, so the scripted
                    // fight always ends in a loss.
                    id = GameManager.playerUser.mainChar.id,
                    mp = 1,
                    maxMp = 1,
                    die = true,
                    hp = 0,
                    maxHp = dameTest,
                    display = new BattleActionType2Display
                    {
                        damage = -dameTest,
                        code = new List<string>(),
                    }
                }
            }
        });
        // The END action reuses sequence_id 2 and names the boss's id as winner and the player's
        // id as loser, matching the battle-level fields below.
        battle.action.Add(new BattleActionScript
        {
            action = "END",
            sequence_id = 2,
            winner = characterScript.id,
            loser = GameManager.playerUser.player.id
        });

        battle.winner = characterScript.id;
        battle.loser = GameManager.playerUser.player.id;

        return battle;
    }

    /// <summary>
    /// Clears the guard first, so the caller's callback may start a new cinematic; then moves on to
    /// the next battle, pauses it and restores damage numbers.
    /// </summary>
    private void OnCallBack(object sender, object data)
    {
        this.isShowBattleCinematic = false;
        if (this.eventCallBack != null)
        {
            this.eventCallBack(null, null);
        }
        BattleManager.StaticScript.ShowNextBattle();
        BattleManager.PauseBattle();
        BattleManager.ShowDmg = true;
    }
}

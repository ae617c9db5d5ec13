using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Song d u controller.
/// </summary>
public class BattleSongDauController : BattleInterfaceController
{
    public static BattleSongDauController StaticScript;

    /// <summary>
    /// The battle playing. Show het panel Battle true khong ma popup result hien len
    /// </summary>
    [HideInInspector]
    public bool battlePlaying;
    public class PvpOrder
    {
        public PvpOrder()
        {
            mode = CombatMode.NONE;
        }
        public BattleDetailScript battle
        {
            get;
            set;
        }
        public int rankChange
        {
            get;
            set;
        }
        public string mapName
        {
            get;
            set;
        }
        public JustCallBack OnFinish
        {
            get;
            set;
        }
        public CombatMode mode
        {
            get;
            set;
        }
        public string strBattle
        {
            get;
            set;
        }
    }
    List<PvpOrder> listPvpDisplay = new List<PvpOrder>();

    public List<CharacterScript> listCharInBattle
    {
        get
        {
            List<CharacterScript> listChar = new List<CharacterScript>();
            listChar.AddRange(battleNew.battle.players[0].characters);
            listChar.AddRange(battleNew.battle.players[1].characters);

            return listChar;
        }
    }
    /// <summary>
    /// The head of the queue is the battle being shown; the accessors below throw when the queue is
    /// empty.
    /// </summary>
    PvpOrder battleNew { get { return listPvpDisplay[0]; } }
    string idWinner { get { return listPvpDisplay[0].battle.winner; } }

    /// <summary>
    /// Gets the last log.
    /// </summary>
    /// <value>The last log.</value>
    public BattleActionScript LastLog
    {
        // The last action is the END that ShowBattleSongDau appends when it is missing.
        get { return listPvpDisplay[0].battle.action[listPvpDisplay[0].battle.action.Count - 1]; }
    }

    /// <summary>
    /// Gets the name of the map.
    /// </summary>
    /// <value>The name of the map.</value>
    public string mapName { get { return listPvpDisplay[0].mapName; } }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        StaticScript = this;
    }

    /// <summary>
    /// Raises the load success event. Tao co ng ket noi
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="data">Data.</param>
    public override void OnLoadSuccess(object sender, object data)
    {
        base.OnLoadSuccess(sender, data);

        // cho nhan tin hieu bat dau tu server popup BeginBattler
        PopupMenuController.staticScript.PopupPvp.ShowPopupStartBattle(battleNew.battle.players[0], battleNew.battle.players[1], OnResponStart);
    }

    /// <summary>
    /// Unlike BattlePvpController, this does not reload the characters before the replay starts.
    /// </summary>
    void OnResponStart(object sender, object data)
    {
        BattleManager.StaticScript.ShowBattleResultType2(battleNew.battle, true, true);
        battlePlaying = true;
        HudController.staticScript.ShowBeginBattle(new BattleLog()
            {
                monsterName = battleNew.battle.players[1].name,
                logType = BattleLog.LogBattleType.PvP
            });
    }

    /// <summary>
    /// Raises the start battle event.
    /// </summary>
    /// <param name="listId">List identifier.</param>
    /// <param name="name">Name.</param>
    public override void OnStartBattle(List<string> listId, string name)
    {
        base.OnStartBattle(listId, name);
    }

    /// <summary>
    /// Raises the finish battle event. Ket thuc tran danh giua nhung nguoi choi, see toi ranking cua hoa sanOnFinishBattle
    /// </summary>
    /// <param name="winner">Winner.</param>
    public override void OnFinishBattle(string winner, float time)
    {
        StartCoroutine(WaitForEnd(winner, time));
    }

    IEnumerator WaitForEnd(string winner, float time)
    {
        // Waits one frame so the caller of OnFinishBattle finishes its own frame before the head
        // is removed.
        yield return null;
        base.OnFinishBattle(winner, time);

        //Nhiem vu danh ai do o hoa son
        if (this.mapName.Equals("Hoa Sơn") 
            && battleNew.battle.players[0].id.Equals(GameManager.playerUser.player.id) //Minh danh ng khac
            && !battleNew.battle.players[1].id.Equals(GameManager.playerUser.player.id)
            && !battleNew.battle.winner.Equals(GameManager.playerUser.player.id)
            )
        {
        }
        // Read before RemoveAt, because after it idWinner refers to the next battle or throws.
        bool isWin = idWinner.Equals(GameManager.playerUser.player.id);
        PopupMenuController.staticScript.PopupPvp.ShowPopupFinishBattle(
            battleNew.battle.players[0],
            battleNew.battle.players[1],
            idWinner, battleNew.rankChange, battleNew.battle.battle_id);


        HudController.staticScript.ShowEndBattle(new BattleLog()
            {
                isWin = isWin, 
                reward = this.LastLog.reward??new RewardScript(),
                logType = BattleLog.LogBattleType.PvP,
                monsterName = this.listPvpDisplay[0].battle.players[1].name
            });

        if (listPvpDisplay[0].OnFinish != null)
        {
            listPvpDisplay[0].OnFinish.Invoke();
        }

        // Must come before ShowNextBattle so the finished battle is not replayed.
        listPvpDisplay.RemoveAt(0);
        BattleManager.StaticScript.ShowNextBattle();
        battlePlaying = false;

        HudController.staticScript.SetActiveHudMenu(true);
    }

    void OnRqFinishPvpFail(RequestResult result)
    {
    }

    void OnRqFinishPvpSuccess(string result)
    {
    }

    /// <summary>
    /// Raises the destroy object event. Duoc goi khi bo bat dau cac scene forest , battle, house,...
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="data">Data.</param>
    public override void OnDestroyObj(object sender, object data)
    {
        base.OnDestroyObj(sender, data);
        // A battle interrupted here stays queued at the head of the list.
        StopAllCoroutines();
    }

    /// <summary>
    /// Shows the battle song dau. Hien thi tran song dau. Mot so camp co speed la String. Cai nay duoc goi tu Popup Song dau
    /// </summary>
    /// <param name="battle">Battle.</param> thong tin ve tran danh
    /// <param name="rankChange">Rank change.</param> thay doi trong ranking khi ket thuc tran danh
    public void ShowBattleSongDau(BattleDetailScript battle, int rankChange, string mapName = "", JustCallBack OnFinished = null)
    {
        //Dang ki chuc danh pho bang
        battle.players[0].characters[0].name = battle.players[0].name;
        // Shows each player's name on their first character; both players need at least one
        // character.
        battle.players[1].characters[0].name = battle.players[1].name;

        //Dang ki char xnhan doi & full hp
        for (int i = 0; i < battle.players.Count; i++)
        {
            for (int j = 0; j < battle.players[i].characters.Count; j++)
            {
                // Starting HP comes from the first ATTACK that names the character, or 1 if none
                // does.
                battle.players[i].characters[j].health = GetMaxHpInListAction(battle.action, battle.players[i].characters[j].id);
            }
        }

        //Bo action dau tien neu ng mat ngu
        if (battle.action[0].action.Equals("SLEEP"))
        {
            battle.action.RemoveAt(0);
        }

        //Ke thuc tran danh
        if (!battle.action[battle.action.Count - 1].action.Equals("END"))
        {
            battle.action.Add(new BattleActionScript()
                {
                    action = "END",
                    winner = battle.winner,
                    loser = battle.loser,
                });
        }

        //Dua action vao de battler ban tiep den tran tiep theo;
        listPvpDisplay.Add(new PvpOrder()
            {
                battle = battle,
                rankChange = rankChange,
                mapName = mapName,
                OnFinish = OnFinished
            });

        //goi BATTLE manager
        BattleManager.StaticScript.ShowBattlePvP(this);
    
        // Marks the battle as important right after it is queued; this matches the order used in
        // BattlePvpController.ShowBattleSongDau.
        BattleManager.StaticScript.ShowBattleImportant();

        HudController.staticScript.SetActiveHudMenu(false);
    }

    /// <summary>
    /// Gets the max hp in list action.
    /// </summary>
    /// <returns>The max hp in list action.</returns>
    /// <param name="listAction">List action.</param>
    int GetMaxHpInListAction(List<BattleActionScript> listAction, string id)
    {
        // The first matching ATTACK decides the value, attacker before defenders.
        for (int i = 0; i < listAction.Count; i++)
        {
            if (listAction[i].action.Equals("ATTACK"))
            {
                //Lay hp max dua vao Attacker
                if (listAction[i].attacker.id.Equals(id))
                {
                    return listAction[i].attacker.maxHp;
                }
                //Lay hp max dua vao Defender
                for (int j = 0; j < listAction[i].defenders.Count; j++)
                {
                    if (listAction[i].defenders[j].id.Equals(id))
                    {
                        return listAction[i].defenders[j].maxHp;
                    }
                }
            }
        }
        // A character that never appears in an ATTACK starts with 1 HP.
        return 1;// tra ve dang sinh mang de chet ngay lap tuc,neu khong tra ve max hp
    }

    /// <summary>
    /// get-only property get name of emey of the first battle return
    /// </summary>
    /// <value>name of enemy</value>
    public string GetNameEnemy
    {
        get
        {
            // Returns an empty string when no battle is queued, instead of throwing.
            if ((listPvpDisplay == null) || listPvpDisplay.Count == 0)return string.Empty; 
            return listPvpDisplay[0].battle.players[1].name;
            
        }
    }
}

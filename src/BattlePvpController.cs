using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// P v P.
/// </summary>
public class BattlePvpController : BattleInterfaceController
{
    public static BattlePvpController StaticScript;

    #region ShowBattleWithSongDau
    /// <summary>
    /// The call back song dau end battle. Khi ket thuc battle, neu config thi se goi lai cai CallBack nay
    /// </summary>
    private EventDelegate.Callback CallBackSongDauEndBattle;
    /// <summary>
    /// The call back loan dau end battle. Khi ket thuc battle, neu config thi se goi lai cai CallBack nay
    /// </summary>
    private EventDelegate.Callback CallBackLoanDauEndBattle;
    #endregion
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
            // Players 0 and 1 are read directly, so the battle at the head of the queue must have
            // at least two players; their characters come out in that order.
            listChar.AddRange(battleNew.battle.players[0].characters);
            listChar.AddRange(battleNew.battle.players[1].characters);

            return listChar;
        }
    }
    /// <summary>
    /// The head of the queue is the battle being shown now. This and the properties below throw if
    /// the queue is empty, so they are only valid between ShowBattlePvp and the RemoveAt in
    /// WaitForEnd.
    /// </summary>
    PvpOrder battleNew { get { return listPvpDisplay[0]; } }
    string idWinner { get { return listPvpDisplay[0].battle.winner; } }

    /// <summary>
    /// Gets the last log.
    /// </summary>
    /// <value>The last log.</value>
    public BattleActionScript LastLog
    {
        // The last action is expected to be the END entry that ShowBattlePvp appends when it is
        // missing, so its reward belongs to the finished fight.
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

        // cho nhan tin hieu bat dau tu server
        PopupMenuController.staticScript.PopupPvp.ShowPopupStartBattle(battleNew.battle.players[0], battleNew.battle.players[1],
            (s, o) =>
            {
                // Runs as a coroutine so the battle characters are reloaded before the result
                // replay begins.
                StartCoroutine(OnResponStart());
            });
    }

    IEnumerator OnResponStart()
    {
        // Waits for the reload to finish, so ShowBattleResultType2 sees the characters that are
        // already in the map.
        yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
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
        // Waits one frame before finishing, so that whatever called OnFinishBattle in this frame
        // completes before the queue head is removed.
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
        // The winner is read before RemoveAt; once the head is removed, idWinner points at the
        // next queued battle or throws.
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
            // The per-battle callback runs while its battle is still at the head of the queue.
            listPvpDisplay[0].OnFinish.Invoke();
        }

        // Removing the head must happen before ShowNextBattle, otherwise the same battle would be
        // shown again.
        listPvpDisplay.RemoveAt(0);
        BattleManager.StaticScript.ShowNextBattle();
        battlePlaying = false;

        HudController.staticScript.SetActiveHudMenu(true);

        #region CallBackSongDauAndOther
        if (CallBackSongDauEndBattle != null)
        {
            // Each one-shot callback is cleared after it is invoked, so a later ordinary PvP
            // battle does not trigger it again.
            CallBackSongDauEndBattle.Invoke();
            CallBackSongDauEndBattle = null;
        }
        if (CallBackLoanDauEndBattle != null) {
            CallBackLoanDauEndBattle.Invoke();
            CallBackLoanDauEndBattle = null;
        }
        #endregion
    }

    void OnRqFinishPvpFail(RequestResult result)
    {
    }

    void OnRqFinishPvpSuccess(string result)
    {
    }

    /// <summary>
    /// Raises the destroy object event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="data">Data.</param>
    public override void OnDestroyObj(object sender, object data)
    {
        base.OnDestroyObj(sender, data);
        // Stops any pending WaitForEnd or OnResponStart; a battle stopped this way stays at the
        // head of the queue.
        StopAllCoroutines();
    }

    /// <summary>
    /// Shows the battle pvp.
    /// </summary>
    /// <param name="strBattle">Battle json.</param> TThong tin ve tran danh
    /// <param name="rankChange">Rank change.</param> rank tang or giam
    /// <param name="mode">Combat mode.</param>
    /// <param name="OnFinished">On finished.</param>
    public void ShowBattlePvp(string strBattle, int rankChange, CombatMode mode, JustCallBack OnFinished = null)
    {
        BattleDetailScript battleScp = MzConverter.JsonToObject<BattleDetailScript>(strBattle);
        ShowBattlePvp(battleScp, rankChange, GetMapNameByCombatMode(mode), OnFinished);
        // The overload below has just appended this battle, so Count - 1 is its entry. This holds
        // only because the append happens synchronously.
        listPvpDisplay[this.listPvpDisplay.Count-1].mode = mode;
        listPvpDisplay[this.listPvpDisplay.Count-1].strBattle = strBattle;

    }
    public void ShowBattlePvp(BattleDetailScript battle, int rankChange, string mapName = "Hoa Sơn", JustCallBack OnFinished = null)
    {
        //Dang ki char main
        for (int i = 0; i < battle.players.Count; i++)
        {
            // Clears the main flag on each player's first character. Every player needs at least
            // one character, or this throws.
            battle.players[i].characters[0].main = false;
        }
        //set full hp for char
        for (int i = 0; i < battle.players.Count; i++)
        {
            for (int j = 0; j < battle.players[i].characters.Count; j++)
            {
                // Each character starts at the max HP from its first ATTACK entry, or 1 if it
                // never appears (see GetMaxHpInListAction).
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
    }

    #region ShowBattle With SongDau
    public void ShowBattleSongDau(BattleDetailScript battle)
    {
        // Song dau has no rank change and an empty map name, so the Hoa Sơn check in WaitForEnd
        // never matches.
        this.ShowBattlePvp(battle, 0, string.Empty, null);
        BattleManager.StaticScript.ShowBattleImportant();

        HudController.staticScript.SetActiveHudMenu(false);

        #region config to SongDau UI
        // Assigned after ShowBattlePvp; the callback fires once, when the next battle finishes.
        CallBackSongDauEndBattle = () =>
        {
            HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.SongDau);
        };
        #endregion
    }

    /// <summary>
    /// Shows the battle song dau.
    /// </summary>
    /// <param name="battle">Battle.</param>
    /// <param name="CallBackOnEnd">Call back on end.</param>
    public void ShowBattleLoanDauContinuous(BattleDetailScript battle, EventDelegate.Callback CallBackOnEnd)
    {
        // Set before queueing, so it is in place even if the battle ends immediately.
        this.CallBackLoanDauEndBattle = CallBackOnEnd;
        this.ShowBattlePvp(battle, 0, string.Empty, null);
        BattleManager.StaticScript.ShowBattleImportant();
        HudController.staticScript.SetActiveHudMenu(false);
        HudController.staticScript.SwitchToBattleView(true);
    }
    #endregion

    #region ShowBattleSanHeo

    /// <summary>
    /// Gets the max hp in list action.
    /// </summary>
    /// <returns>The max hp in list action.</returns>
    /// <param name="listAction">List action.</param>
    int GetMaxHpInListAction(List<BattleActionScript> listAction, string id)
    {
        // The first ATTACK that names the id decides the value, with the attacker checked before
        // the defenders. A later maxHp for the same id is ignored.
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
        // A character that never attacks or is attacked gets 1 HP.
        return 1;// tra ve dang sinh mang de chet ngay lap tuc,neu khong tra ve max hp
    }

    #endregion
    /// <summary>
    /// get-only property get name of emey of the first battle return
    /// </summary>
    /// <value>name of enemy</value>
    public string GetNameEnemy
    {
        get
        {
            // The only queue accessor here that is safe on an empty queue; it returns an empty
            // string.
            if ((listPvpDisplay == null) || listPvpDisplay.Count == 0)return string.Empty; 
            return listPvpDisplay[0].battle.players[1].name;
            
        }
    }

    /// <summary>
    /// Gets the name of the map by combat mode.
    /// </summary>
    /// <returns>The map name by combat mode.</returns>
    /// <param name="mode">Mode.</param>
    string GetMapNameByCombatMode(CombatMode mode)
    {
        // Unmapped modes and PK give an empty map name, which turns off the Hoa Sơn branch in
        // WaitForEnd.
        switch (mode)
        {
            case CombatMode.BOSS:
                return "Boss";
            case CombatMode.FIGHTING:
                return "Hoa Sơn";
            case CombatMode.FRIEND:
                return "Hảo hữu";
            case CombatMode.FUCK_FOE:
                return "Cừu nhân";
            case CombatMode.PK:
                return string.Empty;
            case CombatMode.TONG_KIM:
                return "Tống Kim";
            default:
                return string.Empty;
        }
    }
}

/*
 * Runs the player's fights against a queued boss in one of the WebsocketBossType modes, or replays
 * a PvP result, on a shared battle map. A ShowBattle method appends a BossHkOrder to listBoss and
 * asks BattleManager to open the map. OnLoadSuccess marks the map loaded after a delay, and then
 * AttackBoss or ShowBattlePvp starts a fight; the fight is stored instead when the map is not
 * loaded yet or the boss is reviving. When BattleManager reports the end through OnFinishBattle,
 * the player is moved back and the head order's callback fires, and OnDestroyObj later closes the
 * fight and drops the head order. An attack only proceeds after UpdateHpBoss has been called,
 * because ReloadData waits on it.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleBossHkController : BattleInterfaceController
{
    /// <summary>
    /// Chooses which popup OnDestroyObj closes and whether summary logs are tagged ClanWar; the
    /// explicit values keep the numbering fixed.
    /// </summary>
    public enum WebsocketBossType
    {
        BossHk = 0, BossSatThu = 1, ClanWar = 2, ServerTime = 3,
    }

    public WebsocketBossType WsBossType;
    /// <summary>
    /// Both ReloadData coroutines set this to Normal and IeShowBattlePvp sets it to Pvp. The finish
    /// coroutines and OnDestroyObj use it to choose between eventCall and EventCallPvp and between
    /// the two summary layouts.
    /// </summary>
    protected enum TypeBattleBossHk
    {
        None, Normal, Pvp,
    }
    /// <summary>
    /// One queued boss fight. The properties below read only the head of listBoss, and OnDestroyObj
    /// removes the head so the next order becomes current.
    /// </summary>
    public class BossHkOrder
    {
        public string id { get; set; }
        public int currentHp { get; set; }
        public int maxHp { get; set; }
        /// <summary>
        /// When true, OnFighted reports the damage summed from OnResendHit instead of the boss's
        /// last hit, and OnDestroyObj closes the mode's popup.
        /// </summary>
        public bool isBossHK { get; set; }
        public OnBossHkRespon eventCall { get; set; }
        public OnBossHkRespon eventResendPerHit { get; set; }
        public OnBossHkRespon EventCallPvp { get; set; }
        public CharacterScript characterBoss { get; set; }
    }

    private TypeBattleBossHk _type = TypeBattleBossHk.Normal;
    private bool _isload = false;
    /// <summary>
    /// Damage kept for a stored damage attack and exposed through PowerFull; each ShowBattle method
    /// resets it to 100.
    /// </summary>
    private int powerFull = 100;
    /// <summary>
    /// Set when an attack is requested before the map is loaded, and OnLoad replays that attack
    /// once. Only the first request is kept, because later calls see the flag already set.
    /// </summary>
    private bool atkOnLoaded = false;
    /// <summary>
    /// Opened by UpdateHpBoss and closed by every ShowBattle method. Both ReloadData coroutines
    /// wait until it is true, so the boss order holds the HP passed to UpdateHpBoss before any
    /// attack.
    /// </summary>
    private bool isSetHpForBoss = false;
    /// <summary>
    /// Cleared while HoiSinhBoss revives the boss; an attack that arrives meanwhile is stored and
    /// replayed when the revive ends. OnLoadSuccess sets it back to true.
    /// </summary>
    public bool CanAttackBoss = true;
    /// <summary>
    /// Sum of damage from OnResendHit whose sender's card id matches bossId; it is reset at the
    /// start of each AttackBoss call.
    /// </summary>
    private int totalDamageOnBoss = 0;
    /// <summary>
    /// Fallback spot for moving the player back when the boss object has no point parent; OnLoad
    /// sets it first.
    /// </summary>
    private Transform lastPointBoss;
    /// <summary>
    /// True from the start of an attack until OnFinishBattle. ReloadData and ShowBattlePvp do
    /// nothing while it is set, and OnFinishBattle ignores a finish while it is clear.
    /// </summary>
    private bool isAttacking = false;
    /// <summary>
    /// Result being shown, or a result stored by AttackBoss until it can be replayed.
    /// </summary>
    private BattleFinishResult battleDisplay = new BattleFinishResult();
    /// <summary>
    /// Set when an attack arrives while CanAttackBoss is false. queuedIsResult then tells
    /// ReplayQueuedAttack whether battleDisplay or powerFull holds the stored attack.
    /// </summary>
    private bool isAttackOnRevive = false;
    private bool queuedIsResult = false;
    /// <summary>
    /// Orders in arrival order: the ShowBattle methods append to it and OnDestroyObj removes index
    /// 0.
    /// </summary>
    private List<BossHkOrder> listBoss = new List<BossHkOrder>();
    /// <summary>
    /// HP of the head order as of the last read of currentHp; HpChangeWhenUpdate measures from it.
    /// </summary>
    public int lastCurrentHpUsing;
    private bool _isChangeBoss;
    /// <summary>
    /// Assigned in Awake, so the most recently awoken instance is the one held here.
    /// </summary>
    public static BattleBossHkController StaticScript;
    /// <summary>
    /// When true, WaitForContinue leaves the player where the fight ended, as long as the main
    /// character is alive.
    /// </summary>
    private bool keepPosAfterBattle = false;

    /// <summary>
    /// Normal-fight callback of the head order, or null when no order exists; the finish coroutines
    /// call it.
    /// </summary>
    public OnBossHkRespon OnAtked
    {
        get
        {
            if (listBoss.Count > 0)
            {
                return listBoss[0].eventCall;
            }
            else return null;
        }
    }

    public OnBossHkRespon OnAtkedPvp
    {
        get
        {
            if (listBoss.Count > 0)
            {
                return listBoss[0].EventCallPvp;
            }
            else return null;
        }
    }

    /// <summary>
    /// OnResendHit forwards every hit to this callback.
    /// </summary>
    public OnBossHkRespon OnResendPerHit
    {
        get
        {
            if (listBoss.Count > 0)
            {
                return listBoss[0].eventResendPerHit;
            }
            else return null;
        }
    }

    /// <summary>
    /// Looked up again from BattleManager's ObjBossHK on every access and logged each time. With no
    /// boss object it logs an error and returns null, and the AttackBoss guards test for that null.
    /// </summary>
    BattleCharacterManager objBossManager
    {
        get
        {
            Debug.Log("Try get boss Obj");
            if (BattleManager.StaticScript.ObjBossHK == null)
            {
                DebugManager.staticScript.DebugLogError("ObjBossHK: null");
                return null;
            }
            else
            {
                return BattleManager.StaticScript.ObjBossHK.GetComponent<BattleCharacterManager>();
            }
        }
    }

    /// <summary>
    /// Reading this also stores the value in lastCurrentHpUsing, so each read resets the baseline
    /// that HpChangeWhenUpdate compares against.
    /// </summary>
    public int currentHp
    {
        get
        {
            if (listBoss.Count > 0)
            {
                lastCurrentHpUsing = listBoss[0].currentHp;
                return listBoss[0].currentHp;
            }
            lastCurrentHpUsing = 0;
            return 0;
        }
	}

    /// <summary>
    /// Needs at least one order. Example: currentHp is read as 1000 and UpdateHpBoss then sets 850,
    /// so this returns 1000 - 850 = 150 until currentHp is read again.
    /// </summary>
    public int HpChangeWhenUpdate
    {
        get
        {
            return lastCurrentHpUsing - listBoss[0].currentHp;
        }
    }

	public int maxHp
    {
        get
        {
			if (listBoss.Count > 0)
			{
				return listBoss[0].maxHp;
			}
			else return 0;
		}
	}

    public string bossId
    {
        get
        {
            if (listBoss.Count > 0)
            {
                return listBoss[0].id;
            }
            return string.Empty;
        }
    }

    public bool isBossHk
    {
        get
        {
            if (listBoss.Count > 0)
            {
                return listBoss[0].isBossHK;
            }
            return false;
        }
    }

    public bool IsChangeBoss
    {
        get
        {
            return _isChangeBoss;
        }
    }

	public bool IsLoaded
    {
        get
        {
            return this._isload;
        }
    }

    /// <summary>
    /// Needs at least one order. When the order carries no character, one is built from the mob
    /// data for bossId: a clone with health set to maxHp and mana set to 10000. An id with no
    /// matching mob gives an empty CharacterScript.
    /// </summary>
    public CharacterScript charBossHk
    {
        get
        {
            if (listBoss[0].characterBoss == null)
            {
                CharacterScript boss = GameManager.gameData.GetMobById(bossId);
                if (boss == null || string.IsNullOrEmpty(boss.id))
                {
                    return new CharacterScript();
                }
                boss = boss.CloneObject();
                boss.health = maxHp;
                boss.mana = 10000;
                return boss;
            }
            else return listBoss[0].characterBoss;
        }
    }

    private void Awake()
    {
        StaticScript = this;
    }

    /// <summary>
    /// Only fights started by this controller are handled. A fight that set isBattlePlaying (a
    /// replayed result or PvP) finishes through WaitForContinue; a damage-only attack finishes
    /// through OnFighted.
    /// </summary>
    public override void OnFinishBattle(string winner, float time)
    {
        if (isAttacking)
        {
            isAttacking = false;
            StartCoroutine(isBattlePlaying ? WaitForContinue() : OnFighted());
        }
    }

    IEnumerator WaitForContinue() // Khi ket thuc 1 tran danh
    {
        yield return new WaitForSeconds(0f);
        GameObject pointBossHk = objBossManager.PointParent;
        isBattlePlaying = false;
		// The player is moved back unless the caller asked to keep the position, and a dead main
		// character is always moved back. The first move position of the boss point is preferred,
		// then the remembered point, then BattleManager's default spot.
		if (!keepPosAfterBattle || !BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().Alive)
		{
			if (pointBossHk != null)
			{
				Transform a = pointBossHk.GetComponent<BattlePositionMoveScript>().PositionCanMove[0];
				BattleManager.StaticScript.ResetCharToTelePoint(a);
				lastPointBoss = a;
			}
			else if (lastPointBoss != null)
			{
				BattleManager.StaticScript.ResetCharToTelePoint(this.lastPointBoss);
			}
			else
			{
				BattleManager.StaticScript.ResetCharToTelePoint();
			}
		}

		// HUDController Show
		if (_type == TypeBattleBossHk.Normal)
        {
            // The Normal summary takes the win flag from the result's winner id; the PvP summary
            // takes the opponent name from the second player.
            HudController.staticScript.ShowEndBattle(new BattleLog()
            {
                isWin = GameManager.playerUser.player.id.Equals(battleDisplay.battle.winner)
				,
                reward = battleDisplay.reward ?? new RewardScript()
				,
                logType = WsBossType == WebsocketBossType.ClanWar ? BattleLog.LogBattleType.ClanWar : BattleLog.LogBattleType.Normal,
                monsterName = charBossHk.characterData.name,
			});
        }
        else
        {
            HudController.staticScript.ShowEndBattle(new BattleLog()
            {
                isWin = GameManager.playerUser.player.id.Equals(battleDisplay.battle.winner),
                reward = battleDisplay.reward ?? new RewardScript(),
                logType = BattleLog.LogBattleType.Normal,
                monsterName = battleDisplay.battle.players[1].name
            });
        }

        // The reward is added after the summary is shown. The shown result is then cleared so
        // OnDestroyObj does not add it.
        if (battleDisplay.reward != null)
        {
            GameManager.playerUser.AddReward(battleDisplay.reward);
        }
        battleDisplay = new BattleFinishResult();

        // The callbacks run only after the reward has been added and battleDisplay has been
        // replaced, and they receive null arguments on this path.
        if (_type == TypeBattleBossHk.Normal)
        {
            if (OnAtked != null)
            {
                OnAtked(null, null);
            }
        }
        else
        {
            DebugManager.staticScript.DebugLog("pvp success:" + (OnAtkedPvp == null ? "null" : "not null"));
            if (OnAtkedPvp != null)
            {
                OnAtkedPvp(null, null);
            }
        }


        DebugManager.staticScript.DebugLog("Call Attacked");
        // A follower that is still alive is disabled after each finished fight.
        if (BattleManager.StaticScript.PlayerFollow != null && BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().DisableCharacter();
        }

        // A ChangeBoss that arrived during the fight takes effect here through the revive.
        // Starting the coroutine by name lets OnDestroyObj stop it with StopCoroutine.
        if (IsChangeBoss)
        {
            StartCoroutine("HoiSinhBoss");
        }
    }

    IEnumerator OnFighted()
    {
        yield return new WaitForSeconds(0);
        GameObject pointBossHk = objBossManager.PointParent;
        if (pointBossHk != null)
        {
            Transform a = pointBossHk.GetComponent<BattlePositionMoveScript>().PositionCanMove[0];
            BattleManager.StaticScript.ResetCharToTelePoint(a);
            lastPointBoss = a;
        }
        else if (lastPointBoss != null)
        {
            BattleManager.StaticScript.ResetCharToTelePoint(this.lastPointBoss);
        }
        else
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        
        DebugManager.staticScript.DebugLog("Call Attacked");
        if (_type == TypeBattleBossHk.Normal)
        {
            if (OnAtked != null)
            {
                // Orders without isBossHK report the boss's last hit as a positive number. Orders
                // with isBossHK report the damage summed from OnResendHit during this attack.
                float dmgHit = Mathf.Abs(objBossManager.dmgHit);
                if (false == isBossHk)
                {
                    OnAtked(dmgHit, null);
                }
                else
                {
                    OnAtked(totalDamageOnBoss, null);
                }
            }
        }
        else
        {
            if (OnAtkedPvp != null)
            {
                OnAtkedPvp(null, null);
            }
        }

        if (BattleManager.StaticScript.PlayerFollow != null && BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().DisableCharacter();
        }

        if (BattleManager.StaticScript.ObjBossHK != null)
        {
            // dmgHit is cleared so the next attack starts counting from zero.
            objBossManager.dmgHit = 0;
        }
        if (IsChangeBoss)
        {
            StartCoroutine("HoiSinhBoss");
        }
    }

    /// <summary>
    /// Blocks attacks for half a second plus one frame while the boss object is reset to combat
    /// state. It then clears the boss-change flag and replays any attack stored during that window.
    /// </summary>
    IEnumerator HoiSinhBoss()
    {
        CanAttackBoss = false;
        yield return new WaitForSeconds(0.5f);
        objBossManager.ResetInfoCharacter();
        objBossManager.SttPlayer = StatusPlayer.Combat;
        _isChangeBoss = false;
        yield return new WaitForEndOfFrame();
        CanAttackBoss = true;
        if (isAttackOnRevive)
        {
            ReplayQueuedAttack();
            isAttackOnRevive = false;
        }
    }

    /// <summary>
    /// Replays whichever attack was queued: the stored battle result or the stored damage.
    /// </summary>
    void ReplayQueuedAttack()
    {
        if (queuedIsResult)
        {
            AttackBoss(battleDisplay, keepPosAfterBattle);
        }
        else
        {
            AttackBoss(powerFull);
        }
    }

    public override void OnLoadSuccess(object sender, object data)
    {
        // This restores CanAttackBoss, which stays false if OnDestroyObj stopped a revive midway.
        CanAttackBoss = true;
        StartCoroutine(OnLoad());
    }

    IEnumerator OnLoad()
    {
        // Until this 1.5 second wait ends and _isload is set, AttackBoss only stores attacks.
        yield return new WaitForSeconds(1.5f);
        this._isload = true;
        // Remembers the boss's point as the fallback position for moving the player back.
        lastPointBoss = objBossManager.PointParent.transform;
        if (atkOnLoaded)
        {
            atkOnLoaded = false;
            ReplayQueuedAttack();
        }
    }

    public override void OnStartBattle(List<string> listId, string name)
    {
        base.OnStartBattle(listId, name);
    }

    public override void OnDestroyObj(object sender, object data)
    {
        // Stopping all coroutines first cancels any pending finish, load or revive coroutine, so a
        // fight still in progress is summarised below rather than by WaitForContinue.
        StopAllCoroutines();
        // WsBossType chooses which popup to close, and this happens only for orders with isBossHK
        // set.
        if (isBossHk)
        {
            if (WsBossType == WebsocketBossType.ClanWar)
            {
				PopupMenuController.staticScript.PopupClanWarFighting.EndBossFight();
			}
            else if (WsBossType == WebsocketBossType.BossSatThu)
            {
				PopupMenuController.staticScript.PopupBossSatThu.EndBossFight();
			}
            else
            {
				PopupMenuController.staticScript.PopupBossFighting.EndBossFight();
			}
        }

        //End your fight
        if (isBattlePlaying)
        {
            // A fight still on screen gets its summary here, tagged as BossHk for Normal fights.
            isBattlePlaying = false;
            if (_type == TypeBattleBossHk.Normal)
            {
				// HUDController Show
				HudController.staticScript.ShowEndBattle(new BattleLog()
                {
                    isWin = GameManager.playerUser.player.id.Equals(battleDisplay.battle.winner)
					,
                    reward = battleDisplay.reward ?? new RewardScript()
					,
                    logType = BattleLog.LogBattleType.BossHk,
                    monsterName = charBossHk.characterData.name,
                });
            }
            else
            {
                // HUDController Show
                HudController.staticScript.ShowEndBattle(new BattleLog()
                {
                    isWin = GameManager.playerUser.player.id.Equals(battleDisplay.battle.winner),
                    reward = battleDisplay.reward ?? new RewardScript(),
                    logType = BattleLog.LogBattleType.Normal,
                    monsterName = battleDisplay.battle.players[1].name
                });
            }
        }

        // A reward still held in battleDisplay is added here.
        if (battleDisplay.reward != null)
        {
            GameManager.playerUser.AddReward(battleDisplay.reward);
        }

        BattleCubeManager.staticScript.DisableAllCube();
        // Xoa cai attack hien tai
        if (listBoss.Count > 0)
        {
            // Removing the head makes the next queued order current for every property above.
            listBoss.RemoveAt(0);
        }

        StopCoroutine("HoiSinhBoss");
        // Resetting these flags lets the next ShowBattle call start unloaded and with no stored
        // attack.
        this._isload = false;
        atkOnLoaded = false;
        isAttacking = false;
    }

    /// <summary>
    /// Queues a clan-war order and opens the boss map; isWaitNext becomes the order's isBossHK
    /// flag. Resetting isSetHpForBoss makes the coming attack wait for UpdateHpBoss.
    /// </summary>
    public void ShowBattleClanWar(string bossId, OnBossHkRespon onRespon, int currentHp = 1000, int maxHp = 1000, bool isWaitNext = false, bool isShowTime = false, OnBossHkRespon onResendPerHit = null, CharacterScript charBoss = null, OnBossHkRespon OnResponPvp = null, string mapName = "")
    {
        WsBossType = WebsocketBossType.ClanWar;

        isSetHpForBoss = false;
        powerFull = 100;

        listBoss.Add(new BossHkOrder()
        {
            id = bossId,
            currentHp = currentHp,
            maxHp = maxHp,
            isBossHK = isWaitNext,
            eventCall = onRespon,
            eventResendPerHit = onResendPerHit,
            characterBoss = charBoss,
            EventCallPvp = OnResponPvp
        });

        BattleManager.StaticScript.ShowBattleBossHk(string.Empty, 100000, 10000, this, mapName);
        BattleManager.StaticScript.ShowBattleImportant();
    }

    /// <summary>
    /// Same as ShowBattleBossHk except that the fight is tagged BossSatThu, which only changes the
    /// popup that OnDestroyObj closes.
    /// </summary>
    public void ShowBattleBossSatThu(string bossId, OnBossHkRespon onRespon, int currentHp = 1000, int maxHp = 1000, bool isBossHK = false, bool nextBattle = false, OnBossHkRespon onResendPerHit = null, CharacterScript charBoss = null, OnBossHkRespon OnResponPvp = null, string mapName = "")
    {
        WsBossType = WebsocketBossType.BossSatThu;

        isSetHpForBoss = false;
        powerFull = 100;

        listBoss.Add(new BossHkOrder()
        {
            id = bossId,
            currentHp = currentHp,
            maxHp = maxHp,
            isBossHK = isBossHK,
            eventCall = onRespon,
            eventResendPerHit = onResendPerHit,
            characterBoss = charBoss,
            EventCallPvp = OnResponPvp
        });

        BattleManager.StaticScript.ShowBattleBossHk(string.Empty, 100000, 10000, this, mapName);
        BattleManager.StaticScript.ShowBattleImportant();
    }

    /// <summary>
    /// Queues a BossHk order and asks BattleManager to open the boss map. The order becomes current
    /// only after OnDestroyObj has removed all earlier orders.
    /// </summary>
    public void ShowBattleBossHk(string bossId, OnBossHkRespon onRespon, int currentHp = 1000, int maxHp = 1000, bool isBossHK = false, bool nextBattle = false, OnBossHkRespon onResendPerHit = null, CharacterScript charBoss = null, OnBossHkRespon OnResponPvp = null, string mapName = "")
    {
        WsBossType = WebsocketBossType.BossHk;

        isSetHpForBoss = false;
        powerFull = 100;

        listBoss.Add(new BossHkOrder()
        {
            id = bossId,
            currentHp = currentHp,
            maxHp = maxHp,
            isBossHK = isBossHK,
            eventCall = onRespon,
            eventResendPerHit = onResendPerHit,
            characterBoss = charBoss,
            EventCallPvp = OnResponPvp
        });

        BattleManager.StaticScript.ShowBattleBossHk(string.Empty, 100000, 10000, this, mapName);
        BattleManager.StaticScript.ShowBattleImportant();
    }

    /// <summary>
    /// With the map loaded, the component enabled and a boss object present, this starts ReloadData
    /// at once. During a revive the damage is stored for HoiSinhBoss. Before loading it is stored
    /// for OnLoad, unless another attack is already waiting for the load.
    /// </summary>
    public void AttackBoss(int dmg)
    {
        DebugManager.staticScript.DebugLog("Attack boss");
        totalDamageOnBoss = 0;
        if (IsLoaded && this.enabled && objBossManager != null)
        {			
            if (!CanAttackBoss)
            {
                isAttackOnRevive = true;
                queuedIsResult = false;
                powerFull = dmg;
                return;
            }
            objBossManager.ResetInfoCharacter();
            StartCoroutine(ReloadData(dmg));
        }
        else
        {
            if (atkOnLoaded == false)
            {
                atkOnLoaded = true;
                queuedIsResult = false;
                powerFull = dmg;
            }
        }
    }

    /// <summary>
    /// Routes the attack the same way as AttackBoss(int), but the stored attack is the result
    /// itself, kept in battleDisplay. keepPos is recorded even when the attack is only stored.
    /// </summary>
    public void AttackBoss(BattleFinishResult battle, bool keepPos = false)
    {
        totalDamageOnBoss = 0;
		keepPosAfterBattle = keepPos;
		if (IsLoaded && this.enabled && objBossManager != null)
        {
            if (!CanAttackBoss)
            {
                isAttackOnRevive = true;
                queuedIsResult = true;
                battleDisplay = battle;
                return;
            }
            objBossManager.ResetInfoCharacter();
            StartCoroutine(ReloadData(battle));
        }
        else
        {
            if (atkOnLoaded == false)
            {
                atkOnLoaded = true;
                queuedIsResult = true;
                battleDisplay = battle;
            }
        }
    }

	IEnumerator ReloadData(int dmg)
    {
        if (!isAttacking)
        {
			// Characters are reloaded before the HP wait. This path never sets isBattlePlaying
			// before BattleManager plays the damage attack.
			yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
			while (isSetHpForBoss == false)
			{
				yield return null;
			}
			powerFull = dmg;
			if (BattleManager.StaticScript.ObjBossHK != null)
			{
				objBossManager.dmgHit = 0;
			}
			BattleManager.StaticScript.AttackBoss(dmg);
			_type = TypeBattleBossHk.Normal;
			isAttacking = true;
		}
    }

    IEnumerator ReloadData(BattleFinishResult battle)
    {
        if (!isAttacking)
        {
			while (isSetHpForBoss == false)
			{
				yield return null;
			}
            if (BattleManager.StaticScript.ObjBossHK != null)
            {
                objBossManager.dmgHit = 0;
            }
			// Setting isBattlePlaying before the replay sends the finish through WaitForContinue.
			isBattlePlaying = true;
			battleDisplay = battle;
            BattleManager.StaticScript.AttackBoss(battle);
            var lastLog = new BattleLog()
            {
                monsterName = charBossHk.characterData.name,
                logType = BattleLog.LogBattleType.BossHk,
            };

            if (WsBossType == WebsocketBossType.ClanWar)
            {
                lastLog.logType = BattleLog.LogBattleType.ClanWar;
			}

            HudController.staticScript.ShowBeginBattle(lastLog);
            _type = TypeBattleBossHk.Normal;
            isAttacking = true;
        }
    }

    /// <summary>
    /// Acts only in a BossHk battle. The head order's eventCall is dropped so Normal finishes no
    /// longer call it, and then the next battle is shown.
    /// </summary>
    public void StopBossHk()
    {
        if(BattleMapManager._typeBattle == TypeBattle.BossHk)
        {
            ClearEventCall();
            BattleManager.StaticScript.ShowNextBattle();
        }
    }

    public void ClearEventCall()
    {
        if (listBoss.Count > 0)
        {
            listBoss[0].eventCall = null;
        }
    }

    /// <summary>
    /// The isSetHpForBoss gate opens even when no order matches bossId. Every matching order is
    /// updated, so duplicate ids stay in step.
    /// </summary>
    public void UpdateHpBoss(string bossId, int currentHp, int maxHp)
    {
        DebugManager.staticScript.DebugLogWarning(bossId + " - hp: " + currentHp + "/" + maxHp);
        isSetHpForBoss = true;
        for (int i = 0; i < listBoss.Count; i++)
        {
            if (listBoss[i].id.Equals(bossId))
            {
                listBoss[i].currentHp = currentHp;
                listBoss[i].maxHp = maxHp;
            }
        }
    }

    /// <summary>
    /// Expects bossId to be in the queue. A loaded, alive boss is set to 0 HP. During a ShowResult
    /// attack the revive starts at once; otherwise it waits for the next finish coroutine that sees
    /// IsChangeBoss.
    /// </summary>
    public void ChangeBoss(string bossId, CharacterScript charBoss, int currentHp, int maxHp)
    {
        int idInList = listBoss.FindIndex(x => x.id.Equals(bossId));
        listBoss[idInList].currentHp = currentHp;
        listBoss[idInList].maxHp = maxHp;
        listBoss[idInList].characterBoss = charBoss;
        _isChangeBoss = true;
        if (objBossManager != null && IsLoaded && objBossManager.Alive)
        {
            objBossManager.CharObject.currentHp = 0;
            if (isAttacking == true && BattleManager.Type == BattleType.ShowResult)
            {
                StartCoroutine("HoiSinhBoss");
            }
        }
    }

    public int PowerFull
    {
        get
        {
            return this.powerFull;
        }
    }

    /// <summary>
    /// Expects sender to be a GameObject with a BattleCharacterManager and data to be a boxed int
    /// damage. Every hit is passed on to the head order's per-hit callback.
    /// </summary>
    public override void OnResendHit(object sender, object data)
    {
        GameObject senderObj = sender as GameObject;
        BattleCharacterManager senderManager = senderObj.GetComponent<BattleCharacterManager>();
        int totalDamage = (int)data;
        if (senderManager.cardScript.id.Equals(this.bossId))
        {
            totalDamageOnBoss += totalDamage;
        }
        if (OnResendPerHit != null)
        {
            OnResendPerHit(sender, data);
        }
    }

    public void ShowBattlePvp(BattleFinishResult battleFinish, bool keepPos = false)
    {
        // isAttacking is set before the coroutine starts, so repeated calls during setup are
        // ignored.
        if (isAttacking == false)
        {
			keepPosAfterBattle = keepPos;
			isAttacking = true;
            StartCoroutine(IeShowBattlePvp(battleFinish));
        }
    }

    IEnumerator IeShowBattlePvp(BattleFinishResult battleFinish)
    {
        // Clears main on the first character of every player. The second player's first character
        // is then loaded as the opponent.
        for (int i = 0; i < battleFinish.battle.players.Count; i++)
        {
            battleFinish.battle.players[i].characters[0].main = false;
        }
        battleDisplay = battleFinish;
        BattleDetailScript battle = battleFinish.battle;

        yield return StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle(battle.players[1].characters[0]));

        _type = TypeBattleBossHk.Pvp;
        isBattlePlaying = true;

        BattleManager.StaticScript.ShowBattleResultNew(battle, BattleResultType.PVP);
        HudController.staticScript.ShowBeginBattle(new BattleLog()
        {
            monsterName = battle.players[1].name,
            logType = BattleLog.LogBattleType.PvP,
        });
    }
}

/*
 * Runs a queue of boss fights, and also pvp fights, on top of BattleManager. ShowBattleBossHk
 * appends a BossHkOrder to listBoss and shows the battle. The order at index 0 supplies the id, hp
 * and callbacks the properties expose, and OnDestroyObj removes it. An attack comes as a damage
 * value or a ready BattleFinishResult. If loading is not done or the boss is reviving, it is
 * stored with queuedIsResult and replayed by OnLoad or HoiSinhBoss through ReplayQueuedAttack.
 * ReloadData waits for UpdateHpBoss before attacking; OnFinishBattle then resets positions,
 * reports to the order's callbacks and starts a revive when ChangeBoss asked for one.
 */
using System;
using System.Collections;
using UnityEngine;

public class BattleClanWarController : BattleInterfaceController
{
    public static BattleClanWarController StaticScript;

    /// <summary>
    /// Set to Normal by both ReloadData overloads and to Pvp by IeShowBattlePvp; the finish paths
    /// use it to pick the log type, the monster name and which callback to call.
    /// </summary>
    private BattleClanWarController.TypeBattleClanWar _type = BattleClanWarController.TypeBattleClanWar.Normal;

    /// <summary>
    /// Damage used when a damage attack is queued and replayed; ShowBattleBossHk resets it to 100,
    /// and PowerFull exposes it.
    /// </summary>
    private int powerFull = 100;

    /// <summary>
    /// Set by OnLoad 1.5 s after OnLoadSuccess and cleared by OnDestroyObj; attacks made while it
    /// is false are queued.
    /// </summary>
    private bool _isload;

    /// <summary>
    /// Marks an attack waiting for loading. While set, later attacks before loading are dropped, so
    /// the first request is the one OnLoad replays.
    /// </summary>
    private bool atkOnLoaded;

    /// <summary>
    /// Cleared by ShowBattleBossHk and set by any UpdateHpBoss call; both ReloadData overloads wait
    /// on it, so an attack never runs until hp has been sent for the new fight.
    /// </summary>
    private bool isSetHpForBoss;

    /// <summary>
    /// Sum of the hits reported through OnResendHit for the current boss; each AttackBoss resets
    /// it, and OnFighted reports it for boss orders.
    /// </summary>
    private int totalDamageOnBoss;

    /// <summary>
    /// The result being shown or waiting to be replayed. WaitForContinue pays its reward and
    /// replaces it with an empty result, so OnDestroyObj pays a reward only if that has not
    /// happened yet.
    /// </summary>
    private BattleFinishResult battleDisplay = new BattleFinishResult();

    /// <summary>
    /// Fallback teleport point used when the boss object has no point parent.
    /// </summary>
    private Transform lastPointBoss;

    /// <summary>
    /// Set when an attack or pvp battle starts; OnFinishBattle reacts only while it is set and
    /// clears it, and new ReloadData or pvp runs are skipped while it is set.
    /// </summary>
    private bool isAttacking;

    /// <summary>
    /// False while HoiSinhBoss revives the boss; attacks made meanwhile are stored and replayed
    /// after the revive.
    /// </summary>
    public bool CanAttackBoss = true;

    private bool isAttackOnRevive;

    /// <summary>
    /// Tells ReplayQueuedAttack whether to replay battleDisplay (true) or powerFull (false).
    /// </summary>
    private bool queuedIsResult;

    /// <summary>
    /// Snapshot taken on every read of currentHp, used by HpChangeWhenUpdate. Example: reading
    /// currentHp gives 900, UpdateHpBoss then sets 750, so HpChangeWhenUpdate returns 150.
    /// </summary>
    public int lastCurrentHpUsing;

    /// <summary>
    /// Set by ChangeBoss and cleared by HoiSinhBoss after the boss is reset; both finish paths
    /// start a revive while it is set.
    /// </summary>
    private bool _isChangeBoss;
    
    /// <summary>
    /// Fights in arrival order; index 0 is the current fight, and every property below reads from
    /// it.
    /// </summary>
    private System.Collections.Generic.List<BossHkOrder> listBoss = new System.Collections.Generic.List<BossHkOrder>();
    
    private void Awake()
    {
        BattleClanWarController.StaticScript = this;
    }

    /// <summary>
    /// Each callback property returns null when no fight is queued.
    /// </summary>
    public OnBossHkRespon OnAtked
    {
        get
        {
            if (this.listBoss.Count > 0)
                return this.listBoss[0].eventCall;
            return null;
        }
    }

    public OnBossHkRespon OnAtkedPvp
    {
        get
        {
            if (this.listBoss.Count > 0)
                return this.listBoss[0].EventCallPvp;
            return null;
        }
    }

    public OnBossHkRespon OnResendPerHit
    {
        get
        {
            if (this.listBoss.Count > 0)
                return this.listBoss[0].eventResendPerHit;
            return null;
        }
    }

    /// <summary>
    /// Looked up with GetComponent on every access; when BattleManager has no boss object it logs
    /// an error and returns null, and callers test for that.
    /// </summary>
    private BattleCharacterManager objBossManager
    {
        get
        {
            if (BattleManager.StaticScript.ObjBossHK == null)
            {
                DebugManager.staticScript.DebugLogError("error");
                return null;
            }
            return BattleManager.StaticScript.ObjBossHK.GetComponent<BattleCharacterManager>();
        }
    }

    /// <summary>
    /// Reading this property also records lastCurrentHpUsing, so the order of reads changes what
    /// HpChangeWhenUpdate returns.
    /// </summary>
    public int currentHp
    {
        get
        {
            if (this.listBoss.Count > 0)
            {
                this.lastCurrentHpUsing = this.listBoss[0].currentHp;
                return this.listBoss[0].currentHp;
            }
            this.lastCurrentHpUsing = 0;
            return 0;
        }
    }

    /// <summary>
    /// Needs at least one queued fight; on an empty list the index throws.
    /// </summary>
    public int HpChangeWhenUpdate
    {
        get
        {
            return this.lastCurrentHpUsing - this.listBoss[0].currentHp;
        }
    }

    public int maxHp
    {
        get
        {
            if (this.listBoss.Count > 0)
                return this.listBoss[0].maxHp;
            return 0;
        }
    }

    public string bossId
    {
        get
        {
            if (this.listBoss.Count > 0)
                return this.listBoss[0].id;
            return string.Empty;
        }
    }

    public bool isBossHk
    {
        get
        {
            return this.listBoss.Count > 0 && this.listBoss[0].isBossHK;
        }
    }

    public bool IsChangeBoss
    {
        get
        {
            return this._isChangeBoss;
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
    /// Also needs a queued fight. A stored boss character is returned as it is. Otherwise the mob
    /// is looked up by bossId and a clone is returned with health set to maxHp and mana to 10000;
    /// an unknown mob or one with an empty id gives a fresh CharacterScript. The clone is not
    /// stored, so each read builds a new one.
    /// </summary>
    public CharacterScript charBossHk
    {
		get{
			if(listBoss[0].characterBoss == null)
			{
				//GetCharacter
				CharacterScript _character = GameManager.gameData.GetMobById(bossId);
				if(_character == null || string.IsNullOrEmpty(_character.id))
				{
					return new CharacterScript();
				}else{
					_character = _character.CloneObject();
					_character.health = maxHp;
					_character.mana = 10000;
					return _character;
				}
			}else{
				return listBoss[0].characterBoss;
			}
		}
    }
    
    /// <summary>
    /// Runs only while an attack is active. Fights driven by a full result or pvp (isBattlePlaying)
    /// finish through WaitForContinue, which shows the end log and pays the reward; damage attacks
    /// finish through OnFighted.
    /// </summary>
    public override void OnFinishBattle(string winner, float time)
    {
        if (this.isAttacking)
        {
            this.isAttacking = false;
            base.StartCoroutine(this.isBattlePlaying ? this.WaitForContinue() : this.OnFighted());
        }
    }

    private IEnumerator WaitForContinue()
    {
        yield return null;
        // Teleport order: the boss's first move position, which is also remembered; else the
        // remembered point; else BattleManager's default.
        GameObject pointBossHk = this.objBossManager.PointParent;
        this.isBattlePlaying = false;
        if (pointBossHk != null)
        {
            Transform point = pointBossHk.GetComponent<BattlePositionMoveScript>().PositionCanMove[0];
                BattleManager.StaticScript.ResetCharToTelePoint(point);
            this.lastPointBoss = point;
        }
        else if (this.lastPointBoss != null)
        {
            BattleManager.StaticScript.ResetCharToTelePoint(this.lastPointBoss);
        }
        else
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        // Boss fights take the name from charBossHk; pvp takes it from the second player in the
        // result.
        if (this._type == BattleClanWarController.TypeBattleClanWar.Normal)
        {
            HudController.staticScript.ShowEndBattle(new BattleLog
            {
                isWin = this.battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id),
                reward = (this.battleDisplay.reward ?? new RewardScript()),
                logType = BattleLog.LogBattleType.BossHk,
                monsterName = this.charBossHk.characterData.name
            });
        }
        else
        {
            HudController.staticScript.ShowEndBattle(new BattleLog
            {
                isWin = this.battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id),
                reward = (this.battleDisplay.reward ?? new RewardScript()),
                logType = BattleLog.LogBattleType.Normal,
                monsterName = this.battleDisplay.battle.players[1].name
            });
        }
        // The reward is added here; the shown result is then cleared so OnDestroyObj does not add
        // it again.
        if (this.battleDisplay.reward != null)
        {
            GameManager.playerUser.AddReward(this.battleDisplay.reward);
        }
        this.battleDisplay = new BattleFinishResult();
        // Callbacks get null arguments on this path; only OnFighted passes a damage value.
        if (this._type == BattleClanWarController.TypeBattleClanWar.Normal)
        {
            if (this.OnAtked != null)
            {
                this.OnAtked(null, null);
            }
        }
        else
        {
            DebugManager.staticScript.DebugLog("pvp success:" + ((this.OnAtkedPvp != null) ? "not null" : "null"));
            if (this.OnAtkedPvp != null)
            {
                this.OnAtkedPvp(null, null);
            }
        }
        DebugManager.staticScript.DebugLog("Call Attacked");
        // The followed character is turned off only if it is still alive.
        if (BattleManager.StaticScript.PlayerFollow != null && BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().DisableCharacter();
        }
        // A boss change that came in during the fight is carried out only now, after the results
        // have been reported.
        if (this.IsChangeBoss)
        {
            base.StartCoroutine(this.HoiSinhBoss());
        }

        yield break;
    }

    /// <summary>
    /// Finish path for damage attacks. It teleports the same way as WaitForContinue, then calls the
    /// Normal callback with the damage dealt. Ordinary orders get the absolute value of the boss's
    /// dmgHit; boss orders get the totalDamageOnBoss summed by OnResendHit. The boss's dmgHit is
    /// then reset so the next attack starts from zero.
    /// </summary>
    private IEnumerator OnFighted()
    {
        yield return new WaitForSeconds(0f);
        GameObject pointBossHk = this.objBossManager.PointParent;
        if (pointBossHk != null)
        {
            Transform point = pointBossHk.GetComponent<BattlePositionMoveScript>().PositionCanMove[0];
                BattleManager.StaticScript.ResetCharToTelePoint(point);
            this.lastPointBoss = point;
        }
        else if (this.lastPointBoss != null)
        {
            BattleManager.StaticScript.ResetCharToTelePoint(this.lastPointBoss);
        }
        else
        {
            BattleManager.StaticScript.ResetCharToTelePoint();
        }
        DebugManager.staticScript.DebugLog("Call Attacked");
        if (this._type == BattleClanWarController.TypeBattleClanWar.Normal)
        {
            if (this.OnAtked != null)
            {
                float damageRealHit = Mathf.Abs(this.objBossManager.dmgHit);
                if (!this.isBossHk)
                {
                    this.OnAtked(damageRealHit, null);
                }
                else
                {
                    this.OnAtked(this.totalDamageOnBoss, null);
                }
            }
        }
        else if (this.OnAtkedPvp != null)
        {
            this.OnAtkedPvp(null, null);
        }
        if (BattleManager.StaticScript.PlayerFollow != null && BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().Alive)
        {
            BattleManager.StaticScript.PlayerFollow.GetComponent<BattleCharacterManager>().DisableCharacter();
        }
        if (BattleManager.StaticScript.ObjBossHK != null)
        {
            this.objBossManager.dmgHit = 0f;
        }
        if (this.IsChangeBoss)
        {
            base.StartCoroutine(this.HoiSinhBoss());
        }
    }

    /// <summary>
    /// Revives the boss: no attacks for 2 s until it resets, then 1 s more; an attack asked for
    /// meanwhile runs at the end, with the saved result or the saved power.
    /// </summary>
    private IEnumerator HoiSinhBoss()
    {
        this.CanAttackBoss = false;
        yield return new WaitForSeconds(2f);
        // The boss is reset and put back into combat after the first 2 s; the flag is cleared
        // before the last second, so a ChangeBoss arriving then can start another revive.
        this.objBossManager.ResetInfoCharacter();
        this.objBossManager.SttPlayer = StatusPlayer.Combat;
        this._isChangeBoss = false;
        yield return new WaitForSeconds(1f);
        this.CanAttackBoss = true;
        if (this.isAttackOnRevive)
        {
            // CanAttackBoss is already true here, so the replayed attack starts at once instead of
            // being queued again.
            this.ReplayQueuedAttack();
            this.isAttackOnRevive = false;
        }
        yield break;
    }

    /// <summary>
    /// Replays whichever attack was queued: the stored battle result or the stored damage.
    /// </summary>
    private void ReplayQueuedAttack()
    {
        if (this.queuedIsResult)
        {
            // Passing the stored result back through AttackBoss resets totalDamageOnBoss and goes
            // through the same load and revive checks as a fresh call.
            this.AttackBoss(this.battleDisplay);
        }
        else
        {
            this.AttackBoss(this.powerFull);
        }
    }

    /// <summary>
    /// Attacks are allowed straight away, but IsLoaded becomes true only after OnLoad's 1.5 s wait,
    /// and attacks before then are queued.
    /// </summary>
    public override void OnLoadSuccess(object sender, object data)
    {
        this.CanAttackBoss = true;
        base.StartCoroutine(this.OnLoad());
    }

    private IEnumerator OnLoad()
    {
        yield return new WaitForSeconds(1.5f);
        this._isload = true;
        // Stores the boss's starting point as the first teleport fallback.
        this.lastPointBoss = this.objBossManager.PointParent.transform;
        // Plays the attack that was asked for before loading finished.
        if (this.atkOnLoaded)
        {
            this.atkOnLoaded = false;
            this.ReplayQueuedAttack();
        }
        yield break;
    }

    public override void OnStartBattle(System.Collections.Generic.List<string> listId, string name)
    {
        base.OnStartBattle(listId, name);
    }

    /// <summary>
    /// Stopping all coroutines first ends any revive, reload or finish step still running. If a
    /// result-driven fight was still playing, its end log is shown here. A reward still held in
    /// battleDisplay is paid, then the current order is dropped and the load and attack flags are
    /// reset for the next fight.
    /// </summary>
    public override void OnDestroyObj(object sender, object data)
    {
        base.StopAllCoroutines();
        if (this.isBattlePlaying)
        {
            this.isBattlePlaying = false;
            if (this._type == BattleClanWarController.TypeBattleClanWar.Normal)
            {
                HudController.staticScript.ShowEndBattle(new BattleLog
                {
                    isWin = this.battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id),
                    reward = (this.battleDisplay.reward ?? new RewardScript()),
                    logType = BattleLog.LogBattleType.BossHk,
                    monsterName = this.charBossHk.characterData.name
                });
            }
            else
            {
                
                HudController.staticScript.ShowEndBattle(new BattleLog
                {
                    isWin = this.battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id),
                    reward = (this.battleDisplay.reward ?? new RewardScript()),
                    logType = BattleLog.LogBattleType.Normal,
                    monsterName =  this.battleDisplay.battle.players[1].name
                });
            }
        }
        if (this.battleDisplay.reward != null)
        {
            GameManager.playerUser.AddReward(this.battleDisplay.reward);
        }
        BattleCubeManager.staticScript.DisableAllCube();
        // Dropping index 0 makes the next queued fight current for all properties.
        if(this.listBoss.Count>0)
            this.listBoss.RemoveAt(0);
        base.StopCoroutine(this.HoiSinhBoss());
        this._isload = false;
        this.atkOnLoaded = false;
        this.isAttacking = false;
    }

    /// <summary>
    /// Adds a fight to the end of the queue; if an earlier fight is still at index 0, that fight
    /// stays current until OnDestroyObj removes it. The hp flag and power are reset here, so the
    /// next attack waits for a fresh UpdateHpBoss.
    /// </summary>
    public void ShowBattleBossHk(string bossId, OnBossHkRespon onRespon, int currentHp = 1000, int maxHp = 1000, bool isBossHK = false, bool nextBattle = false, OnBossHkRespon onResendPerHit = null, CharacterScript charBoss = null, OnBossHkRespon OnResponPvp = null, string mapName = "")
    {
        this.isSetHpForBoss = false;
        this.powerFull = 100;
        this.listBoss.Add(new BossHkOrder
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
    /// Three outcomes: loaded and free, it resets the boss and starts ReloadData; loaded but
    /// reviving, it stores the damage, overwriting any earlier one; not loaded, it keeps only the
    /// first damage. Example: 250 then 300 before loading leaves 250 to be replayed by OnLoad.
    /// </summary>
    public void AttackBoss(int dmg)
    {
        DebugManager.staticScript.DebugLog("Attack boss");
        this.totalDamageOnBoss = 0;
        if (this.IsLoaded && base.enabled && this.objBossManager != null)
        {
            if (!this.CanAttackBoss)
            {
                this.isAttackOnRevive = true;
                this.queuedIsResult = false;
                this.powerFull = dmg;
            }
            else
            {
                // The boss's info is reset before the new attack is built.
                this.objBossManager.ResetInfoCharacter();
                base.StartCoroutine(this.ReloadData(dmg));
            }
        }
        else if (!this.atkOnLoaded)
        {
            this.atkOnLoaded = true;
            this.queuedIsResult = false;
            this.powerFull = dmg;
        }
    }

    /// <summary>
    /// Same three outcomes as the damage overload, but it stores the whole result in battleDisplay
    /// and sets queuedIsResult.
    /// </summary>
    public void AttackBoss(BattleFinishResult battle)
    {
        this.totalDamageOnBoss = 0;
        if (this.IsLoaded && base.enabled && this.objBossManager != null)
        {
            if (!this.CanAttackBoss)
            {
                this.isAttackOnRevive = true;
                this.queuedIsResult = true;
                this.battleDisplay = battle;
            }
            else
            {
                this.objBossManager.ResetInfoCharacter();
                base.StartCoroutine(this.ReloadData(battle));
            }
        }
        else if (!this.atkOnLoaded)
        {
            this.atkOnLoaded = true;
            this.queuedIsResult = true;
             this.battleDisplay = battle;
        }
    }

    /// <summary>
    /// Does nothing while an attack is active. It reloads the characters, waits for UpdateHpBoss,
    /// clears the boss's dmgHit so OnFighted reports only this attack, then hands the damage to
    /// BattleManager and marks the attack as active.
    /// </summary>
    private IEnumerator ReloadData(int dmg)
    {
            
        if (!this.isAttacking)
        {
            yield return base.StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
            while (!this.isSetHpForBoss)
            {
                yield return null;
            }
                        this.powerFull = dmg;
                        if (BattleManager.StaticScript.ObjBossHK != null)
                        {
                            this.objBossManager.dmgHit = 0f;
                        }
                        BattleManager.StaticScript.AttackBoss(dmg);
                        this._type = BattleClanWarController.TypeBattleClanWar.Normal;
                        this.isAttacking = true;
        }
        yield break;
    }

    /// <summary>
    /// Unlike the damage overload, this skips reloading the characters. It sets isBattlePlaying, so
    /// the finish goes through WaitForContinue, and shows the begin log with the boss's name.
    /// </summary>
    private IEnumerator ReloadData(BattleFinishResult battle)
    {
        if (!this.isAttacking)
        {
            while (!this.isSetHpForBoss)
            {
                yield return null;
            }

            if (BattleManager.StaticScript.ObjBossHK != null)
            {
                this.objBossManager.dmgHit = 0f;
            }
            this.isBattlePlaying = true;
            this.battleDisplay = battle;
            BattleManager.StaticScript.AttackBoss(battle);
            BattleLog lastLog = new BattleLog
            {
                monsterName = this.charBossHk.characterData.name,
                logType = BattleLog.LogBattleType.BossHk
            };
            HudController.staticScript.ShowBeginBattle(lastLog);
            this._type = BattleClanWarController.TypeBattleClanWar.Normal;
            this.isAttacking = true;
        }
        yield break;
    }

    /// <summary>
    /// Acts only when the current map battle type is BossHk; the current fight's callback is
    /// cleared first, so leaving for the next battle does not report a result.
    /// </summary>
    public void StopBossHk()
    {
        if (BattleMapManager._typeBattle == TypeBattle.BossHk)
        {
            this.ClearEventCall();
            BattleManager.StaticScript.ShowNextBattle();
        }
    }

    /// <summary>
    /// Only the main callback is cleared; the pvp and per-hit callbacks stay.
    /// </summary>
    public void ClearEventCall()
    {
        if (this.listBoss.Count > 0)
            this.listBoss[0].eventCall = null;
    }

    /// <summary>
    /// Marks hp as received even if no queued fight has this id, which releases any waiting
    /// ReloadData; every order with a matching id is updated.
    /// </summary>
    public void UpdateHpBoss(string bossId, int currentHp, int maxHp)
    {
        DebugManager.staticScript.DebugLogWarning(bossId + " - hp: " + currentHp + "/" + maxHp);
        this.isSetHpForBoss = true;
        for (int i = 0; i < this.listBoss.Count;i++)
        {
            if (this.listBoss[i].id.Equals(bossId))
            {
                this.listBoss[i].currentHp = currentHp;
                this.listBoss[i].maxHp = maxHp;
            }
        }        
    }

    /// <summary>
    /// The id must be in the queue, since FindIndex returns -1 and indexing with it throws. A
    /// loaded, living boss is set to hp 0. The revive starts at once only while an attack is
    /// showing results; otherwise the finish paths start it because _isChangeBoss is set.
    /// </summary>
    public void ChangeBoss(string bossId, CharacterScript charBoss, int currentHp, int maxHp)
    {
        int stt = this.listBoss.FindIndex(x => x.id.Equals(bossId));
        this.listBoss[stt].currentHp = currentHp;
        this.listBoss[stt].maxHp = maxHp;
        this.listBoss[stt].characterBoss = charBoss;
        this._isChangeBoss = true;
        if (this.objBossManager != null && this.IsLoaded && this.objBossManager.Alive)
        {
            this.objBossManager.CharObject.currentHp = 0;
            if (this.isAttacking && BattleManager.Type == BattleType.ShowResult)
            {
                base.StartCoroutine(this.HoiSinhBoss());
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
    /// Expects a GameObject sender with a BattleCharacterManager and a boxed int as data. Hits
    /// whose card id matches the current boss are added to totalDamageOnBoss, and every hit is
    /// forwarded to the per-hit callback.
    /// </summary>
    public override void OnResendHit(object sender, object data)
    {
        GameObject obj = sender as GameObject;
        BattleCharacterManager bcm = obj.GetComponent<BattleCharacterManager>();
        int dmger = (int)data;
        if (bcm.cardScript.id.Equals(this.bossId))
        {
            this.totalDamageOnBoss += dmger;
        }
        if (this.OnResendPerHit != null)
        {
            this.OnResendPerHit(sender, data);
        }
    }

    /// <summary>
    /// Ignored while another attack or pvp battle is active.
    /// </summary>
    public void ShowBattlePvp(BattleFinishResult battleFinish)
    {
        if (!this.isAttacking)
        {
            this.isAttacking = true;
            base.StartCoroutine(this.IeShowBattlePvp(battleFinish));
        }
    }

    /// <summary>
    /// Needs at least two players, the second with at least one character, which is loaded into the
    /// battle before the result is shown as PVP.
    /// </summary>
    private IEnumerator IeShowBattlePvp(BattleFinishResult battleFinish)
    {
        this.battleDisplay = battleFinish;
        BattleDetailScript battle = battleFinish.battle;
        yield return base.StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle(battle.players[1].characters[0]));
        this._type = BattleClanWarController.TypeBattleClanWar.Pvp;
        this.isBattlePlaying = true;
        BattleManager.StaticScript.ShowBattleResultNew(battle, BattleResultType.PVP);
        BattleLog lastLog = new BattleLog
        {
            monsterName = battle.players[1].name,
            logType = BattleLog.LogBattleType.PvP
        };
        HudController.staticScript.ShowBeginBattle(lastLog);

    }

    protected enum TypeBattleClanWar
    {
        None,
        Normal,
        Pvp
    }
    /// <summary>
    /// One queued fight. Its properties are changed in place by UpdateHpBoss, ChangeBoss and
    /// ClearEventCall.
    /// </summary>
    public class BossHkOrder
    {
        public string id { get; set; }
        public int currentHp { get; set; }
        public int maxHp { get; set; }
        public bool isBossHK { get; set; }
        public OnBossHkRespon eventCall { get; set; }
        public OnBossHkRespon eventResendPerHit { get; set; }
        public OnBossHkRespon EventCallPvp { get; set; }
        public CharacterScript characterBoss { get; set; }
    }
}

/*
 * A battle character driven by BattleSimulator rather than by frames. Its stats and ailments come
 * from BattleCharacterObject, and its hit, heal, mana, stun and death handlers write into
 * thisTurnInfo, the current turn's snapshot, instead of playing effects. SimulateAttack resets the
 * snapshots of the attacker and its targets, picks the first ready skill, runs TargetOn on each
 * target, and returns an attack entry holding the final hp and mp. Stuns and deaths go back to the
 * simulator through the OnStunTarget and SOnDying delegates. Time moves only through
 * UpdateSimulatedTime, which ticks ailments and skill cooldowns.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimulatedCharacter : BattleCharacterObject
{
    /// <summary>
    /// Receives the stun length and the stunned character; the simulator adds the length to that
    /// character's queue wait.
    /// </summary>
    public delegate void SimulatedHitStun(float time, SimulatedCharacter target);
    public delegate void SimulatedOnDying(SimulatedCharacter target);

    [HideInInspector]
    public int indexPlayer;
    public int indexTeam;
    public List<SimulatedSkill> listSkill;
    public SkillScript passive;
    /// <summary>
    /// Snapshot for the current turn; it is replaced whenever this character attacks or is
    /// targeted, so display values cover only that turn.
    /// </summary>
    public SimulatedCharacterInfo thisTurnInfo;
    public BattleSimulatedAttack thisTurnAtk;

    public SimulatedHitStun OnStunTarget;
    public SimulatedOnDying SOnDying;
    public bool isDead;

    /// <summary>
    /// Multiplies the total damage this character takes in BeAttacked; it is 1 by default.
    /// </summary>
    private float damageAmplify = 1f;

    public BattleSimulatedAttack SimulateAttack(SimulatedCharacter target, BattleAttackInfo atkInfo, SimulatedHitStun onStun)
    {
        List<SimulatedCharacter> targets = new List<SimulatedCharacter>();
        targets.Add(target);
        return SimulateAttack(targets, atkInfo, onStun);
    }

    public BattleSimulatedAttack SimulateAttack(List<SimulatedCharacter> targets, BattleAttackInfo atkInfo, SimulatedHitStun onStun)
    {
        OnStunTarget = onStun;
        thisTurnAtk = new BattleSimulatedAttack();
        thisTurnInfo = new SimulatedCharacterInfo();
        // Only the first skill whose cooldown has run out is used, and setting i to Count stops
        // the loop. If no skill is ready, atkInfo.skill keeps its incoming value, which the
        // simulator sets to null for a normal attack.
        for (int i = 0; i < listSkill.Count; i++)
        {
            if (listSkill[i]._cooldown <= 0)
            {
                atkInfo.skill = listSkill[i].skill;
                // The cooldown is CountDown times 1000, in the same units as the time given to
                // UpdateSimulatedTime; CountDown 3 gives 3000.
                listSkill[i]._cooldown = listSkill[i].skill.skillData.CountDown * 1000f;
                thisTurnAtk.type = "MAGICAL";
                thisTurnInfo.effects.Add(new SimulatedEffectAttack() { code = atkInfo.skill.code });
                i = listSkill.Count;
            }
        }
        
        for (int i = 0; i < targets.Count; i++)
        {
            // A fresh snapshot per target lets its display totals start from zero before TargetOn
            // applies the hit.
            targets[i].thisTurnInfo = new SimulatedCharacterInfo();
            TargetOn(targets[i], atkInfo, false);
        }

        // Hp and mp are read after every target has been hit, so the attacker's values include
        // life and mana steal.
        ReloadInfoAfterTurnAtk();
        thisTurnAtk.attacker = thisTurnInfo;
        thisTurnAtk.attacker.display = thisTurnInfo.display;
        for (int i = 0; i < targets.Count; i++)
        {
            targets[i].ReloadInfoAfterTurnAtk();
            thisTurnAtk.defenders.Add(targets[i].thisTurnInfo);
        }

        return thisTurnAtk;
    }

    /// <summary>
    /// Copies the current id, hp, mp and their maxima into the snapshot, after the turn's effects
    /// have been applied.
    /// </summary>
    public void ReloadInfoAfterTurnAtk()
    {
        thisTurnInfo.id = characterScript.id;
        thisTurnInfo.hp = currentHp;
        thisTurnInfo.maxHp = FinalMaxHp;
        thisTurnInfo.mp = currentMana;
        thisTurnInfo.maxMp = FinalMaxMana;
    }

    public override void LoadNewCharacterObject()
    {
        modifiedHP = 0;
        modifiedMana = 0;
        modifiedChiMang = 0;
        modifiedResChiMang = 0;
        modifiedCritical = 0;
        modifiedResCritical = 0;
        modifiedAccuracy = 0;
        modifiedDodge = 0;
        modifiedAttackSpeed = 0;
        modifiedLifeSteal = 0;
        modifiedManaSteal = 0;

        // Five entries, one per damage type, matching the five-type loop in BeAttacked.
        modifiedDamageMin = new List<double>() { 0, 0, 0, 0, 0 };
        modifiedDamageMax = new List<double>() { 0, 0, 0, 0, 0 };
        modifiedPercentDamage = new List<double>() { 0, 0, 0, 0, 0 };
        modifiedResist = new List<double>() { 0, 0, 0, 0, 0 };
        modifiedPercentResist = new List<double>() { 0, 0, 0, 0, 0 };
        modifiedResistPenetration = new List<double>() { 0, 0, 0, 0, 0 };

        ailmentList = new List<Ailment>();

        currentHp = FinalMaxHp;
        currentMana = FinalMaxMana;

        listSkill = new List<SimulatedSkill>();
        // Each non-empty left_frame id becomes an active skill with cooldown 0, so it is ready on
        // the first turn.
        for (int i = 0; i < characterScript.left_frame.Count; i++)
        {
            if (!string.IsNullOrEmpty(characterScript.left_frame[i]))
            {
                listSkill.Add(new SimulatedSkill() { skill = characterScript.userInfo.GetSkillById(characterScript.left_frame[i]), _cooldown = 0 });
            }
        }
    }

    public override void OnBeginBattle()
    {
        // The passive comes only from the first right_skill entry, and its skillTarget decides who
        // receives it.
        if (!characterScript.right_skill.IsNullOrEmpty() && characterScript.right_skill[0] != null)
        {
            if (characterScript.right_skill[0].skillTarget == SkillTarget.Self)
            {
                characterScript.right_skill[0].specifiedSkill.OnLoadPassive(this);
            }
            else if (characterScript.right_skill[0].skillTarget == SkillTarget.Team)
            {
                characterScript.right_skill[0].specifiedSkill.OnLoadPassive(this);
                // Team auras go to every teammate except this character, which received the
                // passive itself through OnLoadPassive.
                List<BattleCharacterObject> battleCharacters = new List<BattleCharacterObject>();
                for (int i = 0; i < BattleSimulator.StaticScript.listPlayer.Count; i++)
                {
                    if (BattleSimulator.StaticScript.listPlayer[i].indexTeam == this.indexTeam && BattleSimulator.StaticScript.listPlayer[i].indexPlayer != this.indexPlayer)
                    {
                        battleCharacters.Add(BattleSimulator.StaticScript.listPlayer[i]);
                    }
                }
                characterScript.right_skill[0].specifiedSkill.OnLoadPassiveAura(battleCharacters);
            }
            else if (characterScript.right_skill[0].skillTarget == SkillTarget.Enemy)
            {
                // Enemy auras go to all characters on the other team, and this character receives
                // nothing.
                List<BattleCharacterObject> battleCharacters = new List<BattleCharacterObject>();
                for (int i = 0; i < BattleSimulator.StaticScript.listPlayer.Count; i++)
                {
                    if (BattleSimulator.StaticScript.listPlayer[i].indexTeam != this.indexTeam)
                    {
                        battleCharacters.Add(BattleSimulator.StaticScript.listPlayer[i]);
                    }
                }
                characterScript.right_skill[0].specifiedSkill.OnLoadPassiveAura(battleCharacters);
            }
        }
        // Hp and mana are refilled after the passives so they start at the possibly changed
        // maxima.
        currentHp = FinalMaxHp;
        currentMana = FinalMaxMana;
    }

    public override void Update()
    {

    }

    public void UpdateSimulatedTime(float deltaTime)
    {
        if (!ailmentList.IsNullOrEmpty())
        {
            for (int i = 0; i < ailmentList.Count; i++)
            {
                ailmentList[i].Update(deltaTime);
            }
        }

        if(!listSkill.IsNullOrEmpty())
        {
            for(int i = 0; i < listSkill.Count; i++)
            {
                listSkill[i]._cooldown -= deltaTime;
            }
        }
    }

    public override void AddAilment(Ailment ailment)
    {
        int currentStackCount = 0;
        // Stacks are counted by matching skill parent_id and ailment type. With ResetTime, each
        // existing stack's duration is reset to the new one even when the new ailment is not
        // added.
        for (int i = 0; i < ailmentList.Count; i++)
        {
            if (ailmentList[i].skillScript.parent_id.Equals(ailment.skillScript.parent_id)
                && ailmentList[i].ailmentType == ailment.ailmentType)
            {
                currentStackCount++;
                // reset Time
                if (ailmentList[i].stackMode == AilmentStackModeEnum.ResetTime)
                {
                    ailmentList[i].effectDuration = ailment.effectDuration;
                }
            }
        }
        // For example, with maxOfStacks 3 and 3 matching ailments, the new ailment is dropped and
        // only the refreshed durations remain.
        if (currentStackCount < ailment.maxOfStacks)
        {
            ailmentList.Add(ailment);
            ailment.character = this;
            ailment.OnAddAilment();
        }
    }

    public override void RestoreMana(int amount)
    {
        // Amounts below 1 are ignored entirely.
        if (amount < 1)
            return;
        currentMana += amount;
        if (currentMana >= FinalMaxMana)
        {
            currentMana = FinalMaxMana;
        }
        if (thisTurnInfo != null)
        {
            // The snapshot records the full amount, not the part that fit: mana at 90 of 100
            // restored by 20 ends at 100 but shows 20.
            thisTurnInfo.display.mana += amount;
        }
    }

    public override void Heal(int amount)
    {
        // Unlike RestoreMana, any amount is applied here; the result is clamped to FinalMaxHp,
        // while the snapshot records the unclamped amount.
        currentHp += amount;
        if (currentHp >= FinalMaxHp)
        {
            currentHp = FinalMaxHp;
        }
        if (thisTurnInfo != null)
        {
            thisTurnInfo.display.heal += amount;
        }
    }

    public override void BeAttacked(BattleAttackInfo attackInfo, bool isFakeAttack = false)
    {
        List<int> listStatusFontDamage = new List<int>();
        double totalDamage = 0;
        // isExpected
        if (attackInfo.skill != null)
        {
            // Skill hooks run whatever the outcome: BeginAttack before the rolls and AfterAttack
            // at the end, even for a fake attack.
            attackInfo.skill.specifiedSkill.BeginAttack(attackInfo.attacker, this);
        }
        bool isExpected = false;
        // isCrit
        bool isCrit = false;
        // isCrush
        bool isCrush = false;

        // Both chances are percents. isExpected uses the defender's dodge percent minus the
        // attacker's accuracy percent. isCrush uses the attacker's max damage plus the skill
        // chiDamage, minus the defender's FinalResMaxDamage percent.
        double chanceHit = CharacterScript.CalculateFlatValueToPercentDouble(this.FinalDodge, characterScript.level, true) - CharacterScript.CalculateFlatValueToPercentDouble(attackInfo.attacker.FinalAccuracy, attackInfo.attacker.characterScript.level, false);
        double chanceCrush = CharacterScript.CalculateFlatValueToPercentDouble(attackInfo.attacker.FinalMaxDamage + (attackInfo.skill == null? 0: attackInfo.skill.chiDamage), attackInfo.attacker.characterScript.level, false) - CharacterScript.CalculateFlatValueToPercentDouble(this.FinalResMaxDamage, characterScript.level, false);
        if (chanceHit > 0)
        {
            // Random.Range with ints returns 0 to 99, so a chance of 30 succeeds on 30 of the 100
            // values; a chance of 0 or below never rolls.
            int probability = UnityEngine.Random.Range(0, 100);
            isExpected = probability < chanceHit;
        }
        
        if (chanceCrush > 0)
        {
            int probability = UnityEngine.Random.Range(0, 100);
            isCrush = probability < chanceCrush;
        }

        // Crit chance is the attacker's FinalCritical plus the skill critical, used as a percent
        // without the level conversion used above.
        double chanceCrit = attackInfo.attacker.FinalCritical + (attackInfo.skill == null ? 0 : attackInfo.skill.critical);
        if (chanceCrit > 0)
        {
            int probability = UnityEngine.Random.Range(0, 100);
            isCrit = probability < chanceCrit;
        }

        if (isFakeAttack)
        {
        }
        else if (isExpected)
        {
            // When isExpected holds, the hit deals 0 damage and no steal is triggered.
            TakeDamage(0, attackInfo.attacker);
            thisTurnInfo.display.crit = isExpected;
            StatusFont type = isExpected ? StatusFont.Expected : (isCrit ? StatusFont.Crit : StatusFont.Damage);
        }
        else
        {
            // Sums damage over the five types. The skill's part uses resistance lowered by the
            // skill's percent penetration and then its flat penetration; the attacker's own part
            // uses full resistance.
            for (int i = 0; i < 5; i++)
            {
                double damage = 0;
                double damageOfType = 0;
                double damageTaken = 0;
                double percent = attackInfo.attacker.FinalListPercent[i];

                if (attackInfo.skill != null)
                {
                    percent += attackInfo.skill.ListPercentDamage[i];
                    damageTaken += CalculateBasicAttackDamageType(attackInfo.skill.ListMinDamage[i], attackInfo.skill.ListMaxDamage[i], isCrush, isCrit);
                    damage += CalculateDamageTaken(damageTaken,
                                                    this.FinalListResist[i] * (100 - attackInfo.skill.ListPercentResistPenetration[i]) / 100 - attackInfo.skill.ListResistPenetration[i],
                                                    attackInfo.attacker.characterScript.TotalListIgnoreResist[i]);
                }

                damageOfType += CalculateBasicAttackDamageType(attackInfo.attacker.FinalListMinDamageFlat[i], attackInfo.attacker.FinalListMaxDamageFlat[i], isCrush, isCrit);
                damage += CalculateDamageTaken(damageOfType,
                                                this.FinalListResist[i],
                                                attackInfo.attacker.characterScript.TotalListIgnoreResist[i]);

                // Each type's damage is scaled by its percent bonus; 200 damage with percent 50
                // adds 300.
                totalDamage += damage * (percent + 100) / 100;
            }
            totalDamage *= damageAmplify;
            // Damage is stored in the display as a negative number, truncated to an int.
            thisTurnInfo.display.damage -= (int)totalDamage;
            thisTurnInfo.display.crit = isCrit;
            TakeDamage(totalDamage, attackInfo.attacker);
            // Life and mana steal are based on the truncated total dealt.
            attackInfo.attacker.TriggerLifeSteal((int)totalDamage);
            attackInfo.attacker.TriggerManaSteal((int)totalDamage);

            StatusFont type = isExpected ? StatusFont.Expected : (isCrit ? StatusFont.Crit : StatusFont.Damage);
        }
        if (attackInfo.skill != null)
        {
            attackInfo.skill.specifiedSkill.AfterAttack(attackInfo.attacker, this);
        }
    }

    public override double InflictDamage(double amount, DamageType damageType = DamageType.TrueDamage, bool isReflect = false, BattleCharacterObject attacker = null)
    {
        // True damage bypasses resistance; other types are reduced by the resistance at the index
        // of their damage type.
        double damageTaken = 0;
        if (damageType == DamageType.TrueDamage)
        {
            damageTaken = amount;
        }
        else
        {
            damageTaken = CalculateDamageTaken((double)amount, this.FinalListResist[(int)damageType]);
        }

        thisTurnInfo.display.damage -= (int)damageTaken;
        TakeDamage((double)damageTaken, attacker, isReflect);

        return damageTaken;
    }

    public override void Dead()
    {
        // Nothing happens unless the simulator has attached its callback, which removes the
        // character from the turn queue.
        if (SOnDying != null)
        {
            isDead = true;
            thisTurnInfo.die = true;
            SOnDying(this);
        }
    }

    public override void OnStun(float time)
    {
        // The stun length is added to the display as an int and then reported to the simulator,
        // which lengthens this character's wait.
        thisTurnInfo.display.stun += (int)time;
        if (OnStunTarget != null)
        {
            OnStunTarget(time, this);
        }
    }

    public override void ShowAilmentEffect(string name)
    {
    }

    public override void DisableAilmentEffect(string name)
    {
    }
}

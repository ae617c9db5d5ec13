/*
 * Provides the overridable hooks a skill behaviour implements, with default effect handling driven
 * by the parent SkillScript's skillData.effects list. Every effect value comes from
 * degreeAtLevel(parent.TotalLevel), so parent must be assigned before AfterAttack, OnLoadPassive
 * or OnLoadPassiveAura run. AfterAttack rolls stun and silence chances against a target;
 * OnLoadPassive applies resist penetration and hour-long regeneration or reflection ailments to
 * one character; OnLoadPassiveAura applies stat bonuses and the same ailments to each teammate.
 * The stat changes are plain additions to the character's modified fields, so running a load
 * method twice on the same character adds its bonuses twice.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpecifiedSkill {

    /// <summary>
    /// Supplies skillData and TotalLevel to the default hooks and is copied into each created
    /// ailment's skillScript; those hooks read it without a null check.
    /// </summary>
    public SkillScript parent;

    /// <summary>
    /// Default setup hook does nothing and reports false; subclasses override it when they need
    /// setup.
    /// </summary>
    public virtual bool Init()
    {
        return false;
    }

    /// <summary>
    /// Per-frame hook taking elapsed time; the default ignores it and returns false.
    /// </summary>
    public virtual bool _Update(float _deltaTime)
    {
        return false;
    }

	//주로 공격자의 계수 적용 체크
    public virtual bool BeginAttack(BattleCharacterObject attacker, BattleCharacterObject target)
    {
        // No attacker-side adjustment by default, so the hook returns false.
        return false;
    }

	//실제로 타겟에게 스킬 효과가 일어날 때
    public virtual bool OnHitEffect()
    {
        // No on-hit behaviour by default; returns false.
        return false;
    }

	//공격 종료 후 타겟에게 일어날 효과
    public virtual bool AfterAttack(BattleCharacterObject attacker, BattleCharacterObject target)
    {
        // A missing target ends the hook before parent is read, so no roll happens and nothing is
        // applied.
        if (target == null)
            return false;

        // A null or empty effects list skips all effect handling; the method still falls through
        // to return false.
        if (!MzUtilities.IsNullOrEmpty(parent.skillData.effects))
        {
            foreach (SkillEffectData skillEffectData in parent.skillData.effects)
            {
                // Only the "stun" and "silence" stat strings act here; any other stat string in
                // the list is passed over silently.
                switch (skillEffectData.stat)
                {
                    //스턴
                    case "stun":
                        {
                            // Unity's integer Random.Range excludes the upper bound, so the roll
                            // is 0 to 99; with a degree of 30, rolls 0-29 succeed, a 30 percent
                            // chance. A degree of 100 or more always succeeds and 0 or less never
                            // does.
                            int amountStun = UnityEngine.Random.Range(0, 100);
                            if (amountStun < skillEffectData.degreeAtLevel(parent.TotalLevel))
                            {
                                Ailment ailment = new Ailment(AilmentTypeEnum.Stun);
                                // The effect's duration, in seconds, is narrowed from double to
                                // float for the ailment.
                                ailment.effectDuration = (float)skillEffectData.durationDouble;
                                ailment.stackMode = AilmentStackModeEnum.ResetTime;
                                ailment.skillScript = parent;
                                target.AddAilment(ailment);
                                // The stun is registered twice: as an ailment and through OnStun,
                                // which takes milliseconds, so a 2.5 second duration passes 2500.
                                target.OnStun(ailment.effectDuration * 1000);
                            }
                        }
                        break;
                    //침묵
                    case "silence":
                        {
                            // Silence rolls its own number, independent of any stun roll made for
                            // another effect in the same list.
                            int amountStun = UnityEngine.Random.Range(0, 100);
                            if (amountStun < skillEffectData.degreeAtLevel(parent.TotalLevel))
                            {
                                Ailment ailment = new Ailment(AilmentTypeEnum.Silence);
                                ailment.effectDuration = (float)skillEffectData.durationDouble;
                                ailment.stackMode = AilmentStackModeEnum.ResetTime;
                                ailment.skillScript = parent;
                                // Unlike stun, silence is only added as an ailment, with no extra
                                // call on the target.
                                target.AddAilment(ailment);
                            }
                        }
                        break;
                }
            }
        }

        // Returns false whether or not any stun or silence landed, so the result does not report
        // applied effects.
        return false;
    }

    /// <summary>
    /// Damage-taken hook; the default leaves damage alone and returns false. Overrides receive the
    /// raw damage before it is applied.
    /// </summary>
    public virtual bool WhenTakeDamage(BattleCharacterObject attacker, BattleCharacterObject attacked, double damageTaken)
    {
        return false;
    }

    /// <summary>
    /// Team-wide passive hook with no default behaviour.
    /// </summary>
    public virtual bool Passive(List<BattleCharacterObject> listTeamate)
    {
        return false;
    }

    /// <summary>
    /// Applies the skill's passive effects to a single character, the self-targeted counterpart of
    /// OnLoadPassiveAura.
    /// </summary>
    public virtual bool OnLoadPassive(BattleCharacterObject character)
    {
        // A null character returns false; any non-null character reaches the final return true.
        if (character == null)
            return false;

        if (!MzUtilities.IsNullOrEmpty(parent.skillData.effects))
        {
            foreach (SkillEffectData skillEffectData in parent.skillData.effects)
            {
                switch (skillEffectData.stat)
                {
                    // Adds the level-scaled degree to the resist-penetration slot chosen by the
                    // effect's damage type, cast to an int index.
                    case "resistPenetration":
                            character.modifiedResistPenetration[(int)skillEffectData.damageType] = character.modifiedResistPenetration[(int)skillEffectData.damageType] +  skillEffectData.degreeAtLevel(parent.TotalLevel);
                        break;
                    case "retrieveHp":
                        {
                            // Regeneration is modelled as a HealOverTime ailment whose name is the
                            // effect's description text at the current level.
                            Ailment ailment = new Ailment(AilmentTypeEnum.HealOverTime);
                            ailment.name = skillEffectData.GetDescriptionEffectAtLevel(parent.TotalLevel);
                            // 3600 seconds is one hour, with one invocation per second and a
                            // single stack in ResetTime mode.
                            ailment.effectDuration = 3600;
                            ailment.maxOfStacks = 1;
                            ailment.timePerInvoke = 1.0f;
                            ailment.stackMode = AilmentStackModeEnum.ResetTime;
                            ailment.skillScript = parent;
                            // The heal per invocation is the level-scaled degree itself, not a
                            // percentage of health.
                            ailment.powerParameter = skillEffectData.degreeAtLevel(parent.TotalLevel);
                            character.AddAilment(ailment);
                        }
                        break;
                    case "retrieveMp":
                        {
                            // Same ailment shape as retrieveHp, with RestoreManaOverTime type and
                            // the degree as mana per invocation.
                            Ailment ailment = new Ailment(AilmentTypeEnum.RestoreManaOverTime);
                            ailment.name = skillEffectData.GetDescriptionEffectAtLevel(parent.TotalLevel);

                            ailment.effectDuration = 3600;
                            ailment.maxOfStacks = 1;
                            ailment.timePerInvoke = 1.0f;
                            ailment.stackMode = AilmentStackModeEnum.ResetTime;
                            ailment.skillScript = parent;
                            ailment.powerParameter = skillEffectData.degreeAtLevel(parent.TotalLevel);
                            character.AddAilment(ailment);
                        }
                        break;
                    case "reflectionDamage":
                        {
                            // Damage reflection reuses the same hour-long, single-stack ailment
                            // shape, with the degree as its power.
                            Ailment ailment = new Ailment(AilmentTypeEnum.ReflectionDamage);
                            ailment.name = skillEffectData.GetDescriptionEffectAtLevel(parent.TotalLevel);

                            ailment.effectDuration = 3600;
                            ailment.maxOfStacks = 1;
                            ailment.timePerInvoke = 1.0f;
                            ailment.stackMode = AilmentStackModeEnum.ResetTime;
                            ailment.skillScript = parent;
                            ailment.powerParameter = skillEffectData.degreeAtLevel(parent.TotalLevel);
                            character.AddAilment(ailment);
                        }
                        break;
                }
            }
        }

        // Returns true even when no listed stat matched, so true means only that a character was
        // given.
        return true;
    }

    /// <summary>
    /// Applies the skill's aura effects to every character in the given list; the caller decides
    /// who is in it.
    /// </summary>
    public virtual bool OnLoadPassiveAura(List<BattleCharacterObject> listTeamate)
    {
        // A null or empty teammate list returns false and changes nothing.
        if (MzUtilities.IsNullOrEmpty(listTeamate))
            return false;



        // Each teammate receives every effect in the list, so the effects list is walked once per
        // teammate.
        foreach (var teamate in listTeamate)
        {
            // With no effects the loop still runs over teammates but applies nothing, and the
            // method returns true.
            if (!MzUtilities.IsNullOrEmpty(parent.skillData.effects))
            {
                foreach (SkillEffectData skillEffectData in parent.skillData.effects)
                {
                    switch (skillEffectData.stat)
                    {
                        // Stats under the "hp" key add to modifiedHP either as a percentage of the
                        // teammate's TotalHealth or as a flat amount.
                        case "hp":
                            // Percent mode scales by the teammate's own total: degree 10 with
                            // TotalHealth 2000 adds 10*2000/100 = 200.
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedHP += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalHealth / 100;
                            }
                            else
                            {
                                // Flat mode adds the degree directly: degree 10 adds 10 HP
                                // regardless of the total.
                                teamate.modifiedHP += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;
                        // Mana follows the hp pattern, scaling by TotalMana in percent mode.
                        case "mp":
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedMana += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalMana / 100;
                            }
                            else
                            {
                                teamate.modifiedMana += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;
                        // Accuracy follows the same percent-or-flat pattern, using TotalAccuracy
                        // as the base.
                        case "accuracy":
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedAccuracy += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalAccuracy / 100;
                            }
                            else
                            {
                                teamate.modifiedAccuracy += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;
                        // The "chiDamage" key feeds modifiedChiMang, with TotalChiMang as the
                        // percent base.
                        case "chiDamage":
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedChiMang += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalChiMang / 100;
                            }
                            else
                            {
                                teamate.modifiedChiMang += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;
                        // The "blockChiDamage" key feeds modifiedResChiMang, with TotalResChiMang
                        // as the percent base.
                        case "blockChiDamage":
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedResChiMang += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalResChiMang / 100;
                            }
                            else
                            {
                                teamate.modifiedResChiMang += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;
                        // Critical ignores isPercent: the degree is always added as a flat amount.
                        case "critical":
                            teamate.modifiedCritical += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            break;
                        // Critical resistance follows the percent-or-flat pattern with
                        // TotalResCritical as its base.
                        case "resCritical":
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedResCritical += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalResCritical / 100;
                            }
                            else
                            {
                                teamate.modifiedResCritical += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;                        
                        // The "dodgeChance" key feeds modifiedDodge, with TotalDodge as the
                        // percent base.
                        case "dodgeChance":
                            if (skillEffectData.isPercent)
                            {
                                teamate.modifiedDodge += skillEffectData.degreeAtLevel(parent.TotalLevel) * teamate.characterScript.TotalDodge / 100;
                            }
                            else
                            {
                                teamate.modifiedDodge += skillEffectData.degreeAtLevel(parent.TotalLevel);
                            }
                            break;
                        // Resist picks its target by damage type: All touches every slot, Missing
                        // is skipped, and any other type touches one slot. isPercent chooses
                        // modifiedPercentResist over modifiedResist.
                        case "resist":
                            if (skillEffectData.damageType == SkillStatType.All)
                            {
                                // Five resist slots, indices 0 to 4, are assumed, so both resist
                                // arrays need at least five entries.
                                for (int i = 0; i < 5; i++)
                                {
                                    if (skillEffectData.isPercent)
                                    {
                                        teamate.modifiedPercentResist[i] = teamate.modifiedPercentResist[i] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                                    }
                                    else
                                    {
                                        teamate.modifiedResist[i] = teamate.modifiedResist[i] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                                    }
                                }
                            }
                            else if (skillEffectData.damageType == SkillStatType.Missing) 
                            {
                                //Missing DMG TYPE (Error) do nothing
                            }
                            else
                            {
                                // Single-type resist uses the damage type cast to int as the slot
                                // index, with the percent or flat array chosen as above.
                                if (skillEffectData.isPercent)
                                {
                                    teamate.modifiedPercentResist[(int)skillEffectData.damageType] = teamate.modifiedPercentResist[(int)skillEffectData.damageType] +  skillEffectData.degreeAtLevel(parent.TotalLevel);
                                }
                                else
                                {
                                    teamate.modifiedResist[(int)skillEffectData.damageType] = teamate.modifiedResist[(int)skillEffectData.damageType] +  skillEffectData.degreeAtLevel(parent.TotalLevel);
                                }
                            }                      
                            break;
                        // Attack speed is always a flat addition; isPercent is not consulted.
                        case "attackSpeed":
                            teamate.modifiedAttackSpeed += skillEffectData.degreeAtLevel(parent.TotalLevel);       
                            break;
                        // Penetration, minDamage, maxDamage and percentDamage below all add the
                        // flat degree to the slot indexed by the damage type, ignoring isPercent.
                        case "resistPenetration":
                            teamate.modifiedResistPenetration[(int)skillEffectData.damageType] = teamate.modifiedResistPenetration[(int)skillEffectData.damageType] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                            break;
                        // The minimum damage for the indexed damage type rises by the degree.
                        case "minDamage":
                            teamate.modifiedDamageMin[(int)skillEffectData.damageType] = teamate.modifiedDamageMin[(int)skillEffectData.damageType] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                            break;
                        // The maximum damage for the indexed damage type rises by the degree.
                        case "maxDamage":
                            teamate.modifiedDamageMax[(int)skillEffectData.damageType] = teamate.modifiedDamageMax[(int)skillEffectData.damageType] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                            break;
                        // The percent damage bonus for the indexed damage type rises by the
                        // degree.
                        case "percentDamage":
                            teamate.modifiedPercentDamage[(int)skillEffectData.damageType] = teamate.modifiedPercentDamage[(int)skillEffectData.damageType] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                            break;
                        // Same as resist with damage type All, but applies to all five slots
                        // whatever damageType holds.
                        case "resistAll":
                            for (int i = 0; i < 5; i++)
                            {
                                if (skillEffectData.isPercent)
                                {
                                    teamate.modifiedPercentResist[i] = teamate.modifiedPercentResist[i] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                                }
                                else
                                {
                                    teamate.modifiedResist[i] = teamate.modifiedResist[i] + skillEffectData.degreeAtLevel(parent.TotalLevel);
                                }
                            }
                            break;
                        // Aura regeneration gives each teammate their own hour-long HealOverTime
                        // ailment, built like the one in OnLoadPassive.
                        case "retrieveHp":
                            {
                                Ailment ailment = new Ailment(AilmentTypeEnum.HealOverTime);
                                ailment.name = skillEffectData.GetDescriptionEffectAtLevel(parent.TotalLevel);
                                ailment.effectDuration = 3600;
                                ailment.maxOfStacks = 1;
                                ailment.timePerInvoke = 1.0f;
                                ailment.stackMode = AilmentStackModeEnum.ResetTime;
                                ailment.skillScript = parent;
                                ailment.powerParameter = skillEffectData.degreeAtLevel(parent.TotalLevel);
                                teamate.AddAilment(ailment);
                            }
                            break;
                        // Each teammate likewise gets their own RestoreManaOverTime ailment with
                        // the degree as its power.
                        case "retrieveMp":
                            {
                                Ailment ailment = new Ailment(AilmentTypeEnum.RestoreManaOverTime);
                                ailment.name = skillEffectData.GetDescriptionEffectAtLevel(parent.TotalLevel);

                                ailment.effectDuration = 3600;
                                ailment.maxOfStacks = 1;
                                ailment.timePerInvoke = 1.0f;
                                ailment.stackMode = AilmentStackModeEnum.ResetTime;
                                ailment.skillScript = parent;
                                ailment.powerParameter = skillEffectData.degreeAtLevel(parent.TotalLevel);
                                teamate.AddAilment(ailment);
                            }
                            break;
                        // Each teammate gets a separate ReflectionDamage ailment; they share the
                        // parent skill script but not the ailment object.
                        case "reflectionDamage":
                            {
                                Ailment ailment = new Ailment(AilmentTypeEnum.ReflectionDamage);
                                ailment.name = skillEffectData.GetDescriptionEffectAtLevel(parent.TotalLevel);

                                ailment.effectDuration = 3600;
                                ailment.maxOfStacks = 1;
                                ailment.timePerInvoke = 1.0f;
                                ailment.stackMode = AilmentStackModeEnum.ResetTime;
                                ailment.skillScript = parent;
                                ailment.powerParameter = skillEffectData.degreeAtLevel(parent.TotalLevel);
                                teamate.AddAilment(ailment);
                            }
                            break;
                    }
                }
            }
        }

        // Returns true for any non-empty list, whether or not an effect matched.
        return true;
    }
}

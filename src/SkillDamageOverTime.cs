/*
 * After an attack, puts a DamageOverTime ailment on the target: 50 true-damage power, invoked
 * every 0.5 seconds for 10 seconds, up to 2 stacks, ResetTime stacking; returns true.
 */
using UnityEngine;

public class SkillDamageOverTime : SpecifiedSkill
{
    public override bool AfterAttack(BattleCharacterObject attacker, BattleCharacterObject target)
    {
        Ailment ailment = new Ailment(AilmentTypeEnum.DamageOverTime);
        ailment.effectDuration = 10.0f;
        ailment.maxOfStacks = 2;
        ailment.timePerInvoke = 0.5f;
        ailment.stackMode = AilmentStackModeEnum.ResetTime;
        ailment.skillScript = parent;
        ailment.powerParameter = 50;
        ailment.damageType = DamageType.TrueDamage;
        target.AddAilment(ailment);

        return true;
    }
}

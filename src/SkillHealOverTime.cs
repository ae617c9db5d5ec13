/*
 * After an attack, puts a single-stack HealOverTime ailment on the target with power 500, invoked
 * each second for 10 seconds in ResetTime mode, returning true.
 */
using UnityEngine;

public class SkillHealOverTime : SpecifiedSkill
{
    public override bool AfterAttack(BattleCharacterObject attacker, BattleCharacterObject target)
    {
        Ailment ailment = new Ailment(AilmentTypeEnum.HealOverTime);       
        ailment.effectDuration = 10.0f;
        ailment.maxOfStacks = 1;
        ailment.timePerInvoke = 1.0f;
        ailment.stackMode = AilmentStackModeEnum.ResetTime;
        ailment.skillScript = parent;
        ailment.powerParameter = 500;
        target.AddAilment(ailment);

        return true;
    }
}

/*
 * After an attack, gives the target a ReduceFireResist ailment lasting 10 seconds, stacking up to
 * 10 in ResetTime mode, and returns true.
 */
using UnityEngine;

public class SkillBuffReduceResist : SpecifiedSkill
{
    public override bool AfterAttack(BattleCharacterObject attacker, BattleCharacterObject target)
    {
        Ailment ailment = new Ailment(AilmentTypeEnum.ReduceFireResist);
        ailment.effectDuration = 10.0f;
        ailment.maxOfStacks = 10;
        ailment.stackMode = AilmentStackModeEnum.ResetTime;
        ailment.skillScript = parent;
        target.AddAilment(ailment);

        return true;
    }
}

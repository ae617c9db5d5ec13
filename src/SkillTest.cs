/*
 * Overrides AfterAttack only to return the base stun and silence handling.
 */
using UnityEngine;

public class SkillTest : SpecifiedSkill
{
	public override bool AfterAttack (BattleCharacterObject attacker, BattleCharacterObject target)
	{
        return base.AfterAttack(attacker, target);		
	}
}

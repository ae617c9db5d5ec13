/*
 * Shields damage with mana: the capDamage share of it is absorbed at manaPointToDamage damage per
 * mana point.
 */
using UnityEngine;

public class SkillManaShield : SpecifiedSkill
{
    public double capDamage = 0.5;
    public double manaPointToDamage = 2;

    public override bool WhenTakeDamage(BattleCharacterObject attacker, BattleCharacterObject attacked, double damageTaken)
    {
       

        double damageReduced = capDamage*damageTaken;       
        double manaConsumed = damageReduced / manaPointToDamage;
        if (attacked.currentMana - manaConsumed < 0)
        {
            // With too little mana, absorption drops by the shortfall times the ratio: 100 damage
            // and 10 mana give 50-15*2=20 absorbed, so HP loses 80.
            damageReduced = damageReduced - (manaConsumed - attacked.currentMana) * manaPointToDamage;
        }

        attacked.LostHp((int)(damageTaken - damageReduced));
        attacked.LostMana((int)manaConsumed);
        return true;
    }
}

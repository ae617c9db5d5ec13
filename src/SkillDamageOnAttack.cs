/*
 * Declares a skill with no overrides, so every SpecifiedSkill default applies.
 */
using UnityEngine;

public class SkillDamageOnAttack : SpecifiedSkill
{

}

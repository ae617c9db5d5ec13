/*
 * Bundles one attack's skill, attacking character and simulate flag.
 */
using UnityEngine;

public class BattleAttackInfo
{
	public SkillScript skill;
	public BattleCharacterObject attacker;
	public bool isSimulate;

}

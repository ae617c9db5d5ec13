using System.Collections.Generic;

/// <summary>
/// One step of a battle log (as BattleSimulatedAction and its kinds): "ATTACK" with attacker and
/// defenders, "UPDATE" with defenders, "SLEEP" with time_sleep (milliseconds), "END" with winner
/// and loser.
/// </summary>
public class BattleActionScript
{
	public string action;
	public int sequence_id;
	/// <summary>
	/// PHYSICAL, or MAGICAL when a skill is used.
	/// </summary>
	public string type;
	public BattleAttackerDetail attacker;
	public List<BattleDefendersDetail> defenders;
	public double time_sleep;
	public string winner;
	public string loser;
	public RewardScript reward;
}

using System.Collections.Generic;

/// <summary>
/// A battle log to replay, from the server or the simulator (same shape as SimulatedLog): both
/// sides, the actions in order, and who won.
/// </summary>
public class BattleDetailScript
{
	public string battle_id;
	public List<BattlePlayerDetail> players;
	public List<BattleActionScript> action;
	public string winner;
	public string loser;
	/// <summary>
	/// Length of the fight in milliseconds.
	/// </summary>
	public int time_combat;
	/// <summary>
	/// Milliseconds spent looking for the enemy before the fight.
	/// </summary>
	public float time_looking;

	public BattleDetailScript()
	{
		players = new List<BattlePlayerDetail>();
		action = new List<BattleActionScript>();
	}
}

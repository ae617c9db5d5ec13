using System.Collections.Generic;

/// <summary>
/// A character's state after an action of a battle log (as SimulatedCharacterInfo).
/// </summary>
public class BattleAttackerDefendersDetail
{
	public string id;
	public int hp;
	public int maxHp;
	public int mp;
	public int maxMp;
	public bool die;
	public BattleActionType2Display display;
	/// <summary>
	/// Skills shown with the action, by code.
	/// </summary>
	public List<SimulatedEffectAttack> effects;
	/// <summary>
	/// Copied from the action on the client.
	/// </summary>
	public int sequence_id;
}

using System.Collections.Generic;

/// <summary>
/// What an action shows on a character (as SimulatedDisplayCharacter): the hit (negative) or
/// heal numbers, the flags of the hit, and the codes of the effects to play.
/// </summary>
public class BattleActionType2Display
{
	public List<string> code;
	public int damage;
	public int heal;
	public int mana;
	public int stun;
	public bool crit;
	public bool dodge;
}

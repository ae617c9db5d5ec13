/// <summary>
/// Style of a floating hit number: Damage, Crit and Expected (a dodge) in the simulator, Enemy,
/// Critical and Dodge on the battle map.
/// </summary>
public enum StatusFont
{
	Damage,
	Crit,
	Expected,
	Enemy,
	Critical,
	Dodge
}

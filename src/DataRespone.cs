/// <summary>
/// Answer of the stat point call: the main character with its new stats.
/// </summary>
public class DataRespone
{
	public CharacterScript character;
}

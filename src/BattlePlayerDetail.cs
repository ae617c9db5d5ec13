using System.Collections.Generic;

/// <summary>
/// One side of a battle log (same shape as SimulatedLogPlayer); isPlayer is set on the client.
/// </summary>
public class BattlePlayerDetail
{
	public string id;
	public string name;
	public int meta_power;
	public List<CharacterScript> characters;
	public bool isPlayer;

	public BattlePlayerDetail()
	{
		characters = new List<CharacterScript>();
	}
}

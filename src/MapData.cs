using System.Collections.Generic;

/// <summary>
/// A map of the game data (GameData.maps), or one made up for a special battle: its mobs, its
/// boss, how many mobs it shows and its group (parent_id).
/// </summary>
public class MapData
{
	public string id;
	public string code;
	public string name;
	public string parent_id;
	/// <summary>
	/// Level range of the mobs as shown, e.g. "10-15".
	/// </summary>
	public string level;
	public List<string> list_mob;
	public string boss_id;
	/// <summary>
	/// Number of mobs shown at once; 3 where the data does not say (the Phong Lăng Độ boat, whose
	/// map is made up without it).
	/// </summary>
	public int mob = 3;
	public bool pk;
	/// <summary>
	/// Power the map is balanced for (the win rate compares the team's power with it).
	/// </summary>
	public float force;
	/// <summary>
	/// Characters of a special battle given directly instead of by mob id.
	/// </summary>
	public List<CharacterScript> ListCharLoadMore;

	public MapData()
	{
		list_mob = new List<string>();
	}
}

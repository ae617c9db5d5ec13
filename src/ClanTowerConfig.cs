/*
 * Plain data holders with no logic: ClanTowerData groups ClanTowerInfo records, each storing its
 * values in separate lists whose lengths nothing here checks against each other.
 */
using System.Collections.Generic;

public class ClanTowerInfo
{
	public string id { get; set; }

	public string stat { get; set; }

	public string name { get; set; }

	public System.Collections.Generic.List<int> stat_value { get; set; }

	public System.Collections.Generic.List<string> boss_id { get; set; }

	public System.Collections.Generic.List<int> boss_max_hp { get; set; }

	public System.Collections.Generic.List<string> avatar { get; set; }

	public bool is_percent { get; set; }

	public System.Collections.Generic.List<int> dedicate_unlock { get; set; }

	public System.Collections.Generic.List<int> tower_key { get; set; }
}

public class ClanTowerData
{
	public System.Collections.Generic.List<ClanTowerInfo> towers { get; set; }

	/// <summary>
	/// A public field rather than a property, unlike every other member in this file.
	/// </summary>
	public string material_dedicate;
}

using System.Collections.Generic;

/// <summary>
/// Clan settings of the game data: mining turns and prices, the clan-war castles, and the ids of
/// the clan's key items.
/// </summary>
public class ClanConfig
{
	public int turn_mining { get; set; }

	public int turn_steal_max { get; set; }

	public int price_protect_mine { get; set; }

	public int price_fast_mine { get; set; }

	/// <summary>
	/// Item id of the raid item used in mining.
	/// </summary>
	public string dtl_id { get; set; }

	/// <summary>
	/// Item id of the item spent on clan-war bids and donations.
	/// </summary>
	public string kcl_id { get; set; }

	public List<CastleData> castles { get; set; }
}

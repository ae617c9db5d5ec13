/*
 * Holds one battle response from the server, which the controllers below deserialize from JSON.
 * They read reward, battle, battle_pk and equipment_sell; the other score and point fields are not
 * read there.
 */
using System.Collections.Generic;

public class BattleFinishResult
{
	public RewardScript reward { get; set; }

	public BattleDetailScript battle { get; set; }

	public BattleDetailScript battle_pk { get; set; }

	public InfoTkLogDetail log { get; set; }

	public int count;

	public int total_score;

	public int tong { get; set; }

	public int kim { get; set; }

	public int point_tong { get; set; }

	public int point_kim { get; set; }

	public CoinChange coin_change;

	public int point_receive { get; set; }

	public bool showBattlePk { get; set; }

	public string mode { get; set; }

	public List<ItemScript> equipment_sell { get; set; }

	public bool is_pass_room { get; set; }
}

/// <summary>
/// Privileges of one VIP level (GameData.vips, sorted by vip).
/// </summary>
public class VipInfo
{
    public int vip { get; set; }

    /// <summary>
    /// Total coin charged that reaches this level.
    /// </summary>
    public int coin_require { get; set; }

    public string description { get; set; }

    public int turn_buy_party { get; set; }

    public int buy_fast_fighting { get; set; }

    public int buy_boss_map { get; set; }

    public int max_turn_chieutai { get; set; }

    public int turn_boss_clan_free { get; set; }
}

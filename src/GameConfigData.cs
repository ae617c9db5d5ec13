/// <summary>
/// General game settings (GameData.game_config).
/// </summary>
public class GameConfigData
{
    public int max_level { get; set; }

    public int level_require_boss_clan { get; set; }

    /// <summary>
    /// Item id of the Ngan Phieu, which the inventory holds as an item.
    /// </summary>
    public string nganphieu_id { get; set; }

    /// <summary>
    /// Trade slots of each VIP level, indexed by VIP.
    /// </summary>
    public int[] nextvip { get; set; }
}

using System.Collections.Generic;

/// <summary>
/// Thien Tam Thap tower config (GameData.tower_config): its rooms and the coin prices of a reset
/// and of an extra turn.
/// </summary>
public class ThienTamThapConfig
{
    public List<ThienTamThapRoom> room { get; set; }

    public int price_reset { get; set; }

    public int price_buy_turn { get; set; }

    public int CountRoom
    {
        get { return room != null ? room.Count : 0; }
    }
}

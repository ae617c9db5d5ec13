/// <summary>
/// Short profile of another player, as shown from chat and rankings.
/// </summary>
public class OtherPlayerInfo
{
    public string id { get; set; }

    public string name { get; set; }

    /// <summary>
    /// Avatar code.
    /// </summary>
    public string code { get; set; }

    public int level { get; set; }

    public int vip { get; set; }

    public int meta_power { get; set; }

    public string clan_name { get; set; }

    public string class_name { get; set; }

    /// <summary>
    /// The title the player wears.
    /// </summary>
    public string status { get; set; }
}

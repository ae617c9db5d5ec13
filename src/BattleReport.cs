using System.Collections.Generic;

/// <summary>
/// Summary of the battles fought while the player was away or in a fast fight.
/// </summary>
public class BattleReport
{
    public string map_name { get; set; }

    /// <summary>
    /// Seconds spent fighting.
    /// </summary>
    public int time_fighting { get; set; }

    public int battle_total { get; set; }

    public int battle_win { get; set; }

    public int battle_lose { get; set; }

    public RewardScript reward { get; set; }

    /// <summary>
    /// Equipment sold automatically, counted by quality index.
    /// </summary>
    public List<int> quantity_auto_sell { get; set; }

    /// <summary>
    /// Players who attacked the player meanwhile.
    /// </summary>
    public List<BattleLogPk> list_player_pk { get; set; }
}

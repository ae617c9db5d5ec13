using System.Collections.Generic;

/// <summary>
/// One floor of the Thien Tam Thap tower: its position, the mobs to beat and the reward.
/// </summary>
public class ThienTamThapRoom
{
    public int index { get; set; }

    public List<string> mob_ids { get; set; }

    public RewardScript reward { get; set; }
}

/// <summary>
/// Reward for reaching a number of finished quests (GameData.reward_quest, sorted by milestone).
/// </summary>
public class RewardQuestData
{
    public int milestone { get; set; }

    public RewardScript reward { get; set; }
}

/// <summary>
/// A bonus reward of the game data, given once the player's points reach its milestone.
/// </summary>
public class DailyQuestRewardBonusData
{
	public string id { get; set; }

	public float milestone { get; set; }

	public RewardScript reward { get; set; }
}

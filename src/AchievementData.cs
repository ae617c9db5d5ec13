/// <summary>
/// One achievement of the game data: what it asks (goal), its texts and icon, and its reward.
/// </summary>
public class AchievementData
{
	public string achievement_id { get; set; }

	public string name { get; set; }

	public string description { get; set; }

	public string detail { get; set; }

	public string avatar { get; set; }

	public int goal { get; set; }

	public RewardScript reward { get; set; }
}

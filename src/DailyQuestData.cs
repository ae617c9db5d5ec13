/// <summary>
/// A daily quest of the game data: how many times its activity must be done (milestone), the
/// activity points and reward it gives once claimed.
/// </summary>
public class DailyQuestData
{
	public string id { get; set; }

	public string name { get; set; }

	/// <summary>
	/// Key of the activity the quest counts, e.g. "DA_TAU"; DailyQuestManager turns it into an icon
	/// and a menu.
	/// </summary>
	public string activity { get; set; }

	public int milestone { get; set; }

	public int active_point { get; set; }

	public RewardScript reward { get; set; }
}

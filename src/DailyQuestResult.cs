/// <summary>
/// The player's progress on one daily quest today.
/// </summary>
public class DailyQuestResult
{
	/// <summary>
	/// Id of the quest in GameData.daily_quest.
	/// </summary>
	public string id;

	public int process;

	public bool is_rewarded;

	/// <summary>
	/// Looked up by id on each read; null when the game data has no such quest.
	/// </summary>
	public DailyQuestData dailyQuestData
	{
		get
		{
			if (GameManager.gameData == null || GameManager.gameData.daily_quest == null)
			{
				return null;
			}
			return GameManager.gameData.daily_quest.Find(x => x.id == id);
		}
	}

	public bool IsReached
	{
		get
		{
			DailyQuestData data = dailyQuestData;
			return data != null && process >= data.milestone;
		}
	}
}

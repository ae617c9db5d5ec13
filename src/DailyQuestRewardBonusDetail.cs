/// <summary>
/// A bonus reward as one screen shows it: the bonus and whether it is claimed or can be claimed.
/// </summary>
public class DailyQuestRewardBonusDetail
{
	/// <summary>
	/// The screen that shows the bonus, and so claims it.
	/// </summary>
	public enum TypeParent
	{
		BuySilver
	}

	public string id;

	public float milestone;

	public RewardScript reward;

	public TypeParent typeParent;

	public bool isReceived;

	public bool canReceive;
}

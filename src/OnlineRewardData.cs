/// <summary>
/// Pairs a duration with the reward it grants.
/// </summary>
public class OnlineRewardData
{
	public int duration;
	
	public RewardScript reward;
}

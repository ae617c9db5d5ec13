using System.Collections.Generic;

/// <summary>
/// The player's daily-quest state: today's quests, the activity points gathered, and the ids of
/// the bonus rewards already claimed.
/// </summary>
public class DailyQuestResultFirst
{
	public int user_active_point;

	public List<string> bonus_reward_received = new List<string>();

	public List<DailyQuestResult> quests = new List<DailyQuestResult>();

	/// <summary>
	/// One marker per bonus of listBonus, in its order, telling whether it is claimed already or
	/// can be claimed with the current points.
	/// </summary>
	public List<DailyQuestRewardBonusDetail> CreateQuestRewardBonus(List<DailyQuestRewardBonusData> listBonus, DailyQuestRewardBonusDetail.TypeParent typeParent)
	{
		List<DailyQuestRewardBonusDetail> result = new List<DailyQuestRewardBonusDetail>();
		if (listBonus == null)
		{
			return result;
		}
		for (int i = 0; i < listBonus.Count; i++)
		{
			DailyQuestRewardBonusData bonus = listBonus[i];
			result.Add(new DailyQuestRewardBonusDetail
			{
				id = bonus.id,
				milestone = bonus.milestone,
				reward = bonus.reward,
				typeParent = typeParent,
				isReceived = bonus_reward_received != null && bonus_reward_received.Contains(bonus.id),
				canReceive = user_active_point >= bonus.milestone
			});
		}
		return result;
	}
}

/*
 * Groups a level range, two rewards and a list of quests, and looks up quests by id.
 */
using System;
using System.Collections.Generic;

public class TuongPhungMilestone
{
public TuongPhungMilestone()
{
}

	public List<int> range_level
	{
		get;
		set;
	}

	public RewardScript reward
	{
		get;
		set;
	}

	public RewardScript reward_bonus
	{
		get;
		set;
	}

	public List<TuongPhungQuestData> quests
	{
		get;
		set;
	}

	/// <summary>
	/// Returns null both for a missing or empty quest list and for no match. The comparison is
	/// string.Equals, exact and case-sensitive, and the first match in list order wins.
	/// </summary>
	public TuongPhungQuestData GetQuestById(string id)
	{
		if (MzUtilities.IsNullOrEmpty<TuongPhungQuestData>(this.quests))
		{
			return null;
		}
		for (int i = 0; i < this.quests.Count; i++)
		{
			if (this.quests[i].id.Equals(id))
			{
				return this.quests[i];
			}
		}
		return null;
	}

}

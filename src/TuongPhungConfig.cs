/*
 * Holds settings plus an ordered list of level-ranged milestones, which GetMilestoneByLevel
 * searches.
 */
using System.Collections.Generic;

public class TuongPhungConfig
{
public TuongPhungConfig()
{
}

	public string item_bonus_reward
	{
		get;
		set;
	}

	public int max_level_use
	{
		get;
		set;
	}

	public string item_active
	{
		get;
		set;
	}

	public List<TuongPhungMilestone> milestone_quest
	{
		get;
		set;
	}

	/// <summary>
	/// Both bounds of range_level are inclusive, so range [10, 19] matches level 19 but not 20. The
	/// first match in list order wins, and null means no range covers the level.
	/// </summary>
	public TuongPhungMilestone GetMilestoneByLevel(int level)
	{
		for (int i = 0; i < this.milestone_quest.Count; i++)
		{
			if (level >= this.milestone_quest[i].range_level[0] && level <= this.milestone_quest[i].range_level[1])
			{
				return this.milestone_quest[i];
			}
		}
		return null;
	}

}

/*
 * Plain data record of red-follower settings, plus two getters that take entries 0 and 1 of
 * tnd_upgrade_material. When the list is missing or too short, each getter logs through
 * DebugManager and returns an empty string instead of throwing.
 */
using System;
using System.Collections.Generic;

public class RedFollowerConfig
{
public RedFollowerConfig()
{
}

	public string follower_red_material
	{
		get;
		set;
	}

public int follower_red_material_quantity
	{
		get;
		set;
	}

	public string rf_skill_material
	{
		get;
		set;
	}

	public int rf_skill_material_qtt
	{
		get;
		set;
	}

	public List<string> tnd_upgrade_material
	{
		get;
		set;
	}

	public int tnd_upgrade_qtt
	{
		get;
		set;
	}

	public int train_skill_turn_free
	{
		get;
		set;
	}

	public int skill_bonus_max_level
	{
		get;
		set;
	}

	public List<int> skill_bonus_exps
	{
		get;
		set;
	}

	/// <summary>
	/// Needs at least one entry; a one-entry list satisfies this getter but not GetTNDCaoCapID.
	/// </summary>
	public string GetTNDThuongID
	{
		get
		{
			if (MzUtilities.IsNullOrEmpty<string>(this.tnd_upgrade_material))
			{
				DebugManager.staticScript.DebugLogError("Missing tnd_upgrade_material");
				return string.Empty;
			}
			else
			{
				return this.tnd_upgrade_material[0];
			}
		}
	}

/// <summary>
/// The extra Count check requires at least two entries, so a list like ["a"] logs the error and
/// yields an empty string instead of an index error.
/// </summary>
public string GetTNDCaoCapID
{
	get
	{
		if (MzUtilities.IsNullOrEmpty<string>(this.tnd_upgrade_material) || this.tnd_upgrade_material.Count <= 1)
		{
			DebugManager.staticScript.DebugLogError("Missing tnd_upgrade_material");
			return string.Empty;
		}
		else
		{
			return this.tnd_upgrade_material[1];
		}
	}
}

}

using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Definition of a skill (GameData.skills): the class that learns it, the level it unlocks at,
/// its kind, target, cost and effects.
/// </summary>
public class SkillData
{
	public string id;
	public string code;
	public string name;
	public string description;
	/// <summary>
	/// The sect (THIEU_LAM ...), FOLLOWER for follower skills, or BOSS for boss skills.
	/// </summary>
	public string character_class;
	public int level_unlock;
	/// <summary>
	/// 0 damage, 1 buff, 2 passive (SkillType).
	/// </summary>
	public int type;
	/// <summary>
	/// SELF, ENEMY, TEAM or ENEMYS.
	/// </summary>
	public string target;
	public int range;
	/// <summary>
	/// Cooldown in seconds.
	/// </summary>
	public float count_down;
	public int mana_cost;
	/// <summary>
	/// Mana added to the cost for each level above 1.
	/// </summary>
	public double mana_growth;
	/// <summary>
	/// Levelled by training (experience) instead of skill points.
	/// </summary>
	public bool require_train;
	/// <summary>
	/// Upgraded with materials (the level 120 skills).
	/// </summary>
	public bool require_material_upgrade;
	public List<SkillEffectData> effects;

	public float CountDown
	{
		get { return count_down; }
	}

	public SkillType skillType
	{
		get
		{
			if (type < (int)SkillType.DAMAGE || type > (int)SkillType.PASSIVE)
			{
				return SkillType.DAMAGE;
			}
			return (SkillType)type;
		}
	}

	public CharacterClass SkillClass
	{
		get { return CharacterData.ClassOfCode(character_class); }
	}

	/// <summary>
	/// A skill that a sect learns (not a follower, boss or class-less skill).
	/// </summary>
	public bool IsClassSkill
	{
		get { return SkillClass != CharacterClass.None && SkillClass != CharacterClass.FOLLOWER; }
	}

	/// <summary>
	/// Cost 10 with growth 2.5 at level 3 gives 15; level 1 and below cost the base.
	/// </summary>
	public int ManaCost(int level)
	{
		return Mathf.RoundToInt((float)(mana_cost + Mathf.Max(0, level - 1) * mana_growth));
	}

	/// <summary>
	/// One line per effect at the level: "name: +value ...".
	/// </summary>
	public string SkillDescription(int level)
	{
		StringBuilder builder = new StringBuilder();
		if (effects != null)
		{
			for (int i = 0; i < effects.Count; i++)
			{
				if (i > 0)
				{
					builder.Append("\n");
				}
				builder.Append(effects[i].GetDescriptionEffectAtLevel(level));
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// The names of the effects, one a line, lined up with SkillValueDescription.
	/// </summary>
	public string SkillNameDescription(int level)
	{
		StringBuilder builder = new StringBuilder();
		if (effects != null)
		{
			for (int i = 0; i < effects.Count; i++)
			{
				if (i > 0)
				{
					builder.Append("\n");
				}
				builder.Append(effects[i].StatName);
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// The values of the effects at the level, one a line.
	/// </summary>
	public string SkillValueDescription(int level)
	{
		StringBuilder builder = new StringBuilder();
		if (effects != null)
		{
			for (int i = 0; i < effects.Count; i++)
			{
				if (i > 0)
				{
					builder.Append("\n");
				}
				builder.Append("+" + effects[i].GetValueAtLevel(level));
			}
		}
		return builder.ToString();
	}
}

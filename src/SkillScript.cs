/*
 * Wraps one learned skill of a character: static data is looked up from the game's skill table by
 * parent_id on every skillData access, while level, bonus level and experience are held per
 * instance. SetSkill sums the zero-duration effect degrees at the total level into five
 * per-element lists plus chi damage and critical totals, then creates the specified-skill object.
 * The list getters and specifiedSkill call SetSkill lazily the first time they are read. Display
 * text, scaled effect copies and experience gains are all derived from the same level values.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SkillScript
{
	private SpecifiedSkill _specifiedSkill;

	private string _code;

	private string _name;

	private string _description;

	private int _level_unlock;

	public int indexSlot = -1;

	/// <summary>
	/// Five slots, one per element, indexed by (int)effect.damageType; SetSkill replaces all five
	/// lists with fresh zeroed ones.
	/// </summary>
	private List<double> _listMinDamage = new List<double>() { 0, 0, 0, 0, 0 };

	private List<double> _listMaxDamage = new List<double>() { 0, 0, 0, 0, 0 };

	private List<double> _listPercentDamage = new List<double>() { 0, 0, 0, 0, 0 };

	private List<double> _listResistPenetration = new List<double>() { 0, 0, 0, 0, 0 };

	private List<double> _listPercentResistPenetration = new List<double>() { 0, 0, 0, 0, 0 };

	public SkillScript()
	{
		// A new skill starts with cooldown set to true.
		cooldown = true;
	}

	public string id { get; set; }

	public string parent_id { get; set; }

    public string doc_type { get; set; }

	public int level { get; set; }

	public int exp { get; set; }

	public int bonusLevel { get; set; }

	/// <summary>
	/// Bonus levels only count once the skill is learned: level 0 with bonus 2 gives 0, while level
	/// 3 with bonus 2 gives 5.
	/// </summary>
	public int TotalLevel
	{
		get
		{
			if (level <= 0)
			{
				return 0;
			}
			return level + bonusLevel;
		}
	}

	/// <summary>
	/// At the maximum level this returns MaxSkillLevel itself, and that value is used as an index
	/// into the experience tables.
	/// </summary>
	public int nextLv
	{
		get
		{
			return Mathf.Clamp(level + 1, 0, GameSetting.MaxSkillLevel);
		}
	}

	public bool equipped { get; set; }

	public string character_id { get; set; }

	/// <summary>
	/// The comparison is case-sensitive, and any unrecognised target string falls back to Enemy.
	/// </summary>
	public SkillTarget skillTarget
	{
		get
		{
			string target = skillData.target;
			switch (target)
			{
			case "SELF":
				return SkillTarget.Self;
			case "ENEMY":
				return SkillTarget.Enemy;
			case "TEAM":
				return SkillTarget.Team;
			case "ENEMYS":
				return SkillTarget.Enemys;
			}
			return SkillTarget.Enemy;
		}
	}

	public SkillData skillData
	{
		get
		{
			return GameManager.gameData.GetSkillData(parent_id);
		}
	}

	public SkillType skillType
	{
		get
		{
			return skillData.skillType;
		}
	}

	/// <summary>
	/// The totals are computed at the TotalLevel current on first access; later level changes are
	/// not reflected until SetSkill is called again.
	/// </summary>
	public SpecifiedSkill specifiedSkill
	{
		get
		{
			if (_specifiedSkill == null)
			{
				SetSkill();
			}
			return _specifiedSkill;
		}
	}

	public void SetSkill()
	{
		// Resetting first keeps a repeated call from adding onto the previous totals.
		_listMinDamage = new List<double>() { 0, 0, 0, 0, 0 };
		_listMaxDamage = new List<double>() { 0, 0, 0, 0, 0 };
		_listPercentDamage = new List<double>() { 0, 0, 0, 0, 0 };
		_listResistPenetration = new List<double>() { 0, 0, 0, 0, 0 };
		_listPercentResistPenetration = new List<double>() { 0, 0, 0, 0, 0 };
		chiDamage = 0.0;
		critical = 0.0;
		if (skillType == SkillType.DAMAGE && !MzUtilities.IsNullOrEmpty(skillData.effects))
		{
			foreach (SkillEffectData effect in skillData.effects)
			{
				// Effects whose damage type is one of the five elements (before All) index the
				// five-slot per-type lists; any other type is routed to the chi and critical branch.
				if (effect.damageType < SkillStatType.All)
				{
					switch (effect.stat)
					{
					case "minDamage":
						// Only instant effects, with zero or negative duration, are summed; timed
						// effects are skipped here.
						if (effect.durationDouble <= 0.0)
						{
							_listMinDamage[(int)effect.damageType] += effect.degreeAtLevel(TotalLevel);
						}
						break;
					case "maxDamage":
						if (effect.durationDouble <= 0.0)
						{
							_listMaxDamage[(int)effect.damageType] += effect.degreeAtLevel(TotalLevel);
						}
						break;
					case "percentDamage":
						if (effect.durationDouble <= 0.0)
						{
							_listPercentDamage[(int)effect.damageType] += effect.degreeAtLevel(TotalLevel);
						}
						break;
					// Resistance degrees are subtracted, so a degree of 10 leaves that slot at
					// -10. Missing is excluded from the single-slot case.
					case "resist":
						if (effect.damageType == SkillStatType.All)
						{
							for (int j = 0; j < 5; j++)
							{
								if (effect.isPercent)
								{
									_listPercentResistPenetration[j] -= effect.degreeAtLevel(TotalLevel);
								}
								else
								{
									_listResistPenetration[j] -= effect.degreeAtLevel(TotalLevel);
								}
							}
						}
						else if (effect.damageType != SkillStatType.Missing && effect.durationDouble <= 0.0)
						{
							if (effect.isPercent)
							{
								_listPercentResistPenetration[(int)effect.damageType] -= effect.degreeAtLevel(TotalLevel);
							}
							else
							{
								_listResistPenetration[(int)effect.damageType] -= effect.degreeAtLevel(TotalLevel);
							}
						}
						break;
					// Applies the same reduction to all five element slots.
					case "resistAll":
						if (effect.durationDouble <= 0.0)
						{
							for (int k = 0; k < 5; k++)
							{
								if (effect.isPercent)
								{
									_listPercentResistPenetration[k] -= effect.degreeAtLevel(TotalLevel);
								}
								else
								{
									_listResistPenetration[k] -= effect.degreeAtLevel(TotalLevel);
								}
							}
						}
						break;
					}
				}
				else
				{
					switch (effect.stat)
					{
					case "chiDamage":
						if (effect.durationDouble <= 0.0)
						{
							chiDamage += effect.degreeAtLevel(TotalLevel);
						}
						break;
					case "critical":
						if (effect.durationDouble <= 0.0)
						{
							critical += effect.degreeAtLevel(TotalLevel);
						}
						break;
					}
				}
			}
		}
		// Only DAMAGE skills get a SkillTest; every other type gets a base SpecifiedSkill. It is
		// assigned last, so the getters' null check stays false after the lists are filled.
		_specifiedSkill = ((skillType != SkillType.DAMAGE) ? new SpecifiedSkill() : new SkillTest());
		// The back reference lets the specified skill read this skill's level and totals.
		_specifiedSkill.parent = this;
		DebugManager.staticScript.DebugLogWarning("Load SpecifiedSkill: " + code);
	}

	public double chiDamage { get; set; }

	public double critical { get; set; }

	public List<double> ListMinDamage
	{
		get
		{
			if (_specifiedSkill == null)
			{
				SetSkill();
			}
			return _listMinDamage;
		}
	}

	public List<double> ListMaxDamage
	{
		get
		{
			if (_specifiedSkill == null)
			{
				SetSkill();
			}
			return _listMaxDamage;
		}
	}

	public List<double> ListPercentDamage
	{
		get
		{
			if (_specifiedSkill == null)
			{
				SetSkill();
			}
			return _listPercentDamage;
		}
	}

	public List<double> ListResistPenetration
	{
		get
		{
			if (_specifiedSkill == null)
			{
				SetSkill();
			}
			return _listResistPenetration;
		}
	}

	public List<double> ListPercentResistPenetration
	{
		get
		{
			if (_specifiedSkill == null)
			{
				SetSkill();
			}
			return _listPercentResistPenetration;
		}
	}

	/// <summary>
	/// Falls back to the table code whenever the stored value is null or empty, so assigning an
	/// empty string restores the table value.
	/// </summary>
	public string code
	{
		get
		{
			if (string.IsNullOrEmpty(_code))
			{
				_code = skillData.code;
			}
			return _code;
		}
		set
		{
			_code = value;
		}
	}

	public string name
	{
		get
		{
			if (string.IsNullOrEmpty(_name))
			{
				_name = skillData.name;
			}
			return _name;
		}
		set
		{
			_name = value;
		}
	}

	/// <summary>
	/// The bonus part is wrapped in colour markup; level 3 with bonus 2 renders as the name, the
	/// level label, 3 and a green (+2). Unlearned skills show only the name.
	/// </summary>
	public string GetNameWithLevel
	{
		get
		{
			if (level > 0 && bonusLevel > 0)
			{
				return string.Format("{0} - " + GameText.Skl_Level + " {1} ([00ff00]+{2}[-])", name, level, bonusLevel);
			}
			if (level > 0)
			{
				return string.Format("{0} - " + GameText.Skl_Level + " {1}", name, level);
			}
			return name;
		}
	}

	public string description
	{
		get
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Builds, in order: the active or passive label, the unlock level, the cooldown or a
			// none label, an optional experience line, and then the description.
			stringBuilder.AppendFormat("{0}\n", (skillType != SkillType.PASSIVE) ? GameText.Skl_Active : GameText.Skl_Passive);
			stringBuilder.AppendFormat("[c]{0}: [00ff00]{1}[-][/c]\n", GameText.Skl_LvRequire, level_unlock);
			if (skillData.CountDown > 0f)
			{
				stringBuilder.AppendFormat("{0}: [00ff00]{1}[-] {2}\n", GameText.Skl_Cooldown, skillData.CountDown, GameText.TIME_SECOND);
			}
			else
			{
				stringBuilder.AppendFormat("{0}: [00ff00]{1}[-]\n", GameText.Skl_Cooldown, GameText.LBL_NONE);
			}
			if (skillData.SkillClass == CharacterClass.FOLLOWER)
			{
				// Follower skills read their experience thresholds from the smithy follower table
				// rather than the general skill table.
				if (level < GameManager.gameData.smithy_config.follower_red_config.skill_bonus_max_level)
				{
					stringBuilder.AppendFormat("[ff0000]{0}:[-] [00ff00]{1}/{2}[-]\n\n", GameText.Skl_Exp, exp, GameManager.gameData.smithy_config.follower_red_config.skill_bonus_exps[nextLv]);
				}
				else
				{
					stringBuilder.AppendFormat("[ff0000]{0}:[-] [00ff00]{1}[-]\n\n", GameText.Skl_Exp, GameText.Lbl_MaxLv);
				}
			}
			else if (skillData.require_train)
			{
				if (level < GameSetting.MaxSkillLevel)
				{
					stringBuilder.AppendFormat("[ff0000]{0}:[-] [00ff00]{1}/{2}[-]\n\n", GameText.Skl_Exp, exp, GameManager.gameData.exps_skill[nextLv]);
				}
				else
				{
					stringBuilder.AppendFormat("[ff0000]{0}:[-] [00ff00]{1}[-]\n\n", GameText.Skl_Exp, GameText.Lbl_MaxLv);
				}
			}
			// The table description is appended only while no description has been assigned; an
			// assigned text is not added to the result.
			if (string.IsNullOrEmpty(_description))
			{
				stringBuilder.AppendFormat(skillData.description);
			}
			return stringBuilder.ToString();
		}
		set
		{
			_description = value;
		}
	}

	public int level_unlock
	{
		// The getter always reads the unlock level from skill data.
		get
		{
			return skillData.level_unlock;
		}
		set
		{
			_level_unlock = value;
		}
	}

	public int range
	{
		get
		{
			return skillData.range;
		}
	}

	public int manaCost
	{
		get
		{
			// Mana cost uses the base level, not TotalLevel, so bonus levels do not change it.
			return skillData.ManaCost(level);
		}
	}

	public bool IsPassive120
	{
		get
		{
			return skillData.require_material_upgrade || skillData.level_unlock == GameSetting.unlockSkill_120;
		}
	}

	public bool cooldown { get; set; }

	public List<SkillEffectData> GetListEffect()
	{
		List<SkillEffectData> list = new List<SkillEffectData>();
		if (skillData != null && skillData.effects != null && skillData.effects.Count > 0)
		{
			List<SkillEffectData> effects = skillData.effects;
			bool flag = false;
			int i = 0;
			for (int count = effects.Count; i < count; i++)
			{
				SkillEffectData old = effects[i];
				// Each effect is cloned so that rewriting degree leaves the shared table data
				// unchanged.
				SkillEffectData skillEffectData = old.Clone();
				flag = skillEffectData.isPercent;
				// Degree is base + (TotalLevel - 1) * growth, shown to two decimals; base 10,
				// growth 2 and TotalLevel 3 give "14.00", with "%" added for percent effects.
				skillEffectData.degree = (skillEffectData.degreeDouble + (TotalLevel - 1) * skillEffectData.growthDouble).ToString("0.00") + (flag ? "%" : string.Empty);
				list.Add(skillEffectData);
			}
		}
		return list;
	}

	public bool TargetMyTeam
	{
		get
		{
			return skillTarget == SkillTarget.Self || skillTarget == SkillTarget.Team;
		}
	}

	/// <summary>
	/// Grants at most one level per call, and only when exp strictly exceeds the threshold. For
	/// example, with exp 90 and a threshold of 100, adding 15 gives 105, which leaves exp 5 and
	/// raises the level by one. Reaching the maximum level clears exp, and SetSkill is not re-run
	/// after a level-up.
	/// </summary>
	public void AddExp(int amount)
	{
		if (level < GameSetting.MaxSkillLevel)
		{
			exp += amount;
			if (exp > GameManager.gameData.exps_skill[nextLv])
			{
				exp -= GameManager.gameData.exps_skill[nextLv];
				level++;
			}
		}
		if (level >= GameSetting.MaxSkillLevel)
		{
			exp = 0;
		}
	}
}

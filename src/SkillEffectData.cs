using System.Globalization;

/// <summary>
/// One effect of a skill: the stat it changes, its element, its degree at level 1 and the growth
/// per level, and how long it lasts (0 or less: for good).
/// </summary>
public class SkillEffectData
{
	public string stat;
	/// <summary>
	/// PHYSICAL, FIRE, WATER, POISON, LIGHTING or ALL; anything else is Missing.
	/// </summary>
	public string damage_type;
	/// <summary>
	/// Text so that a display copy can hold a formatted value ("9.00%"); see degreeDouble.
	/// </summary>
	public string degree;
	public string growth;
	/// <summary>
	/// Seconds.
	/// </summary>
	public string duration;
	public bool is_percent;

	public bool isPercent
	{
		get { return is_percent; }
	}

	public SkillStatType damageType
	{
		get
		{
			switch (damage_type)
			{
				case "PHYSICAL":
					return SkillStatType.Physic;
				case "FIRE":
					return SkillStatType.Fire;
				case "WATER":
					return SkillStatType.Cold;
				case "POISON":
					return SkillStatType.Poison;
				case "LIGHTING":
					return SkillStatType.Lightning;
				case "ALL":
					return SkillStatType.All;
			}
			return SkillStatType.Missing;
		}
	}

	public double degreeDouble
	{
		get { return ParseNumber(degree); }
	}

	public double growthDouble
	{
		get { return ParseNumber(growth); }
	}

	public double durationDouble
	{
		get { return ParseNumber(duration); }
	}

	/// <summary>
	/// The degree grows by growth for each level above 1: degree 5, growth 2 at level 3 gives 9.
	/// </summary>
	public double degreeAtLevel(int level)
	{
		return degreeDouble + (level - 1) * growthDouble;
	}

	/// <summary>
	/// The value at a level as shown: two decimals at most, with the percent sign when it is one.
	/// </summary>
	public string GetValueAtLevel(int level)
	{
		return degreeAtLevel(level).ToString("0.##") + (isPercent ? "%" : string.Empty);
	}

	/// <summary>
	/// "Name: +value", with the element and the duration when the effect has them.
	/// </summary>
	public string GetDescriptionEffectAtLevel(int level)
	{
		string text = StatName + ": +" + GetValueAtLevel(level);
		if (damageType != SkillStatType.Missing && damageType != SkillStatType.All)
		{
			text += " (" + ElementName(damageType) + ")";
		}
		if (durationDouble > 0)
		{
			text += " - " + durationDouble.ToString("0.#") + " " + GameText.TIME_SECOND;
		}
		return text;
	}

	/// <summary>
	/// The option name of the stat in the game data, else a built-in name, else the stat key.
	/// </summary>
	public string StatName
	{
		get
		{
			if (GameManager.gameData != null && GameManager.gameData.options != null)
			{
				ItemOptionData option = GameManager.gameData.options.Find(x => x != null && x.stat != null && x.stat.Equals(stat) && x.is_percent == isPercent);
				if (option == null)
				{
					option = GameManager.gameData.options.Find(x => x != null && x.stat != null && x.stat.Equals(stat));
				}
				if (option != null && !string.IsNullOrEmpty(option.name))
				{
					return option.name;
				}
			}
			switch (stat)
			{
				case "minDamage":
					return "Sát thương tối thiểu";
				case "maxDamage":
					return "Sát thương tối đa";
				case "percentDamage":
					return "Sát thương";
				case "resist":
					return "Kháng";
				case "resistAll":
					return "Kháng tất cả";
				case "resistPenetration":
					return "Xuyên kháng";
				case "chiDamage":
					return "Chí mạng";
				case "blockChiDamage":
					return "Kháng chí mạng";
				case "critical":
					return "Bạo kích";
				case "resCritical":
					return "Kháng bạo kích";
				case "accuracy":
					return "Chính xác";
				case "dodgeChance":
					return "Né tránh";
				case "attackSpeed":
					return "Tốc độ đánh";
				case "hp":
					return "Sinh lực";
				case "mp":
					return "Nội lực";
				case "retrieveHp":
					return "Hồi sinh lực";
				case "retrieveMp":
					return "Hồi nội lực";
				case "reflectionDamage":
					return "Phản đòn";
				case "stun":
					return "Choáng";
				case "silence":
					return "Câm lặng";
			}
			return stat;
		}
	}

	public SkillEffectData Clone()
	{
		return (SkillEffectData)MemberwiseClone();
	}

	static string ElementName(SkillStatType type)
	{
		switch (type)
		{
			case SkillStatType.Physic:
				return "Vật";
			case SkillStatType.Fire:
				return "Hỏa";
			case SkillStatType.Cold:
				return "Băng";
			case SkillStatType.Poison:
				return "Độc";
			case SkillStatType.Lightning:
				return "Lôi";
		}
		return string.Empty;
	}

	/// <summary>
	/// Reads "12.5", "12.5%" or an empty value (0) whatever the culture.
	/// </summary>
	static double ParseNumber(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return 0;
		}
		double value;
		if (double.TryParse(text.Trim().TrimEnd('%'), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0;
	}
}

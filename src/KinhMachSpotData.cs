/// <summary>
/// One meridian spot: the item-option stat it raises once opened, by point (a percent when
/// percent is set), and the material it costs.
/// </summary>
public class KinhMachSpotData
{
	public int index;
	public string stat;
	public double point;
	public bool percent;
	public int quantity_require;

	/// <summary>
	/// "+5 Strength" or "+2% Strength".
	/// </summary>
	public string Description
	{
		get { return "+" + point.ToString("0.##") + (percent ? "%" : string.Empty) + " " + StatName; }
	}

	/// <summary>
	/// "Strength: +5" as listed in the detail of a whole tree.
	/// </summary>
	public string DetailDescription
	{
		get { return StatName + ": [00ff00]+" + point.ToString("0.##") + (percent ? "%" : string.Empty) + "[-]"; }
	}

	/// <summary>
	/// The option name of the stat in the game data, or the stat key.
	/// </summary>
	public string StatName
	{
		get
		{
			if (GameManager.gameData != null && GameManager.gameData.options != null)
			{
				ItemOptionData option = GameManager.gameData.options.Find(x => x != null && x.stat != null && x.stat.Equals(stat) && x.is_percent == percent);
				if (option != null && !string.IsNullOrEmpty(option.name))
				{
					return option.name;
				}
			}
			return stat;
		}
	}
}

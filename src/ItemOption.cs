using System.Globalization;

/// <summary>
/// One option rolled on an item: which option (parent_id into GameData.options), its value as
/// text, and its kind.
/// </summary>
public class ItemOption
{
    private ItemOptionData _optionData;

    public string parent_id { get; set; }

    public string value { get; set; }

    /// <summary>
    /// BASIC, MAGIC or BREAKING (see ItemScript.ItemOptionType); an option without one is magic.
    /// </summary>
    public string type { get; set; }

    public ItemOptionData optionData
    {
        get
        {
            if (_optionData == null || _optionData.id != parent_id)
            {
                _optionData = null;
                if (!string.IsNullOrEmpty(parent_id) && GameManager.gameData != null && GameManager.gameData.options != null)
                {
                    _optionData = GameManager.gameData.options.Find(x => x.id != null && x.id.Equals(parent_id));
                }
            }
            return _optionData;
        }
    }

    public double valueDouble
    {
        get
        {
            double result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return 0d;
        }
    }

    /// <summary>
    /// The value rounded to a whole number: "12.6" gives 13.
    /// </summary>
    public int valueInt
    {
        get { return (int)System.Math.Round(valueDouble, System.MidpointRounding.AwayFromZero); }
    }

    public ItemScript.ItemOptionType optionType
    {
        get
        {
            ItemScript.ItemOptionType result;
            if (!string.IsNullOrEmpty(type) && System.Enum.TryParse(type, true, out result))
            {
                return result;
            }
            return ItemScript.ItemOptionType.Magic;
        }
    }

    /// <summary>
    /// Power the option adds: its value times the power of one point.
    /// </summary>
    public int optionPower
    {
        get
        {
            if (optionData == null)
            {
                return 0;
            }
            return (int)System.Math.Round(valueDouble * optionData.power, System.MidpointRounding.AwayFromZero);
        }
    }

    /// <summary>
    /// "Sức mạnh: +12" or "Kháng hỏa: +5%"; negative values keep their sign.
    /// </summary>
    public string Description
    {
        get
        {
            string name = optionData != null ? optionData.DisplayName : parent_id;
            bool percent = optionData != null && optionData.is_percent;
            double number = valueDouble;
            return string.Format("{0}: {1}{2}{3}", name, number >= 0 ? "+" : string.Empty, number.ToString("0.##", CultureInfo.InvariantCulture), percent ? "%" : string.Empty);
        }
    }
}

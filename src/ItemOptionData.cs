/// <summary>
/// Definition of an item option (GameData.options): the stat it changes and whether its value is
/// a percent.
/// </summary>
public class ItemOptionData
{
    public string id { get; set; }

    /// <summary>
    /// Stat key read by CharacterScript, e.g. "strength", "fireDamage", "pointSkill".
    /// </summary>
    public string stat { get; set; }

    public bool is_percent { get; set; }

    /// <summary>
    /// The skill a "pointSkill" option raises.
    /// </summary>
    public string skill_id { get; set; }

    /// <summary>
    /// Name shown in option lists, e.g. "Sức mạnh".
    /// </summary>
    public string name { get; set; }

    /// <summary>
    /// Power one point of the option is worth.
    /// </summary>
    public double power { get; set; }

    /// <summary>
    /// The name, falling back to the stat key when the data has none.
    /// </summary>
    public string DisplayName
    {
        get { return !string.IsNullOrEmpty(name) ? name : stat; }
    }
}

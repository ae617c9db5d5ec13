using System.Collections.Generic;

/// <summary>
/// Bonus options of an item set (GameData.options_set), in the order they open as more pieces
/// are worn.
/// </summary>
public class SetOptionData
{
    public string id_set { get; set; }

    public List<ItemOption> options { get; set; }
}

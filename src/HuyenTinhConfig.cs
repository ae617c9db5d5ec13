using System.Collections.Generic;

/// <summary>
/// Huyen Tinh config (GameData.huyentinh_config): what opens the menu, the gem and stone ids and
/// the materials of each craft.
/// </summary>
public class HuyenTinhConfig
{
    public int level_require { get; set; }

    /// <summary>
    /// Tower floor the player must have cleared.
    /// </summary>
    public int tower_require { get; set; }

    /// <summary>
    /// Ids of the Huyen Tinh gems.
    /// </summary>
    public List<string> huyentinh { get; set; }

    /// <summary>
    /// Ids of the stones, one list per stone family.
    /// </summary>
    public List<List<string>> stones { get; set; }

    /// <summary>
    /// Material used once per Huyen Tinh equipment made.
    /// </summary>
    public string material_create { get; set; }

    /// <summary>
    /// Material used when socketing, material_option_qtt at a time.
    /// </summary>
    public string material_option { get; set; }

    public int material_option_qtt { get; set; }

    /// <summary>
    /// Gems lost when an upgrade fails.
    /// </summary>
    public int qtt_upgrade_fail { get; set; }
}

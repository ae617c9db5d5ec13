using System.Collections.Generic;

/// <summary>
/// Player settings kept on the server.
/// </summary>
public class UserSetting
{
    public bool setting_show_chat { get; set; }

    /// <summary>
    /// One flag per item quality: sell dropped equipment of that quality automatically.
    /// </summary>
    public List<bool> setting_sell_item { get; set; }
}

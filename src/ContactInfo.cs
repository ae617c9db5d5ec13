/// <summary>
/// Support contacts shown in the settings (GameData.contact).
/// </summary>
public class ContactInfo
{
    public string phone { get; set; }

    public string email { get; set; }

    public string fanpage { get; set; }

    /// <summary>
    /// Whether outside links may be opened.
    /// </summary>
    public bool link_enable { get; set; }
}

/// <summary>
/// Plain data holder for one character's id, name, avatar code, level, health, mana and strength,
/// read by HudCharacterInfo.
/// </summary>
public class HudCharacterScript
{
    public string id { get; set; }
    public string name { get; set; }
    public string code { get; set; }
    public int level { get; set; }
    public int maxHp { get; set; }
    public int currHp { get; set; }
    public int maxMana { get; set; }
    public int currMana { get; set; }
    public int strength { get; set; }
}

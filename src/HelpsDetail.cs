/// <summary>
/// One help text of the game data (GameData.helps), e.g.
/// {"type":"VANTIEU","title":"Vận tiêu","description":"..."}.
/// </summary>
public class HelpsDetail
{
    public enum TypeHelp
    {
        ACHIEVEMENT,
        BOSS_HOANGKIM,
        CLAN,
        CLAN_BOSSBANG,
        CLAN_CONGHIEN,
        CLAN_PHUONGTHO,
        CODE_FRIEND,
        DOIQUA_NHUY,
        EXCHANGE,
        FOLLOWER,
        GROUPON,
        GUESSWORD,
        HOASON,
        LOAN_DAU,
        MECUNGTHAMBAO,
        NAPXUNHANQUA,
        NAPXUTICHLUY,
        NOTICE,
        OANTUTI,
        PARTY,
        PBOX,
        PHONGLANGDO,
        QUEST_MENU,
        RUONGTHANTAI,
        SKILL_MENU,
        TANGLONGCAMDIA,
        THOREN,
        THOREN_THANBI,
        TONGKIM,
        VANTIEU
    }

    /// <summary>
    /// The topic's name (case does not matter) or its number in TypeHelp.
    /// </summary>
    public string type { get; set; }

    public string title { get; set; }

    public string description { get; set; }

    public bool IsType(TypeHelp typeHelp)
    {
        if (string.IsNullOrEmpty(type))
        {
            return false;
        }
        string value = type.Trim();
        int number;
        if (int.TryParse(value, out number))
        {
            return number == (int)typeHelp;
        }
        return string.Equals(value, typeHelp.ToString(), System.StringComparison.OrdinalIgnoreCase);
    }
}

/// <summary>
/// Help texts by topic, for PopupHelper.
/// </summary>
public static class GameHelper
{
    /// <summary>
    /// The description of the first help entry of the topic in the game data; empty when the game
    /// data is not loaded or has no entry for it.
    /// </summary>
    public static string GetDesHelperByType(HelpsDetail.TypeHelp typeHelp)
    {
        if (GameManager.gameData == null || GameManager.gameData.helps == null)
        {
            return string.Empty;
        }
        HelpsDetail help = GameManager.gameData.helps.Find(x => x != null && x.IsType(typeHelp));
        if (help == null || help.description == null)
        {
            return string.Empty;
        }
        return help.description;
    }
}

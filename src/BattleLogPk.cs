/// <summary>
/// A player who attacked the player while away (BattleReport.list_player_pk): who, and who won.
/// </summary>
public class BattleLogPk
{
	public string id;
	public string name;
	/// <summary>
	/// Avatar code of the attacker.
	/// </summary>
	public string code;
	public int level;
	public bool is_win;
	public string map_name;
	/// <summary>
	/// Unix time of the fight, in seconds.
	/// </summary>
	public long time;

	/// <summary>
	/// The player won the fight.
	/// </summary>
	public bool IsWin
	{
		get { return is_win; }
	}

	/// <summary>
	/// Line of the attackers list.
	/// </summary>
	public string StringDetail
	{
		get
		{
			return "[F6931D]" + name + "[-] " + (IsWin ? "tấn công bạn và bị đánh bại" : "tấn công và đánh bại bạn");
		}
	}

	/// <summary>
	/// Line of the fights list, with the map when known.
	/// </summary>
	public string StringDetail2
	{
		get
		{
			string text = (IsWin ? "[00ff00]" + GameText.MENUPU_WIN : "[ff0000]" + GameText.MENUPU_LOOSE) + "[-] - [F6931D]" + name + "[-] Lv." + level;
			if (!string.IsNullOrEmpty(map_name))
			{
				text += " - " + map_name;
			}
			return text;
		}
	}
}

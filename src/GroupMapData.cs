/// <summary>
/// A group of maps (chapter) on the world map; indexGroup and isUnlock are set by the map menu.
/// </summary>
public class GroupMapData
{
	public string id;
	public string code;
	public string group_name;
	public string description;
	/// <summary>
	/// World map page the group is drawn on.
	/// </summary>
	public int page;
	public int indexGroup;
	public bool isUnlock;
}

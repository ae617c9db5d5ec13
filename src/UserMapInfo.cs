/// <summary>
/// The player's place on the world map. map_completed is the index in GameData.maps of the
/// furthest open stage; stages come twelve to a group.
/// </summary>
public class UserMapInfo
{
    public const int MapsPerGroup = 12;

    public string current_map_id { get; set; }

    public int map_completed { get; set; }

    /// <summary>
    /// Id of the group holding the current stage, or null when the stage is unknown.
    /// </summary>
    public string currentGroupMapId
    {
        get
        {
            if (string.IsNullOrEmpty(current_map_id) || GameManager.gameData == null || GameManager.gameData.maps == null)
            {
                return null;
            }
            MapData map = GameManager.gameData.maps.Find(x => x.id.Equals(current_map_id));
            return map != null ? map.parent_id : null;
        }
    }

    /// <summary>
    /// Index of the furthest open group: stage 29 lies in group 2.
    /// </summary>
    public int groupCompleted
    {
        get { return map_completed / MapsPerGroup; }
    }
}

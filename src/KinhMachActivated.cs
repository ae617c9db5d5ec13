/// <summary>
/// How far the player has opened one meridian tree: index_floor is the floor in progress
/// (1-based), index_mach the number of spots opened on it.
/// </summary>
public class KinhMachActivated
{
	public string id_kinh_mach;
	public int index_floor;
	public int index_mach;

	/// <summary>
	/// A tree not started yet is on floor 1 with no spot open.
	/// </summary>
	public KinhMachActivated()
	{
		index_floor = 1;
		index_mach = 0;
	}
}

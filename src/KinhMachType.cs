using System.Collections.Generic;

/// <summary>
/// One meridian (kinh mach) tree of the game data: its floors (pages) of spots and the material
/// that opens a spot.
/// </summary>
public class KinhMachType
{
	public string id;
	public string name;
	public int index;
	public string id_material_require;
	public List<KinhMachPage> kinh_mach;

	/// <summary>
	/// What the opened spots give, one entry per stat: every spot of the floors below floor
	/// (1-based) and the first mach spots of floor itself, with the points of the same stat added
	/// up.
	/// </summary>
	public List<KinhMachSpotData> GetListTotalActive(int floor, int mach)
	{
		List<KinhMachSpotData> list = new List<KinhMachSpotData>();
		if (kinh_mach == null)
		{
			return list;
		}
		for (int i = 0; i < floor && i < kinh_mach.Count; i++)
		{
			List<KinhMachSpotData> spots = kinh_mach[i].collect_mach;
			if (spots == null)
			{
				continue;
			}
			int count = (i < floor - 1) ? spots.Count : mach;
			for (int j = 0; j < count && j < spots.Count; j++)
			{
				KinhMachSpotData spot = spots[j];
				KinhMachSpotData total = list.Find(x => x.stat == spot.stat && x.percent == spot.percent);
				if (total == null)
				{
					total = new KinhMachSpotData
					{
						stat = spot.stat,
						percent = spot.percent,
						index = list.Count
					};
					list.Add(total);
				}
				total.point += spot.point;
			}
		}
		return list;
	}
}

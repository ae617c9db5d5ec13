using System.Collections.Generic;

/// <summary>
/// One floor of a meridian tree; style picks the layout of its spots (0 to 4).
/// </summary>
public class KinhMachPage
{
	public int index;
	public int style;
	public List<KinhMachSpotData> collect_mach;
}

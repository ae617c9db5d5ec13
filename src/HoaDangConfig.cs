/// <summary>
/// Lantern event material settings; max_used and reward_point are taken as given, unchecked.
/// </summary>
public class HoaDangConfig
{
public HoaDangConfig()
{
}

	public int type
	{
		get;
		set;
	}

	public int max_used
	{
		get;
		set;
	}

	public string material
	{
		get;
		set;
	}

	public int reward_point
	{
		get;
		set;
	}

}

/// <summary>
/// Plain data record for one quest; TuongPhungMilestone.GetQuestById matches its id exactly against
/// the requested string.
/// </summary>
public class TuongPhungQuestData
{
public TuongPhungQuestData()
{
}

	public string id
	{
		get;
		set;
	}

	public string type
	{
		get;
		set;
	}

	public int milestone
	{
		get;
		set;
	}

	public string des
	{
		get;
		set;
	}

	public string compare
	{
		get;
		set;
	}

	public string quick_item
	{
		get;
		set;
	}

}

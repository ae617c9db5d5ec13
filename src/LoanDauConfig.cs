/// <summary>
/// One lantern entry; index and code come from server data and nothing here checks them.
/// </summary>
public class LoanDauConfig
{
public LoanDauConfig()
{
}

	public string id
	{
		get;
		set;
	}

	public string code
	{
		get;
		set;
	}

	public int index
	{
		get;
		set;
	}

	public string name
	{
		get;
		set;
	}

	public RewardScript reward
	{
		get;
		set;
	}

}

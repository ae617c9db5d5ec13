/// <summary>
/// Side a clan takes; sent and compared as its name.
/// </summary>
public enum ClanType
{
	CHINHPHAI,
	TAPHAI
}

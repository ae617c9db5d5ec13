/// <summary>
/// State of the Tong Kim main screen: waiting for a session, or a session open to join.
/// </summary>
public enum TKStatusMain
{
	Waiting,
	Ready
}

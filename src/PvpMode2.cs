/// <summary>
/// Answer of a fight that the client simulates itself: both players' whole accounts.
/// </summary>
public class PvpMode2
{
	public OtherUserInfo whoami;
	public OtherUserInfo opponent;
}

/// <summary>
/// Error of a boss-fight websocket message.
/// </summary>
public enum WsBossErrorCode
{
	Unknown,
	WaitingTime,
	MissingCoin,
	PlayerNotReady
}

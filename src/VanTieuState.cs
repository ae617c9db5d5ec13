/// <summary>
/// Escort state of the Van Tieu log, parsed from the server's status text.
/// </summary>
public enum VanTieuState
{
	NOT_STARTED,
	STARTED,
	SLEEP
}

/// <summary>
/// A pending notice shown at login: what it is about and how many are waiting.
/// </summary>
public class NotifyJoinGame
{
    public string action { get; set; }

    public int total { get; set; }
}

/// <summary>
/// Answer holding the whole account of another player.
/// </summary>
public class OtherUserInfo
{
    public UserScript userScript { get; set; }
}

/// <summary>
/// One notice, as parsed from the server's JSON message list.
/// </summary>
public class CongCaoResult
{
	public string message_type { get; set; }

	public string title { get; set; }

	public string content { get; set; }

	public string link { get; set; }

	public string thumb_url { get; set; }
}

/// <summary>
/// One game server of the list that the login gives (ordered by Common.CompareServerInfoByLastLoginTimeDe).
/// </summary>
public class ServerInfo
{
    /// <summary>
    /// A letter and the server's number, for example "s1".
    /// </summary>
    public string server_code;
    public string server_name;
    /// <summary>
    /// When this account last played on the server (epoch ms); 0 if never.
    /// </summary>
    public long lastLoginTime;

    public string GetFullServerName
    {
        get
        {
            if (string.IsNullOrEmpty(server_code))
                return server_name ?? string.Empty;
            if (string.IsNullOrEmpty(server_name))
                return server_code.ToUpper();
            return server_code.ToUpper() + " - " + server_name;
        }
    }
}

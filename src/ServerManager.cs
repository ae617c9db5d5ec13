using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The session with the game server: its address, the token and account that the game login
/// gives, the chosen server, and the build's store and payment settings.
/// </summary>
public class ServerManager : MonoBehaviour
{
    #region ENUM

    /// <summary>
    /// The build flavour; it also names the cached data files ("item_Gosu.db").
    /// </summary>
    public enum ServerGame
    {
        Gosu,
        GooglePlay,
        AppleStore
    }

    public enum VLPaymentMarket
    {
        GOSU,
        GOOGLE,
        APPLE
    }

    public enum VendorPayment
    {
        GOSUSDK,
        GOSUCARD,
        APPOTA
    }

    /// <summary>
    /// Sent as client_type with the start-up request.
    /// </summary>
    public enum ClientType
    {
        ANDROID,
        IOS
    }

    #endregion

    /// <summary>
    /// The environment variable that holds the game server's address.
    /// </summary>
    public const string ServerUrlSetting = "GAME_SERVER_URL";
    public const string DefaultServerUrl = "http://127.0.0.1:5080";

    public static ServerManager staticScript;

    #region SESSION
    /// <summary>
    /// Game token from the login; RequestTool sends it as the "token" header and sockets put it in
    /// their path. Empty while signed out.
    /// </summary>
    public static string token = string.Empty;
    public static string username = string.Empty;
    public static string operatingSystem = string.Empty;
    public static int memorySize;
    public static string ClientVersion = "1.0.0";
    public static ServerInfo currentServer;
    public static List<ServerInfo> listServer = new List<ServerInfo>();
    /// <summary>
    /// The publisher account that signed in; null until then (Gosu payments need it).
    /// </summary>
    public static BackProfile GosuProfile;
    #endregion

    public ServerGame serverGame = ServerGame.Gosu;
    public VLPaymentMarket paymentMarket = VLPaymentMarket.GOSU;
    public VendorPayment vendor = VendorPayment.GOSUSDK;
    public ClientType currentClient = ClientType.ANDROID;

    /// <summary>
    /// Base address of the game server, without a trailing slash. Read each time, so a change of
    /// the setting before a request is seen by it.
    /// </summary>
    public static string GameServerUrl
    {
        get
        {
            string url = Environment.GetEnvironmentVariable(ServerUrlSetting);
            if (string.IsNullOrEmpty(url))
                url = DefaultServerUrl;
            return url.Trim().TrimEnd('/');
        }
    }

    void Awake()
    {
        staticScript = this;
    }

    /// <summary>
    /// Keeps the login's server list, most recently played first, and enters the first one.
    /// </summary>
    public static void SetServerList(List<ServerInfo> servers)
    {
        listServer = servers != null ? servers : new List<ServerInfo>();
        listServer.RemoveAll(x => x == null || string.IsNullOrEmpty(x.server_code));
        listServer.Sort(Common.CompareServerInfoByLastLoginTimeDe);
        currentServer = listServer.Count > 0 ? listServer[0] : null;
    }

    /// <summary>
    /// Asks first; LogoutImmidiately does the rest.
    /// </summary>
    public void Logout()
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage("Bạn có chắc chắn muốn đăng xuất?", LogoutImmidiately, null);
    }

    /// <summary>
    /// Ends the session and the publisher sign-in (the saved profile too), and goes back to the
    /// sign-in form; the next login loads the player again.
    /// </summary>
    public void LogoutImmidiately()
    {
        token = string.Empty;
        username = string.Empty;
        currentServer = null;
        listServer = new List<ServerInfo>();
        GosuProfile = null;
        GameManager.playerUser = null;
        GameManager.currentUser = null;
        if (SdkControls.It != null)
        {
            SdkControls.It.logoOut();
        }
        if (LoginManager.staticScript != null)
        {
            LoginManager.staticScript.BackToLogin();
        }
    }
}

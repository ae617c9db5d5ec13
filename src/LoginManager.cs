using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start screen: the loading bars of the start-up checks (driven by GameManager), the login
/// panel, and entering the game once the publisher sign-in is done: game login, player data, then
/// the home scene.
/// </summary>
public class LoginManager : MonoBehaviour
{
    /// <summary>
    /// The answer of the game login.
    /// </summary>
    public class GameLoginData
    {
        public string token;
        public string username;
        public List<ServerInfo> servers;
    }

    const string NoServerMessage = "Hiện chưa có máy chủ nào mở, vui lòng quay lại sau!";

    public static LoginManager staticScript;

    /// <summary>
    /// Bar of the start-up checks; a UISlider with a child "Label".
    /// </summary>
    public GameObject LoadingBar;
    /// <summary>
    /// Bar of the static data download; a UISlider with a child "Label".
    /// </summary>
    public GameObject DataLoadingBar;
    /// <summary>
    /// Background of the sign-in forms, shown once the start-up checks are done.
    /// </summary>
    public GameObject LoginPanel;

    /// <summary>
    /// The root objects of the home scene, closed until a player is loaded.
    /// </summary>
    static readonly List<GameObject> homeScene = new List<GameObject>();
    bool homeOpened;

    void Awake()
    {
        staticScript = this;
        // One handler for every instance, so a login is handled once.
        SdkControls.onLoginComplete -= OnSdkLoginComplete;
        SdkControls.onLoginComplete += OnSdkLoginComplete;

        SetActive(LoadingBar, true);
        SetActive(DataLoadingBar, false);
        SetActive(LoginPanel, false);
    }

    #region LOADING BARS

    public void UpdateLoadingBar(float progress, string message)
    {
        LoadingBar.GetComponent<UISlider>().value = progress;
        LoadingBar.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0} {1}%", message, Mathf.RoundToInt(progress * 100));
    }

    public void UpdateDataLoadingBar(float progress)
    {
        DataLoadingBar.GetComponent<UISlider>().value = progress;
        DataLoadingBar.transform.Find("Label").GetComponent<UILabel>().text = Mathf.RoundToInt(progress * 100) + "%";
    }

    #endregion

    #region GAME LOGIN

    static void OnSdkLoginComplete(BackProfile profile)
    {
        if (staticScript != null)
        {
            staticScript.LoginGameServer(profile);
        }
    }

    /// <summary>
    /// Swaps the publisher's access token for the game token and the server list.
    /// </summary>
    public void LoginGameServer(BackProfile profile)
    {
        ServerManager.GosuProfile = profile;
        string accessToken = !string.IsNullOrEmpty(profile.accecstoken) ? profile.accecstoken : com.gosu.gosuSDK.GosuSDK.accecstoken;
        JSONObject json = new JSONObject();
        json.AddField("access_token", accessToken ?? string.Empty);
        json.AddField("username", profile.username ?? string.Empty);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlLogin, json.ToString(), OnGameLoginSuccess, OnGameLoginFailure));
    }

    void OnGameLoginSuccess(string result)
    {
        GameLoginData data = MzConverter.JsonToObject<GameLoginData>(result);
        ServerManager.token = data.token;
        ServerManager.username = data.username;
        ServerManager.SetServerList(data.servers);
        if (ServerManager.currentServer == null)
        {
            ServerManager.token = string.Empty;
            SystemManager.staticScript.DialogMessage.ShowMessage(NoServerMessage);
            SdkControls.It.login();
            return;
        }
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPlayerInfo, OnPlayerInfoSuccess, OnPlayerInfoFailure));
    }

    /// <summary>
    /// The sign-in is offered again after the message.
    /// </summary>
    void OnGameLoginFailure(RequestResult result)
    {
        RequestManager.ShowErrorMessage(result);
        SdkControls.It.login();
    }

    void OnPlayerInfoSuccess(string result)
    {
        UserScript user = MzConverter.JsonToObject<UserScript>(result);
        user.MarkEquippedItem();
        GameManager.playerUser = user;
        GameManager.currentUser = user;
        OpenHomeScene();
    }

    void OnPlayerInfoFailure(RequestResult result)
    {
        ServerManager.token = string.Empty;
        RequestManager.ShowErrorMessage(result);
        SdkControls.It.login();
    }

    #endregion

    #region HOME SCENE

    /// <summary>
    /// Opens the home scene for the loaded player. HomeMenuController closes the loading screen
    /// when its set-up is done.
    /// </summary>
    public void OpenHomeScene()
    {
        SetActive(LoginPanel, false);
        SetActive(LoadingBar, false);
        SetActive(DataLoadingBar, false);
        SystemManager.staticScript.LoadingScreenWithBackground.SetActive(true);
        CollectHomeScene();
        SetHomeSceneActive(true);
        if (homeOpened)
        {
            // Start runs once per object: a second entry redoes it, as a reload of the scene would.
            for (int i = 0; i < homeScene.Count; i++)
            {
                homeScene[i].SendMessage("Start");
            }
            // The battle loads its main character and starts fighting once (BattleManager.FirstLoadMain):
            // a second entry does so for the new player, and the home scene's set-up waits for that load.
            BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().LoadInfoCard(GameManager.playerUser.mainChar, GameManager.playerUser.player.id);
            BattleManager.StaticScript.ShowNextBattle();
        }
        homeOpened = true;
    }

    /// <summary>
    /// Closes the home scene and shows the sign-in again (after a logout).
    /// </summary>
    public void BackToLogin()
    {
        SetHomeSceneActive(false);
        if (homeOpened)
        {
            // The chat's socket closes with the home scene: the restart's close handler empties the
            // channels, and opens no socket without a token, so the next entry starts the chat anew.
            HudController.staticScript.GetComponent<ChatManager>().RestartConnection();
        }
        BattleManager.isLoadSuccess = false;
        SetActive(LoadingBar, false);
        SetActive(LoginPanel, true);
        if (SdkControls.It != null)
        {
            SdkControls.It.login();
        }
    }

    static void SetActive(GameObject target, bool active)
    {
        if (target != null)
            target.SetActive(active);
    }

    static void CollectHomeScene()
    {
        // The home scene's objects wait inactive until the player is loaded; the chat reads the
        // player and the server when it starts.
        AddHomeObjects(Resources.FindObjectsOfTypeAll<HudController>());
        AddHomeObjects(Resources.FindObjectsOfTypeAll<BattleManager>());
        AddHomeObjects(Resources.FindObjectsOfTypeAll<HomeMenuController>());
        AddHomeObjects(Resources.FindObjectsOfTypeAll<ChatManager>());
    }

    static void AddHomeObjects(Component[] components)
    {
        for (int i = 0; i < components.Length; i++)
        {
            if (!homeScene.Contains(components[i].gameObject))
                homeScene.Add(components[i].gameObject);
        }
    }

    static void SetHomeSceneActive(bool active)
    {
        homeScene.RemoveAll(x => x == null);
        for (int i = 0; i < homeScene.Count; i++)
        {
            homeScene[i].SetActive(active);
        }
    }

    #endregion
}

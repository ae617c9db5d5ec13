/*
 * Drives the data sync that runs before login. Start applies device-based settings, then, when
 * RunInit is set, posts device info to the init endpoint, whose reply lists versions and URLs for
 * static data, check-in data, battle data and asset bundles. These are handled as a chain, each
 * step starting the next from its callback: static-data entries one at a time, then game data,
 * check-in, battle data and assets. Each piece is reused from local cache when its stored version
 * is current and downloaded otherwise. Every stage sets one of five flags and calls CheckingDone,
 * which opens login once all are set.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.Globalization;
using System;
using System.Threading;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Text;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// When false, Start applies settings but never begins the sync, so no stage runs and the login
    /// panel is not opened from here.
    /// </summary>
    public bool RunInit = false;
    public GameObject LoginManager;

    //Client data
    public static GameData gameData;
    public static string AssassinMapId;
    public static string AssassinId;

    public static ItemCheckInData itemCheckInData;

    //version data
    public Dictionary<string, string> listStaticVersion;
    /// <summary>
    /// Index of the static-data entry being processed; it advances by one per entry, whether that
    /// entry was loaded from cache or downloaded.
    /// </summary>
    int progressStaticData = 0;
    bool onUpdate = false;
    /// <summary>
    /// Accumulated static data: the first entry becomes the root, later entries are merged into it,
    /// and the merged text feeds LoadGameData.
    /// </summary>
    JSONObject jsonStaticData;
    /// <summary>
    /// Cache file name from config type and server, e.g. config "items" on server S gives
    /// "items_S.db".
    /// </summary>
    const string dataFileFormat = "{0}_{1}.db";

    /// <summary>
    /// One flag per stage; progressUpdate counts how many are set.
    /// </summary>
    bool CheckingGameVersionDone = false;
    bool CheckingGameDataDone = false;
    bool CheckingCheckInDataDone = false;
    bool CheckingBattleDataDone = false;
    bool CheckingAssetDataDone = false;

    const string strGameData = "GameData";
    const string strAssetData = "AssetData";
    const string strAssetDataClient = "AssetDataClient";
    const string strAppData = "AppData";
    const string strCheckIn = "CheckIn";
    const string strBattleData = "BattleData";

    public const string strTurnOffEffect = "TurnOffEffect";
    public const string strIgnoreLoadChar = "IgnoreLoadChar";

    public static UserScript playerUser;
    static UserScript _currentUser;
    /// <summary>
    /// Falls back to playerUser whenever no other user is assigned or it was set to null, so reads
    /// see null only if playerUser is null too.
    /// </summary>
    public static UserScript currentUser
    {
        get
        {
            if (_currentUser == null) _currentUser = playerUser;
            return _currentUser;
        }
        set
        {
            _currentUser = value;
        }
    }
    public static UserScript partnerUser;
    public static UserScript partyUser;
    public static CheckingVersionData checkingVerSiondata;

    public static bool JoinLocalChat = false;
    public static bool JoinPublicChat = false;

    public AssetBundleManager assetBundleManager
    {
        get
        {
            return GetComponent<AssetBundleManager>();
        }
    }

    void Start()
    {
        Application.targetFrameRate = 30;
        SystemManager.staticScript.BlockNGUIClick.SetActive(false);
        // -1 is the never-sleep value, keeping the screen awake.
        Screen.sleepTimeout = -1;
        ServerManager.operatingSystem = SystemInfo.operatingSystem;
        ServerManager.memorySize = SystemInfo.systemMemorySize;
        // A stored choice wins; otherwise effects are turned off only for a known memory size
        // under 520 MB (0 counts as unknown and leaves them on), and that default is saved so
        // later launches read it back.
        if (PlayerPrefs.HasKey(strTurnOffEffect))
        {
            GameSetting.turnOffEffect = PlayerPrefs.GetInt(strTurnOffEffect) == 1;
        }
        else
        {
            GameSetting.turnOffEffect = ServerManager.memorySize > 0 && ServerManager.memorySize < 520;
            PlayerPrefs.SetInt(strTurnOffEffect, ServerManager.memorySize > 0 && ServerManager.memorySize < 520 ? 1 : 0);
        }

        if (PlayerPrefs.HasKey(strIgnoreLoadChar))
        {
            GameSetting.ignoreLoadChar = PlayerPrefs.GetInt(strIgnoreLoadChar) == 1;
        }
        else
        {
            GameSetting.ignoreLoadChar = ServerManager.memorySize > 0 && ServerManager.memorySize < 520;
            PlayerPrefs.SetInt(strIgnoreLoadChar, ServerManager.memorySize > 0 && ServerManager.memorySize < 520 ? 1 : 0);
        }

        // Fixes this thread's culture to en-US, so numbers such as prices format and parse with a
        // dot as the decimal separator.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
        if (RunInit)
            InitGame();
    }

    void InitGame()
    {
        GetInitData();
    }

    void GetInitData()
    {
        // isFirst is true only on the launch that first writes the key; the key is saved before
        // the request, so even a failed request marks later launches as not first.
        bool isFirst = true;
        if (PlayerPrefs.HasKey("isFirst"))
            isFirst = false;
        else
        {
            PlayerPrefs.SetString("isFirst", "false");
        }

        string device = SystemInfo.deviceModel;
        JSONObject json = new JSONObject();

        json.AddField("client_version", ServerManager.ClientVersion);
        json.AddField("device_os", ServerManager.operatingSystem);
        json.AddField("device", device);
        json.AddField("isFirst", isFirst);
        json.AddField("client_type", ServerManager.staticScript.currentClient.ToString());
        string strJson = json.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlInitData, strJson, InitDataSucceed));

    }

    void InitDataSucceed(string result)
    {

        // The reply supplies per-type versions and URLs; the asset URL and version are handed to
        // AssetBundleDownloader before any stage runs.
        checkingVerSiondata = MzConverter.JsonToObject<CheckingVersionData>(result);
        AssetBundleDownloader.baseAssetBundleUrl = checkingVerSiondata.asset.url;
        AssetBundleDownloader.version = checkingVerSiondata.asset.version;

        CheckGameDataVersion();
        // The flag is set after the chain starts, and this CheckingDone runs last; if every later
        // stage completed without waiting, this call is the one that reaches full progress.
        CheckingGameVersionDone = true;
        CheckingDone();
    }

    void InitDataFail(string result)
    {
    }

    string strStaticVer
    {
        // The version table key is per server, so switching server never reuses another server's
        // cached versions.
        get { return "staticData_" + ServerManager.staticScript.serverGame; }
    }


    void LoadStaticData()
    {
        this.LoginManager.GetComponent<LoginManager>().DataLoadingBar.SetActive(true);
        this.LoginManager.GetComponent<LoginManager>().UpdateDataLoadingBar(0);
        if (PlayerPrefs.HasKey(strStaticVer))
        {
            DebugManager.staticScript.DebugLog(string.Format("VersionStaticData {0}: {1}", strStaticVer, PlayerPrefs.GetString(strStaticVer)));
            string sv = PlayerPrefs.GetString(strStaticVer);
            // The stored table maps each config type to the version of its cached file.
            listStaticVersion = MzConverter.JsonToObject<Dictionary<string, string>>(sv);
        }
        else
        {
            listStaticVersion = new Dictionary<string, string>();
        }
        CheckVersionSingleStaticData(0);
    }

    void CheckVersionSingleStaticData(int i)
    {
        string config_type = checkingVerSiondata.static_data[i].config_type;
        string gameVersion = "0.0.0";
        // An entry is taken from cache only if its type has a stored version that is up to date
        // and its file reads back non-empty; a missing version, stale version or empty file each
        // lead to a download.
        if (listStaticVersion.TryGetValue(config_type, out gameVersion))
        {
            if (MzUtilities.VersionIsUpToDate(listStaticVersion[config_type], checkingVerSiondata.static_data[i].version))
            {
                string result = MzUtilities.LoadDataFile(string.Format(dataFileFormat, config_type, ServerManager.staticScript.serverGame.ToString()));
                if (!string.IsNullOrEmpty(result))
                {
                    MergeStaticData(result);
                    progressStaticData++;
                    CheckNextSingleStaticData();
                }
                else
                {
                    UpdateSingleStaticData(checkingVerSiondata.static_data[i].url, config_type);
                }
            }
            else
            {
                UpdateSingleStaticData(checkingVerSiondata.static_data[i].url, config_type);
            }
        }
        else
        {
            UpdateSingleStaticData(checkingVerSiondata.static_data[i].url, config_type);
        }

    }

    void UpdateSingleStaticData(string url, string config)
    {
        onUpdate = true;

        StartCoroutine(RequestManager.staticScript.RequestGet(url,
                                                   (string result) => { UpdateSingleStaticDataSuccess(result, config); }));
    }

    void UpdateSingleStaticDataSuccess(string result, string config)
    {
        // The entry is read by progressStaticData rather than the config argument; since entries
        // are handled one at a time, it is the entry whose download just finished.
        string config_type = checkingVerSiondata.static_data[progressStaticData].config_type;
        MzUtilities.SaveDataFile(result, string.Format(dataFileFormat, config_type, ServerManager.staticScript.serverGame.ToString()));
        if (listStaticVersion.ContainsKey(config_type))
        {
            listStaticVersion[config_type] = checkingVerSiondata.static_data[progressStaticData].version;
        }
        else
        {
            listStaticVersion.Add(config_type, checkingVerSiondata.static_data[progressStaticData].version);
        }
        // The whole version table is rewritten after each download, so completed entries stay
        // recorded if the run stops partway through the list.
        PlayerPrefs.SetString(strStaticVer, MzConverter.ToJson(listStaticVersion));
        int remain = checkingVerSiondata.static_data.Count - progressStaticData;

        MergeStaticData(result);
        onUpdate = false;
        progressStaticData++;
        CheckNextSingleStaticData();

    }

    void CheckNextSingleStaticData()
    {
        // Fraction of entries handled, e.g. 3 of 4 gives 0.75 on the data bar.
        float progress = (float)progressStaticData / (float)checkingVerSiondata.static_data.Count;

        this.LoginManager.GetComponent<LoginManager>().UpdateDataLoadingBar(progress);
        // Moves through the entries by callbacks until all are handled, then hides the data bar
        // and hands the merged JSON to LoadGameData.
        if (progressStaticData < checkingVerSiondata.static_data.Count)
        {
            CheckVersionSingleStaticData(progressStaticData);
        }
        else
        {
            this.LoginManager.GetComponent<LoginManager>().DataLoadingBar.SetActive(false);
            LoadGameData(jsonStaticData.ToString());
            DebugManager.staticScript.DebugLog("Complete Static Data: " + jsonStaticData.ToString());
        }
    }

    void MergeStaticData(string result)
    {
        if (jsonStaticData == null)
        {
            jsonStaticData = new JSONObject(result, -2, false, false);
        }
        else
        {
            JSONObject json = new JSONObject(result, -2, false, false);
            jsonStaticData.Merge(json);
        }
    }

    void CheckGameDataVersion()
    {
        LoadStaticData();
    }

    void CheckDailyCheckInVersion()
    {
        if (PlayerPrefs.HasKey(strCheckIn))
        {
            // The cached check-in text is reused only if the server does not mark it mandatory,
            // the debug hard-update switch is off and its version is current; a missing version
            // field counts as 0.0.0.
            JSONObject jsonCur = new JSONObject(PlayerPrefs.GetString(strCheckIn), -2, false, false);
            if (!checkingVerSiondata.checkin.mandatory && !DebugManager.staticScript.HardUpdateData)
            {
                string curVersion = !jsonCur.HasField("version") ? "0.0.0" : jsonCur.GetField("version").str;
                if (MzUtilities.VersionIsUpToDate(curVersion, checkingVerSiondata.checkin.version))
                {
                    LoadCheckInData(PlayerPrefs.GetString(strCheckIn));
                }
                else
                {
                    StartCoroutine(RequestManager.staticScript.RequestGet(checkingVerSiondata.checkin.url, UpdateCheckInSucceed));
                }
            }
            else
            {
                StartCoroutine(RequestManager.staticScript.RequestGet(checkingVerSiondata.checkin.url, UpdateCheckInSucceed));
            }
        }
        else
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(checkingVerSiondata.checkin.url, UpdateCheckInSucceed));
        }
    }
    void CheckDataBattleVersion()
    {
        // The debug override replaces battle data with a local copy and skips the version check
        // entirely.
        if (DebugManager.staticScript.DebugLocalDataBattle && DebugManager.staticScript.LocalDataBattle != null)
        {
            LoadBattleData(DebugManager.staticScript.LocalDataBattle.ToString());
            return;
        }
        if (PlayerPrefs.HasKey(strBattleData))
        {
            // Same reuse rule as the check-in stage: not mandatory, no hard update, and a stored
            // version at least as new as the server's.
            JSONObject jsonCur = new JSONObject(PlayerPrefs.GetString(strBattleData), -2, false, false);
            if (!checkingVerSiondata.data_battle.mandatory && !DebugManager.staticScript.HardUpdateData)
            {
                string curVersion = !jsonCur.HasField("version") ? "0.0.0" : jsonCur.GetField("version").str;
                if (MzUtilities.VersionIsUpToDate(curVersion, checkingVerSiondata.data_battle.version))
                {
                    LoadBattleData(PlayerPrefs.GetString(strBattleData));
                }
                else
                {
                    StartCoroutine(RequestManager.staticScript.RequestGet(checkingVerSiondata.data_battle.url, UpdateBattleDataSucceed));
                }
            }
            else
            {
                StartCoroutine(RequestManager.staticScript.RequestGet(checkingVerSiondata.data_battle.url, UpdateBattleDataSucceed));
            }
        }
        else
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(checkingVerSiondata.data_battle.url, UpdateBattleDataSucceed));
        }
    }

    void GetSettingAppleSuccess(string result)
    {
        Debug.Log(result);
        JSONObject json = new JSONObject(result, -2, false, false);
        // Only a giftcode field changes anything; without it enableGiftCode keeps its current
        // value.
        if (json.HasField("giftcode"))
        {
            GameSetting.enableGiftCode = json.GetField("giftcode").b;
        }
    }
    void CheckAssetVersion()
    {
        // Apple Store builds also fetch public settings; nothing here waits on that request, and
        // the asset stage goes on regardless.
        if (ServerManager.staticScript.serverGame == ServerManager.ServerGame.AppleStore)
        {
            StartCoroutine(RequestManager.staticScript.MakeARequestNonDecode(BestHTTP.HTTPMethods.Get, GameAPI.UrlPublicSettingApple, string.Empty, GetSettingAppleSuccess));
        }
        string assetDataClient = PlayerPrefs.HasKey(strAssetDataClient)
                                     ? PlayerPrefs.GetString(strAssetDataClient)
                                     : string.Empty;
        // Bundles are refreshed whenever the client version recorded with them is older than the
        // running client; with no record the empty string is compared.
        if (!MzUtilities.VersionIsUpToDate(assetDataClient, ServerManager.ClientVersion))
        {
            DebugManager.staticScript.DebugLog("Need update asset bundle: _assetDataClient");
            UpdateAssetBundle();
        }
        else if (PlayerPrefs.HasKey(strAssetData))
        {

            if (!MzUtilities.VersionIsUpToDate(
                PlayerPrefs.GetString(strAssetData), checkingVerSiondata.asset.version))
            {
                // A newer server asset version clears the HTTP cache before the download decision
                // below.
                BestHTTP.Caching.HTTPCacheService.BeginClear();
            }
            // Assets count as done only when current and not mandatory; the mandatory flag forces
            // a download even for a current version.
            if (MzUtilities.VersionIsUpToDate(PlayerPrefs.GetString(strAssetData), checkingVerSiondata.asset.version) && !checkingVerSiondata.asset.mandatory)
            {
                CheckingAssetDataDone = true;
                CheckingDone();
            }
            else
            {
                UpdateAssetBundle();
            }
        }
        else
        {
            UpdateAssetBundle();
        }
    }
    void LoadGameData(string result)
    {
        // Lets LitJson read JSON integers into long fields of GameData.
        LitJson.JsonMapper.RegisterImporter<int, long>((value) => value);

        gameData = MzConverter.JsonToObject<GameData>(result);

        gameData.InitGameDataAfterLoad();

        CheckingGameDataDone = true;
        CheckingDone();

        // Game data is marked done before the check-in stage starts, keeping the fixed order game
        // data, check-in, battle data, assets.
        CheckDailyCheckInVersion();
    }

    void UpdateCheckInSucceed(string result)
    {
        PlayerPrefs.SetString(strCheckIn, result);
        LoadCheckInData(result);
    }

    void LoadCheckInData(string result)
    {
        itemCheckInData = MzConverter.JsonToObject<ItemCheckInData>(result);
        CheckingCheckInDataDone = true;
        CheckingDone();
        CheckDataBattleVersion();
    }
    void UpdateBattleDataSucceed(string result)
    {
        MzUtilities.SaveDataFile(result, string.Format(dataFileFormat, strBattleData, ServerManager.staticScript.serverGame.ToString()));
        // CheckDataBattleVersion looks for the cached copy in PlayerPrefs.
        PlayerPrefs.SetString(strBattleData, result);
        LoadBattleData(result);
    }

    void LoadBattleData(string result)
    {
        // Raw text is kept alongside the parsed form; the payload is a wrapper whose data field
        // holds Base64-encoded JSON for AllInfoOfBattle.
        gameData.strBattleEffectData = result;
        var data = MzConverter.JsonToObject<RequestResult>(result);
        string strData = MzUtilities.Base64Decode(data.data);
        gameData.dataBattleForClient = MzConverter.JsonToObject<AllInfoOfBattle>(strData);
        ResetProductInApp();
        CheckingBattleDataDone = true;
        CheckingDone();
        CheckAssetVersion();
    }

    void ResetProductInApp()
    {
        // Runs only for the Google market with a non-empty Android product list; otherwise the
        // existing product settings stay as they are.
        if (ServerManager.staticScript.paymentMarket == ServerManager.VLPaymentMarket.GOOGLE && !MzUtilities.IsNullOrEmpty(gameData.inapp_products_android))
        {
            List<UM_InAppProduct> products = new List<UM_InAppProduct>();
            for (int i = 0; i < gameData.inapp_products_android.Count; i++)
            {
                InAppData ia = gameData.inapp_products_android[i];
                // Price is written with two decimals, e.g. 0.99 becomes "0.99" and 5 becomes
                // "5.00", with the dot coming from the culture set in Start.
                products.Add(new UM_InAppProduct()
                {
                    id = ia.name,
                    IsConsumable = ia.consumable,
                    AndroidId = ia.product_id,
                    _price = ia.price.ToString("0.00")
                });
            }
            UltimateMobileSettings.Instance.InAppProducts = products;
        }

    }

    void UpdateAssetBundle()
    {
        this.LoginManager.GetComponent<LoginManager>().UpdateLoadingBar(0, GameText.MES_DATAUPDATING);
        // UpdateAssetBundleDone is passed as the completion callback, so the asset flag is set
        // only from there.
        StartCoroutine(AssetBundleManager.staticScript.CheckingInitDownloadAssetBundle(UpdateAssetBundleDone));
    }

    void UpdateAssetBundleDone()
    {
        // Recording both versions lets the next launch skip the download when neither the assets
        // nor the client changed.
        PlayerPrefs.SetString(strAssetData, checkingVerSiondata.asset.version);
        PlayerPrefs.SetString(strAssetDataClient, ServerManager.ClientVersion);
        CheckingAssetDataDone = true;
        CheckingDone();
    }
    /// <summary>
    /// Each completed stage adds 0.2; three flags give 0.6, and five of five yields exactly 1,
    /// which CheckingDone tests.
    /// </summary>
    float progressUpdate
    {
        get
        {
            float progress = 0;
            if (CheckingGameVersionDone)
                progress += 1;
            if (CheckingGameDataDone)
                progress += 1;
            if (CheckingCheckInDataDone)
                progress += 1;
            if (CheckingBattleDataDone)
                progress += 1;
            if (CheckingAssetDataDone)
                progress += 1;
            return progress / 5;
        }
    }

    /// <summary>
    /// Called after every stage; at full progress it unblocks clicks, swaps the loading bar for the
    /// login panel and starts the SDK login.
    /// </summary>
    void CheckingDone()
    {
        this.LoginManager.GetComponent<LoginManager>().UpdateLoadingBar(progressUpdate, GameText.MES_DATACHECKING);
        if (progressUpdate == 1)
        {
            SystemManager.staticScript.BlockNGUIClick.SetActive(false);
            this.LoginManager.GetComponent<LoginManager>().LoginPanel.SetActive(true);
            this.LoginManager.GetComponent<LoginManager>().LoadingBar.SetActive(false);
            SdkControls.It.login();
        }
    }


}

/// <summary>
/// Shared tunables and display constants; the static fields stay writable at runtime, and
/// GameManager sets turnOffEffect, ignoreLoadChar and enableGiftCode during startup.
/// </summary>
public class GameSetting
{
    public static int[] unlockSkill = {10, 20, 30, 40};
    public static int unlockSkill_120 = 120;
    public static int MaxNumberChatMessageShow = 50;

    public static Color colorDirection = Color.red;
    public static Color colorPointMove = Color.cyan;
    public static Color colorPointTele = Color.blue;

    public static bool turnOffEffect = false;
    public static bool ignoreLoadChar = false;
    public static bool enableGiftCode = true;

    public const int MaxMessageChatCharacter = 69;
    public const int MaxReconnectCount = 5;
    public const int TimePerReconnect = 5;
    public static float time1s = 1f;
    public const int UnlockFollowerInvidual = 15;
    public const int MaxNumberFollower = 3;

    public const int MaxSkillLevel = 20;
    public const int StatPerLevel = 15;
    public const int SkillPerLevel = 1;
    public const int GAMERULE_CLANFOUNDINGLEVEL = 20;

    public const int ItemMaxLevelEnhance = 10;
    public const int ItemMaxLevelAdvanceEnhance = 20;
    public const int AdvanceEnhanceDurex = 1;

    public const int TayTuyDonPerLevel = 5;
    public const int ThoaiCotDonPerLevel = 1;

    public const int MaxCostRefreshShop = 100;

    public const int WorldMapPageCount = 2;

    public const float timeReloadBattle = 4;

    public static string[] ListClanWarBossId = new string[]
    {
        "58462e212a451f5efb73246d",
        "58462e262a451f5efb73246e",
        "58462e2d2a451f5efb73246f"
    };
    public static string[] ListClanWarMapName = new string[]
    {
        "map_bc01",
        "map_bc02",
        "map_bc03"
    };

    public const int TkcUpgradeBook = 3;
    public const int TkcMaxUsed = 300;

    public const string LockIconPath = "Prefabs/LockIcon";
    /// <summary>
    /// Color32 channels run 0 to 255; alpha 150 is about 59% opacity and 100 about 39%.
    /// </summary>
    public static Color32 BkBackColorNguDoc = new Color32(0, 100, 0, 150);
    public static Color32 BkForeColorNguDoc = new Color32(0, 255, 0, 100);

    public static Color32 BkBackColorDuongMon = new Color32(0, 100, 0, 150);
    public static Color32 BkForeColorDuongMon = new Color32(0, 255, 0, 100);

    public static Color32 BkBackColorNgaMy = new Color32(0, 100, 255, 200);
    public static Color32 BkForeColorNgaMy = new Color32(0, 255, 255, 100);

    public static Color32 BkBackColorThieuLam = new Color32(255,127,0, 100);
    public static Color32 BkForeColorThieuLam = new Color32(255,255, 0, 50);

    public static Color32 BkBackColorCaiBang = new Color32(255, 0, 0, 200);
    public static Color32 BkForeColorCaiBang = new Color32(255, 127, 0, 100);

    public static Color32 BkBackColorThienNhan = new Color32(255, 0, 0, 200);
    public static Color32 BkForeColorThienNhan = new Color32(255, 127, 0, 100);

    public static Color32 BkBackColorVoDang = new Color32(150, 150, 150, 100);
    public static Color32 BkForeColorVoDang = new Color32(255, 255, 255, 50);

    public static Color32 BkBackColorThuyYen = new Color32(0,100,255, 200);
    public static Color32 BkForeColorThuyYen = new Color32(0, 255, 255, 100);

    public static Color32 BkBackColorThienVuong = new Color32(255, 127, 0, 200);
    public static Color32 BkForeColorThienVuong = new Color32(255, 255, 0, 100);

    /// <summary>
    /// Both formats take a name in {0}; the second drops the Resources folder and the extension, as
    /// Resources.Load paths do.
    /// </summary>
    public const string BkEffectDataPath = "Resources/SpritePolygonData/{0}.txt";
    public const string BkEffectResourcesDataPath = "SpritePolygonData/{0}";

    public const string BKEffectPath = "Prefabs/BkEffect";
    public const int BkEffectRate = 30;
    public const float BkEffectRateDistance = 0.1f;

}

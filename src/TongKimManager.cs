/*
 * Coordinates the whole mode: SttView picks which sub-screen shows, and SttBattle decides whether
 * opening the menu shows those screens or the in-battle popup. Joining posts the chosen group and
 * side. The response, or a log from the main menu for a session already open, goes to
 * OnTkSelectSuccess. That method stores the session id, marks the battle as fighting, records
 * Config_id, shows the info popup, closes the menu and starts the battle scene with that side's
 * mob list.
 */
using System.Collections.Generic;
using UnityEngine;

public class TongKimManager : MzMenuController
{
    public TongKimMainMenu MainMenu;

    public TongKimJoinMenu JoinMenu;
    StatusView _sttView = StatusView.Main;
    public StatusBattle SttBattle;
    public enum StatusBattle
    {
        Normal,
        Fighting
    }
    public enum StatusView
    {
        Main,
        JoinGroup,
        EndGame,
        Ranking,
        Shop,
    }

    public static TongKimManager staticScript;
    [HideInInspector]
    public string Config_id = string.Empty;

    /// <summary>
    /// Side picked on the join screen, 1 for tong and 0 for kim; -1 means none was picked in this
    /// run, so the side comes from the log.
    /// </summary>
    int _groupJoin = -1;

    public StatusView SttView
    {
        get
        {
            return _sttView;
        }
        set
        {
            _sttView = value;
            // Main, Ranking and Shop keep the main screen up, and enabling it refetches the
            // session data each time.
            bool checkMain = value == StatusView.Main || value == StatusView.Ranking || value == StatusView.Shop;
            if (checkMain)
            {
                MainMenu.EnableMenu();
            }
            else
            {
                MainMenu.DisableMenu();
            }
            // The join screen is always hidden first; the JoinGroup case shows it again.
            DisableAllMenu();
            switch (value)
            {
                case StatusView.Main:
                    {
                        MainMenu.SttMain = SttMain;
                    }
                    break;
                case StatusView.JoinGroup:
                    {
                        JoinMenu.EnableMenu();
                    }
                    break;
                case StatusView.EndGame:
                    {
                        break;
                    }
                case StatusView.Ranking:
                    {
                        // Ranking is stored as Main, so a later close treats the view as the main
                        // screen.
                        _sttView = StatusView.Main;
                        break;
                    }
                case StatusView.Shop:
                    {
                        HomeMenuController.staticScript.OpenShopSubMenu(ShopMenu.TongKim);
                        break;
                    }
            }
        }
    }
    public TKStatusMain _sttMain = TKStatusMain.Waiting;
    public TKStatusMain SttMain
    {
        get
        {
            return _sttMain;
        }
        set
        {
            _sttMain = value;
        }
    }
    void Awake()
    {
        staticScript = this;
    }

    public override void EnableMenu(int subMenu = 0)
    {
        // While fighting, opening the menu expands the battle info panel and closes the menu
        // instead.
        if (SttBattle == StatusBattle.Normal)
        {
            base.EnableMenu(0);
            EnableMenu(StatusView.Main);
        }
        else
        {
            PopupMenuController.staticScript.PopupTkInfoBattle.ShowPopup(true);
            OnBtnCloseClick();
        }

    }

    public void EnableMenu(StatusView menu)
    {
        if (gameObject.activeSelf == false)
        {
            gameObject.SetActive(true);
        }
        SttView = menu;
    }

    public void ShowPopupRank()
    {
        PopupMenuController.staticScript.PopupRanking.ShowPopupTongKim();
    }

    void DisableAllMenu()
    {
        JoinMenu.DisableMenu();
    }

    public void MainJoinGroup()
    {
        SttView = StatusView.JoinGroup;
    }

    public void JoinGroupToBattle(int group)
    {
        _groupJoin = group;
        JSONObject request = new JSONObject();
        request.AddField("tongkim_id", TongKimMainMenu.staticScript.InfoGroupSelect.id);
        request.AddField("side", group);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlSelectTongKim, request.ToString(), new RequestResponseSuccess(OnTkSelectSuccess), new RequestResponseFailure(OnTkSelectFail)));
    }

    public void OnTkSelectSuccess(string result)
    {
        InfoTkLogDetail log = MzConverter.JsonToObject<InfoTkLogDetail>(result);
        // A fresh log keeps just the session id and a side taken from _groupJoin; with no config
        // id, its ConfigId falls back to Config_id.
        InfoTkLogDetail infoLog = new InfoTkLogDetail();
        infoLog.tongkim_session_id = log.tongkim_session_id;
        infoLog.side = _groupJoin != 1 ? "KIM" : "TONG";
        OnTkSelectSuccess(infoLog);
    }

    public void OnTkSelectSuccess(InfoTkLogDetail infoLog)
    {
        StartBattleWithSessionId(infoLog.tongkim_session_id);
        // Set before OnBtnCloseClick below so the close goes straight to the home menu.
        SttBattle = StatusBattle.Fighting;
        if (!string.IsNullOrEmpty(infoLog.tongkim_config_id))
        {
            TongKimMainMenu.staticScript.SetIndexGroupById(infoLog.tongkim_config_id);
        }
        // Config_id must be set before ShowPopup, since the popup reads the battlefield name
        // through ConfigId, which can fall back to this value.
        Config_id = TongKimMainMenu.staticScript.InfoGroupSelect.id;
        PopupMenuController.staticScript.PopupTkInfoBattle.ShowPopup(infoLog);
        OnBtnCloseClick();
        BattleTongKimController.StatusP stt = BattleTongKimController.StatusP.Kim;
        if (_groupJoin != -1)
        {
            stt = _groupJoin == 1 ? BattleTongKimController.StatusP.Tong : BattleTongKimController.StatusP.Kim;
        }
        else
        {
            stt = infoLog.side.ToLower().Equals("tong") ? BattleTongKimController.StatusP.Tong : BattleTongKimController.StatusP.Kim;
        }
        // Mob ids for the log's side, compared without case; an empty or missing list falls back
        // to the shared mob_ids.
        List<string> listIdMobs = infoLog.side.ToLower().Equals("tong") ? TongKimMainMenu.staticScript.InfoGroupSelect.mob_ids_tong : TongKimMainMenu.staticScript.InfoGroupSelect.mob_ids_kim;
        if (listIdMobs == null || listIdMobs.Count == 0)
        {
            listIdMobs = TongKimMainMenu.staticScript.InfoGroupSelect.mob_ids;
        }
        BattleTongKimController.StaticScript.ShowBattleTongKim(listIdMobs, stt);
    }

    void OnTkSelectFail(RequestResult result)
    {

    }


    void OnRequestGetRankSuccess(string result)
    {
        List<LastFighting> listFight = MzConverter.JsonToObject<List<LastFighting>>(result);
        PopupMenuController.staticScript.PopupTopDamage.ShowPopup(listFight, string.Empty, string.Empty);
    }

    void OnRequestGetRankFail(string result)
    {
    }

    public void OnBtnCloseClick()
    {
        // Sub-screens step back to Main; from Main, or during a battle, the whole menu closes.
        if (SttView != StatusView.Main && SttBattle != StatusBattle.Fighting)
        {
            SttView = StatusView.Main;
        }
        else
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
        }
    }
    public static string SessionId = string.Empty;
    public void StartBattleWithSessionId(string sessionId)
    {
        TongKimManager.SessionId = sessionId;
    }
    public void OnStopTongKim()
    {
        // Returns to Normal so the next EnableMenu shows the main screens again.
        SttBattle = StatusBattle.Normal;
        gameObject.SetActive(false);
        PopupMenuController.staticScript.PopupTongKim.OnBtnCloseClick();
    }

    public void OnClickBtnHelper()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.TONGKIM));
    }

}

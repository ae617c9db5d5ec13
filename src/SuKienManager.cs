/*
 * Runs the events menu: it fetches the active event list, shows only the buttons of live events,
 * and switches between the panels behind those buttons. Buttons are tied to EventMenu values by
 * the part of their name after the first '.', through GetBtnByEnum and OnGroupButtonClick. Panels
 * are tied to EventMenu values through GetObjectByMenu. EnableMenu stores the wanted menu in
 * MenuNew and requests the list. The success callback hides every button except CongCao, restores
 * those whose event has maintain set, and falls back to CongCao if the wanted button stays hidden.
 * It then switches to that menu and turns on its toggle. CurrentMenu persists between openings, so
 * opening with subMenu 0 or 1 returns to the last menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SuKienManager : MzMenuController
{
    /// <summary>
    /// Assigned in Awake; holds the instance that woke last.
    /// </summary>
    public static SuKienManager StaticScript;

    #region enum menu
    /// <summary>
    /// Member order matters: EnableMenu(int) casts values above 1 straight to this enum, so 2 is
    /// TANGLONGCOC and 4 is LUCKY_ROTATION. Inserting a member shifts those numbers.
    /// </summary>
    public enum EventMenu
    {
        None,
        CongCao,//cong bo
        TANGLONGCOC,//eventactive, const
        NapXuNhanQua,//getnapmocqua
        LUCKY_ROTATION,//chiec non ky dieu
        RUONGTHANTAI,
        NapTichLuy,//const
        PBOX,//eventactive, const
        EXCHANGE,//multi
        MuaChung,
        MatDo,
        TieuXuNhanQua,//getmocqua
        TrungThu, //eventactive
        GoldenPig,//eventactive
        TrongCay,//eventactive
        DOIQUA_NHUY,//eventactive
        TIEUPHI_LIENSERVER, //getmocqua
        TRUNGTHU_2018
    }
    #endregion
    #region Object
    //Grid
    public Transform GridBtn, Hidden;
    //Hiển thị Loading
    public GameObject Loading;
    //MenuManager
    public GameObject CongCaoMenu, TangLongCocMenu, NapTichLuyMenu, ChiecNonKyDieuMenu, RuongThanTaiMenu, NapXuNhanQuaMenu, TieuXuNhanQuaMenu, BachBaoRuongMenu, MultiEventMenu, MuaChungMenu, MatDoMenu, TrungThuMenu, GoldenPigMenu, TrongCayMenu,DoiquaNhuY, TieuphiLienServer, Trungthu2018;


    #endregion
    #region Bien

    //Menu New
    private SuKienManager.EventMenu MenuNew;

    //Danh sách các menu
    public GetSuKienResult _sukienResult = new GetSuKienResult();
    /// <summary>
    /// Filled once by ListButton; holds every event button, whether it currently sits under GridBtn
    /// or Hidden.
    /// </summary>
    List<Transform> _listButton = new List<Transform>();
    /// <summary>
    /// Replaced by the server list on each successful fetch; the visibility check and the start and
    /// end time lookups read it.
    /// </summary>
    List<EventActiveScript> listEventActive = new List<EventActiveScript>();

    //Current Menu
    private SuKienManager.EventMenu CurrentMenu = SuKienManager.EventMenu.CongCao;

    //OldDepth
    private int depthChange;
    /// <summary>
    /// When true, DisableMenu subtracts depthChange from every panel once and then clears the flag.
    /// </summary>
    private bool isChangeDepth = false;

    /// <summary>
    /// Off-screen spot with x at -5000; DisableMenu moves the menu here instead of deactivating it,
    /// and EnableMenu puts it back at zero.
    /// </summary>
    Vector3 originalPosition;
    #endregion
    #region Prop

    /// <summary>
    /// Danh sách các button
    /// </summary>
    List<Transform> ListButton
    {
        get
        {
            // Built lazily on first use and never rebuilt, so buttons added to GridBtn later are
            // not picked up. Children are read from last to first, which keeps indexes valid while
            // non-CongCao buttons move under Hidden, and leaves _listButton in reverse child
            // order.
            if (_listButton.Count == 0)
            {
                for (int i = GridBtn.childCount - 1; i >= 0; i--)
                {
                    Transform chil = GridBtn.GetChild(i);
                    if (!chil.name.Contains(GetBtnByEnum(EventMenu.CongCao)))
                    {
                        chil.parent = Hidden;
                    }
                    _listButton.Add(chil);
                }
            }
            return _listButton;
        }
    }

    /// <summary>
    /// Lấy Object Game hiện tại
    /// </summary>
    GameObject GetCurrentMenu { get { return GetObjectByMenu(CurrentMenu); } }

    #endregion
    #region Func

    /// <summary>
    /// Lấy Object Game từ Menu
    /// </summary>
    GameObject GetObjectByMenu(SuKienManager.EventMenu _event)
    {
        // Returns null for None and for any value without a panel; SwitchMenu then only disables
        // the current panel.
        GameObject _curMenu = null;
        switch (_event)
        {
            case SuKienManager.EventMenu.TANGLONGCOC:
                _curMenu = TangLongCocMenu;
                break;
            case SuKienManager.EventMenu.NapXuNhanQua:
                _curMenu = NapXuNhanQuaMenu;
                break;
            case SuKienManager.EventMenu.LUCKY_ROTATION:
                _curMenu = ChiecNonKyDieuMenu;
                break;
            case SuKienManager.EventMenu.RUONGTHANTAI:
                _curMenu = RuongThanTaiMenu;
                break;
            case SuKienManager.EventMenu.CongCao:
                _curMenu = CongCaoMenu;
                break;
            case SuKienManager.EventMenu.NapTichLuy:
                _curMenu = NapTichLuyMenu;
                break;
            case SuKienManager.EventMenu.PBOX:
                _curMenu = BachBaoRuongMenu;
                break;
            case SuKienManager.EventMenu.EXCHANGE:
                _curMenu = MultiEventMenu;
                break;
            case SuKienManager.EventMenu.MuaChung:
                _curMenu = MuaChungMenu;
                break;
            case SuKienManager.EventMenu.MatDo:
                _curMenu = MatDoMenu;
                break;
            case SuKienManager.EventMenu.TieuXuNhanQua:
                _curMenu = TieuXuNhanQuaMenu;
                break;
            case SuKienManager.EventMenu.TrungThu:
                _curMenu = TrungThuMenu;
                break;
            case SuKienManager.EventMenu.GoldenPig:
                _curMenu = GoldenPigMenu;
                break;
            case SuKienManager.EventMenu.TrongCay:
                _curMenu = TrongCayMenu;
                break;
            case SuKienManager.EventMenu.DOIQUA_NHUY:
                _curMenu = DoiquaNhuY;
                break;
            case SuKienManager.EventMenu.TIEUPHI_LIENSERVER:
                _curMenu = TieuphiLienServer;
                break;
            case SuKienManager.EventMenu.TRUNGTHU_2018:
                _curMenu = Trungthu2018;
                break;
        }
        return _curMenu;
    }

    /// <summary>
    /// Chuyển đổi Menu
    /// </summary>
    void SwitchMenu(SuKienManager.EventMenu _newMenu)
    {
        GameObject subMenu = GetObjectByMenu(_newMenu);
        if (subMenu != null)
        {
            // A panel with needEnable is enabled on every switch. If it is already the current
            // panel, it is enabled, disabled and enabled again. Other panels return early when
            // already active, so clicking the open tab again does nothing.
            if (subMenu.GetComponent<MzMenuController>().needEnable)
            {
                subMenu.GetComponent<MzMenuController>().EnableMenu(0);
            }
            else
            {
                if (subMenu.activeSelf) return;
            }
        }

        // The old panel must be disabled before CurrentMenu changes, because GetCurrentMenu reads
        // CurrentMenu.
        if (GetCurrentMenu != null)
        {
            GetCurrentMenu.GetComponent<MzMenuController>().DisableMenu();
        }

        //Chuyen doi Menu
        CurrentMenu = _newMenu;

        //Khoi tao Menu Moi
        if (GetCurrentMenu != null)
        {
            GetCurrentMenu.GetComponent<MzMenuController>().EnableMenu(0);
        }
    }

    /// <summary>
    /// Click vào lựa chọn Menu
    /// </summary>
    public void OnGroupButtonClick(GameObject game)
    {
        SuKienManager.EventMenu newMenu = SuKienManager.EventMenu.None;
        // Button names must contain a '.', and only the segment after the first one is used:
        // "X.BtnMatDo" gives MatDo. An unknown segment leaves None, which disables the current
        // panel without showing another.
        string[] arg = game.name.Split('.');
        string arg2 = arg[1];

        switch (arg2)
        {
            case "BtnTangLongCoc":
                newMenu = SuKienManager.EventMenu.TANGLONGCOC;
                break;
            case "BtnNapTichLuy":
                newMenu = SuKienManager.EventMenu.NapTichLuy;
                break;
            case "BtnChiecNonKyDieu":
                newMenu = SuKienManager.EventMenu.LUCKY_ROTATION;
                break;
            case "BtnRuongThanTai":
                newMenu = SuKienManager.EventMenu.RUONGTHANTAI;
                break;
            case "BtnNapXuNhanQua":
                newMenu = SuKienManager.EventMenu.NapXuNhanQua;
                break;
            case "BtnCongCao":
                newMenu = SuKienManager.EventMenu.CongCao;
                break;
            case "BtnBachBaoRuong":
                newMenu = SuKienManager.EventMenu.PBOX;
                break;
            case "BtnMultiEvent":
                newMenu = SuKienManager.EventMenu.EXCHANGE;
                break;
            case "BtnMuaChung":
                newMenu = SuKienManager.EventMenu.MuaChung;
                break;
            case "BtnMatDo":
                newMenu = SuKienManager.EventMenu.MatDo;
                break;
            case "BtnTieuXuNhanQua":
                newMenu = SuKienManager.EventMenu.TieuXuNhanQua;
                break;
            case "BtnTrungThu":
                newMenu = SuKienManager.EventMenu.TrungThu;
                break;
            case "BtnSanHeo":
                newMenu = SuKienManager.EventMenu.GoldenPig;
                break;
            case "BtnTrongCay":
                newMenu = SuKienManager.EventMenu.TrongCay;
                break;
            case "BtnDoiquaNhuY":
                newMenu = SuKienManager.EventMenu.DOIQUA_NHUY;
                break;
            case "BtnTieuphiLienServer":
                newMenu = SuKienManager.EventMenu.TIEUPHI_LIENSERVER;
                break;
            case "BtnTrungthu2018":
                newMenu = SuKienManager.EventMenu.TRUNGTHU_2018;
                break;
        }
        SwitchMenu(newMenu);

    }

    /// <summary>
    /// Lấy Button từ Enum
    /// </summary>
    string GetBtnByEnum(SuKienManager.EventMenu menu)
    {
        // Must stay in step with OnGroupButtonClick's table, since buttons are matched by these
        // names in both directions.
        string button = string.Empty;

        switch (menu)
        {
            case SuKienManager.EventMenu.TANGLONGCOC:
                button = "BtnTangLongCoc";
                break;
            case SuKienManager.EventMenu.NapXuNhanQua:
                button = "BtnNapXuNhanQua";
                break;
            case SuKienManager.EventMenu.LUCKY_ROTATION:
                button = "BtnChiecNonKyDieu";
                break;
            case SuKienManager.EventMenu.RUONGTHANTAI:
                button = "BtnRuongThanTai";
                break;

            case SuKienManager.EventMenu.NapTichLuy:
                button = "BtnNapTichLuy";
                break;
            case SuKienManager.EventMenu.CongCao:
                button = "BtnCongCao";
                break;
            case SuKienManager.EventMenu.PBOX:
                button = "BtnBachBaoRuong";
                break;
            case SuKienManager.EventMenu.EXCHANGE:
                button = "BtnMultiEvent";
                break;
            case SuKienManager.EventMenu.MuaChung:
                button = "BtnMuaChung";
                break;
            case SuKienManager.EventMenu.MatDo:
                button = "BtnMatDo";
                break;
            case SuKienManager.EventMenu.TieuXuNhanQua:
                button = "BtnTieuXuNhanQua";
                break;
            case SuKienManager.EventMenu.TrungThu:
                button = "BtnTrungThu";
                break;
            case SuKienManager.EventMenu.GoldenPig:
                button = "BtnSanHeo";
                break;
            case SuKienManager.EventMenu.TrongCay:
                button = "BtnTrongCay";
                break;
            case SuKienManager.EventMenu.DOIQUA_NHUY:
                button = "BtnDoiquaNhuY";
                break;
            case SuKienManager.EventMenu.TIEUPHI_LIENSERVER:
                button = "BtnTieuphiLienServer";
                break;
            case SuKienManager.EventMenu.TRUNGTHU_2018:
                button = "BtnTrungthu2018";
                break;
        }
        return button;
    }

    #endregion
    #region OpenMenu

    public override void EnableMenu(int subMenu = 0)
    {
        // 0 and 1 reopen whatever CurrentMenu holds; larger values are cast, so 5 opens
        // RUONGTHANTAI.
        if (subMenu <= 1)
        {
            EnableMenu(CurrentMenu);
        }
        else
        {
            EnableMenu((SuKienManager.EventMenu)subMenu);
        }
    }

    public void EnableMenu(SuKienManager.EventMenu menu)
    {
        // While a tutorial runs, the menu is closed instead of opened and no request is sent.
        if (TutorialManager.staticScript.onRunning)
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
            return;
        }

        gameObject.SetActive(true);
        Loading.SetActive(false);
        MenuNew = menu;

        //Vị trí
        transform.localPosition = Vector3.zero;
        // Only the position and loading state change before the request; all button layout and
        // menu switching waits for the callback, and a failed request changes nothing further.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetListEvent, OnRequestGetListEventSuccess, OnRequestGetListEventFail));
    }

    /// <summary>
    /// Callback Request Get List Event Success
    /// </summary>
    void OnRequestGetListEventSuccess(string result)
    {
        // Turned on for the processing below and off again at the end of this method.
        SystemManager.staticScript.LoadingScreen.SetActive(true);
        _sukienResult = MzConverter.JsonToObject<GetSuKienResult>(result);
        // Replaces the previous list; CheckEnableEvent and both time lookups read it.
        listEventActive = _sukienResult.list_event;

        CheckEnableEvent();

        string tempBtn = GetBtnByEnum(MenuNew);
        // Finds the wanted button by the text after its first '.', ignoring case. If that button
        // sits under Hidden, its event is not live and CongCao is used instead; if no name
        // matches, MenuNew is kept.
        for (int i = 0; i < ListButton.Count; i++)
        {
            if (ListButton[i].name.Substring(ListButton[i].name.IndexOf('.') + 1).Equals(tempBtn, StringComparison.OrdinalIgnoreCase))
            {
                if (ListButton[i].parent == Hidden)
                    MenuNew = SuKienManager.EventMenu.CongCao;
                break;
            }
        }
        SwitchMenu(MenuNew);
        // Uses Contains matching, unlike the exact loop above; the first button in ListButton
        // order whose name contains the target gets its toggle set.
        ListButton.Find(x => x.name.Contains(GetBtnByEnum(MenuNew))).GetComponent<UIToggle>().value = true;
        SystemManager.staticScript.LoadingScreen.SetActive(false);

    }

    /// <summary>
    /// Kiem tra tat ca cac event active co hien thi khong
    /// </summary>
    void CheckEnableEvent()
    {
        // Starts from a clean state: every button except CongCao goes to Hidden, so events missing
        // from the new list stay hidden.
        for (int i = 0; i < ListButton.Count; i++)
        {
            if (!ListButton[i].name.Contains(GetBtnByEnum(EventMenu.CongCao)))
            {
                ListButton[i].parent = Hidden;
            }
        }

        // For each entry of a known type, the first button whose name contains that type's button
        // name goes to GridBtn if maintain is true and to Hidden if it is false. When two entries
        // share a type, the later one decides.
        for (int i = 0; i < listEventActive.Count; i++)
        {
            if (listEventActive[i].GetTypeMenu != EventMenu.None)
            {
                foreach (Transform button in ListButton)
                {
                    if (button.name.Contains(GetBtnByEnum(listEventActive[i].GetTypeMenu)))
                    {
                        bool IsActive = listEventActive[i].maintain;

                        if (IsActive)
                        {
                            DateTime timestEnd1 = listEventActive[i].TimeEnd;
                            button.SetParent(GridBtn);

                            // GameText.timeFormat receives hour, minute, day and month, in that
                            // order.
                            button.Find("LblTimeEnd").GetComponent<UILabel>().text = string.Format(GameText.timeFormat, timestEnd1.Hour, timestEnd1.Minute, timestEnd1.Day, timestEnd1.Month);
                            if (listEventActive[i].GetTypeMenu == EventMenu.TrungThu)
                            {
                                string Icon = string.Empty;
                                // One icon name serves both the button sprite, with a thumb_left_
                                // prefix, and the TrungThu panel; any other thumb gets the default
                                // icon.
                                switch (listEventActive[i].GetThumb)
                                {
                                    case EventActiveScript.TrungTruThumb.MID_AUTUMN:
                                        Icon = "trungthu";
                                        break;
                                    case EventActiveScript.TrungTruThumb.NOEL:
                                        Icon = "giangsinhanlanh";
                                        break;
                                    case EventActiveScript.TrungTruThumb.TET:
                                        Icon = "mungtetnguyendan";
                                        break;
                                    default:
                                        Icon = "tichluydoiqua";
                                        break;
                                }

                                AtlasManager.LoadSprite(button.Find("Icon").gameObject, string.Format("thumb_left_{0}", Icon));
                                TrungThuMenu.GetComponent<EventTrungThuController>().LoadEventThumb(Icon);
                            }
                        }
                        else
                        {
                            button.SetParent(Hidden);
                        }
                        break;
                    }
                }
            }
        }

        // After reparenting, the grid is repositioned so visible buttons close up, and the scroll
        // view is reset to its start.
        GridBtn.GetComponent<UIGrid>().Reposition();
        GridBtn.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    /// <summary>
    /// Callback Request Get List Event Fail
    /// </summary>
    void OnRequestGetListEventFail(RequestResult result)
    {

    }
    #endregion

    #region MonoBehaviour Functions
    // Use this for initialization
    void Awake()
    {
        StaticScript = this;
        // Hidden spot that DisableMenu moves the menu to.
        originalPosition = new Vector3(-5000, 0, 0);
        needEnable = true;

    }


    #endregion
    #region Custom Functions

    /// <summary>
    /// Đóng Menu
    /// </summary>
    public void DisableMenu()
    {
        // Undoes a depth shift once: AddDepthpanel with the negated amount adds it to every
        // UIPanel below, so a shift of 10 brings a panel back from 15 to 5.
        if (isChangeDepth)
        {
            isChangeDepth = false;
            AddDepthpanel(-depthChange);
        }

        // The menu is hidden by moving it off-screen, so the object stays active.
        transform.localPosition = originalPosition;
        HomeMenuController.staticScript.OnClickCloseMenu();
    }

    public DateTime GetTimeEndEvent(EventMenu eventMenu)
    {
        // Searches the latest fetched list for the first entry that maps to this menu; if none
        // does, a fixed sentinel DateTime is returned instead of throwing.
        EventActiveScript _event = listEventActive.Find(x => x.GetTypeMenu == eventMenu);
        if (_event != null)
        {
            return _event.TimeEnd;
        }

        return new DateTime(1970, 1, 1);
    }

    public DateTime GetTimeStartEvent(EventMenu eventMenu)
    {
        // Same lookup as GetTimeEndEvent, returning the start instead.
        EventActiveScript _event = listEventActive.Find(x => x.GetTypeMenu == eventMenu);
        if (_event != null)
        {
            return _event.TimeStart;
        }

        return new DateTime(1970, 1, 1);
    }

    //Thay doi depth
    void AddDepthpanel(int depth)
    {
        //plus depth
        this.depthChange = depth;
        // Stored in the field because UpdateDepth reads it on every recursive call.
        UpdateDepth(this.transform);
    }

    //call recursive Change
    void UpdateDepth(Transform tranChil)
    {
        // Visits this transform and all its descendants depth-first, adding the same amount to
        // each UIPanel found.
        if (tranChil.GetComponent<UIPanel>() != null)
        {
            tranChil.GetComponent<UIPanel>().depth += depthChange;
        }

        foreach (Transform item in tranChil)
        {
            UpdateDepth(item);
        }
    }
    #endregion
}

/*
 * Shows a multi-tab leaderboard popup. Each Show method picks a submenu and a starting tab,
 * ShowPopupCore builds the tab row once, and LoadRankingData relabels the tabs for that submenu
 * before fetching data. RequestLeaderBoard picks a URL for the submenu and routes the reply
 * through IfLatest to that submenu's handler. The handler turns the response into
 * RankingDetailScript rows with 1-based ranks and hands them to the InfiniteScroll. currentIndex
 * is shared by all of these: it is the toggled tab, the index into the config lists, and the
 * choice between the two lists in PvpServer and HoaDang replies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class PopupRankingController : MzPopupController
{
    /// <summary>
    /// Submenus that choose the tab layout, endpoint and reply handler; values after TongKim follow
    /// on from 3, so PvpServer is 4, SongDau 5 and HoaDang 6.
    /// </summary>
    public enum RankingSubmenu
    {
        All,
        TongKim = 3,
        PvpServer,
        SongDau,
        HoaDang,
    }

    /// <summary>
    /// Submenu chosen by the last Show call; LoadRankingData, RequestLeaderBoard and the handlers
    /// branch on it.
    /// </summary>
    RankingSubmenu currentMenu;
    public GameObject RankTabPrefab,GridTab,RankingScroll;
    /// <summary>
    /// Tabs made once by InitListRanking; each is named by its position so OnClickRankingTab can
    /// read the index back from the name.
    /// </summary>
    List<GameObject> listRankTabObject = new List<GameObject>();
    /// <summary>
    /// Rows last handed to the scroll; each handler replaces this list and fills rank, unit and
    /// isShowPoint.
    /// </summary>
    List<RankingDetailScript> listRankingDetail;
    /// <summary>
    /// Last HoaDang reply, kept so that switching between its two tabs re-renders without a new
    /// request.
    /// </summary>
    HoaDangRankingResponse hoaDangRanking;
    /// <summary>
    /// Selected tab, also used as the index into configRanking or configTongKimRanking; ShowPopup
    /// sets it from its argument and the other Show methods reset it to 0.
    /// </summary>
    int currentIndex;
    /// <summary>
    /// Set after the first InitListRanking so tabs are instantiated only once per component.
    /// </summary>
    bool isInit;
    /// <summary>
    /// Raised for each leaderboard request; a response is applied only if no newer request began.
    /// </summary>
    int requestVersion;
    /// <summary>
    /// True once a HoaDang reply has been rendered since the popup was last shown; ShowPopupCore
    /// clears it so each opening fetches fresh data.
    /// </summary>
    bool loaded;

    /// <summary>
    /// Tab configs for the TongKim submenu, supplied through LoadTongKimConfig; each url is matched
    /// against TongKimRanking.id in the reply.
    /// </summary>
    List<ApiRanking> configTongKimRanking = new List<ApiRanking>();
    
    
    public bool isShowPoint
    {
        get
        {
            if(configRanking != null) return configRanking[currentIndex].display;
            return false;
        }
    }

    
    public string rankingUnit
    {
        get
        {
            if(configRanking != null) return configRanking[currentIndex].unit;
            return string.Empty;
        }
    }
    
    
    /// <summary>
    /// Sorts the shared config list in place by index on every read, so tab i and configRanking[i]
    /// name the same entry whatever order the list arrived in. Example: entries with indexes 2, 0,
    /// 1 come back ordered 0, 1, 2.
    /// </summary>
    public List<ApiRanking> configRanking
    {
        get
        {
            System.Comparison<ApiRanking> cmp = CompareRanking;
            GameManager.playerUser.configRanking.Sort(cmp);
            return GameManager.playerUser.configRanking;
        }
    }

    private int CompareRanking(ApiRanking a1, ApiRanking a2)
    {
        return a1.index.CompareTo(a2.index);
    }

    /// <summary>
    /// Reads the count straight from the shared list, without the sort the configRanking getter
    /// does.
    /// </summary>
    public int numberLeaderBoard
    {
        get
        {
            return GameManager.playerUser.configRanking.Count;
        }
    }

    /// <summary>
    /// Keeps the caller's list reference, so later changes the caller makes to that list show up
    /// here.
    /// </summary>
    public void LoadTongKimConfig(List<ApiRanking> listTkApi)
    {
        this.configTongKimRanking = listTkApi;
    }
    
    /// <summary>
    /// Opens the general ranking with tab subMenu selected; the value must be a valid tab index,
    /// because LoadRankingData toggles listRankTabObject[currentIndex].
    /// </summary>
    public void ShowPopup(int subMenu = 0)
    {
        OnShowPopup();
        currentIndex = subMenu;
        ShowPopupCore(RankingSubmenu.All);
    }

    public void ShowPopupTongKim()
    {
        OnShowPopup();
        currentIndex = 0;
        ShowPopupCore(RankingSubmenu.TongKim);
    }
    
    public void ShowPopupPvpServer()
    {
        OnShowPopup();
        currentIndex = 0;
        ShowPopupCore(RankingSubmenu.PvpServer);
    }
    
    public void ShowPopupSongDau()
    {
        OnShowPopup();
        currentIndex = 0;
        ShowPopupCore(RankingSubmenu.SongDau);
    }
    
    public void ShowRankingHoaDang()
    {
        OnShowPopup();
        currentIndex = 0;
        ShowPopupCore(RankingSubmenu.HoaDang);
    }
    
    void ShowPopupCore(RankingSubmenu menu)
    {
        // Cleared first so a HoaDang opening never reuses a reply from an earlier showing.
        loaded = false;
        currentMenu = menu;
        this.gameObject.SetActive(true);
        if(!isInit)
        {
            InitListRanking();
            isInit = true;
        }
        LoadRankingData();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Creates max(5, configRanking.Count) hidden tabs under GridTab. Example: 3 configs give 5
    /// tabs, 7 configs give 7. Tabs are never added later, so a longer config list, TongKim's
    /// included, only gets tabs for its first entries.
    /// </summary>
    public void InitListRanking()
    {
        int size = 5;
        if(configRanking.Count > size)
        {
            size = configRanking.Count;
        }
        for(int i = 0; i < size; i++)
        {
            GameObject obj = (GameObject) Instantiate(RankTabPrefab);
            // Scale and position are reset after parenting so the tab starts at unit size at the
            // grid origin before UIGrid.Reposition lays it out.
            obj.transform.parent = GridTab.transform;
            obj.name = i.ToString();
            obj.transform.localScale = new Vector3(1, 1, 1);
            obj.transform.localPosition = new Vector3(0, 0, 0);
            obj.SetActive(false);
            listRankTabObject.Add(obj);
        }
        GridTab.GetComponent<UIGrid>().Reposition();
    }


    /// <summary>
    /// Shows and labels only the tabs the current submenu uses, then toggles the selected one on.
    /// </summary>
    void LoadRankingData()
    {
        if(currentMenu == RankingSubmenu.PvpServer)
        {
            // PvpServer has exactly two tabs: index 0 is the current ranking and index 1 last
            // week's, matching the players/top_last_week choice in GetPvpSvRankingSuccess.
            for(int i = 0; i < listRankTabObject.Count; i++)
            {
                listRankTabObject[i].SetActive(i < 2);
            }
            listRankTabObject[0].transform.Find("Label").GetComponent<UILabel>().text =  GameText.MENUPU_RANK_NOW;
            listRankTabObject[1].transform.Find("Label").GetComponent<UILabel>().text = GameText.MENUPU_RANK_LASTWEEK;
        }
        else if(currentMenu == RankingSubmenu.SongDau)
        {
            // SongDau shows one unsplit list, so every tab is hidden.
            for (int i = 0; i < listRankTabObject.Count; i++)
            {
                listRankTabObject[i].SetActive(false);
            }
        }
        else if (currentMenu == RankingSubmenu.TongKim)
        {
            for (int i = 0; i < listRankTabObject.Count; i++)
            {
                if (i < configTongKimRanking.Count)
                {
                    listRankTabObject[i].SetActive(true);
                    listRankTabObject[i].transform.Find("Label").GetComponent<UILabel>().text = configTongKimRanking[i].title;
                }
                else
                {
                    listRankTabObject[i].SetActive(false);
                }
            }
        }
        else if (currentMenu == RankingSubmenu.HoaDang)
        {
            // HoaDang tab 0 maps to tops and tab 1 to tops_all_server in LoadRankingHoaDang.
            for (int i = 0; i < listRankTabObject.Count; i++)
            {
                if (i < 2)
                {
                    listRankTabObject[i].SetActive(true);
                    listRankTabObject[i].transform.Find("Label").GetComponent<UILabel>().text =  (i == 0)? "Server" : "Liên Server";
                }
                else
                {
                    listRankTabObject[i].SetActive(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < listRankTabObject.Count; i++)
            {
                if (i < configRanking.Count)
                {
                    listRankTabObject[i].SetActive(true);
                    listRankTabObject[i].transform.Find("Label").GetComponent<UILabel>().text = configRanking[i].title;
                }
                else
                {
                    listRankTabObject[i].SetActive(false);
                }
            }
        }
        // Runs for every submenu, so currentIndex must be below listRankTabObject.Count.
        listRankTabObject[currentIndex].GetComponent<UIToggle>().Set(true);
        
        // A HoaDang reply already holds both lists, so after the first load a tab switch only
        // re-picks the list; every other case goes to the server each time.
        if (currentMenu == RankingSubmenu.HoaDang && loaded)
        {
            LoadRankingHoaDang();
        }
        else
        {
            StartCoroutine(RequestLeaderBoard());
        }
    }

    IEnumerator RequestLeaderBoard()
    {
        // Example: opening tab 0 sets the version to 1 and a quick click on tab 1 sets it to 2; if
        // tab 0's reply arrives last, IfLatest sees 1 != 2 and drops it, so the scroll keeps tab
        // 1's rows.
        int version = ++requestVersion;
        // Empties the scroll at once so the previous tab's rows are not left on screen while the
        // request runs.
        ClearLeaderBoard();
        switch (currentMenu)
        {
            case RankingSubmenu.PvpServer:
                yield return StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpSvTop, IfLatest(version, GetPvpSvRankingSuccess)));
                break;
            case RankingSubmenu.TongKim:
                yield return StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlRankTongKim, IfLatest(version, GetTongKimRankingSuccess)));
                break;
            case RankingSubmenu.SongDau:
                yield return StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlSongDauRanking, IfLatest(version, GetSongDauRankingSuccess)));
                break;
            case RankingSubmenu.HoaDang:
                yield return StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlHoaDangTop, IfLatest(version, GetHoaDangRankingSuccess)));
                break;
            default:
                // The general menu appends the selected config's url to the shared in-game base
                // URL.
                yield return StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.inGameUrl + configRanking[currentIndex].url, IfLatest(version, GetRankingSuccess)));
                break;
        }
    }

    /// <summary>
    /// Wraps a leaderboard handler so that it runs only if no newer request began after this one.
    /// </summary>
    RequestResponseSuccess IfLatest(int version, RequestResponseSuccess onSuccess)
    {
        // version is captured per call, while requestVersion is read when the reply arrives;
        // comparing the two is what tells an older reply apart.
        return r => { if (version == requestVersion) onSuccess(r); };
    }

    /// <summary>
    /// SongDau replies share the PvpServer response shape; only players is read, and ranks follow
    /// list order starting at 1.
    /// </summary>
    void GetSongDauRankingSuccess(string result)
    {
        PvpServerRankingResponse response = MzConverter.JsonToObject<PvpServerRankingResponse>(result);
        listRankingDetail = response.players;
        for(int i = 0; i < listRankingDetail.Count; i++)
        {
            listRankingDetail[i].rank = i + 1;
            listRankingDetail[i].unit = GameText.SongDau_RankPoint + ": ";
            listRankingDetail[i].isShowPoint = true;
        }
        ShowLeaderBoard();
    }

    private void GetHoaDangRankingSuccess(string result)
    {
        hoaDangRanking = MzConverter.JsonToObject<HoaDangRankingResponse>(result);
        LoadRankingHoaDang();
    }

    /// <summary>
    /// Reads the cached hoaDangRanking, so it must only run after GetHoaDangRankingSuccess has
    /// stored a reply.
    /// </summary>
    private void LoadRankingHoaDang()
    {
        if (currentIndex == 0)
        {
            listRankingDetail = hoaDangRanking.tops;
        }
        else
        {
            listRankingDetail = hoaDangRanking.tops_all_server;
        }
        for(int i = 0; i < listRankingDetail.Count; i++)
        {
            listRankingDetail[i].rank = i + 1;
            if (currentMenu == RankingSubmenu.PvpServer)
            {
                listRankingDetail[i].unit = "Điểm: ";
            }
            else
            {
                listRankingDetail[i].unit = "Điểm: ";
            }
            listRankingDetail[i].isShowPoint = true;
        }
        // Lets LoadRankingData skip the request on later HoaDang tab switches.
        loaded = true;
        ShowLeaderBoard();
    }

    void GetPvpSvRankingSuccess(string result)
    {
        PvpServerRankingResponse response = MzConverter.JsonToObject<PvpServerRankingResponse>(result);
        // Tab 0 takes players and any other tab takes top_last_week.
        if (currentIndex == 0)
        {
            listRankingDetail = response.players;
        }
        else
        {
            listRankingDetail = response.top_last_week;
        }
        for(int i = 0; i < listRankingDetail.Count; i++)
        {
            listRankingDetail[i].rank = i + 1;
            if (currentMenu == RankingSubmenu.PvpServer)
            {
                listRankingDetail[i].unit = GameText.LBL_POINT + ": ";
            }
            else
            {
                listRankingDetail[i].unit = GameText.EVT_TLC_RANK + ": ";
            }
            listRankingDetail[i].isShowPoint = true;
        }
        ShowLeaderBoard();
    }

    /// <summary>
    /// Builds rows by copying fields from the player entries of the ranking block whose id equals
    /// the selected TongKim config's url; a missing block or a null player list empties the scroll
    /// instead.
    /// </summary>
    void GetTongKimRankingSuccess(string result)
    {
        TongKimRankingResponse response = MzConverter.JsonToObject<TongKimRankingResponse>(result);
        listRankingDetail = new List<RankingDetailScript>();
        TongKimRanking td = response.ranking.Find(delegate (TongKimRanking x) {return x.id.Equals(configTongKimRanking[currentIndex].url); });
        if (td != null)
        {
            if (td.players != null)
            {
                for(int i = 0; i < td.players.Count; i++)
                {
                    // id is not copied into these rows, so OnClickPlayer shows no menu for them.
                    RankingDetailScript rd = new RankingDetailScript();
                    rd.rank = i + 1;
                    rd.unit = configTongKimRanking[currentIndex].unit;
                    rd.isShowPoint = configTongKimRanking[currentIndex].display;
                    rd.point = td.players[i].tk_point;
                    rd.level = td.players[i].level;
                    rd.name = td.players[i].name;
                    rd.clan = td.players[i].clan_name;
                    rd.code = td.players[i].code;
                    listRankingDetail.Add(rd);
                }
                ShowLeaderBoard();
            }
            else
            {
                ClearLeaderBoard();
            }
        }
        else
        {
            ClearLeaderBoard();
        }
    }

    void GetRankingSuccess(string result)
    {
        RankingData response = MzConverter.JsonToObject<RankingData>(result);
        listRankingDetail = response.players;
        for(int i = 0; i < listRankingDetail.Count; i++)
        {
            listRankingDetail[i].rank = i + 1;
            // unit and display come from configRanking[currentIndex], the same entry whose url was
            // requested.
            listRankingDetail[i].unit = configRanking[currentIndex].unit;
            listRankingDetail[i].isShowPoint = configRanking[currentIndex].display;
        }
        ShowLeaderBoard();
    }


    void GetRankingFailure(string result)
    {
        ClearLeaderBoard();
    }

    void ClearLeaderBoard()
    {
        RankingScroll.GetComponent<InfiniteScroll>().ClearDataScroll();
    }

    void ShowLeaderBoard()
    {
        RankingScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listRankingDetail);
    }

    public void OnClickRankingTab(GameObject sender)
    {
        // Tabs are named by index in InitListRanking, so the name parses back to the tab index;
        // clicking the tab that is already selected does nothing.
        int newTabIndex = MzConverter.SafeConvertStringToInt(sender.name);
        if(newTabIndex != currentIndex)
        {
            currentIndex = newTabIndex;
            LoadRankingData();
        }
    }

    RankingDetailScript focusRank;
    public void OnClickPlayer(GameObject sender)
    {
        // Rows with no id or with the player's own id get no menu; focusRank is kept because the
        // menu callbacks take no arguments.
        RankingDetailScript detail = sender.GetComponent<RankingObject>().rankingDetail;
        if (!string.IsNullOrEmpty(detail.id) && !detail.id.Equals(GameManager.playerUser.player.id))
        {
            focusRank = detail;
            List<string> listBtnName = new List<string>();
            List<PopupQuickButtonController.OnClickButtonGroup> listOnClickBtn = new List<PopupQuickButtonController.OnClickButtonGroup>();
            // Friends get only the view action, others also get add-friend; names and callbacks
            // are paired by list position.
            if(GameManager.playerUser.friendData.IsFriend(detail.id))
            {
                listBtnName = new List<string>
                {
                    GameText.MENUPU_WATCH
                };
                listOnClickBtn = new List<PopupQuickButtonController.OnClickButtonGroup>
                {
                    ViewPlayerInfo
                };
            }
            else
            {
                listBtnName = new List<string>
                {
                    GameText.MENUPU_WATCH,
                    GameText.MENUPU_ADDFRIEND
                };
                listOnClickBtn = new List<PopupQuickButtonController.OnClickButtonGroup>
                {
                    ViewPlayerInfo,
                    AddFriend
                };
            }
            PopupMenuController.staticScript.PopupQuick.ShowGroupButton(listBtnName, listOnClickBtn);
            // Places the menu 200 units to the right of the row in its local space, converted to
            // world space.
            PopupMenuController.staticScript.PopupQuick.SetPosition(sender.transform.TransformPoint(new Vector3(200, 0, 0)));
        }
    }

    void ViewPlayerInfo()
    {
        // Closes the ranking popup after asking for the profile; AddFriend leaves it open.
        HomeMenuController.staticScript.ViewOtherPlayerInfo(focusRank.id);
        ClosePopup();
    }

    void AddFriend()
    {
        HomeMenuController.staticScript.AddFriend(focusRank.id, focusRank.name);
    }
}

/// <summary>
/// One tab's config: url is the endpoint path (for TongKim, the id of a ranking block), title the
/// tab label, unit and display the point text, and index the sort key used by configRanking.
/// </summary>
[System.Serializable]
public class ApiRanking
{
    public string url { get; set; }
    public bool display { get; set; }
    public string title { get; set; }
    public string unit { get; set; }
    public int index { get; set; }
}


/// <summary>
/// Reply of the general endpoint; only players is read here.
/// </summary>
[System.Serializable]
public class RankingData
{
    public List<RankingDetailScript> players;
    public RankingDetailScript self;
}

/// <summary>
/// One leaderboard row; after parsing, the controller's handlers set rank, unit and isShowPoint
/// themselves.
/// </summary>
[System.Serializable]
public class RankingDetailScript
{
    //code to get avatar
    public string code { get; set; }  
    public string id { get; set; }  
    public int level { get; set; }          
    public string name { get; set; } 
    public string clan { get; set; } 
    public double point { get; set; }
    public int rank { get; set; }
    public string unit { get; set; }
    public bool isShowPoint { get; set; }
}

/// <summary>
/// Player entry of a TongKim reply; the controller copies code, level, name, clan_name and tk_point
/// into rows.
/// </summary>
[System.Serializable]
public class TongKimPlayer
{
    public string id { get; set; }
    public string name { get; set; }
    public string code { get; set; }
    public int rank { get; set; }
    public int meta_power { get; set; }
    public int credit { get; set; }
    public int level { get; set; }
    public int tk_point { get; set; }
    public string side { get; set; }
    public string clan_name { get; set; }
}

[System.Serializable]
public class TongKimRanking
{
    public string id { get; set; }
    public List<TongKimPlayer> players { get; set; }
}


[System.Serializable]
public class TongKimRankingResponse
{
    public List<TongKimRanking> ranking { get; set; }
}

/// <summary>
/// Parses both PvpServer and SongDau replies; self is not read here.
/// </summary>
public class PvpServerRankingResponse
{
    public List<RankingDetailScript> players;
    public RankingDetailScript self;
    public List<RankingDetailScript> top_last_week;
}

/// <summary>
/// HoaDang reply holding the lists for both tabs at once.
/// </summary>
public class HoaDangRankingResponse
{
    public List<RankingDetailScript> tops;
    public List<RankingDetailScript> tops_all_server;
}

/*
 * Runs the main screen: it fetches the session data, counts down to the next opening and hands
 * each group config to its card. Configs are sorted by index, so position i lines up with card i
 * in ListGroup, and the same order feeds the ranking popup's tabs. indexGroup records the chosen
 * group, and InfoGroupSelect, which the join menu and manager read, resolves it against the last
 * fetched configs. When the server reports an open session with a log, control goes straight to
 * the manager instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TongKimMainMenu : MonoBehaviour
{
    public GameObject ReadyMenu;
    public GameObject WaitMenu;
    public GameObject LblTimeStart;
    public GameObject LblTimeCountDown;
    public List<TongKimMainGroupDetail> ListGroup;
    /// <summary>
    /// Milliseconds counted up toward _totalTime while waiting; their difference is the remaining
    /// time shown.
    /// </summary>
    double _countTime = 0;
    double _totalTime = 0;




    #region singleton. properties and fuction
    public static TongKimMainMenu staticScript;
    void Awake()
    {
        staticScript = this;
    }

    TKStatusMain _sttMain = TKStatusMain.Waiting;

    [HideInInspector]
    int indexGroup = 0;

    InfoTongKimDetail _info = new InfoTongKimDetail();

    public TKStatusMain SttMain
    {
        get
        {
            return _sttMain;
        }
        set
        {
            // Switches the ready and wait panels and pushes the same state to every card.
            _sttMain = value;
            ReadyMenu.SetActive(value == TKStatusMain.Ready);
            WaitMenu.SetActive(value == TKStatusMain.Waiting);
            foreach (TongKimMainGroupDetail item in ListGroup)
            {
                item.SttMain = _sttMain;
            }
        }
    }

    void Update()
    {
        if (SttMain == TKStatusMain.Waiting)
        {
            if (_countTime < _totalTime)
            {
                _countTime += Time.deltaTime * 1000;
                TimeSpan ts = TimeSpan.FromMilliseconds(_totalTime - _countTime);
                LblTimeCountDown.GetComponent<UILabel>().text = MzConverter.TimeSpanToStringRemain2(ts);
            }
            else
            {
                // When the countdown runs out the screen turns Ready and refetches, so the cards
                // reflect the newly open session.
                SttMain = TKStatusMain.Ready;
                EnableMenu();
            }
        }
    }

    public void EnableMenu()
    {
        gameObject.SetActive(true);
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetTongKim, OnGetDataTkSuccess, null));
    }

    private int CompareInfoTkConfigDetail(InfoTongKimConfigDetail a1, InfoTongKimConfigDetail a2)
    {
        return a1.index.CompareTo(a2.index);
    }

    void OnGetDataTkSuccess(string result)
    {

        _info = MzConverter.JsonToObject<InfoTongKimDetail>(result);
        LblTimeStart.GetComponent<UILabel>().text = _info.description;
        Comparison<InfoTongKimConfigDetail> cpr = CompareInfoTkConfigDetail;
        _info.config.Sort(cpr);
        List<ApiRanking> _listGroupRankTk = new List<ApiRanking>();
        for (int i = 0; i < _info.config.Count; i++)
        {
            ApiRanking info = new ApiRanking()
            {
                title = _info.config[i].name,
                display = true,
                unit = GameText.Tk_Point,
                url = _info.config[i].id
            };
            _listGroupRankTk.Add(info);
        }
        PopupMenuController.staticScript.PopupRanking.LoadTongKimConfig(_listGroupRankTk);
        // A countdown of zero or less means the session is open; an existing log means the player
        // already joined, so the battle resumes and the cards are left as they were.
        if (_info.CountDown <= 0)
        {
            if (_info.log != null)
            {
                TongKimManager.staticScript.OnTkSelectSuccess(_info.log);
                return;
            }
            else
            {
                SttMain = TKStatusMain.Ready;
            }

        }
        else
        {
            _totalTime = _info.CountDown;
            _countTime = 0;
            SttMain = TKStatusMain.Waiting;
        }

        for (int i = 0; i < _info.config.Count; i++)
        {
            // ListGroup needs at least as many cards as the server sends configs.
            ListGroup[i].LoadDataGroup(SttMain, _info.config[i]);
        }

    }

    void OnGetDataTkFail(RequestResult result)
    {

    }

    public void DisableMenu()
    {
        gameObject.SetActive(false);
    }

    public void JoinGroup(int index)
    {
        indexGroup = index;
        TongKimManager.staticScript.MainJoinGroup();
    }

    public void OnBtnDoiThuongClick()
    {
        TongKimManager.staticScript.EnableMenu(TongKimManager.StatusView.Shop);
    }

    public void OnBtnXepHangClick()
    {
        TongKimManager.staticScript.ShowPopupRank();
    }

    /// <summary>
    /// Valid only after a fetch has filled the configs and indexGroup points inside them.
    /// </summary>
    public InfoTongKimConfigDetail InfoGroupSelect
    {
        get
        {
            return _info.config[indexGroup];
        }
    }

    /// <summary>
    /// Linear search by id; returns null when no config matches, and GroupDetail passes that null
    /// on.
    /// </summary>
    public InfoTongKimConfigDetail GetInfoGroupById(string id)
    {
        for (int i = 0; i < _info.config.Count; i++)
        {
            if (_info.config[i].id.Equals(id))
            {
                return _info.config[i];
            }
        }
        return null;
    }

    public void SetIndexGroupById(string id)
    {
        indexGroup = -1;
        for (int i = 0; i < _info.config.Count; i++)
        {
            if (_info.config[i].id.Equals(id))
            {
                indexGroup = i;
                break;
            }
        }
    }


    #endregion
}



public class InfoTongKimDetail
{
    public string description { get; set; }

    public string countdown { get; set; }

    public List<InfoTongKimConfigDetail> config { get; set; }

    public InfoTkLogDetail log { get; set; }

    public double CountDown
    {
        // Drops every "ms" and parses the rest, e.g. "5000ms" gives 5000.
        get { return System.Double.Parse(countdown.Replace("ms", string.Empty)); }
    }
}

public class InfoTongKimConfigDetail
{
    public string id { get; set; }

    public string name { get; set; }

    public string price_silver { get; set; }

    public List<int> range_level { get; set; }

    public List<string> mob_ids { get; set; }

    public List<string> mob_ids_tong { get; set; }

    public List<string> mob_ids_kim { get; set; }

    public string time_fighting { get; set; }

    public int index { get; set; }

    public int max_member { get; set; }

    #region convert time string to int

    public int Price
    {
        // Parsed with int.Parse, so price_silver must be a plain integer string.
        get { return int.Parse(price_silver); }
    }

    /// <summary>
    /// Removes every "m" and converts minutes to milliseconds, e.g. "15m" gives 15*60*1000 =
    /// 900000.
    /// </summary>
    public double TimeFighting
    {
        get
        {
            string time = time_fighting.Replace("m", string.Empty);
            int minute = int.Parse(time);
            return minute * 60 * 1000;
        }
    }


    #endregion

}

public class InfoTkLogDetail
{
    public string tongkim_session_id { get; set; }

    public string tongkim_config_id { get; set; }

    public string side { get; set; }

    public int pk { get; set; }

    public int point { get; set; }

    public int die { get; set; }

    public int npc { get; set; }

    public int lien_tram { get; set; }

    public string NameOfBattleField
    {
        get
        {
            return GroupDetail.name;
        }

    }

    /// <summary>
    /// Looked up by id on each read, through the main menu's last fetched configs.
    /// </summary>
    public InfoTongKimConfigDetail GroupDetail
    {
        get
        {
            return TongKimMainMenu.staticScript.GetInfoGroupById(ConfigId);
        }
    }

    /// <summary>
    /// Falls back to the manager's Config_id when the log carries no config id, as logs built from
    /// a select response do.
    /// </summary>
    public string ConfigId
    {
        get
        {
            if (!string.IsNullOrEmpty(tongkim_config_id))
            {
                return tongkim_config_id;
            }
            return TongKimManager.staticScript.Config_id;
        }
    }


}

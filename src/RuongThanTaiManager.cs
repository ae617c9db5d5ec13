/*
 * Event menu for the chest feature. On enable it shows the event end time and fetches the three
 * chest reward lists into _rtt, at most once per successful fetch. The chest popup reads _rtt when
 * a chest button opens it with type 0, 1 or 2.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuongThanTaiManager : MzMenuController
{
    public static RuongThanTaiManager StaticScript;

    public GameObject LblTimeEnd;

    private bool isInit = false;

    public float timeDisable = 0.3f;

    private RttScript _ruongthantai = new RttScript();
    public RttScript _rtt
    {
        get
        {
            return _ruongthantai;
        }
    }

    void Awake()
    {
        StaticScript = this;
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);

        System.DateTime _date = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.RUONGTHANTAI);

        // A year of 1970 is treated as no end time and leaves the label blank.
        if (_date.Year == 1970)
        {
            LblTimeEnd.GetComponent<UILabel>().text = string.Empty;
        }
        else
        {
            // The format arguments are passed in the order hour, minute, day, month.
            LblTimeEnd.GetComponent<UILabel>().text = string.Format(GameText.timeFormat, _date.Hour, _date.Minute, _date.Day, _date.Month);
        }

        // isInit is set only on success, so an unanswered fetch is tried again the next time the
        // menu opens.
        if (!isInit)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetRuongTt, OnRequestGetSuccess));
        }
    }

    private void OnRequestGetSuccess(string result)
    {
        RttScript _result = MzConverter.JsonToObject<RttScript>(result);
        _ruongthantai = _result;
        isInit = true;
    }

    private void OnRequestGetRuongTtSuccess(string result)
    {
    }

    private void OnRequestGetRuongTtFail(string result)
    {
    }

    public void OnBtnJoinClick(GameObject button)
    {
        int type = -1;

        // The button's object name selects the chest: BtnChon1 to BtnChon3 map to types 0 to 2,
        // and any other name does nothing.
        switch (button.name)
        {
            case "BtnChon1":
                type = 0;
                break;
            case "BtnChon2":
                type = 1;
                break;
            case "BtnChon3":
                type = 2;
                break;
        }

        if (type == -1) return;

        PopupSuKienManager.StaticScript.RuongThanTaiPopup.EnablePopup(type);
    }

    public void OnBtnHelpClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.RUONGTHANTAI));
    }
}

public class RttScript
{
    /// <summary>
    /// These lists stay null until the first fetch succeeds and replaces the whole object.
    /// </summary>
    public List<RewardScript> ruongthantai_copper { get; set; }
    public List<RewardScript> ruongthantai_silver { get; set; }
    public List<RewardScript> ruongthantai_gold { get; set; }
}

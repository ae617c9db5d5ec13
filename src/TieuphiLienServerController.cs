/*
 * Shows a cross-server spending ranking event. Enabling the menu fetches the event info and stores
 * it both here and in the shared game data. It then fills the point and time labels and a scroll
 * of rank rewards. The rewardInfoList property turns the reward list into ranked entries, numbered
 * by position. The event's start and end times come from SuKienManager, not from the response.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TieuphiLienServerController : MzMenuController
{

    public GameObject lblTitle;
    public GameObject bannerTitle;
    public GameObject lblTimeInfo;

    public GameObject lblCurrentPoint;

    public GameObject scrollRewardItems;

    public GameObject lastFocusedItem;


    EventTieuphiLienServerInfo eventInfo = new EventTieuphiLienServerInfo();

    // Use this for initialization
    void Start()
    {
        // Hides the object on its first start if it is active then; EnableMenu is what shows it.
        if (gameObject.activeInHierarchy)
            gameObject.SetActive(false);
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlEventTiephiLienServerInfo, OnRequestGetViewSuccess, null));
    }

    public void OnRequestGetViewSuccess(string result)
    {
        eventInfo = MzConverter.JsonToObject<EventTieuphiLienServerInfo>(result);
        // The same object is stored in GameManager.gameData, so a change through either reference
        // is seen through both.
        GameManager.gameData.event_tieuphi_lienserver = eventInfo;
        UpdateUIForm();
    }

    public void UpdateUIForm()
    {
        UpdateUIText();
        // The scroll is loaded without an item callback, so no extra wiring happens here as rows
        // load.
        scrollRewardItems.GetComponent<InfiniteScroll>().LoadInfiniteScroll<EventTieuphiLienServerReward>(eventInfo.rewardInfoList);
    }

    public void UpdateUIText()
    {
        lblCurrentPoint.GetComponent<UILabel>().text = string.Format("{0}: [ffff00]{1}[-]", GameText.EVT_DOIQUA_NHUY_ACCUMULATE, eventInfo.currentPoint);

        DateTime timeStartEvent = SuKienManager.StaticScript.GetTimeStartEvent(SuKienManager.EventMenu.TIEUPHI_LIENSERVER);
        DateTime timeEndEvent = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.TIEUPHI_LIENSERVER);


        lblTimeInfo.GetComponent<UILabel>().text = string.Format("{0}: {1} {2} {3}\n {4} : [ffff00]{5}", GameText.EVT_DOIQUA_NHUY_TIMEOPEN, MzConverter.EventTimeToString(timeStartEvent),
                                                                                    GameText.EVT_DOIQUA_NHUY_TO, MzConverter.EventTimeToString(timeEndEvent),
                                                                                    GameText.EVT_TIEUPHI_LIENSERVER_MINPOINT, eventInfo.minPoint);
    }

    public void OnBtnViewTop()
    {
        // Opens the top-rank popup on this event's sub-menu.
        PopupMenuController.staticScript.FormSukienTopRank.ShowPopup((int)TopRankController.SubMenuLateRanking.TIEU_PHI_LIEN_SERVER);
    }

    public void OnBtnViewReward()
    {

    }

}

public class EventTieuphiLienServerInfo
{
    public int minPoint;
    public int currentPoint;
    public List<RewardScript> rewardList;

    /// <summary>
    /// Builds a new list on every read, and rewardList must be non-null. Rank is the 1-based
    /// position, so the third reward gets rank 3.
    /// </summary>
    public List<EventTieuphiLienServerReward> rewardInfoList
    {
        get
        {
            List<EventTieuphiLienServerReward> rewResult = new List<EventTieuphiLienServerReward>();
            for (int i = 0; i < rewardList.Count; i++)
            {
                EventTieuphiLienServerReward rewardInfo = new EventTieuphiLienServerReward();
                rewardInfo.rank = i + 1;
                rewardInfo.reward = rewardList[i];

                rewResult.Add(rewardInfo);
            }
            

            return rewResult;
        }
            
    }
}

public class EventTieuphiLienServerReward
{
    public int rank;
    public RewardScript reward;
}

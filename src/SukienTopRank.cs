/*
 * Fetches an event's top players from the server and lists them in an infinite scroll of rows.
 * ShowPopup moves the popup to its local origin and starts the request. The success callback
 * parses the JSON into EventRankData entries and loads them into the scroll. ClosePopup hides the
 * popup and puts it back at designLocalPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SukienTopRank : MzPopupController
{
    public enum SukienMenu
    {
        ALL = 0,
        TIEUPHI_LIENSERVER = 16,
    }

    /// <summary>
    /// ShowPopup always switches this to ALL before loading.
    /// </summary>
    private SukienMenu currentMenu = SukienMenu.TIEUPHI_LIENSERVER;
    private int currentIndex;

    public GameObject MenuButtonPrefab;
    public GameObject MenuPanel;
    public GameObject ScrollPanel;

    private List<GameObject> listMenuButton = new List<GameObject>();
    private List<EventRankData> listEventRankData;

    private bool isInit = false;

    /// <summary>
    /// The popup's local position at design time, restored by ClosePopup after ShowPopup moves the
    /// popup to zero.
    /// </summary>
    private Vector3 designLocalPosition;

    private bool loaded = false;
    void OnStart()
    {
        designLocalPosition = transform.localPosition;
    }

    public void ShowPopup(int subMenu = 0)
    {
        OnShowPopup();
        gameObject.transform.localPosition = Vector3.zero;
        currentIndex = subMenu;
        // The request URL does not depend on the menu passed in.
        ShowSukienTopRank(SukienMenu.ALL);
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
        gameObject.transform.localPosition = designLocalPosition;
    }

    void ShowSukienTopRank(SukienMenu menu)
    {
        loaded = false;
        currentMenu = menu;
        gameObject.SetActive(true);
        StartCoroutine(LoadSukienTopRankData());
    }


    IEnumerator LoadSukienTopRankData()
    {
        // Waits for the request coroutine; only a success callback is given.
        yield return StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlEventTiephiLienServerTopList, LoadSukienTopRankDataSuccess));
    }

    void LoadSukienTopRankDataSuccess(string result)
    {
        var rawData = MzConverter.JsonToObject<EventTopRankResponse>(result);
        // The rows receive the entries in the order the server sent them.
        listEventRankData = rawData.topPlayers;       

        UpdateScrollPanel();
    }

    void UpdateScrollPanel()
    {
        ScrollPanel.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listEventRankData);
    }

    public void OnClickPlayer()
    {
    }


}

/// <summary>
/// Shape of the server response: a single topPlayers array.
/// </summary>
class EventTopRankResponse
{
    public List<EventRankData> topPlayers;
}

public class EventRankData
{
    public int rank;
    public string code;
    public string owner;
    public string name;
    public int level;
    public string clan;
    public int totalPoint;
}

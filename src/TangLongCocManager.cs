/*
 * Runs an exchange menu. Enabling the menu fetches state from the server, and the response is
 * merged into one cached TlcResult. RefreshData then pushes that result into the labels, the
 * player's currency and an infinite scroll of trade rows. A cooldown, counted in milliseconds in
 * Update, drives the free-refresh label until it reaches the server's time_delay. A trade posts
 * the row's slot_id; on success it updates points, grants the reward, marks the row exchanged and
 * deducts the consumed items locally. The refresh button reuses the initial load's success
 * handler, so both paths go through the same merge and redraw.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TangLongCocManager : MzMenuController
{
    public GameObject LblFree;
    public GameObject LblCoin;
    public GameObject LblDetail;
    public GameObject ScrollItemTrade;
    public GameObject BtnRefresh;

	/// <summary>
	/// Awake sets this to the most recent instance, which gives other scripts static access to this
	/// menu.
	/// </summary>
	public static TangLongCocManager StaticScript;

    /// <summary>
    /// Every label and the scroll read from this cached state. Each fetch or refresh replaces it
    /// with a new object, and a trade patches it in place.
    /// </summary>
    private TlcResult _infoResult = new TlcResult();

    #region Tlc Result
    public TlcResult _tlcResult
    {
        get
        {
            return _infoResult;
        }
    }

    /// <summary>
    /// totalTime and countTime are both in milliseconds: totalTime is copied from time_delay, and
    /// countTime grows each frame by the frame time times 1000.
    /// </summary>
    private double totalTime = 0;
    private double countTime = 0;
    private bool isInit;

    public enum StatusRefesh
    {
        None,
        CoolDown
    }
    private StatusRefesh _sttRefresh = TangLongCocManager.StatusRefesh.None;
    private GameObject itemTrade;
    /// <summary>
    /// Assigning this also rewrites the labels, so assigning the same value again still redraws
    /// them. None shows the free text and a cost of "0". CoolDown shows the configured refresh
    /// price with the point_refresh bonus and leaves LblFree to Update.
    /// </summary>
    private StatusRefesh SttRefresh
    {
        get
        {
            return _sttRefresh;
        }
        set
        {
            _sttRefresh = value;
            if (value == StatusRefesh.None)
            {
                LblFree.GetComponent<UILabel>().text = GameText.EVT_TLC_FREE;
                LblCoin.GetComponent<UILabel>().text = "0";
            }
            else
            {
                LblCoin.GetComponent<UILabel>().text = "[fbf223]" + GameManager.gameData.prices.tanglongcoc_refresh + "[-](+" + _tlcResult.point_refresh + " " + GameText.EVT_MULTI_EVENT_POINT + ")";
            }
        }
    }

    #endregion

    void Awake()
    {
        TangLongCocManager.StaticScript = this;
    }


	public override void EnableMenu (int subMenu = 0)
	{
        base.EnableMenu();

        // Only a success callback is passed; the response comes back later through
        // OnRequestGetTlcSuccess.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlJoinTlc, OnRequestGetTlcSuccess, null));

    }

    /// <summary>
    /// Copies only selected fields into a fresh result, so silver_remain and item from the
    /// response are not kept here; the two nested blocks keep the last values when the response
    /// omits them.
    /// </summary>
    private void OnRequestGetTlcSuccess(string result)
    {
        TlcResult _infoTlc = MzConverter.JsonToObject<TlcResult>(result);
        _infoResult = new TlcResult { top_tanglongcoc = _infoResult.top_tanglongcoc, point_exchange_item = _infoResult.point_exchange_item };
        _infoResult.items_exchange = _infoTlc.items_exchange;
        _infoResult.current_point = _infoTlc.current_point;
        _infoResult.total_point = _infoTlc.total_point;
        _infoResult.time_delay = _infoTlc.time_delay;
        _infoResult.point_refresh = _infoTlc.point_refresh;
        _infoResult.coin_remain = _infoTlc.coin_remain;
        if (_infoTlc.top_tanglongcoc != null)
        {
            _infoResult.top_tanglongcoc = _infoTlc.top_tanglongcoc;
        }

        if (_infoTlc.point_exchange_item != null)
        {
            _infoResult.point_exchange_item = _infoTlc.point_exchange_item;
        }
        
        RefreshData();
    }

    private void RefreshData()
    {
        if (_tlcResult == null)
        {
            return;
        }
        // Example: a time_delay of 90000 gives CoolDown with totalTime 90000 and countTime 0, so
        // Update counts down 90 seconds before switching to None. A time_delay of 0 or less shows
        // the free state at once.
        SttRefresh = _tlcResult.time_delay > 0 ? StatusRefesh.CoolDown : StatusRefesh.None;
        if (SttRefresh == StatusRefesh.CoolDown)
        {
            countTime = 0;
            totalTime = _tlcResult.time_delay;
        }

        // Currency is pushed to the player only when the response carried a value for it.
        if (_tlcResult.coin_remain != null)
        {
            GameManager.playerUser.SetCoinChange(_tlcResult.coin_remain, false);
        }
        if (_tlcResult.silver_remain != null)
        {
            GameManager.playerUser.SetSilverChange(_tlcResult.silver_remain, false);
        }
        // Each trade row is built from items_exchange, and OnLoadItemInfiniteObject wires the two
        // item buttons of every row as the row is loaded.
        ScrollItemTrade.GetComponent<InfiniteScroll>().LoadInfiniteScroll<TlcItemTrade>(_tlcResult.items_exchange, OnLoadItemInfiniteObject);
        ReloadPoint();
        // This is assigned again after the scroll and points are redrawn, which rewrites the cost
        // labels from the same time_delay.
        SttRefresh = _tlcResult.time_delay > 0 ? StatusRefesh.CoolDown : StatusRefesh.None;
    }


    void OnLoadItemInfiniteObject(GameObject obj)
    {
        TlcItemTradeDetail itemTemp = obj.GetComponent<TlcItemTradeDetail>();
        GameObject item1 = itemTemp.ObjItem1;
        GameObject item2 = itemTemp.ObjItem2;

        // EventDelegate.Set replaces the click list rather than appending to it, so a recycled row
        // does not stack handlers. Each lambda captures its own item object.
        EventDelegate.Set(item1.GetComponent<UIButton>().onClick, () => { ViewItemDetail(item1); });
        EventDelegate.Set(item2.GetComponent<UIButton>().onClick, () => { ViewItemDetail(item2); });
    }

    void ViewItemDetail(GameObject obj)
    {
        // Any child not named item1 (ignoring case) is treated as the second item. The ItemScript
        // is read from the parent's TlcItemTradeDetail, so the button must be a direct child of
        // its row.
        int index = obj.name.ToLower().Equals("item1") ? 0 : 1;
        ItemScript item = index == 0 ?
            obj.transform.parent.GetComponent<TlcItemTradeDetail>().itemScript1 : obj.transform.parent.GetComponent<TlcItemTradeDetail>().itemScript2;

        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
    }
    void OnRequestGetTlcFail(string error)
    {

    }

    public void Update()
    {
        // Only the cooldown state ticks. Once countTime reaches totalTime, switching to None
        // restores the free label.
        if (SttRefresh == StatusRefesh.CoolDown)
        {
            if (countTime < totalTime)
            {
                // Example: a totalTime of 90000 and a countTime of 30000 give a remaining span of
                // 60 seconds.
                TimeSpan ts = TimeSpan.FromMilliseconds(totalTime - countTime);
                LblFree.GetComponent<UILabel>().text = "Miễn phí sau " + MzConverter.TimeSpanToStringRemain2(ts);

                LblFree.GetComponent<UILabel>().text = GameText.EVT_TLC_FREEAFTER + " " + MzConverter.TimeSpanToStringRemain2(ts);

                // Time.deltaTime is in seconds, so it is multiplied by 1000 to match the
                // millisecond time_delay.
                countTime += Time.deltaTime * 1000;
            }
            else
            {
                SttRefresh = StatusRefesh.None;
            }

        }
    }

    public void OnBtnTradeClick(GameObject item)
    {
        // isSuccess comes from the row's LoadInfo, which compared the player's balance at the time
        // the row was last loaded.
        if (!item.GetComponent<TlcItemTradeDetail>().isSuccess)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_TLC_NOTENOUGH_MATERIAL);
            return;
        }

        JSONObject data = new JSONObject();
        data.AddField("slot_id", item.GetComponent<TlcItemTradeDetail>()._tradeItem.slot_id);
        // The row is remembered so the success handler knows which row to mark and which items to
        // deduct.
        itemTrade = item;

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTlcTradeItem, data.ToString(), OnRequestTradeItemSuccess, OnRequestTradeItemFail));
    }

    void OnRequestTradeItemFail(RequestResult result)
    {

    }

    void OnRequestTradeItemSuccess(string result)
    {
        TlcResult _infoTlc = MzConverter.JsonToObject<TlcResult>(result);

       
        // Only the point totals are taken from the trade response; the rest of the cached result
        // is kept.
        _tlcResult.total_point = _infoTlc.total_point;
        _tlcResult.current_point = _infoTlc.current_point;
        if (_infoTlc.item != null)
        {
            GameManager.playerUser.AddReward(_infoTlc.item);
        }

        // Setting is_exchange and reloading disables the row's trade button, because LoadInfo
        // enables it only while is_exchange is false.
        itemTrade.GetComponent<TlcItemTradeDetail>()._tradeItem.is_exchange = true;
        itemTrade.GetComponent<TlcItemTradeDetail>().Reload();


        List<ItemScript> items = itemTrade.GetComponent<TlcItemTradeDetail>()._tradeItem.my_item.items;
        if (items != null && items.Count > 0)
        {
            for (int i = 0; i < items.Count; i++)
            {

                // Each required item is found in the player's inventory by parent_id and reduced
                // by the listed quantity.
                GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(items[i].parent_id), items[i].quantity);
            }
        }

        PopupMenuController.staticScript.PopupReward.ShowPopup(_infoTlc.item, string.Empty, string.Empty);
    }

    //event click
    public void OnBtnLamMoiClick()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlTlcRefresh, OnRequestGetTlcSuccess, onRequestTlcRefreshFail));
    }

    void onRequestTlcRefreshFail(RequestResult result)
    {

    }

    
    public void OnBtnDoiThuongClick()
    {
        PopupSuKienManager.StaticScript.TlcPopup.EnablePopup();
    }

    public void ReloadPoint()
    {
        // Shows two lines: the current points, then the total points.
        LblDetail.GetComponent<UILabel>().text = string.Format("{0}: {1}[-]\n[fbf223]{2}: {3}[-]", GameText.EVT_TLC_CURRENT_POINT,
            _tlcResult.current_point, GameText.EVT_TLC_ALLPOINT2, _tlcResult.total_point);
    }


    public void OnBtnHelpClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.TANGLONGCAMDIA));
    }

}

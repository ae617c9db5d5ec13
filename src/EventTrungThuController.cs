/*
 * Drives a points-for-goods exchange event screen together with a milestone reward popup. Opening
 * the menu fetches the event view from the server into a TrungThuEventData, which then fills the
 * header labels and the exchange scroll. Trading and claiming each post a request and, on success,
 * patch the cached data and player inventory locally rather than refetching. The fields
 * _lastObjFocus, _countTrade and _milestone carry the chosen row, quantity and milestone from the
 * click handler to its server callback. PopupEventTrungThuObject rows and RewardTrungThu entries
 * back the milestone popup.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class EventTrungThuController : MzMenuController
{
    #region vars
    public GameObject LblTitle;
    public GameObject Banner;
    public GameObject LblTimeDetail;
    public GameObject LblCurrentPoint;
    public GameObject ScrollMultiEvent;
    /// <summary>
    /// Row clicked most recently; the trade popup callback and the exchange success handler both
    /// read their item data from it.
    /// </summary>
    public GameObject _lastObjFocus;

    public GameObject PopupBonus;
    public GameObject ScrollRewardTrungThu;

    private TrungThuEventData eventData = new TrungThuEventData();

    /// <summary>
    /// Quantity of the pending trade, kept so the success callback can scale the point and material
    /// changes; reset to 0 afterwards.
    /// </summary>
    private int _countTrade;
    /// <summary>
    /// Milestone requirement of the pending claim, appended to the received list when the claim
    /// succeeds.
    /// </summary>
    private int _milestone;
    #endregion

    #region override
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);

        // Every time the menu opens, the view is fetched again, so the screen always starts from
        // server data.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlTrungThuGetView, OnRequestGetViewSuccess));
    }
    #endregion

    #region event util
    public void LoadEventThumb(string thumb)
    {
        AtlasManager.LoadSprite(Banner, string.Format("hud_{0}", thumb));
    }

    private void OnRequestGetViewSuccess(string result)
    {
        // Replaces the whole cached event state; earlier local edits to points and turns are
        // discarded.
        eventData = MzConverter.JsonToObject<TrungThuEventData>(result);
        ReloadData();
    }

    private void ReloadData()
    {
        ReloadText();
        // GetListItemExchange also writes each entry's list position into its index, which
        // TradeItem later sends to the server.
        ScrollMultiEvent.GetComponent<InfiniteScroll>().LoadInfiniteScroll<MultiEventItemData>(eventData.GetListItemExchange());
    }
    private void ReloadText()
    {
        // label current point
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.EVT_TRUNGTHU_POINT, eventData.point);
        // Remaining turns turn red at zero or below and green otherwise, e.g. 0 of 5 shows
        // "[ff0000]0/5".
        builder.AppendFormat("{0}: {1}/{2}[-]", GameText.EVT_TRUNGTHU_EXCHANGEPERDAY, ((eventData.turn_exchange <= 0) ? "[ff0000]" : "[00ff00]") + eventData.turn_exchange, eventData.max_turn_exchange);
        LblCurrentPoint.GetComponent<UILabel>().text = builder.ToString();
        // description
        System.DateTime startT = SuKienManager.StaticScript.GetTimeStartEvent(SuKienManager.EventMenu.EXCHANGE);
        System.DateTime EndT = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.EXCHANGE);
        LblTimeDetail.GetComponent<UILabel>().text = string.Format("{0}: {1} {2} {3} \n {4}",
                GameText.EVT_MULTI_EVENT_TIMEOPEN, MzConverter.EventTimeToString(startT), GameText.EVT_MULTI_EVENT_TO, MzConverter.EventTimeToString(EndT), GameText.EVT_MULTI_EVENT_COLLEC_TO_GETREWARD);
    }

    public void OnBtnAcceptRewardClick(GameObject obj)
    {
        // Rejects the click with a message when no daily exchange turns are left.
        if (eventData.turn_exchange <= 0)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_TRUNGTHU_OUTOFTURN);
            return;
        }

        _lastObjFocus = obj;
        // The row's own limit is capped by the remaining turns, e.g. a limit of 4 with 2 turns
        // left gives 2.
        int maxCanChange = obj.GetComponent<MultiEventItemDetail>()._item.MaxCanChange;
        if (maxCanChange > eventData.turn_exchange)
        {
            maxCanChange = eventData.turn_exchange;
        }

        if (maxCanChange <= 0)
        {
            return;
        }

        // A limit of exactly one trades at once; anything higher opens a quantity picker instead,
        // so at most one of these two branches runs.
        if (maxCanChange == 1)
        {
            TradeItem(1);
        }

        if (maxCanChange > 1)
        {
            // open select popup
            MultiEventItemData itemData = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item;
            PopupMenuController.staticScript.PopupTradeItem.ShowPopup(itemData.ItemExchange, maxCanChange, OnTradeItem);
        }
    }

    /// <summary>
    /// Picker callback; quantities outside 1..MaxCanChange of the focused row are ignored without a
    /// message.
    /// </summary>
    private void OnTradeItem(int num)
    {
        int maxCanChange = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item.MaxCanChange;

        if (num <= maxCanChange && num > 0)
        {
            TradeItem(num);
        }
    }

    private void TradeItem(int quantity)
    {
        // Stored before the request so the success callback knows how many units were exchanged.
        _countTrade = quantity;

        MultiEventItemData itemData = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item;
        // request trade
        JSONObject jo = new JSONObject();
        // The row's list index and the quantity form the whole request body.
        jo.AddField("index", itemData.index);
        jo.AddField("quantity", quantity);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTrungThuExchange, jo.ToString(), OnRequestExchangeItemSuccess));
    }

    private void OnRequestExchangeItemSuccess(string result)
    {
        MultiEventItemData itemData = _lastObjFocus.GetComponent<MultiEventItemDetail>()._item;

        // edit data
        eventData.point += _countTrade;
        eventData.turn_exchange -= _countTrade;

        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);

        // update user data
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);

        //subtract item in user
        for (int i = 0; i < itemData.materials.Count; i++)
        {
            GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(itemData.materials[i]), itemData.quantity[i] * _countTrade);
        }

        ReloadText();

        List<GameObject> listItemScroll = ScrollMultiEvent.GetComponent<InfiniteScroll>().listItemInScroll;
        // Only active rows are reloaded; pooled or hidden entries of the scroll are skipped.
        for (int i = 0; i < listItemScroll.Count; i++)
        {
            if (listItemScroll[i] != null && listItemScroll[i].activeSelf)
            {
                listItemScroll[i].GetComponent<MultiEventItemDetail>().Reload();
            }
        }
        //reset
        _countTrade = 0;
    }

    public void OnClickBtnBonus()
    {
        PopupSuKienManager.StaticScript.EnablePopup();
        PopupBonus.SetActive(true);
        // The milestone list is rebuilt from eventData on each open, so claimed flags reflect the
        // latest local updates.
        ScrollRewardTrungThu.GetComponent<InfiniteScroll>().LoadInfiniteScroll<RewardTrungThu>(eventData.listRewardTrungThu());
    }

    public void OnClickBtnCloseBonus()
    {
        PopupSuKienManager.StaticScript.DisablePopup();
        PopupBonus.SetActive(false);
    }


    public void OnClickClaimRewardTrungThu(GameObject obj)
    {
        int require = obj.GetComponent<PopupEventTrungThuObject>().rewardTrungThu.require;
        // The local point total is checked first, so a request is sent only when the points reach
        // the milestone.
        if (eventData.point < require)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_TRUNGTHU_NOTENOUGHPOINT);
            return;
        }
        _milestone = require;

        JSONObject jo = new JSONObject();
        jo.AddField("milestone", require);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTrungThuClaimReward, jo.ToString(), OnRequestClaimRewardTrungThuSuccess));
    }

    private void OnRequestClaimRewardTrungThuSuccess(string result)
    {
        // The received list may be null or empty from the server, so it is created before the
        // milestone is recorded.
        if (MzUtilities.IsNullOrEmpty(eventData.received_reward_advanced))
        {
            eventData.received_reward_advanced = new List<int>();
        }

        // Recording the milestone locally makes listRewardTrungThu mark it claimed the next time
        // the popup opens.
        eventData.received_reward_advanced.Add(_milestone);

        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);

        // update user data
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);
        // The popup is closed after a claim, so its rows are rebuilt from updated data when
        // reopened.
        OnClickBtnCloseBonus();
    }


    #endregion
}



/// <summary>
/// Server view of the event, deserialised as a whole from the get-view response.
/// </summary>
public class TrungThuEventData
{
    public List<MultiEventItemData> item_exchange { get; set; }
    public int point;
    public int turn_exchange;
    public int max_turn_exchange;
    public string description { get; set; }

    public List<RewardScript> reward_advanced;
    public List<int> milestone;
    public List<int> received_reward_advanced;

    public List<MultiEventItemData> GetListItemExchange()
    {
        // Numbers each exchange entry by its position before returning the same list.
        for (int i = 0; i < item_exchange.Count; i++)
        {
            item_exchange[i].index = i;
        }
        return item_exchange;
    }

    /// <summary>
    /// Builds popup entries by pairing reward_advanced[i] with milestone[i] by position; an entry
    /// is claimed when its milestone value appears in received_reward_advanced, e.g. milestones
    /// [100, 300] with received [100] mark only the first.
    /// </summary>
    public List<RewardTrungThu> listRewardTrungThu()
    {
        List<RewardTrungThu> listReward = new List<RewardTrungThu>();
        for (int i = 0; i < reward_advanced.Count; i++)
        {
            RewardTrungThu rw = new RewardTrungThu();
            rw.reward = reward_advanced[i];
            rw.require = milestone[i];

            if (!MzUtilities.IsNullOrEmpty(received_reward_advanced))
            {
                for (int j = 0; j < received_reward_advanced.Count; j++)
                {
                    if (milestone[i] == received_reward_advanced[j])
                    {
                        rw.claimed = true;
                    }
                }
            }
            listReward.Add(rw);
        }
        return listReward;
    }
}

public class PopupEventTrungThuObject : InfiniteObject
{
    #region var
    public UILabel LblName;
    public UILabel LblDescription;
    public UIButton BtnClaim;
    #endregion

    #region override
    public RewardTrungThu rewardTrungThu;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // Only objects whose exact runtime type is RewardTrungThu are bound; other types leave the
        // row's fields unchanged.
        if (obj.GetType() == typeof(RewardTrungThu))
        {
            LoadData((RewardTrungThu)obj);
        }
    }
    #endregion


    private void LoadData(RewardTrungThu reward)
    {
        // Kept on the row so the claim handler can read its requirement from the clicked object.
        rewardTrungThu = reward;
        LblDescription.text = string.Format("Điểm tích lũy yêu cầu: [ffff00]{0}[-]", rewardTrungThu.require);
        //button
        BtnClaim.isEnabled = !rewardTrungThu.claimed;
        BtnClaim.transform.GetChild(0).GetComponent<UILabel>().text = (!rewardTrungThu.claimed) ? GameText.LBL_CLAIM : GameText.LBL_CLAIMED;
    }
}


/// <summary>
/// One milestone entry: its reward, its point requirement and whether it has already been received.
/// </summary>
public class RewardTrungThu
{
    public RewardScript reward;
    public int require;
    public bool claimed;
}

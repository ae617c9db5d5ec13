/*
 * Drives the seven-day event menu. EnableMenu runs a one-time setup that sorts the day data and
 * builds day buttons, then requests the player's event log from the server. The response simulates
 * a click on the current day's button. A day click rebuilds the quest tab buttons and
 * listQuestDetails by merging that day's static data with its log entry. Group 0 of
 * listQuestDetails is always the PHUC_LOI group, and group i+1 belongs to quest tab button i;
 * notifications and the detail view rely on that order. Reward claims and item purchases post to
 * the server, then patch _lastLogResult locally and rebuild the quest list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Event7DayManager : MzMenuController
{
    /// <summary>
    /// Assigned only in InitData, so it stays null until the menu has been enabled once.
    /// </summary>
    public static Event7DayManager StaticScript = null;

    public enum ETypeGroup
    {
        UuDai,
        Other,
        PhucLoi
    }

    ETypeGroup _typeGroup = ETypeGroup.Other;

    /// <summary>
    /// The setter switches panels: TabUuDai shows only for UuDai, and TabOther shows for both Other
    /// and PhucLoi.
    /// </summary>
    public ETypeGroup TypeGroup
    {
        get
        {
            return _typeGroup;
        }
        set
        {
            _typeGroup = value;
            TabOther.SetActive(_typeGroup != ETypeGroup.UuDai);
            TabUuDai.SetActive(_typeGroup == ETypeGroup.UuDai);
        }
    }

    public Transform Hidden;
    public Transform ScrollBtnDay;
    public Transform PrefapBtnDay;
    [HideInInspector]
    public int IndexDaySelect = -1;
    /// <summary>
    /// True when the selected day is the server's current day.
    /// </summary>
    public bool SelectInDayEvent
    {
        get
        {
            return IndexDaySelect == _lastLogResult.day;
        }
    }

    public Transform BtnPhucLoi;
    public GameObject TabOther;
    public GameObject TabUuDai;
    public Transform ScrollBtnQuest;
    public Transform PrefapBtnQuest;
    [HideInInspector]
    public int IndexTabQuestSelect = -1;

    public GameObject LblUdItemName;
    public GameObject ItemUd;
    public GameObject LblUdDetailPrice;
    public GameObject BtnUdBuy;

    List<Transform> listBtnDay = new List<Transform>();
    List<Transform> listBtnQuest = new List<Transform>();

    /// <summary>
    /// The reward button whose claim is in flight. OnGetRewardSuccess reads whatever it holds when
    /// the response arrives.
    /// </summary>
    GameObject questLastFocus = null;

    List<Event7DayData> ListEvent7DayData { get { return GameManager.gameData.list_event_newbie; } }
    Event7DayData CurrentDaySelect { get { return ListEvent7DayData[IndexDaySelect]; } }
    List<Event7DayQuestData> ListQuestInDaySelect { get { return CurrentDaySelect.list_quest; } }
    /// <summary>
    /// Returns the log entry at the selected position, relying on the sort in
    /// OnRequestGetDataSuccess. If the log is shorter, it returns a fresh empty entry that is not
    /// stored, so writes made through it are not kept.
    /// </summary>
    Event7DayResultDetailData CurrentDayResultSelect
    {
        get
        {
            if (IndexDaySelect < _lastLogResult.list_log_event.Count)
                return _lastLogResult.list_log_event[IndexDaySelect];
            else
                return new Event7DayResultDetailData();
        }
    }

    Event7DayResultData _lastLogResult = new Event7DayResultData();
    List<ListQuestDetail> listQuestDetails = new List<ListQuestDetail>();

    bool isInit = false;

    void InitData()
    {
        // EnableMenu may run many times, but setup must happen only once.
        if (!isInit)
        {
            isInit = true;
            StaticScript = this;
            // Sorting by index makes list position equal the day number, so day button i maps to
            // list_event_newbie[i].
            GameManager.gameData.list_event_newbie.Sort(CompareEvent7DayDataByIndex);
            // The prefab itself is reused as button 0 and named "00" so its name parses to 0.
            // Clones get two-digit names from GetBtnDayByIndex.
            listBtnDay = new List<Transform>() { PrefapBtnDay };
            PrefapBtnDay.name = "00";
            listBtnQuest = new List<Transform>() { PrefapBtnQuest };
            PrefapBtnQuest.name = "00";

            ReloadDay();
        }
    }

    int CompareEvent7DayDataByIndex(Event7DayData e1, Event7DayData e2)
    {
        return e1.index.CompareTo(e2.index);
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        // InitData must come before the request, because the response handler indexes listBtnDay.
        InitData();
        StartCoroutine(RequestManager.staticScript.RequestGet(
            GameAPI.UrlGetEvent7Day, OnRequestGetDataSuccess));
    }

    void OnRequestGetDataSuccess(string result)
    {
        // Replaces the whole cached log, so local patches from earlier claims are dropped.
        _lastLogResult = MzConverter.JsonToObject<Event7DayResultData>(result);

        // Sorted by index so that position i matches day i in CurrentDayResultSelect.
        _lastLogResult.list_log_event.Sort(CompareEvent7DayResultDetailData);

        // Clamps a server day beyond the last configured day. For example, day 9 with 7 days
        // selects button 6, the last one.
        if (_lastLogResult.day >= GameManager.gameData.list_event_newbie.Count)
            SetClickButton(listBtnDay[GameManager.gameData.list_event_newbie.Count - 1]);
        else
            SetClickButton(listBtnDay[_lastLogResult.day]);

        // Only the server's current day gets a notification badge.
        ReloadAllDayNotification();
    }

    int CompareEvent7DayResultDetailData(Event7DayResultDetailData e1, Event7DayResultDetailData e2)
    {
        return e1.index.CompareTo(e2.index);
    }

    /// <summary>
    /// Builds the PHUC_LOI group first: a REWARD_BONUS row whose require and have stay 0, then one
    /// USE_COIN row per coin threshold with have set to coin_used. After that it adds one group per
    /// quest of the day. list_reward_coin_used must be at least as long as coin_used_require,
    /// because they are read by the same index.
    /// </summary>
    void RefreshListQuestInDay()
    {
        var listResult = new List<ListQuestDetail>();
        var listQuestItem = new List<Event7DayQuestItemDetail>();

        // This variable is reused to hold each quest's type in the second loop.
        var type = "USE_COIN";
        var currentDayResult = CurrentDayResultSelect;
        var coinUsed = currentDayResult.coin_used;

        listQuestItem.Add(new Event7DayQuestItemDetail()
        {
            reward = CurrentDaySelect.reward_bonus,
            type = "REWARD_BONUS",
            is_rewarded = currentDayResult.is_received_reward_bonus
        });
        for (int i = 0; i < CurrentDaySelect.coin_used_require.Count; i++)
        {
            var isReceived = false;
            if (currentDayResult.coin_used_rewarded != null)
                isReceived = currentDayResult.coin_used_rewarded.Exists(x => x == CurrentDaySelect.coin_used_require[i]);
            listQuestItem.Add(new Event7DayQuestItemDetail()
            {
                have = coinUsed,
                require = CurrentDaySelect.coin_used_require[i],
                type = type,
                reward = CurrentDaySelect.list_reward_coin_used[i],
                is_rewarded = isReceived,
            });
        }
        listResult.Add(new ListQuestDetail()
        {
            type = "PHUC_LOI",
            listQuest = listQuestItem
        });

        for (int i = 0; i < CurrentDaySelect.list_quest.Count; i++)
        {
            listQuestItem = new List<Event7DayQuestItemDetail>();
            Event7DayQuestData currentQuestSelect = CurrentDaySelect.list_quest[i];
            // The log entry is matched by type string. If none is found, progress is 0 and no
            // milestone counts as claimed.
            type = currentQuestSelect.type;

            Event7DayLogQuestData currentQuestResult = null;
            if (currentDayResult.log_quest != null)
            {
                if (currentDayResult.log_quest.Count > 0)
                    currentQuestResult = currentDayResult.log_quest.Find(x => x.type.Equals(type));
            }

            int processQuest = 0;
            if (currentQuestResult != null)
                processQuest = currentQuestResult.process;

            for (int j = 0; j < currentQuestSelect.list_milestone.Count; j++)
            {
                var isReceived = false;
                if (currentQuestResult != null && currentQuestResult.milestone_received != null)
                    isReceived = currentQuestResult.milestone_received.Exists(x => x == currentQuestSelect.list_milestone[j]);
                listQuestItem.Add(new Event7DayQuestItemDetail()
                {
                    have = processQuest,
                    require = currentQuestSelect.list_milestone[j],
                    reward = currentQuestSelect.list_reward[j],
                    type = type,
                    is_rewarded = isReceived,
                });
            }
            listResult.Add(new ListQuestDetail()
            {
                type = type,
                listQuest = listQuestItem
            });
        }

        // Must be assigned before the notification refresh, which reads listQuestDetails.
        listQuestDetails = listResult;
        ReloadAllQuestNotification();
    }

    /// <summary>
    /// Invokes the button's onClick delegates directly and sets its toggle to true, which
    /// reproduces a user click without input.
    /// </summary>
    void SetClickButton(Transform btn)
    {
        if (btn.GetComponent<UIButton>() != null)
            EventDelegate.Execute(btn.GetComponent<UIButton>().onClick);
        if (btn.GetComponent<UIToggle>() != null)
            btn.GetComponent<UIToggle>().value = true;
    }

    /// <summary>
    /// Sends the selected day, the parsed type name and the milestone value. A type string that
    /// doesn't parse is sent as "UNKNOWN".
    /// </summary>
    void GetReward(Event7DayTypeQuest type, int mile)
    {
        JSONObject jSend = new JSONObject();
        jSend.AddField("day", IndexDaySelect);
        jSend.AddField("type", type.ToString());
        jSend.AddField("milestone", mile);

        StartCoroutine(RequestManager.staticScript.RequestPost(
            GameAPI.UrlEvent7DayGetReward, jSend.ToString(), OnGetRewardSuccess));
    }

    void OnGetRewardSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        // Applies the reward to the local player as well as showing it.
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);

        // Marks and redraws the clicked row immediately, then patches the log below so the rebuilt
        // list keeps the claimed state.
        questLastFocus.GetComponent<Event7DayQuestDetail>().Quest.is_rewarded = true;
        questLastFocus.GetComponent<Event7DayQuestDetail>().Reload();
        Event7DayQuestItemDetail dataQuest = questLastFocus.GetComponent<Event7DayQuestDetail>().Quest;

        //Update local
        if (dataQuest.Type == Event7DayTypeQuest.REWARD_BONUS)
        {
            // REWARD_BONUS writes into list_log_event directly; the other branches go through
            // CurrentDayResultSelect.
            _lastLogResult.list_log_event[IndexDaySelect].is_received_reward_bonus = true;
        }
        else if (dataQuest.Type == Event7DayTypeQuest.USE_COIN)
        {
            // Records the claimed threshold value, creating the list on first claim.
            if (CurrentDayResultSelect.coin_used_rewarded == null)
                CurrentDayResultSelect.coin_used_rewarded = new List<int>() { dataQuest.require };
            else
                CurrentDayResultSelect.coin_used_rewarded.Add(dataQuest.require);
        }
        else
        {
            // Records the milestone value in the log entry with the same type. Nothing is stored
            // if no such entry exists.
            var quest = CurrentDayResultSelect.log_quest.Find(x => x.type.Equals(dataQuest.type));
            if (quest != null)
            {
                if (quest.milestone_received == null)
                    quest.milestone_received = new List<int>() { dataQuest.require };
                else
                    quest.milestone_received.Add(dataQuest.require);
            }
        }
        // Rebuilds every row from the patched log so that the claimed flags come from data.
        RefreshListQuestInDay();
        ReloadAllQuestNotification();
    }

    void BuyItemSale()
    {
        JSONObject jSend = new JSONObject();
        // The purchase request carries only the day index.
        jSend.AddField("day", IndexDaySelect);

        StartCoroutine(RequestManager.staticScript.RequestPost(
            GameAPI.UrlEvent7DayBuyItem, jSend.ToString(), OnRequestBuyItemSuccess));
    }

    void OnRequestBuyItemSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward);
        SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(reward.coin_change);

        // Marking the day as bought makes ReloadGroupUuDai disable the buy button.
        CurrentDayResultSelect.is_buy_item = true;
        ReloadGroupUuDai();
    }

    public void OnBtnCloseClick()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
    }

    public void OnBtnDayClick(GameObject obj)
    {
        // Day buttons are named by two-digit index, so int.Parse("03") gives 3.
        int i = int.Parse(obj.name);
        IndexDaySelect = i;
        // The order matters. The index must be set first, and the quest buttons must exist before
        // RefreshListQuestInDay sets their badges. Clicking BtnPhucLoi then opens group 0.
        ReloadListBtnQuest();
        RefreshListQuestInDay();
        SetClickButton(BtnPhucLoi);

        ReloadGroupUuDai();
    }

    public void OnBtnQuestPhucLoiClick()
    {
        // -1 selects the PHUC_LOI group in ReloadTabQuestDetail.
        IndexTabQuestSelect = -1;
        ReloadTabQuestDetail();
    }

    public void OnBtnQuestOtherClick(GameObject obj)
    {
        IndexTabQuestSelect = int.Parse(obj.name);
        ReloadTabQuestDetail();
    }

    public void OnBtnQuestUuDaiClick()
    {
        // ReloadTabQuestDetail treats 10 as the UuDai tab, so a quest tab at index 10 would open
        // UuDai instead.
        IndexTabQuestSelect = 10;
        ReloadTabQuestDetail();
    }

    public void OnBtnAcceptRewardClick(GameObject obj)
    {
        // Kept for OnGetRewardSuccess, which updates this object's row.
        questLastFocus = obj;
        Event7DayQuestItemDetail quest = obj.GetComponent<Event7DayQuestDetail>().Quest;
        GetReward(quest.Type, quest.require);
    }

    public void OnBtnBuyItemUuDaiClick()
    {
        BuyItemSale();
    }


    public void ViewInfoItemUuDai()
    {
        var data = CurrentDaySelect.item;
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(data, PopupItemInfoController.ItemInfoType.DetailInfo);
    }

    #region Reload View

    /// <summary>
    /// Reuses an existing button or clones the prefab under ScrollBtnDay, named by index. Buttons
    /// are never removed, so the list only grows.
    /// </summary>
    Transform GetBtnDayByIndex(int index)
    {
        if (index < listBtnDay.Count)
            return listBtnDay[index];
        var newInfo = Instantiate(PrefapBtnDay) as Transform;
        newInfo.parent = ScrollBtnDay;
        newInfo.localScale = Vector3.one;
        newInfo.name = index.ToString("00");
        listBtnDay.Add(newInfo);
        return newInfo;
    }

    Transform GetBtnTabQuestByIndex(int index)
    {
        if (index < listBtnQuest.Count)
            return listBtnQuest[index];
        var newInfo = Instantiate(PrefapBtnQuest) as Transform;
        // Quest buttons live under the first child of ScrollBtnQuest, the object whose UIGrid is
        // repositioned.
        newInfo.parent = ScrollBtnQuest.GetChild(0);
        newInfo.localScale = Vector3.one;
        newInfo.name = index.ToString("00");
        listBtnQuest.Add(newInfo);
        return newInfo;
    }

    void ReloadGroupUuDai()
    {
        ItemUd.GetComponent<ItemObjectScript>().LoadItem(CurrentDaySelect.item);
        LblUdItemName.GetComponent<UILabel>().text = CurrentDaySelect.item.GetItemName;
        LblUdDetailPrice.GetComponent<UILabel>().text = string.Format(GameText.DetailSaleItemEvent7Day,
            CurrentDaySelect.price, CurrentDaySelect.price_discount);
        // Buying is allowed only when the item is not yet bought and the selected day is the
        // server's current day.
        BtnUdBuy.GetComponent<UIButton>().isEnabled = !CurrentDayResultSelect.is_buy_item && IndexDaySelect == _lastLogResult.day;
    }

    void ReloadDay()
    {
        var listData = GameManager.gameData.list_event_newbie;
        for (int i = 0; i < listData.Count; i++)
        {
            var btnDay = GetBtnDayByIndex(i);
            // Labels are 1-based, so button 0 reads as day 1.
            btnDay.Find("Label").GetComponent<UILabel>().text = string.Format("{0} {1}", GameText.TIME_DAY, i + 1);
        }
        ScrollBtnDay.GetComponent<UIGrid>().Reposition();
    }

    void ReloadListBtnQuest()
    {
        // Starts at 1 so the prefab button is never parked under Hidden. The loop below moves
        // needed buttons back under the grid.
        for (int i = 1; i < listBtnQuest.Count; i++)
            listBtnQuest[i].parent = Hidden;

        for (int i = 0; i < ListQuestInDaySelect.Count; i++)
        {
            var btnQuest = GetBtnTabQuestByIndex(i);
            btnQuest.Find("Label").GetComponent<UILabel>().text = ListQuestInDaySelect[i].name;
            btnQuest.parent = ScrollBtnQuest.GetChild(0);
        }

        // The grid and scroll view are reset after buttons change parent so the layout matches the
        // visible set.
        ScrollBtnQuest.GetChild(0).GetComponent<UIGrid>().Reposition();
        ScrollBtnQuest.GetComponent<UIScrollView>().ResetPosition();
    }

    void ReloadAllQuestNotification()
    {
        // The PHUC_LOI badge shows only on the server's current day, while quest tab badges ignore
        // the day.
        BtnPhucLoi.Find("Noti").gameObject.SetActive(listQuestDetails[0].HaveReward && IndexDaySelect == _lastLogResult.day);
        for (int i = 1; i < listQuestDetails.Count; i++)
        {
            // Group i maps to button i-1 because group 0 is PHUC_LOI.
            listBtnQuest[i - 1].Find("Noti").gameObject.SetActive(listQuestDetails[i].HaveReward);
        }
    }

    void ReloadAllDayNotification()
    {
        for (int i = 0; i < listBtnDay.Count; i++)
        {
            listBtnDay[i].Find("Noti").gameObject.SetActive(i == _lastLogResult.day);
        }
    }

    void ReloadTabQuestDetail()
    {
        // 10 only switches to the UuDai panel; no quest list is loaded.
        if (IndexTabQuestSelect == 10)
        {
            TypeGroup = ETypeGroup.UuDai;
            return;
        }
        // Set to PhucLoi, then overwritten with Other for quest tabs. Both values show TabOther.
        TypeGroup = ETypeGroup.PhucLoi;
        var listData = new List<Event7DayQuestItemDetail>();
        if (IndexTabQuestSelect == -1)
        {
            listData = listQuestDetails.Find(x => x.Type == Event7DayTypeQuest.PHUC_LOI).listQuest;
        }
        else
        {
            TypeGroup = ETypeGroup.Other;
            Event7DayQuestData currentSelect = CurrentDaySelect.list_quest[IndexTabQuestSelect];
            var _type = currentSelect.type;
            // The first group with the same type string is used, so two quests sharing a type
            // would show the same rows.
            listData = listQuestDetails.Find(x => x.type.Equals(_type)).listQuest;
        }

        StartCoroutine(ReloadDataScrollOther(listData));
    }

    /// <summary>
    /// Loads the rows one frame later, after the TypeGroup setter has activated TabOther.
    /// </summary>
    IEnumerator ReloadDataScrollOther(List<Event7DayQuestItemDetail> listData)
    {
        yield return null;
        TabOther.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listData);
    }
    #endregion

    #region JSON Class

    /// <summary>
    /// Deserialized server log; day is the server's current day index.
    /// </summary>
    class Event7DayResultData
    {
        public int day { get; set; }
        public List<Event7DayResultDetailData> list_log_event { get; set; }
    }

    class Event7DayResultDetailData
    {
        public int index { get; set; }
        public bool is_received_reward_bonus { get; set; }
        public bool is_buy_item { get; set; }
        public int coin_used { get; set; }
        public List<int> coin_used_rewarded { get; set; }
        public List<Event7DayLogQuestData> log_quest { get; set; }
    }

    class Event7DayLogQuestData
    {
        public string type { get; set; }
        public int process { get; set; }
        public List<int> milestone_received { get; set; }
    }

    class ListQuestDetail
    {
        public string type { get; set; }
        public List<Event7DayQuestItemDetail> listQuest { get; set; }
        public Event7DayTypeQuest Type
        {
            get
            {
                try
                {
                    return (Event7DayTypeQuest)System.Enum.Parse(typeof(Event7DayTypeQuest), type);
                }
                catch (System.ArgumentException)
                {
                    return Event7DayTypeQuest.UNKNOWN;
                }
            }
        }
        /// <summary>
        /// True if any unclaimed row can be claimed. A row with require 0 always counts. HOA_SON
        /// rows count when have is between 1 and require. Other rows count when have is at least
        /// require. For example, have 3 and require 5 counts for HOA_SON but not for USE_COIN.
        /// </summary>
        public bool HaveReward
        {
            get
            {
                for (int i = 0; i < listQuest.Count; i++)
                {
                    if (listQuest[i].require == 0 && !listQuest[i].is_rewarded)
                        return true;
                    if (listQuest[i].Type != Event7DayTypeQuest.HOA_SON)
                    {
                        if (listQuest[i].have >= listQuest[i].require && !listQuest[i].is_rewarded)
                            return true;
                    }
                    else
                    {
                        if (listQuest[i].have <= listQuest[i].require && !listQuest[i].is_rewarded && listQuest[i].have > 0)
                            return true;
                    }
                }
                return false;
            }
        }
    }
    #endregion

}

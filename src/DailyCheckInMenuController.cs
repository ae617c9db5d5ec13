/*
 * Shows the daily check-in rewards in an infinite scroll and claims today's reward. Init runs once
 * to build list_item from the reward data and number each entry. LoadCheckIn then fills the
 * scroll, and OnUpdateCheckInObject marks each row as claimed, claimable today or pending by
 * comparing its index with the player's check-in count. A successful claim raises that count
 * locally, adds the reward and redraws before closing the menu.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyCheckInItemObject : InfiniteObject
{
    public GameObject ItemObject;
    public GameObject Lblname;
    public GameObject LblTitle;
    public GameObject CheckMark;
    public GameObject Highlight;
    public GameObject BtnClaim;
    public ItemCheckIn itemCheckIn;
    bool isRewarded;
    bool isHighlight;

    /// <summary>
    /// Loads the row with both states false. The real claimed and highlight state comes from
    /// OnUpdateCheckInObject.
    /// </summary>
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(ItemCheckIn))
        {
            LoadItem((ItemCheckIn)obj, false, false);
        }
        EventDelegate.Set(GetComponent<UIButton>().onClick, OnClickItem);
    }

    public void OnClickItem()
    {
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(itemCheckIn, PopupItemInfoController.ItemInfoType.DetailInfo);
    }

    public void LoadItem(ItemCheckIn item, bool isRewarded, bool isHighlight)
    {
        itemCheckIn = item;
        // A temporary ItemScript lets ItemObjectScript draw the reward. The quantity is truncated
        // from double, so 2.9 becomes 2.
        ItemScript itemScript = new ItemScript();
        itemScript.code = item.code;
        itemScript.quality = item.quality;
        itemScript.quantity = (int)item.quantity;
        itemScript.isFakeSetItem = item.is_item_set;
        itemScript.name = item.name;
        this.isHighlight = isHighlight;
        this.isRewarded = isRewarded;
        ItemObject.GetComponent<ItemObjectScript>().LoadItem(itemScript, false, string.Empty);
        CheckMark.SetActive(isRewarded);
        Highlight.SetActive(isHighlight);
        BtnClaim.SetActive(!isRewarded);
        // Claim is enabled only for an unclaimed, highlighted row: a rewarded row gives false
        // whatever the highlight, and otherwise the highlight decides.
        BtnClaim.GetComponent<UIButton>().isEnabled = isRewarded ? false : isHighlight;

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLine(Common.StrColorQuality(itemScript.name, itemScript.qualityNum));
        sb.AppendFormat("{0}: {1}", GameText.LBL_QUANTITY, itemScript.quantity);
        Lblname.GetComponent<UILabel>().text = sb.ToString();
        // The index is zero-based, so entry 0 reads as day 1.
        LblTitle.GetComponent<UILabel>().text = (item.index + 1).ToString() + " " + GameText.TIME_DAY;
    }
}
public class DailyCheckInMenuController : MzMenuController
{
    public GameObject ItemScroll;
    public GameObject ItemPrefab;
    public GameObject LblCountDay;
    public ItemCheckInData itemCheckInData
    {
        get
        {
            return GameManager.itemCheckInData;
        }
        set
        {
            GameManager.itemCheckInData = value;
        }
    }
    bool isInit;
    int countDay
    {
        get
        {
            return GameManager.playerUser.checkInCount;
        }
    }
    List<GameObject> listItemObj = new List<GameObject>();
    public override void EnableMenu(int subMenu = 0)
    {
        gameObject.SetActive(true);
        // Init appends to list_item, so this flag keeps it from running twice and duplicating
        // rows.
        if (!isInit)
        {
            Init();
            LoadCheckIn();
            isInit = true;
        }
        else
            LoadCheckIn();
    }
    public override void DisableMenu()
    {
        gameObject.SetActive(false);
        HudController.staticScript.RefreshHud();
    }
    void Init()
    {
        itemCheckInData.InitListItem();
        for (int i = 0; i < itemCheckInData.list_item.Count; i++)
            itemCheckInData.list_item[i].index = i;
    }
    /// <summary>
    /// The hint indexes the reward list by the check-in count; once every day is claimed the hint
    /// is cleared.
    /// </summary>
    void LoadCheckIn()
    {
        ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(itemCheckInData.list_item, OnUpdateCheckInObject);
        // Once the count reaches the list length there is no next reward to name, and indexing
        // with the count would run past the end.
        if (GameManager.playerUser.checkInCount >= itemCheckInData.list_item.Count)
            LblCountDay.GetComponent<UILabel>().text = string.Empty;
        else
        LblCountDay.GetComponent<UILabel>().text = string.Format(GameText.LBL_DAILY_CHECKIN_HINT, "[ff0000]" + "1" + "[-]",
            Common.StrColorQuality(itemCheckInData.list_item[GameManager.playerUser.checkInCount].name, itemCheckInData.list_item[GameManager.playerUser.checkInCount].qualityNum),
            itemCheckInData.list_item[GameManager.playerUser.checkInCount].quantity);
    }

    void OnUpdateCheckInObject(GameObject obj)
    {
        int index = obj.GetComponent<DailyCheckInItemObject>().itemCheckIn.index;
        // Rows before the count are claimed, and the row at the count is highlighted only if
        // today's claim is still open. With a count of 3 and no claim today, rows 0 to 2 show
        // checkmarks and row 3 is claimable.
        obj.GetComponent<DailyCheckInItemObject>().LoadItem(itemCheckInData.list_item[index], index < countDay, index == countDay && !GameManager.playerUser.isCheckInToday);
    }
    public void OnClickItemCheckIn()
    {
        // Prevents a second request on a day already claimed.
        if (GameManager.playerUser.isCheckInToday == false)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlCheckInReward, CheckInRewardSuccess));
        }
    }
    void CheckInRewardSuccess(string result)
    {
        // State is updated locally from the success response rather than by reloading the player.
        // The reward JSON is parsed into a RewardScript and added before the popup shows it.
        GameManager.playerUser.checkInCount++;
        GameManager.playerUser.isCheckInToday = true;
        RewardScript gift = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(gift);
        PopupMenuController.staticScript.PopupReward.ShowPopup(gift, string.Empty, string.Empty);
        LoadCheckIn();
        HomeMenuController.staticScript.OnClickCloseMenu();
    }
    public void OnClickBtnHint()
    {
    }
}
public class ItemCheckInData
{
    public string version;
    public List<RewardScript> list_reward { get; set; }
    public List<ItemCheckIn> list_item = new List<ItemCheckIn>();
    /// <summary>
    /// Takes the first entry of each reward's listItemShow as the displayed item, keeping reward
    /// order so list index equals day index.
    /// </summary>
    public void InitListItem()
    {
        for (int i = 0; i < list_reward.Count; i++)
        {
            list_item.Add(new ItemCheckIn()
            {
                code = list_reward[i].listItemShow[0].code,
                name = list_reward[i].listItemShow[0].name,
                quantity = list_reward[i].listItemShow[0].quantity,
                quality = list_reward[i].listItemShow[0].quality,
                description = list_reward[i].listItemShow[0].GetItemDescription
            });
        }
    }
}
public class ItemCheckIn
{
    public string code { get; set; }
    public string name { get; set; }
    public string doc_type { get; set; }
    public double quantity { get; set; }
    public string quality { get; set; }
    /// <summary>
    /// Maps quality names to a rank from 0 to 4. Any other value, null included, gives 0.
    /// </summary>
    public int qualityNum
    {
        get
        {
            switch (quality)
            {
                case "WHITE":
                    return 0;
                case "GREEN":
                    return 1;
                case "BLUE":
                    return 2;
                case "PURPLE":
                    return 3;
                case "YELLOW":
                    return 4;
            }
            return 0;
        }
    }
    public int vip_require { get; set; }
    public bool is_item_set { get; set; }
    public string description { get; set; }
    public int index { get; set; }
}

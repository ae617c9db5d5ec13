/*
 * Drives the accumulated-recharge menu. Enabling the menu clears the scroll and fetches the event
 * data. On success each milestone gets a back-reference to the shared data and its position, the
 * scroll is filled, the day label is set and a countdown coroutine is restarted. Each loaded row
 * gets click handlers. A claim click stores the matching reward, posts the claim, and on success
 * applies that reward to the player, closes the event menu and shows it. A failed fetch closes
 * this menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class NapTichLuyManager : MzMenuController
{
    public GameObject LblTimeCountDown;
    public GameObject LblDaily;

    public GameObject ScrollTichLuy;

    /// <summary>
    /// Last parsed response; it stays null until a fetch succeeds.
    /// </summary>
    NapTichLuyData bufferData;

    /// <summary>
    /// Reward of the milestone last clicked. It is set before the claim POST and read on success,
    /// so a second click before the reply replaces it.
    /// </summary>
    RewardScript templateReward;

    void Awake()
    {
        LblTimeCountDown.GetComponent<UILabel>().text = string.Empty;
        LblDaily.GetComponent<UILabel>().text = string.Empty;

        ScrollTichLuy.GetComponent<InfiniteScroll>().ItemInScrollPrefab.gameObject.SetActive(false);
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        ScrollTichLuy.GetComponent<InfiniteScroll>().ClearDataScroll();

        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetNapTichLuy, onRequestGetSuccess, onRequestGetFailrue));
    }

    void onRequestGetSuccess(string result)
    {
        bufferData = MzConverter.JsonToObject<NapTichLuyData>(result);
        // Back-references are set before the scroll loads, because LoadItemInScroll reads
        // main_data and tmp_index.
        for (int i = 0; i < bufferData.list_milestone.Count; i++)
        {
            bufferData.list_milestone[i].main_data = bufferData;
            bufferData.list_milestone[i].tmp_index = i;
        }
        ScrollTichLuy.GetComponent<InfiniteScroll>().LoadInfiniteScroll<NapTichLuyMilestone>(bufferData.list_milestone,onScrollRewardsUpdate);
        
        LblDaily.GetComponent<UILabel>().text = bufferData.day_of_event + " " + GameText.EVT_NTL_DAY;

        // Stopping by string only affects coroutines started with the same string, so both calls
        // use the name and a repeated success leaves one countdown running.
        StopCoroutine("countingTimeRemaining");
        StartCoroutine("countingTimeRemaining");
    }

    /// <summary>
    /// Every minute this recomputes the time left from the event end and the server clock and shows
    /// whole days, hours and minutes. For example, 1 day 2 h 30 min 59 s shows as 1, 2 and 30.
    /// </summary>
    IEnumerator countingTimeRemaining() // event count down
    {
        while (true)
        {
            System.DateTime endTime = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.NapTichLuy);
            System.DateTime nowTime = TimeServerController.StaticScript.Now;

            System.TimeSpan tmpTime = endTime - nowTime;
            LblTimeCountDown.GetComponent<UILabel>().text = string.Format("{0} {1} {2} {3} {4} {5}"
                                                                                , tmpTime.Days, GameText.EVT_NTL_DAY
                                                                                , tmpTime.Hours, GameText.EVT_NTL_HOUR
                                                                                , tmpTime.Minutes, GameText.EVT_NTL_MIN);
            // The label refreshes once a minute, so it can lag by up to 60 seconds.
            yield return new WaitForSeconds(60f);
        }
    }

    void onRequestGetFailrue(RequestResult result)
    {
        DisableMenu();
    }

    /// <summary>
    /// Runs for each row the scroll loads. EventDelegate.Set replaces earlier handlers, so reused
    /// rows do not stack clicks.
    /// </summary>
    void onScrollRewardsUpdate(GameObject sender)
    {
        NapTichLuyItemRewardDetail tmp = sender.GetComponent<NapTichLuyItemRewardDetail>();
        EventDelegate.Set(tmp.btnStatus.onClick, delegate
        {
            // The closure reads tmp.bufferData at click time, so it uses whatever milestone the
            // row currently holds.
            onBtnReceiveRewardClick(tmp.bufferData);
        });

        //load icon click event
        List<ItemObjectScript> listGameObject = tmp.tmpItemsList;

        for (int i = 0; i < listGameObject.Count; i++)
        {
            // objItem is declared inside the loop, so each delegate captures its own icon.
            GameObject objItem = listGameObject[i].gameObject;
            EventDelegate.Set(objItem.GetComponent<UIButton>().onClick, delegate
            {
                ViewItemDetail(objItem);
            });
        }
    }

    /// <summary>
    /// The icon's name is parsed as an index into the parent row's listItemDisplay, and names that
    /// are not numbers are ignored.
    /// </summary>
    void ViewItemDetail(GameObject obj)
    {
        int index = -1;
        if (int.TryParse(obj.name, out index))
        {
            ItemScript item = obj.transform.parent.GetComponent<NapTichLuyItemRewardDetail>().listItemDisplay[index];
            PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
        }
    }

    void onBtnReceiveRewardClick(NapTichLuyMilestone senderData)
    {
        // The reward is picked by the milestone's tmp_index from the shared rewards list.
        templateReward = senderData.main_data.rewards[senderData.tmp_index];

        JSONObject tmpObj = new JSONObject();
        tmpObj.AddField("reward_id", senderData.reward_id);
        tmpObj.AddField("coin_require", senderData.coin_require);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlNhanThuongNapTichLuy, tmpObj.ToString(), onReceiveRewardSuccess));
    }

    void onReceiveRewardSuccess(string result)
    {
        // The reward applied here is the one held from the click, and the response string is not
        // read.
        GameManager.playerUser.AddExp(templateReward.exp);
        
        if (templateReward.silver_change != null)
            GameManager.playerUser.SetSilverChange(templateReward.silver_change);
        if (templateReward.coin_change != null)
            GameManager.playerUser.SetCoinChange(templateReward.coin_change);

        if (templateReward.items != null)
            GameManager.playerUser.AddListItem(templateReward.items);

        SuKienManager.StaticScript.DisableMenu();
        PopupMenuController.staticScript.PopupReward.ShowPopup(templateReward);
    }

    /// <summary>
    /// The VIP popup is found by scene search and opened at page 0; nothing opens if none exists.
    /// </summary>
    public void OnBtnTichLuyClick()
    {
        SuKienManager.StaticScript.DisableMenu();

        PopupMenuController popupMenu = FindObjectOfType<PopupMenuController>();
        if (popupMenu != null)
            popupMenu.PopupVip.ShowPopup(0, false);
    }

    public void OnBtnHelpClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.NAPXUTICHLUY));
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
    }
} //end of class

/*
 * Drives the achievement window. On each show it fetches the player's achievement progress from
 * the server, sorts it and loads it into an infinite scroll whose rows are AchievementObject
 * instances. When loading finishes, the first row's click is fired, so the right panel opens on
 * that entry. Clicking a row fills the description, completion count, reward icons and receive
 * button from the static AchievementData matched by id. Claiming posts the focused id and, on
 * success, adds the reward locally and marks the process received. Closing counts passed but
 * unclaimed entries into the achievement notification badge.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-player progress for one achievement, parsed from the server response. achievementData
/// searches the game data by achievement_id on every access, so an id with no match yields the
/// type's default value.
/// </summary>
public class AchievementProcess
{
    public AchievementData achievementData
    {
        get
        {
            return GameManager.gameData.achievements.Find(x => x.achievement_id == this.achievement_id);
        }
    }

    /// <summary>
    /// Current progress count, shown against the definition's goal as process/goal.
    /// </summary>
    public int process;
    public bool is_pass;
    public bool is_recieved_reward;
    public string achievement_id;
}

public class AchievementMenuController : MzMenuController
{
    /// <summary>
    /// The server's achievement response is deserialized into this shape, with the progress list
    /// under achievements.
    /// </summary>
    private class AchievementsStatus
    {
        public List<AchievementProcess> achievements;

    }

    private List<AchievementData> achievements
    {
        get
        {
            return GameManager.gameData.achievements;
        }
    }

    public UILabel lblLeftWndTitle;
    public UILabel lblRightWndTitle;

    public UIButton btnClose;
    public UILabel lblDescription;
    public UILabel lblCompleteStatus;
    public UILabel disp_Awards;
    public UILabel disp_Achievement;
    public UILabel lblAhievement;

    public UIButton btnReceive;
    public Transform scrollViewAchievements;
    public GameObject TableReward;
    public List<GameObject> listItemReward;
    public Transform rightContent;

    /// <summary>
    /// Set by onInitialize so button handlers and static labels are wired only once across repeated
    /// shows.
    /// </summary>
    private bool inited;

    private AchievementsStatus statusData;

    /// <summary>
    /// Highlighted row and its process. Rows are recycled, so OnUpdateAchievementObject re-applies
    /// focus by comparing against focusProcess. focusProcess also supplies the id sent when
    /// claiming.
    /// </summary>
    private GameObject focusObj;
    private AchievementProcess focusProcess;

    /// <summary>
    /// Definition last shown in the right panel; ViewItemInfo indexes its reward list by the
    /// clicked icon's name.
    /// </summary>
    private AchievementData lastTmpAchievementData = new AchievementData();

    public override void EnableMenu(int subMenu = 0)
    {
        ShowMe();
    }

    public override void DisableMenu()
    {
        gameObject.SetActive(false);
        focusObj = null;
        focusProcess = null;

        // statusData stays null until a fetch succeeds, and then the badge is left untouched.
        // Example: three entries passed, one already received, gives a badge count of 2.
        if (statusData != null)
        {
            int count = 0;
            for (int i = 0; i < statusData.achievements.Count; i++)
            {
                if (statusData.achievements[i].is_pass && !statusData.achievements[i].is_recieved_reward)
                {
                    count++;
                }
            }
            NotificationController.staticScript.SetNotif(VLNotificationType.ACHIEVEMENT, count);
        }
    }

    public void ShowMe()
    {
        if (!inited)
            onInitialize();

        // Both panels stay hidden until the request returns, so content from a previous show is
        // not seen while loading.
        rightContent.gameObject.SetActive(false);
        scrollViewAchievements.gameObject.SetActive(false);
        gameObject.SetActive(true);
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlAchievement, new RequestResponseSuccess(onRequestSuccess), new RequestResponseFailure(onRequestFailure)));
    }

    /// <summary>
    /// Any failed fetch closes the whole menu.
    /// </summary>
    private void onRequestFailure(RequestResult result)
    {
        HideMe();
    }

    private void onRequestSuccess(string result)
    {
        statusData = MzConverter.JsonToObject<AchievementsStatus>(result);
        // Sorting with the shared comparer sets the scroll order, rather than the server's order.
        statusData.achievements.Sort(Common.CompareAchievementProcessByPasDe);
        scrollViewAchievements.gameObject.SetActive(true);

        InfiniteScrollLoadOption option = new InfiniteScrollLoadOption();
        option.onUpdateObject = OnUpdateAchievementObject;
        // EventDelegate.Set replaces any earlier callbacks on the option's done event.
        EventDelegate.Set(option.onLoadScrollDone, OnLoadScrollDone);

        scrollViewAchievements.GetComponent<InfiniteScroll>().LoadInfiniteScroll(statusData.achievements, option);
    }

    private void OnLoadScrollDone()
    {
        // Runs the first listed row's click so the right panel fills. This has a precondition: the
        // scroll must hold at least one item.
        EventDelegate.Execute(scrollViewAchievements.GetComponent<InfiniteScroll>().listItemInScroll[0].GetComponent<UIButton>().onClick);
    }

    private void OnUpdateAchievementObject(GameObject obj)
    {
        // Set, not Add, so a recycled row does not pile up handlers from its earlier content.
        EventDelegate.Set(obj.GetComponent<UIButton>().onClick, () => { onAchievementClick(obj); });
        obj.GetComponent<AchievementObject>().SetFocus(obj.GetComponent<AchievementObject>().process == focusProcess);
    }

    /// <summary>
    /// Moves the highlight to the clicked row, then rebuilds the right panel from that row's
    /// process and its matched definition.
    /// </summary>
    public void onAchievementClick(GameObject obj)
    {
        if (focusObj != null)
            focusObj.GetComponent<AchievementObject>().SetFocus(false);

        obj.GetComponent<AchievementObject>().SetFocus(true);
        focusObj = obj;
        AchievementProcess process = obj.GetComponent<AchievementObject>().process;
        focusProcess = process;

        if (!rightContent.gameObject.activeInHierarchy)
        {
            rightContent.gameObject.SetActive(true);
        }

        var data = GameManager.gameData.achievements.Find(x => x.achievement_id == process.achievement_id);

        lblDescription.text = data.detail;

        // NGUI color tag: green when passed, red otherwise, closed by [-]. For example, progress 3
        // of goal 5 ends in 3/5 shown in red.
        lblCompleteStatus.text = string.Format("{0}{1}: {2}/{3}[-]", process.is_pass ? "[00ff00]" : "[ff0000]", GameText.LBL_COMPLETE, process.process, process.achievementData.goal);

        lblAhievement.text = data.name;

        var pass = process.is_pass;
        var recieved = process.is_recieved_reward;
        // Claiming is enabled only when the achievement is passed and its reward has not been
        // received.
        btnReceive.isEnabled = pass && !recieved;
        btnReceive.transform.GetChild(0).GetComponent<UILabel>().text = !pass ? GameText.LBL_REWARDAVAILABLE : !recieved ? GameText.LBL_REWARDAVAILABLE : GameText.LBL_REWARDED;

        // Reward slots form a fixed pool. The first N slots show items, where N is the reward's
        // item count, and the rest are hidden and cleared. For example, 2 items in 4 slots leaves
        // slots 2 and 3 hidden.
        for (int i = 0; i < listItemReward.Count; i++)
        {
            if (i < data.reward.listItemShow.Count)
            {
                listItemReward[i].SetActive(true);
                listItemReward[i].GetComponent<ItemObjectScript>().LoadItem(data.reward.listItemShow[i], true, string.Empty);
                // A per-iteration copy is captured so each handler refers to its own slot and not
                // to the shared loop variable.
                GameObject objShow = listItemReward[i];
                EventDelegate.Set(objShow.GetComponent<UIButton>().onClick, () => { ViewItemInfo(objShow); });
            }
            else
            {
                listItemReward[i].SetActive(false);
                listItemReward[i].GetComponent<ItemObjectScript>().ClearItem();
            }
        }
        // Repositions the table after slots are toggled so the visible icons are laid out
        // together.
        TableReward.GetComponent<UITable>().Reposition();
        lastTmpAchievementData = data;
    }

    private void ViewItemInfo(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        int index = 0;
        // The slot's GameObject name is parsed as its index into the reward list; a non-numeric
        // name opens nothing.
        if (int.TryParse(obj.name, out index))
        {
            ItemScript item = lastTmpAchievementData.reward.listItemShow[index];
            PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
        }
    }

    private void onInitialize()
    {
        inited = true;
        EventDelegate.Set(btnClose.onClick, HideMe);
        EventDelegate.Set(btnReceive.onClick, onBtnReceiveClick);
        lblLeftWndTitle.text = GameText.ACHI_TITLE;
        lblRightWndTitle.text = GameText.ACHI_TITLE;
        disp_Achievement.text = GameText.LBL_DETAIL + ":";
        disp_Awards.text = GameText.ACHI_REWARD + ":";
    }

    public void HideMe()
    {
        // Closing is delegated to the home menu controller.
        HomeMenuController.staticScript.OnClickCloseMenu();
    }

    /// <summary>
    /// Sends focusProcess's id, so a row must have been focused first. No failure callback is
    /// passed, so nothing here changes if the claim fails.
    /// </summary>
    public void onBtnReceiveClick()
    {
        JSONObject data = new JSONObject();
        data.AddField("achievement_id", focusProcess.achievement_id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlAchievementReward, data.Print(), new RequestResponseSuccess(onReceiveRequestSuccess)));
    }

    private void onReceiveRequestSuccess(string result)
    {
        JSONObject json = new JSONObject(result);

        // The reward is read from the response's reward field and added to the player before the
        // popup shows.
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(json.GetField("reward").ToString());
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);

        btnReceive.isEnabled = false;
        btnReceive.transform.GetChild(0).GetComponent<UILabel>().text = GameText.LBL_REWARDED;

        // Updating the shared process object keeps row data and the DisableMenu badge count in
        // step without refetching.
        focusProcess.is_recieved_reward = true;
    }

    public void OnBtnHelperClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.ACHIEVEMENT));
    }
}

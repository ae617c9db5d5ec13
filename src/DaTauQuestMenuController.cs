/*
 * Drives the menu for one server-tracked quest chain. Each server call (view, change, cancel,
 * claim, quick complete, series reward, item submit) feeds its JSON reply back into questData, and
 * RefreshQuestView then redraws the labels, the button visibility and the three reward slots from
 * it. LoadReward also fills questData.defineReward in slot order, so a later claim sends the
 * reward kind of the slot the player picked. The Doing button sends the player to another menu or
 * map, chosen from questData.go_to. Every handler that reads questData assumes a quest reply has
 * already arrived after EnableMenu.
 */
using UnityEngine;
using System.Collections.Generic;

public class DaTauQuestMenuController : MzMenuController
{
    /// <summary>
    /// Where the Doing button sends the player. type and item_require_type arrive as raw strings
    /// and are parsed again on each read.
    /// </summary>
    private class QuestLocation
    {
        public enum QuestLocationType
        {
            UNKNOWN,
            QUEST_FIGHTING,
            QUEST_FIND_ITEM,
            QUEST_MYSTERIOUS,
            QUEST_UPGRADE_EXP,
            QUEST_KILL_MOB,
            QUEST_USE_ITEM,
            QUEST_TONGKIM,
            QUEST_FIND_OPTION,
            QUEST_FIND_EQUIPMENT,
            QUEST_PK_MAP,
            QUEST_KILL_BOSS,
        }

        public string type;
        public string map_id;
        public string item_require_type;

        public QuestLocationType questType
        {
            get
            {
                // Any string that fails to parse is caught and reported as UNKNOWN.
                // OnClickBtnDoing then handles it in its default branch.
                try
                {
                    return MzUtilities.ToEnum<QuestLocationType>(type, true);
                }
                catch
                {
                    return QuestLocationType.UNKNOWN;
                }
            }
        }
        public ItemScript.ItemType itemType
        {
            get
            {
                // Same fallback as questType: a failed parse yields ItemScript.ItemType.UNKNOWN,
                // which then matches only inventory items whose own type is UNKNOWN.
                try
                {
                    return MzUtilities.ToEnum<ItemScript.ItemType>(item_require_type, true);
                }
                catch
                {
                    return ItemScript.ItemType.UNKNOWN;
                }
            }
        }
    }

    /// <summary>
    /// Shape of the claim reply: the next quest state plus the reward that was granted.
    /// </summary>
    private class CompleteQuestData
    {
        public QuestDaTauData quest;
        public RewardScript reward;
    }
    /// <summary>
    /// Quest state as sent by the server. It is replaced whole on each quest reply, except after
    /// quick complete, which edits process in place.
    /// </summary>
    private class QuestDaTauData
    {
        public string name { get; set; }
        public string description { get; set; }
        public int milestone { get; set; }
        public int process { get; set; }
        public int coin_change_quest { get; set; }
        public CoinChange coin_change { get; set; }
        public int quest_completed { get; set; }
        public int milestone_big_reward { get; set; }
        public int count_milestone_received { get; set; }
        public int coin_quick_complete { get; set; }
        public RewardScript reward { get; set; }
        /// <summary>
        /// Filled by LoadReward with one entry per shown reward slot, in slot order.
        /// LoadQuestReward indexes it with the clicked slot number.
        /// </summary>
        public List<string> defineReward { get; set; }
        public QuestLocation go_to { get; set; }
        /// <summary>
        /// True once progress reaches the target, e.g. process 5 of milestone 5. This switches the
        /// buttons from working on the quest to claiming it.
        /// </summary>
        public bool canComplete
        {
            get { return process >= milestone; }
        }

        /// <summary>
        /// One-based number of the quest in progress: with 4 quests completed, the view shows quest
        /// 5.
        /// </summary>
        public int currentQuest
        {
            get { return quest_completed + 1; }
        }

        /// <summary>
        /// The series reward becomes claimable when completed quests reach milestone_big_reward,
        /// e.g. 10 of 10.
        /// </summary>
        public bool canClaimBigReward
        {
            get { return quest_completed >= milestone_big_reward; }
        }
    }

    public GameObject QuestView;
    public GameObject LblQuest;
    public GameObject LblProgress;
    public GameObject LblCompletedQuest;
    public GameObject LblDialog;
    public GameObject BtnCancel;
    public GameObject BtnChange;
    public GameObject BtnReward;
    public GameObject BtnDoing;
    public GameObject BtnQuickComplete;
    public GameObject BtnRewardSeries;
    public GameObject SelectReward;
    public GameObject GroupSelectReward;
    public List<GameObject> listReward;
    public List<GameObject> listSelectReward;

    private List<string> listWrongId = new List<string>();
    private QuestDaTauData questData;
    /// <summary>
    /// Milestone reward table shared from game data. LoadListRewardListData turns it into popup
    /// rows.
    /// </summary>
    private List<RewardQuestData> rewardQuest
    {
        get { return GameManager.gameData.reward_quest; }
    }


    /// <summary>
    /// Flavor lines. EnableMenu shows one of them, picked at random, each time the menu opens.
    /// </summary>
    private List<string> listDialog = new List<string>()
    {
        GameText.Quest_Dialog1,
        GameText.Quest_Dialog2,
        GameText.Quest_Dialog3,
        GameText.Quest_Dialog4,
        GameText.Quest_Dialog5,
        GameText.Quest_Dialog6,
        GameText.Quest_Dialog7,
    };

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu();
        // Hidden until the quest reply arrives, because RefreshQuestView makes it visible again
        // and needs questData to do so.
        QuestView.SetActive(false);
        LoadQuestInfo();
        SelectReward.SetActive(false);
        // Random.Range with int bounds excludes the upper bound, so any of the seven lines can be
        // picked. The leading NGUI color tag makes the text black.
        LblDialog.GetComponent<UILabel>().text = "[000000]" + listDialog[UnityEngine.Random.Range(0, listDialog.Count)];
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
        // The quest notification badge follows the last drawn state: count 1 if the claim button
        // was showing, otherwise 0.
        NotificationController.staticScript.SetNotif(VLNotificationType.QUEST, BtnReward.activeSelf ? 1 : 0);
    }

    /// <summary>
    /// Redraws every widget from questData. Each reply handler calls it, and it must run only after
    /// questData is set.
    /// </summary>
    private void RefreshQuestView()
    {
        QuestView.SetActive(true);

        string qStr = GameText.Quest_At + " [00ff00] " + questData.currentQuest + "[-]\n\n";
        qStr += questData.name + "\n\n";
        qStr += questData.description + "\n\n";

        LblQuest.GetComponent<UILabel>().text = qStr;
        // Progress shows red while below target and green once reached, e.g. 3/5 red and 5/5
        // green. [-] closes the NGUI color.
        LblProgress.GetComponent<UILabel>().text = GameText.LBL_PROGRESS + ": " + (!questData.canComplete ? "[ff0000]" + questData.process + "[-]/" + questData.milestone : "[00ff00]" + questData.process + "/" + questData.milestone + "[-]");

        LblCompletedQuest.GetComponent<UILabel>().text = (!questData.canClaimBigReward ? "[ff0000]" : "[00ff00]") + questData.quest_completed + "[-]/[00ff00]" + questData.milestone_big_reward + "[-]";

        // Cancel, change, doing and quick complete are shown only while the quest is unfinished,
        // and the claim button only once it is finished. So exactly one of these two sets is
        // visible.
        BtnCancel.SetActive(!questData.canComplete);
        BtnChange.SetActive(!questData.canComplete);
        BtnReward.SetActive(questData.canComplete);
        BtnDoing.SetActive(!questData.canComplete);
        BtnRewardSeries.GetComponent<UIButton>().isEnabled = questData.canClaimBigReward;
        // The cost label is found as a child named Cost on the quick complete button, so this
        // lookup depends on that name.
        BtnQuickComplete.transform.Find("Cost").GetComponent<UILabel>().text = questData.coin_quick_complete.ToString();
        BtnQuickComplete.SetActive(!questData.canComplete);

        LoadReward();
    }

    /// <summary>
    /// Fills up to three reward slots and rebuilds defineReward to match. listReward and
    /// listSelectReward must each hold at least three objects.
    /// </summary>
    private void LoadReward()
    {
        // Reset on each redraw so entries never carry over from an earlier quest. If reward is
        // null, the list stays empty and the slots keep their previous state.
        questData.defineReward = new List<string>();
        if (questData.reward != null)
        {
            if (!MzUtilities.IsNullOrEmpty(questData.reward.listItemShow))
            {
                // Slots beyond the reward count are hidden. With two rewards, slots 0 and 1 show,
                // slot 2 is hidden, and defineReward gets two entries.
                for (int i = 0; i < 3; i++)
                {
                    if (i < questData.reward.listItemShow.Count)
                    {
                        listReward[i].GetComponent<ItemObjectScript>().LoadItem(questData.reward.listItemShow[i], false);
                        // Copy of the reward in the selection panel. Its ClaimReward button works
                        // only once the quest can be completed.
                        listSelectReward[i].transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(questData.reward.listItemShow[i], true);
                        listSelectReward[i].transform.Find("ClaimReward").GetComponent<UIButton>().isEnabled = questData.canComplete;
                        // Coin, experience and silver are sent under their own kind names; every
                        // other item type is claimed as ITEM.
                        switch (questData.reward.listItemShow[i].itemType)
                        {
                            case ItemScript.ItemType.COIN:
                                questData.defineReward.Add("COIN");
                                break;
                            case ItemScript.ItemType.EXP:
                                questData.defineReward.Add("EXP");
                                break;
                            case ItemScript.ItemType.SILVER:
                                questData.defineReward.Add("SILVER");
                                break;
                            default:
                                questData.defineReward.Add("ITEM");
                                break;
                        }
                        listReward[i].SetActive(true);
                        listSelectReward[i].SetActive(true);
                    }
                    else
                    {
                        listReward[i].SetActive(false);
                        listSelectReward[i].SetActive(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < 3; i++)
                {
                    listReward[i].SetActive(false);
                    listSelectReward[i].SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Shared handler for view, change and cancel replies, since each returns the full current
    /// quest. The coin balance is synced from coin_change before the redraw.
    /// </summary>
    private void LoadQuestInfoSucceed(string result)
    {
        questData = MzConverter.JsonToObject<QuestDaTauData>(result);
        GameManager.playerUser.SetCoinChange(questData.coin_change);
        RefreshQuestView();
    }

    private void LoadQuestInfo()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlQuestView, LoadQuestInfoSucceed));
    }

    private void LoadQuestChange()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlQuestChange, LoadQuestInfoSucceed));
    }

    private void LoadQuestCancel()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlQuestCancel, LoadQuestInfoSucceed));
    }

    /// <summary>
    /// The claim reply carries the next quest, so the view switches to it first. The granted reward
    /// is then added and shown, and the selection panel is closed.
    /// </summary>
    private void LoadQuestRewardSucceed(string result)
    {
        CompleteQuestData data = MzConverter.JsonToObject<CompleteQuestData>(result);
        questData = data.quest;
        RefreshQuestView();
        GameManager.playerUser.AddReward(data.reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(data.reward, string.Empty);
        SelectReward.SetActive(false);
    }

    private void ViewQuestReward(int i)
    {
        // i is the slot number. It relies on listItemShow having an entry at that position, which
        // holds for the slots LoadReward left visible.
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(questData.reward.listItemShow[i], PopupItemInfoController.ItemInfoType.DetailInfo);
    }

    /// <summary>
    /// Sends the reward kind recorded for slot i, e.g. a slot holding coins sends type COIN.
    /// </summary>
    private void LoadQuestReward(int i)
    {
        JSONObject jsonReq = new JSONObject();
        jsonReq.AddField("type", questData.defineReward[i]);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlQuestReward, jsonReq.ToString(), LoadQuestRewardSucceed));
    }

    /// <summary>
    /// Cached rows for the milestone reward popup, built from reward_quest.
    /// </summary>
    private List<RewardListData> listRewardListData;
    private void LoadListRewardListData()
    {
        // Built only when the cache is null or empty, so later opens reuse the same rows. Each row
        // pairs a reward with its milestone label.
        if (MzUtilities.IsNullOrEmpty(listRewardListData))
        {
            listRewardListData = new List<RewardListData>();
            for (int i = 0; i < rewardQuest.Count; i++)
            {
                RewardListData data = new RewardListData();
                data.reward = rewardQuest[i].reward;
                data.description = string.Format("{0} {1}\n{2}", GameText.LBL_COMPLETE, rewardQuest[i].milestone, GameText.Lbl_Quest);

                listRewardListData.Add(data);
            }
        }
        PopupMenuController.staticScript.PopupListReward.ShowPopup(listRewardListData, null);
    }


    #region Action -
    /// <summary>
    /// Holds the submitted item id while the request is in flight, so the success handler removes
    /// that same item from the local inventory.
    /// </summary>
    string _tmpItemId;
    private void OnSubmitItemQuest(ItemScript item)
    {
        _tmpItemId = item.id;
        JSONObject jsonRequest = new JSONObject();
        jsonRequest.AddField("item_id", item.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlQuestSubmitItem, jsonRequest.ToString(), OnSubmitItemQuestSuccess, OnSubmitItemQuestFailure));
    }

    private void OnSubmitItemQuestSuccess(string result)
    {
        listWrongId.Clear();
        // The server accepted the item, so it is removed locally and the quest is reloaded to pick
        // up the new progress.
        GameManager.playerUser.RemoveItem(GameManager.playerUser.GetItemById(_tmpItemId));
        _tmpItemId = string.Empty;
        LoadQuestInfo();
    }

    /// <summary>
    /// On failure the item stays in the inventory, and _tmpItemId keeps its value until the next
    /// submit overwrites it.
    /// </summary>
    private void OnSubmitItemQuestFailure(RequestResult result)
    {
        RequestManager.ShowErrorMessage(result);
    }

    #endregion

    #region Click -
    public void OnClickBtnCancel()
    {
        // Cancel and change both ask for confirmation first, and both replies reuse
        // LoadQuestInfoSucceed.
        SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.QuestConfirmCancel, LoadQuestCancel);
    }

    public void OnClickBtnChange()
    {
        // The confirmation text includes the change cost, coin_change_quest.
        SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.QuestConfirmChange, questData.coin_change_quest), LoadQuestChange);
    }

    public void OnClickSelectReward(GameObject sender)
    {
        // Each reward slot button's GameObject name is its slot index. It is parsed here to pick
        // the matching defineReward entry.
        LoadQuestReward(MzConverter.SafeConvertStringToInt(sender.name));
    }

    public void OnClickViewReward(GameObject sender)
    {
        ViewQuestReward(MzConverter.SafeConvertStringToInt(sender.name));
    }

    public void OnClickBtnReward()
    {
        SelectReward.SetActive(true);
        // Reposition lays out the slot table again after it becomes active, because LoadReward may
        // have hidden some slots.
        GroupSelectReward.GetComponent<UITable>().Reposition();
    }

    public void OnClickBtnCloseSelectReward()
    {
        SelectReward.SetActive(false);
    }

    public void OnClikBtnRewardSeries()
    {
        // Requests the series reward. The button is enabled only when canClaimBigReward was true
        // at the last redraw.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlQuestRewardMileStone, QuestRewardMileStone));
    }

    private void QuestRewardMileStone(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty);
        // Reloaded so the completed count and the series button reflect the claim.
        LoadQuestInfo();
    }

    public void OnClickBtnListReward()
    {
        LoadListRewardListData();
    }

    /// <summary>
    /// Routes the player by go_to.questType. Types with no case of their own, including UNKNOWN,
    /// fall to the default, which opens the map only when map_id is set.
    /// </summary>
    public void OnClickBtnDoing()
    {
        switch (questData.go_to.questType)
        {
            case QuestLocation.QuestLocationType.QUEST_FIGHTING:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.PvpMenu);
                break;
            case QuestLocation.QuestLocationType.QUEST_TONGKIM:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.TongKim);
                break;
            case QuestLocation.QuestLocationType.QUEST_PK_MAP:
                // When the battle view asks for confirmation before leaving, ConfirmPkMap runs as
                // its callback; otherwise it runs at once with null arguments.
                if (BattleManager.IsShowBattleImportant) BattleManager.StaticScript.OnBtnNextBattleClick(ConfirmPkMap);
                else ConfirmPkMap(null, null);
                break;
            case QuestLocation.QuestLocationType.QUEST_UPGRADE_EXP:
                {
                    HudController.staticScript.SwitchToBattleView(true);
                    HomeMenuController.staticScript.OnClickCloseMenu();
                }break;
            case QuestLocation.QuestLocationType.QUEST_USE_ITEM:
                // Opens the inventory with sub menu 2.
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.Inventory, 2);
                break;
            case QuestLocation.QuestLocationType.QUEST_FIND_OPTION:
                {
                    // Offers only unequipped equipment of the required item type. The chosen item
                    // is passed to OnSubmitItemQuest.
                    List<ItemScript> listtmp = new List<ItemScript>();
                    for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
                    {
                        ItemScript item = GameManager.playerUser.listItem[i];
                        if (item.IsEquipment && !item.equipped && item.itemType == questData.go_to.itemType) listtmp.Add(item);
                    }
                    PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listtmp, OnSubmitItemQuest);
                }
                break;
            case QuestLocation.QuestLocationType.QUEST_FIND_EQUIPMENT:
                {
                    // Same candidate filter and submit path as the find option case.
                    List<ItemScript> listtmp = new List<ItemScript>();
                    for (int i = 0; i < GameManager.playerUser.listItem.Count; i++)
                    {
                        ItemScript item = GameManager.playerUser.listItem[i];
                        if (item.IsEquipment && !item.equipped && item.itemType == questData.go_to.itemType) listtmp.Add(item);
                    }
                    PopupMenuController.staticScript.PopupSelectItem.ShowPopup(listtmp, OnSubmitItemQuest);
                }
                break;
            default:
                if (!string.IsNullOrEmpty(questData.go_to.map_id))
                {
                    if (BattleManager.IsShowBattleImportant) BattleManager.StaticScript.OnBtnNextBattleClick(ConfirmGoToMapQuest);
                    else ConfirmGoToMapQuest(null, null);
                }
                break;
        }
    }

    /// <summary>
    /// Switches to the battle view, closes the home menu and opens the map menu. GotoMap is then
    /// called with the quest's map_id.
    /// </summary>
    private void ConfirmGoToMapQuest(object sender, object data)
    {
        HudController.staticScript.SwitchToBattleView(true);
        HomeMenuController.staticScript.OnClickCloseMenu();
        HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.MapMenu);
        MapMenuController.staticScript.GotoMap(questData.go_to.map_id);
    }

    /// <summary>
    /// Same view switch and map menu opening as ConfirmGoToMapQuest, but without moving to a
    /// specific map.
    /// </summary>
    private void ConfirmPkMap(object sender, object data)
    {
        HudController.staticScript.SwitchToBattleView(true);
        HomeMenuController.staticScript.OnClickCloseMenu();
        HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.MapMenu);
    }
    public void OnClickBtnQuickComplete()
    {
        // The coin check runs before the confirmation, so a player without enough coins is never
        // shown the prompt.
        if (HomeMenuController.staticScript.CheckingEnoughCoin(questData.coin_quick_complete))
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.QuestConfirmQuickComplete, questData.coin_quick_complete), () =>
            {
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlQuestQuickComplete, QuestQuickCompleteSuccess));
            });
        }
    }

    private void QuestQuickCompleteSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.SetCoinChange(reward.coin_change);
        // Only coin_change is read from the reply. Progress is set to the target locally, e.g. 2/5
        // becomes 5/5, so the redraw shows the claim button.
        questData.process = questData.milestone;
        RefreshQuestView();
    }

    public void OnClickBtnHelper()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.QUEST_MENU));
    }

    #endregion
}

/*
 * Drives the TuongPhung quest menu. On enable it checks the local config and fetches the current
 * view from the server, and RefreshView rebuilds the rows and buttons from it. The view is kept in
 * tuongPhungView, and the milestone for its level_active is kept in milestone. Each later server
 * reply (activate, quick quest, claim) patches fields of tuongPhungView, deducts the items used
 * from the local inventory and calls RefreshView again. RefreshView chooses one of four states:
 * menu closed when completed, a level lock, an activation prompt once end_time has passed, or the
 * quest list with claim and reward buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class TuongPhungMenuController : MzMenuController
{
    [SerializeField]
    private Transform GroupReward;
    [SerializeField]
    private GameObject GroupView1;
    [SerializeField]
    private GameObject GroupView2;

    [SerializeField]
    private UILabel lblView1Mes;
    [SerializeField]
    private UIButton btnView1Show;

    [SerializeField]
    private List<TuongPhungBoxQuestObject> listQuestObj;

    [SerializeField]
    private UIToggle togSpecialReward;

    [SerializeField]
    private UIButton btnClaim;

    [SerializeField]
    private GameObject btnReward;
    [SerializeField]
    private GameObject btnRewardSpecial;

    #region MENU_CONTROLLER
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        // Without tuongphung_config, RefreshView could not look up a milestone. The menu therefore
        // closes, logs the error and shows the locked-feature message instead of sending a
        // request.
        if (GameManager.gameData.tuongphung_config == null)
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
            DebugManager.staticScript.DebugLogError("Thiếu dữ liệu tương phùng");
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SYS_FeatureLocked);
            return;
        }
        RequestMainView();
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
    }

    #endregion

    /// <summary>
    /// Both stay null until the first view request succeeds. RefreshView then sets milestone from
    /// the view's level_active, and every preview and claim handler reads these fields.
    /// </summary>
    private TuongPhungView tuongPhungView;
    private TuongPhungMilestone milestone;
    /// <summary>
    /// Public so it can be called again after a claim; a failed load goes to RequestLoadViewFailed,
    /// which closes the menu.
    /// </summary>
    public void RequestMainView()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlTuongPhungView, RequestLoadViewSuccess, RequestLoadViewFailed));
    }

    private void RequestLoadViewSuccess(string result)
    {
        DebugManager.staticScript.DebugLog(result);
        tuongPhungView = MzConverter.JsonToObject<TuongPhungView>(result);
        RefreshView();
    }

    private void RequestLoadViewFailed(RequestResult result)
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        RequestManager.ShowErrorMessage(result);
    }

    private void RefreshView()
    {
        // The bonus toggle is cleared on every refresh, so a claim after a refresh uses the bonus
        // only if the player ticks it again.
        togSpecialReward.value = false;

        // Tạo ra dữ liệu hiển thị nhiệm vụ và tiến độ
        tuongPhungView.listQuestProgress = new List<TuongPhungQuestProgress>();
        // quest_id and progress are parallel lists: entry i of each forms quest row i. progress
        // must be at least as long as quest_id, or the index throws.
        milestone = GameManager.gameData.tuongphung_config.GetMilestoneByLevel(tuongPhungView.level_active);

        for (int i = 0; i < tuongPhungView.quest_id.Count; i++)
        {
            TuongPhungQuestProgress data = new TuongPhungQuestProgress();
            data.quest = milestone.GetQuestById(tuongPhungView.quest_id[i]);
            data.progress = tuongPhungView.progress[i];
            tuongPhungView.listQuestProgress.Add(data);
        }

        // View1 is the default; only the final branch swaps to View2.
        GroupView1.SetActive(true);
        GroupView2.SetActive(false);
        // Đã hết sự kiện - tắt menu
        if (tuongPhungView.completed)
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
        }
        // Chưa đến cấp tham gia
        else if (GameManager.playerUser.player.level < tuongPhungView.level_active)
        {
            // Player level below level_active: the message shows the required level and the show
            // button is disabled.
            lblView1Mes.text = string.Format(
                "Cấp [00ff00]{0}[-] mới có thể nhận nhiệm vụ", 
                tuongPhungView.level_active);
            btnView1Show.isEnabled = false;
        }
        // Đã sẵn sàng xuất hiện nhiệm vụ
        else if (tuongPhungView.end_time < TimeServerController.StaticScript.TimestampNow)
        {
            // Đếm số item cần dùng
            int quantityRequired = 0;
            // When end_time is earlier than the server clock, no quest period is running. The
            // prompt then shows the activation item's name and how many the player holds, 0 if
            // none. If that item's data is missing, the method returns here and leaves View1's
            // earlier text and button state.
            ItemData itemData = GameManager.gameData.GetItemData(GameManager.gameData.tuongphung_config.item_active);
            if (itemData == null)
                return;
            ItemScript activeItem = GameManager.playerUser.GetItemByParentId(itemData.id);
            if (activeItem != null)
                quantityRequired = activeItem.quantity;
            lblView1Mes.text = string.Format(
                "Sử dụng {0} để tham gia (hiện có: [00ff00]{1}[-])",
                itemData.GetItemDataName,
                quantityRequired);
            btnView1Show.isEnabled = true;
        }
        else
        {
            // Otherwise end_time has not been reached, so the quest period is running and the
            // quest list is shown.
            GroupView1.SetActive(false);
            GroupView2.SetActive(true);

            // Row objects beyond the number of quests get null, which hides them; quests beyond
            // the number of row objects get no row.
            for (int i = 0; i < listQuestObj.Count; i++)
            {
                if (i < tuongPhungView.listQuestProgress.Count)
                    listQuestObj[i].LoadQuestData(tuongPhungView.listQuestProgress[i]);
                else
                {
                    listQuestObj[i].LoadQuestData(null);
                }
            }

            // Claim is enabled only when every quest is complete. With zero quests the flag stays
            // true and claim is enabled.
            bool isAllCompleted = true;
            for (int i = 0; i < tuongPhungView.listQuestProgress.Count; i++)
            {
                if (!tuongPhungView.listQuestProgress[i].IsCompleted())
                    isAllCompleted = false;
            }
            btnClaim.isEnabled = isAllCompleted;

            // Kiêm tra trạng thái phần thưởng RARE
            ItemData rareData = GameManager.gameData.GetItemData(GameManager.gameData.tuongphung_config.item_bonus_reward);
            // A missing bonus item hides the toggle and logs the configured id.
            if (rareData == null)
            {
                togSpecialReward.gameObject.SetActive(false);
                DebugManager.staticScript.DebugLogError("Không tìm thấy vật phẩm bonus - id: " + GameManager.gameData.tuongphung_config.item_bonus_reward);
            }
            else
            {
                // The label shows the bonus item's name and the held quantity, 0 when the player
                // has none.
                int totalRare = 0;
                ItemScript itemRareScript = GameManager.playerUser.GetItemByParentId(rareData.id);
                if (itemRareScript != null)
                    totalRare = itemRareScript.quantity;
                togSpecialReward.gameObject.SetActive(true);
                togSpecialReward.transform.Find("Label").GetComponent<UILabel>().text =
                    string.Format(
                        "Sử dụng {0} để nhận phần thưởng đặc biệt (hiện có: [00ff00]{1}[-])",
                        rareData.GetItemDataName,
                        totalRare);
            }

            btnReward.SetActive(milestone.reward != null);
            btnRewardSpecial.SetActive(milestone.reward_bonus != null);
            // This runs after the rareData branch, so the toggle's final visibility depends only
            // on whether the milestone has a bonus reward.
            togSpecialReward.gameObject.SetActive(milestone.reward_bonus != null);
        }
    }

    private void LoadViewListQuest()
    {
    }

    /// <summary>
    /// Both previews read milestone, so they need a prior successful RefreshView.
    /// </summary>
    public void OnClickBtnPreviewReward()
    {
        PopupMenuController.staticScript.PopupReward.ShowPopup(milestone.reward);
    }

    public void OnClickBtnPreviewSpecialReward()
    {
        PopupMenuController.staticScript.PopupReward.ShowPopup(milestone.reward_bonus);
    }

    public void OnClickShowQuest()
    {
        RequestActiveQuest();
    }

    private void RequestActiveQuest()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlTuongPhungActive, RequestActiveQuestSuccess));
    }

    private void RequestActiveQuestSuccess(string result)
    {
        DebugManager.staticScript.DebugLog(result);
        // After the server accepts activation, one activation item is removed from the local
        // stack. If the item data is missing, the method returns and the reply is not applied.
        ItemData actItemData = GameManager.gameData.GetItemData(GameManager.gameData.tuongphung_config.item_active);
        if (actItemData == null)
            return;

        ItemScript activeItem = GameManager.playerUser.GetItemByParentId(actItemData.id);
        if (activeItem != null)
            GameManager.playerUser.UsingItem(activeItem, 1);

        TuongPhungQuickQuestResponse response = MzConverter.JsonToObject<TuongPhungQuickQuestResponse>(result);
        // Only end_time is taken from this reply; quest ids and progress stay as last loaded. A
        // future end_time moves RefreshView into the quest list.
        tuongPhungView.end_time = response.end_time;
        RefreshView();
    }

    public void OnClickQuickQuest(GameObject questObj)
    {
        // Bound to a row's quick button; questObj must carry a TuongPhungBoxQuestObject or nothing
        // happens.
        TuongPhungBoxQuestObject quest = questObj.GetComponent<TuongPhungBoxQuestObject>();
        if (quest == null)
            return;
        if (string.IsNullOrEmpty(quest.tpQuest.quest.quick_item))
            return;

        // The quest id and item stack are captured now, so the popup callback posts for the row
        // that was clicked.
        string quest_id = quest.tpQuest.quest.id;
        ItemData itemData = GameManager.gameData.GetItemData(quest.tpQuest.quest.quick_item);
        if (itemData == null)
            return;
        ItemScript _itemScript = GameManager.playerUser.GetItemByParentId(itemData.id);
        // Without a stack of the quick item, a message is shown instead of the popup.
        if (_itemScript == null)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(
                string.Format("Không có đủ số lượng {0} trong hòm đồ", itemData.GetItemDataName));
            return;
        }

        PopupUsingItemController.UsingItemPopupInfo info = new PopupUsingItemController.UsingItemPopupInfo();
        info.itemScript = _itemScript;
        info.title = "Vật phẩm hỗ trợ";
        info.description = itemData.description;
        // The popup is capped at the held quantity; the chosen number becomes the posted quantity
        // and the local deduction.
        info.maxQuantity = _itemScript.quantity;
        info.onSubmitItem = delegate(int number)
        {
            RequestQuickQuest(_itemScript, quest_id, number);
        };
        PopupMenuController.staticScript.PopupUsingItem.ShowPopup(info);
    }

    private void RequestQuickQuest(ItemScript item, string id, int number)
    {
        JSONObject jsonData = new JSONObject();
        jsonData.AddField("quest_id", id);
        jsonData.AddField("quantity", number);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTuongPhungQuickQuest, jsonData.ToString(),
            (result) =>
            {
                RequestQuickQuestSuccess(result, item, number);
            }));
    }

    private void RequestQuickQuestSuccess(string result, ItemScript item, int number)
    {
        DebugManager.staticScript.DebugLog(result);
        TuongPhungQuickQuestResponse response = MzConverter.JsonToObject<TuongPhungQuickQuestResponse>(result);
        // The reply replaces quest ids and progress as whole lists. The same count is then
        // deducted from the stack chosen in the popup.
        tuongPhungView.progress = response.progress;
        tuongPhungView.quest_id = response.quest_id;
        GameManager.playerUser.UsingItem(item, number);
        RefreshView();
    }

    public void OnClickBtnClaimReward()
    {
        // Repeats RefreshView's completion check, so a click while any quest is unfinished sends
        // nothing.
        bool isAllCompleted = true;
        for (int i = 0; i < tuongPhungView.listQuestProgress.Count; i++)
        {
            if (!tuongPhungView.listQuestProgress[i].IsCompleted())
                isAllCompleted = false;
        }
        if (isAllCompleted)
        {
            // The toggle's current value becomes use_bonus, and it is passed on to the success
            // handler.
            RequestClaimReward(togSpecialReward.value);
        }
    }

    private void RequestClaimReward(bool bonus)
    {
        JSONObject jsonData = new JSONObject();
        jsonData.AddField("use_bonus", bonus);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTuongPhungClaimReward, jsonData.ToString(),
            (result) =>
            {
                RequestClaimRewardSuccess(result, bonus);
            }));
    }

    private void RequestClaimRewardSuccess(string result, bool bonus)
    {
        DebugManager.staticScript.DebugLog(result);
        // When the bonus was used, one bonus item is removed locally. Missing bonus item data
        // returns before the reward or the view is updated.
        if (bonus)
        {
            ItemData actItemData = GameManager.gameData.GetItemData(GameManager.gameData.tuongphung_config.item_bonus_reward);
            if (actItemData == null)
                return;
            ItemScript activeItem = GameManager.playerUser.GetItemByParentId(actItemData.id);
            if (activeItem != null)
                GameManager.playerUser.UsingItem(activeItem, 1);
        }

        // The claim reply uses the quick-quest response type and overwrites every view field,
        // including level_active, so the next refresh may load a different milestone.
        TuongPhungQuickQuestResponse response = MzConverter.JsonToObject<TuongPhungQuickQuestResponse>(result);
        // Nhận thưởng xây dựng lại nhiệm vụ
        tuongPhungView.end_time = response.end_time;
        tuongPhungView.progress = response.progress;
        tuongPhungView.quest_id = response.quest_id;
        tuongPhungView.level_active = response.level_active;
        tuongPhungView.completed = response.completed;

        // The reward is shown and added to the inventory before the view is refreshed.
        PopupMenuController.staticScript.PopupReward.ShowPopup(response.reward);
        GameManager.playerUser.AddReward(response.reward);

        // RefreshView applies the reply at once; RequestMainView then fetches the view again and
        // refreshes a second time when it returns.
        RefreshView();
        RequestMainView();
    }
    #region MODEL_CLASS
    public class TuongPhungView
    {
        /// <summary>
        /// Rebuilt by every RefreshView from quest_id and progress, so any earlier contents are
        /// replaced.
        /// </summary>
        public List<TuongPhungQuestProgress> listQuestProgress;

        public int level_active { get; set; }
        public List<string> quest_id { get; set; }
        public List<int> progress { get; set; }
        public bool completed { get; set; }
        /// <summary>
        /// Compared with TimestampNow to choose between the activation prompt and the quest list.
        /// </summary>
        public long end_time { get; set; }
    }

    public class TuongPhungQuestProgress
    {
        public TuongPhungQuestData quest;
        public int progress;

        /// <summary>
        /// A quest whose compare is LESSER is complete when progress is at or below milestone; for
        /// example progress 2 against milestone 3 counts. Any other compare value needs progress at
        /// or above milestone, such as 5 against 5.
        /// </summary>
        public bool IsCompleted()
        {
            if (quest.compare.Equals("LESSER"))
            {
                return progress <= quest.milestone;
            }
            return progress >= quest.milestone;
        }
    }

    /// <summary>
    /// One reply shape shared by activation, quick quest and claim; each handler copies only the
    /// fields it needs.
    /// </summary>
    public class TuongPhungQuickQuestResponse
    {
        public int level_active { get; set; }
        public List<string> quest_id { get; set; }
        public List<int> progress { get; set; }
        public bool completed { get; set; }
        public long end_time { get; set; }
        public RewardScript reward { get; set; }
    }
    #endregion
}

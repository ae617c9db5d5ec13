/*
 * Runs a ranked fight menu. EnableMenu checks the config and fetches a view snapshot.
 * RequestViewIndexSuccess numbers members by list position and marks defeated and own entries.
 * RefreshView then fills the scroll, a countdown timer and the reward buttons from that snapshot.
 * Reward claims re-fetch the view afterwards, while single and chained fights hand control to the
 * battle view, whose finish callback reopens this menu. loanDauDataView is the shared state, and
 * handlers that read it need a view to have arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class LoanDauMenuController : MzMenuController
{
    /// <summary>
    /// Deserialized server view. defeated holds player ids, end_time is compared with TimestampNow,
    /// and rank_id is matched against config ids.
    /// </summary>
    public class LoanDauDataView
    {
        public string rank_id { get; set; }
        public List<LoanDauPlayerInfo> members { get; set; }
        public List<string> defeated { get; set; }
        public long end_time { get; set; }
        public List<int> rank_passed { get; set; }
        public bool max_rank { get; set; }
        public bool reward_rank { get; set; }
        public bool reward_max { get; set; }
        public bool tour_ended { get; set; }
        public List<PvpHistory> log_battle { get; set; }
    }

    [SerializeField]
    private InfiniteScroll loadDauScroll;

    [SerializeField]
    private UILabel lblDescription;
    [SerializeField]
    private UILabel lblTimeCountDown;

    [SerializeField]
    private UIButton btnListReward;

    [SerializeField]
    private UIButton btnClaimReward;

    [SerializeField]
    private UIButton btnLog;

    [SerializeField]
    private GameObject rewardLight;

    [SerializeField]
    private GameObject groupMaxRank;
    [SerializeField]
    private UIButton btnRewardMax;
    [SerializeField]
    private GameObject boxLight;
    [SerializeField]
    private GameObject groupLienHoan;
    private LoanDauDataView loanDauDataView;

    /// <summary>
    /// EventDelegate.Set replaces any handlers already on these four buttons; the fight buttons are
    /// not wired here.
    /// </summary>
    public override void InitMenu()
    {
        base.InitMenu();
        EventDelegate.Set(btnListReward.onClick, OnClickListLoanDauReward);
        EventDelegate.Set(btnRewardMax.onClick, OnClickRewardMaxRank);
        EventDelegate.Set(btnClaimReward.onClick, OnClickRewardRank);
        EventDelegate.Set(btnLog.onClick, OnClickBtnLog);
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);

        // Without config the menu closes, shows a locked-feature message and skips the request.
        if (GameManager.gameData.loandau_config == null)
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
            DebugManager.staticScript.DebugLogError("Thiếu dữ liệu loạn đấu");
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SYS_FeatureLocked, null);
            return;
        }

        RequestViewIndex();
    }

    /// <summary>
    /// Only hides the object; base.DisableMenu is not called.
    /// </summary>
    public override void DisableMenu()
    {
        gameObject.SetActive(false);
    }

    #region Request 

    private void RequestViewIndex()
    {
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLoanDauView, RequestViewIndexSuccess, RequestViewIndexFailed));
    }

    private void RequestViewIndexSuccess(string result)
    {
        loanDauDataView = MzConverter.JsonToObject<LoanDauDataView>(result);

        if (MzUtilities.IsNullOrEmpty(loanDauDataView.members))
        {
            loanDauDataView.members = new List<LoanDauPlayerInfo>();
        }

        for (int i = 0; i < loanDauDataView.members.Count; i++)
        {
            // Rank comes from list order, 1-based, so the server's order is the ranking.
            loanDauDataView.members[i].rank = i + 1;

            bool defeated = false;
            if (!MzUtilities.IsNullOrEmpty(loanDauDataView.defeated))
            {
                defeated = loanDauDataView.defeated.Contains(loanDauDataView.members[i].player_id);
            }
            loanDauDataView.members[i].defeated = defeated;
            // Marks the current user's own row; LoanDauInfiniteObject disables fighting it.
            loanDauDataView.members[i].isPlayer = GameManager.currentUser.player.id.Equals(loanDauDataView.members[i].player_id);
        }
        RefreshView();
    }

    /// <summary>
    /// On failure the menu closes before the error is shown.
    /// </summary>
    private void RequestViewIndexFailed(RequestResult result)
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        RequestManager.ShowErrorMessage(result);
    }

    #endregion

    private void RefreshView()
    {
        if (loanDauDataView == null)
        {
            return;
        }
        loadDauScroll.LoadInfiniteScroll(loanDauDataView.members);

        // Remaining time is shown only while end_time is later than the server time.
        if (loanDauDataView.end_time > TimeServerController.StaticScript.TimestampNow)
        {
            lblDescription.text = "Thời gian còn lại";
            lblTimeCountDown.gameObject.SetActive(true);
            string timerId = "loandau";
            // A fixed timer id, removed before it is added again, means repeated refreshes leave
            // only one countdown running.
            TimeServerController.StaticScript.RemoveTimer(timerId);
            TimeServerController.TimerInfo timer = new TimeServerController.TimerInfo();
            timer.timerId = timerId;
            timer.timeEnd = loanDauDataView.end_time;
            timer.CallbackEverySecond = (long timeNow) =>
            {
                long distanceTicks = loanDauDataView.end_time - timeNow;

                string result = MzConverter.TicksToString2(distanceTicks);
                lblTimeCountDown.text = result;
            };
            // When the countdown ends, the view is re-fetched only if the menu is still active.
            timer.CallbackWhenTimerEnds = () =>
             {
                 if (gameObject.activeInHierarchy)
                 {
                     RequestViewIndex();
                 }
             };

            TimeServerController.StaticScript.AddTimer(timer);
        }
        else
        {
            lblDescription.text = "Loạn đấu đã kết thúc";
            lblTimeCountDown.gameObject.SetActive(false);
        }
        // The claim button appears only after the tour ends, and it and its light stay active
        // until reward_rank is set.
        btnClaimReward.gameObject.SetActive(loanDauDataView.tour_ended);
        btnClaimReward.isEnabled = !loanDauDataView.reward_rank;
        rewardLight.SetActive(!loanDauDataView.reward_rank);

        // The max-rank group and groupLienHoan are shown in turn, never together.
        groupMaxRank.SetActive(loanDauDataView.max_rank);
        btnRewardMax.isEnabled = !loanDauDataView.reward_max;
        boxLight.SetActive(!loanDauDataView.reward_max);
        groupLienHoan.SetActive(!loanDauDataView.max_rank);

        // The rank_id tier sets the button sprite and label; when no tier matches, a default
        // sprite and label are used.
        LoanDauConfig currentConfig = GameManager.gameData.loandau_config.Find(x => x.id.Equals(loanDauDataView.rank_id));
        if (currentConfig != null)
        {
            btnListReward.normalSprite = currentConfig.code;
            btnListReward.transform.Find("Label").GetComponent<UILabel>().text = currentConfig.name;
        }
        else
        {
            btnListReward.normalSprite = "loandau_icon_6";
            btnListReward.transform.Find("Label").GetComponent<UILabel>().text = "Loạn Đấu";
        }

    }

    public void OnClickListLoanDauReward()
    {
        PopupMenuController.staticScript.popupLoanDauRankReward.ShowPopup();
    }

    #region Reward BigReward

    private void RequestRewardMaxRank()
    {
        // Run on HomeMenuController's object, so the coroutine does not depend on this menu
        // staying active.
        HomeMenuController.staticScript.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLoanDauMaxRank, RequestRewardMaxRank));
    }

    /// <summary>
    /// Adds the reward locally, shows it, then re-fetches so reward_max and the buttons update.
    /// </summary>
    private void RequestRewardMaxRank(string result)
    {
        RewardScript response = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(response);
        PopupMenuController.staticScript.PopupReward.ShowPopup(response, string.Empty, string.Empty);
        RequestViewIndex();
    }

    public void OnClickRewardMaxRank()
    {
        // Guards against claiming before a view arrives, before max rank, or twice.
        if (loanDauDataView != null && loanDauDataView.max_rank && !loanDauDataView.reward_max)
        {
            RequestRewardMaxRank();
        }
    }

    #endregion

    #region Reward End Rank

    private void RequestRewardRank()
    {
        HomeMenuController.staticScript.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLoanDauRewardRank, RequestRewardRankSuccess));
    }

    private void RequestRewardRankSuccess(string result)
    {
        RewardScript response = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(response);
        PopupMenuController.staticScript.PopupReward.ShowPopup(response, string.Empty, string.Empty);
        RequestViewIndex();
    }

    /// <summary>
    /// No client check here; the button's enabled state from RefreshView is the only gate.
    /// </summary>
    public void OnClickRewardRank()
    {
        RequestRewardRank();
    }

    #endregion

    public void OnClickBtnLog()
    {
        PopupMenuController.staticScript.PopupPvpHistory.ShowPopup(loanDauDataView.log_battle);
    }
    #region Fight With Player

    /// <summary>
    /// obj is the row whose button was pressed; its stored playerInfo gives the target id.
    /// </summary>
    public void OnClickBtnFight(GameObject obj)
    {
        if (obj)
        {
            string playerId = obj.GetComponent<LoanDauInfiniteObject>().playerInfo.player_id;
            RequestBattleWithPlayerId(playerId);
        }
    }

    private void RequestBattleWithPlayerId(string playerId)
    {
        JSONObject request = new JSONObject();
        request.AddField("player_id", playerId);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlLoanDauBattle, request.ToString(), RequestBattleWithPlayerIdSuccess));
    }

    /// <summary>
    /// All menus are disabled while the battle plays, and the callback reopens this menu and leaves
    /// the battle view.
    /// </summary>
    private void RequestBattleWithPlayerIdSuccess(string result)
    {
        Debug.Log(result);
        BattlePvpScript response = MzConverter.JsonToObject<BattlePvpScript>(result);
        BattlePvpController.StaticScript.ShowBattleLoanDauContinuous(response.battle, () =>
        {
            HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.LoanDau);
            HudController.staticScript.SwitchToBattleView(false);
        });
        HomeMenuController.staticScript.DisableAllMenu();
    }


    #endregion

    #region FightAll
    /// <summary>
    /// Win count from the previous reply in the chain, shown by the fighting popup.
    /// </summary>
    int lastStreak = 0;
    public void OnClickBtnFightClear()
    {
        RequestBattleContinuous();
    }

    private void RequestBattleContinuous()
    {
        HomeMenuController.staticScript.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLoanDauBattleContinuous, RequestBattleContinuousSuccess));
    }

    /// <summary>
    /// Each reply plays one battle. Its finish callback asks for the next battle while next_battle
    /// is true, so the chain continues until the server stops it and then closes the popup and
    /// returns to the menu. The popup shown at each step displays lastStreak, the win count stored
    /// after the earlier battle.
    /// </summary>
    private void RequestBattleContinuousSuccess(string result)
    {
        BattleLoanDauData response = MzConverter.JsonToObject<BattleLoanDauData>(result);
        PopupMenuController.staticScript.PopupLoanDauFighting.ShowPopup(lastStreak);
        BattlePvpController.StaticScript.ShowBattleLoanDauContinuous(response.battle, () =>
        {
            if (response.next_battle)
            {
                RequestBattleContinuous();
                PopupMenuController.staticScript.PopupLoanDauFighting.ShowPopup(lastStreak);
                lastStreak = response.win;
            }
            else
            {
                PopupMenuController.staticScript.PopupLoanDauFighting.ClosePopup();
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.LoanDau);
                HudController.staticScript.SwitchToBattleView(false);

            }


        });
        HomeMenuController.staticScript.DisableAllMenu();
    }

    #endregion


    public void OnBtnHelperClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.LOAN_DAU));
    }

}

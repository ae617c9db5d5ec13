/*
 * Drives navigation between the home screen's menu panels. Each GameMenu value maps to a panel
 * assigned in the inspector, and historyMenu acts as a stack whose top, read through lastMenu, is
 * the open panel. TryEnableMenu checks level or unlock gates, hides the current top, pushes the
 * new menu and enables its panel; BackMenu pops the top and reopens the one beneath. Start resets
 * the stack to a single None entry and runs a coroutine that loads server data, waits for battle
 * loading, sets up the HUD and notification badges, and then starts the game or intro. The class
 * also fetches other players' info, sends friend requests and checks currency balances, prompting
 * the player when a balance falls short.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
public class HomeMenuController : MonoBehaviour
{
    #region ENUM

    /// <summary>
    /// None stands for "no panel open" and is always the bottom entry of historyMenu after a reset.
    /// A new value needs a case in GetGameMenuObject and a panel field, because a value that maps
    /// to null is never pushed or shown.
    /// </summary>
    public enum GameMenu
    {
        None,
        CharacterInfo,
        Inventory,
        SkillMenu,
        FollowerMenu,
        FriendMenu,
        EventMenu,
        MailMenu,
        ActivityMenu,
        RankingMenu,
        SupportMenu,
        MapMenu,
        QuestMenu,
        ShopMenu,
        PvpMenu,
        BossHoangKim,
        PartyMenu,
        BlacksmithMenu,
        PhongLangDo,
        ThoRenThanBi,
        TongKim,
        VoLamPho,
        DailyQuest,
        Achievement,
        Clan,
        Payment,
        RewardOnline,
        DailyCheckIn,
        Event7Day,
        MonthPayment,
        SettingMenu,
        DoanChu,
        OneTwoThree,
        VanTieu,
        FirstCharge,
        CashShop,
        UserGuide,
        Friendship,
        TradeMenu,
        PickItemTrade,
        MatDo,
        ViemDe,
        KinhMach,
        ArenaMenu,
        HuyenTinh,
        SongDau,
        DuLong,
        ThienTamThap,
        LoanDau,
        XoSo,
        HoaDang,
        TuongPhung

    }

    #endregion
    /// <summary>
    /// Callback fired once, after another player's info has been received and before the character
    /// panel opens.
    /// </summary>
    public delegate void GetPlayerInfoSuccess();
    /// <summary>
    /// Holds only one pending callback, so a second ViewOtherPlayerInfo call made before the first
    /// response arrives replaces it.
    /// </summary>
    private GetPlayerInfoSuccess getPlayerInfoSuccess;

    #region GAME OBJECT VARIABLES
    /// <summary>
    /// Each assigned panel needs an MzMenuController component, because the enable, disable and
    /// reopen helpers call GetComponent&lt;MzMenuController&gt;() on it.
    /// </summary>
    public GameObject CharacterMenuObj;
    public GameObject InventoryMenuObj;
    public GameObject SkillMenuObj;
    public GameObject FollowerMenuObj;
    public GameObject FriendMenuObj;
    public GameObject EventMenuObj;
    public GameObject MailMenuObj;
    public GameObject ActivityMenuObj;
    public GameObject RankingMenuObj;
    public GameObject SupportMenuObj;
    public GameObject MapMenuObj;
    public GameObject ShopMenuObj;
    public GameObject QuestMenuObj;
    public GameObject PvpMenuObj;
    public GameObject BossHoangKimMenuObj;
    public GameObject PartyMenuObj;
    public GameObject BlacksmithMenuObj;
    public GameObject SettingMenuObj;
    public GameObject PhongLangDoObj;
    public GameObject MysticBlackSmithObj;
    public GameObject TongKimObj;
    public GameObject VoLamPhoObj;
    public GameObject DailyQuestObj;
    public GameObject AchievementObj;
    public GameObject ClanObj;
    public GameObject PaymentObj;
    public GameObject RewardOnlineObj;
    public GameObject DailyCheckInObj;
    public GameObject Event7DayObj;
    public GameObject MonthPaymentObj;
    public GameObject DoanChuMenuObj;
    public GameObject OneTwoThreeMenuObj;
    public GameObject VanTieuMenuObj;
    public GameObject FirstChargeObj;
    public GameObject CashShopMenuObj;
    public GameObject UserGuideObj;
    public GameObject FriendshipObj;
    public GameObject TradeMenuObj;
    public GameObject PickItemTradeObj;
    public GameObject MatDoObj;
    public GameObject ViemDeObj;
    public GameObject KinhMachMenuObj;
    public GameObject HuyenTinhMenuObj;
    public GameObject SongDauMenuObj;
    public GameObject DuLongMenuObj;
    public GameObject ThienTamThapMenuObj;
    public GameObject LoanDauMenuObj;
    public GameObject XoSoMenuObj;
    public GameObject HoaDangMenuObj;
    public GameObject TuongPhungMenuObj;
    #endregion

    #region GAME VARIABLES
    /// <summary>
    /// Stack of opened menus, with the most recent last. Example: opening Inventory and then Shop
    /// from home gives [None, Inventory, Shop]; closing Shop pops back to Inventory and reopens it.
    /// </summary>
    public List<GameMenu> historyMenu;
    /// <summary>
    /// Falls back to None when IsNullOrEmpty holds, so it can be read before Start has created the
    /// list.
    /// </summary>
    public GameMenu lastMenu
    {
        get
        {
            if (historyMenu.IsNullOrEmpty())
                return GameMenu.None;
            return historyMenu[historyMenu.Count - 1];
        }
    }
    #region STATIC INSTANCE
    public static HomeMenuController staticScript;
    /// <summary>
    /// Awake runs before any Start, so other scripts can reach the instance during their own Start;
    /// a second instance would replace the reference.
    /// </summary>
    void Awake() { staticScript = this; }
    #endregion

    /// <summary>
    /// Pending completion notice, shown once no menu is open.
    /// </summary>
    private ChatMessage _notifyMessage;
    public ChatMessage notifyMessage
    {
        get
        {
            return _notifyMessage;
        }
        set
        {
            _notifyMessage = value;
            // When a notice arrives with no menu open, it is shown at once. ShowNotifyComplete
            // then sets the property back to null, which re-enters this setter but does nothing
            // because value is null. Otherwise the notice waits until ReturnMenu(None) shows it.
            if (value != null && lastMenu == GameMenu.None)
            {
                ShowNotifyComplete();
            }
        }
    }
    #endregion

    // Use this for initialization
    void Start()
    {
        // The list must exist before DisableAllMenu, which clears it and seeds it with None.
        historyMenu = new List<GameMenu>();
        DisableAllMenu();
        StartCoroutine(InitSceneHomeDone());
        // Payment results from the SDK are routed to NapGosuCoinResult for the lifetime of this
        // subscription.
        SdkControls.onPayment += new OnPaymentComplete(NapGosuCoinResult);

    }

    /// <summary>
    /// Only code 1 triggers a player-info refresh; every other result code is ignored here.
    /// </summary>
    private void NapGosuCoinResult(CODE_ERROS code)
    {
        if (code.code == 1)
        {
            HudController.staticScript.RequestRefreshPlayerInfo();
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    #region METHOD
    /// <summary>
    /// Returns false and shows a message when a gated menu is locked. PvpMenu and FollowerMenu need
    /// level 15, so a level 14 character sees the message formatted with 15 and the menu stays
    /// closed. HuyenTinh uses the player's own unlock check instead of the passed level. All other
    /// menus pass.
    /// </summary>
    private bool CheckLeverRequirement(GameMenu menu, int _level)
    {
        int requirement = 0;
        switch (menu)
        {
            case GameMenu.PvpMenu:
                requirement = 15;
                if (_level < requirement)
                {
                    SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughLevelToUnlock, requirement));
                    return false;
                }
                break;
            case GameMenu.FollowerMenu:
                requirement = 15;
                if (_level < requirement)
                {
                    SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.NotEnoughLevelToUnlock, requirement));
                    return false;
                }
                break;
            case GameMenu.HuyenTinh:
                // Any exception thrown while reading the player or the huyentinh config is
                // reported as missing config and blocks the menu.
                try
                {
                    if (!GameManager.playerUser.player.IsUnlockHuyenTinh())
                    {
                        int level = GameManager.gameData.huyentinh_config.level_require;
                        int tower = GameManager.gameData.huyentinh_config.tower_require;
                        SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.NotRequirementForHuyenTinhMenu, level, tower), null);
                        return false;
                    }
                }
                catch
                {
                    SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SYS_MissingHuyenTinhConfig, null);
                    return false;
                }

                break;
        }
        return true;

    }
    /// <summary>
    /// Maps a menu to its panel. ThoRenThanBi uses MysticBlackSmithObj. None, and any value without
    /// a case such as ArenaMenu, yields null, which every caller skips.
    /// </summary>
    private GameObject GetGameMenuObject(GameMenu menu)
    {
        switch (menu)
        {
            case GameMenu.CharacterInfo:
                return CharacterMenuObj;

            case GameMenu.Inventory:
                return InventoryMenuObj;

            case GameMenu.SkillMenu:
                return SkillMenuObj;

            case GameMenu.FollowerMenu:
                return FollowerMenuObj;

            case GameMenu.FriendMenu:
                return FriendMenuObj;

            case GameMenu.EventMenu:
                return EventMenuObj;

            case GameMenu.MailMenu:
                return MailMenuObj;

            case GameMenu.ActivityMenu:
                return ActivityMenuObj;

            case GameMenu.RankingMenu:
                return RankingMenuObj;

            case GameMenu.SupportMenu:
                return SupportMenuObj;

            case GameMenu.MapMenu:
                return MapMenuObj;

            case GameMenu.QuestMenu:
                return QuestMenuObj;

            case GameMenu.ShopMenu:
                return ShopMenuObj;

            case GameMenu.PvpMenu:
                return PvpMenuObj;

            case GameMenu.BossHoangKim:
                return BossHoangKimMenuObj;

            case GameMenu.PartyMenu:
                return PartyMenuObj;

            case GameMenu.BlacksmithMenu:
                return BlacksmithMenuObj;
            case GameMenu.SettingMenu:
                return SettingMenuObj;
            case GameMenu.PhongLangDo:
                return PhongLangDoObj;
            case GameMenu.ThoRenThanBi:
                return MysticBlackSmithObj;
            case GameMenu.TongKim:
                return TongKimObj;
            case GameMenu.VoLamPho:
                return VoLamPhoObj;
            case GameMenu.DailyQuest:
                return DailyQuestObj;
            case GameMenu.Achievement:
                return AchievementObj;
            case GameMenu.Clan:
                return ClanObj;
            case GameMenu.Payment:
                return PaymentObj;
            case GameMenu.RewardOnline:
                return RewardOnlineObj;
            case GameMenu.DailyCheckIn:
                return DailyCheckInObj;
            case GameMenu.Event7Day:
                return Event7DayObj;
            case GameMenu.MonthPayment:
                return MonthPaymentObj;
            case GameMenu.OneTwoThree:
                return OneTwoThreeMenuObj;
            case GameMenu.DoanChu:
                return DoanChuMenuObj;
            case GameMenu.VanTieu:
                return VanTieuMenuObj;
            case GameMenu.FirstCharge:
                return FirstChargeObj;
            case GameMenu.CashShop:
                return CashShopMenuObj;
            case GameMenu.UserGuide:
                return UserGuideObj;
            case GameMenu.Friendship:
                return FriendshipObj;
            case GameMenu.TradeMenu:
                return TradeMenuObj;
            case GameMenu.PickItemTrade:
                return PickItemTradeObj;
            case GameMenu.MatDo:
                return MatDoObj;
            case GameMenu.ViemDe:
                return ViemDeObj;
            case GameMenu.KinhMach:
                return KinhMachMenuObj;
            case GameMenu.HuyenTinh:
                return HuyenTinhMenuObj;
            case GameMenu.SongDau:
                return SongDauMenuObj;
            case GameMenu.DuLong:
                return DuLongMenuObj;
            case GameMenu.ThienTamThap:
                return ThienTamThapMenuObj;
            case GameMenu.LoanDau:
                return LoanDauMenuObj;
            case GameMenu.XoSo:
                return XoSoMenuObj;
            case GameMenu.HoaDang:
                return HoaDangMenuObj;
            case GameMenu.TuongPhung:
                return TuongPhungMenuObj;
            default:
                return null;
        }
    }
    /// <summary>
    /// The activated list must be stored on the player before InitKinhMach runs, since that call
    /// follows the assignment.
    /// </summary>
    void OnGetKinhMachViewSuccess(string result)
    {
        var json = new JSONObject(result);
        GameManager.playerUser.kinh_mach_activated = MzConverter.JsonToObject<List<KinhMachActivated>>(json.GetField("kinh_mach_activated").ToString());
        GameManager.playerUser.InitKinhMach();
    }
    /// <summary>
    /// Startup sequence run once from Start. It loads kinh mach data, waits for the battle system,
    /// initialises the HUD and notification badges, hides the loading screen, starts the game or
    /// intro, and finally announces an assassin boss if one is set.
    /// </summary>
    IEnumerator InitSceneHomeDone()
    {
        GameManager.playerUser.DefineHuyenTinhItem();
        JSONObject json = new JSONObject();
        json.AddField("character_id", GameManager.playerUser.mainChar.id);
        // Waiting on the request coroutine keeps the rest of the setup from running until the
        // request has finished.
        yield return StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlKinhMachView, json.ToString(), OnGetKinhMachViewSuccess));
        // initGameLoading stays false during setup and is switched back to true after the intro or
        // game start has been triggered.
        SystemManager.staticScript.LoadingScreenWithBackground.initGameLoading = false;
        yield return new WaitForEndOfFrame();

        // Polls once per frame until BattleManager reports loading done, because InitHud follows
        // and runs only after this point.
        while (!BattleManager.isLoadSuccess)
        {
            yield return null;
        }
        HudController.staticScript.InitHud();
        // A missing notifies list is replaced with an empty one so the loop below can run without
        // a null check.
        if (GameManager.playerUser.notifies == null)
            GameManager.playerUser.notifies = new List<NotifyJoinGame>();
        // Each join-time notice becomes a ChatMessage so that its notifyType, derived from action,
        // can set the badge count to total.
        for (int i = 0; i < GameManager.playerUser.notifies.Count; i++)
        {
            ChatMessage msg = new ChatMessage();
            msg.action = GameManager.playerUser.notifies[i].action;
            msg.number = GameManager.playerUser.notifies[i].total;
            NotificationController.staticScript.SetNotif(msg.notifyType, msg.number);
        }

        SystemManager.staticScript.LoadingScreenWithBackground.SetActive(false);
        if (GameManager.playerUser.tutorial.TutCheckPoint == TutorialData.CheckPoint.NewUser)
        {
            GameManager.playerUser.tutorial.TutCheckPoint = TutorialData.CheckPoint.Intro;
        }
        bool needIntro = GameManager.playerUser.tutorial.TutCheckPoint == TutorialData.CheckPoint.NewUser;
        // With the intro, StartGame is passed as the intro's completion callback; without it,
        // StartGame runs now and the intro object is destroyed.
        if (needIntro)
        {
            IntroController.StaticScript.ShowIntro(StartGame);
        }
        else
        {
            StartGame();
            IntroController.StaticScript.DestroyIntro();
        }
        yield return new WaitForEndOfFrame();
        SystemManager.staticScript.LoadingScreenWithBackground.initGameLoading = true;
        SystemManager.staticScript.LoadingScreenWithBackground.SetActive(false);
        // Announces the assassin boss only when its map is found. A missing mob or group leaves
        // its name empty in the message instead of blocking it.
        if (!string.IsNullOrEmpty(GameManager.AssassinId))
        {
            CharacterScript ct = GameManager.gameData.GetMobById(GameManager.AssassinId);
            string CharacterName = ct == null ? string.Empty : ct.name;
            MapData map = GameManager.gameData.GetMapData(GameManager.AssassinMapId);
            string MapName = map == null ? string.Empty : map.name;
            if (map != null)
            {
                // The group is looked up through the map's parent_id to supply the region name for
                // the announcement.
                var group = GameManager.gameData.group_map.Find(x => x.id.Equals(map.parent_id));
                string GroupName = group == null ? string.Empty : group.group_name;
                SystemManager.staticScript.NewsMessage.ShowMessage(string.Format(GameText.BossSatThu_BossAppear, CharacterName, GroupName, MapName), 3);
            }
        }
    }

    /// <summary>
    /// Shows the black screen while it starts the menu tutorial, refreshes the 7-day event button
    /// and handles offline battle results, then enables normal battles and hides the black screen.
    /// </summary>
    void StartGame()
    {
        SystemManager.staticScript.BlackScreen.SetActive(true);
        if (!DebugManager.staticScript.SkipNewTutorial)
        {
            TutorialManager.staticScript.RunTutorialMenu(GameMenu.None);
        }
        HudController.staticScript.RefreshBtnEvent7Day();
        // The offline report is skipped while a tutorial is running, so it cannot overlap the
        // tutorial UI.
        if (GameManager.playerUser.battle_offline != null && !TutorialManager.staticScript.onRunning)
        {
            // A report is shown if at least one offline battle happened or at least one PK player
            // is listed. The reward is then added, the report popup shown and EventMenu opened at
            // sub-menu 1.
            if (GameManager.playerUser.battle_offline.battle_total > 0 || (GameManager.playerUser.battle_offline.list_player_pk != null && GameManager.playerUser.battle_offline.list_player_pk.Count > 0))
            {
                GameManager.playerUser.AddReward(GameManager.playerUser.battle_offline.reward);
                PopupMenuController.staticScript.PopupDetailMessage.ShowBattleReport(GameManager.playerUser.battle_offline);
                TryEnableMenu(GameMenu.EventMenu, 1);
            }

        }
        BattleManager.CanStartBattleNormal = true;
        SystemManager.staticScript.BlackScreen.SetActive(false);
    }

    void CompleteIntro()
    {

    }

    /// <summary>
    ///  Goi bat cu luc nao khi xem thong tin 1 player
    /// </summary>
    /// <param name="playerId"></param>
    /// <param name="getPlayerInfoSuccess"></param>
    public void ViewOtherPlayerInfo(string playerId, GetPlayerInfoSuccess getPlayerInfoSuccess = null)
    {
        // The callback is stored, not passed along; GetOtherPlayerInfoSuccess calls it once and
        // clears it.
        this.getPlayerInfoSuccess = getPlayerInfoSuccess;
        JSONObject json = new JSONObject();
        json.AddField("player_id", playerId);
        string info = json.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlOtherPlayerInfo, info, GetOtherPlayerInfoSuccess));
    }

    /// <summary>
    /// Prepares the fetched user by marking equipped items and building kinh mach data, fires the
    /// one-shot callback, then opens CharacterInfo with that user and keeps it as partnerUser. If
    /// CharacterInfo is already the top menu, TryEnableMenu does nothing but the panel still
    /// switches to the new user.
    /// </summary>
    private void GetOtherPlayerInfoSuccess(string result)
    {
        OtherUserInfo playerResult = MzConverter.JsonToObject<OtherUserInfo>(result);
        playerResult.userScript.MarkEquippedItem();
        playerResult.userScript.InitKinhMach();
        if (getPlayerInfoSuccess != null)
        {
            getPlayerInfoSuccess();
            getPlayerInfoSuccess = null;
        }
        TryEnableMenu(GameMenu.CharacterInfo);
        CharacterMenuObj.GetComponent<CharacterMenuController>().ShowOtherPlayerCharacter(playerResult.userScript);
        GameManager.partnerUser = playerResult.userScript;
    }
    /// <summary>
    /// Reopens the character panel for the last fetched partner without a new request, and does
    /// nothing while partnerUser is null.
    /// </summary>
    public void TestShowPartnerInfo()
    {
        if (GameManager.partnerUser != null)
        {
            TryEnableMenu(GameMenu.CharacterInfo);
            CharacterMenuObj.GetComponent<CharacterMenuController>().ShowOtherPlayerCharacter(GameManager.partnerUser);
        }

    }
    /// <summary>
    /// Same as the partner view but for partyUser, and also a no-op when that user is null.
    /// </summary>
    public void ShowPartyUserInfo()
    {
        if (GameManager.partyUser != null)
        {
            TryEnableMenu(GameMenu.CharacterInfo);
            CharacterMenuObj.GetComponent<CharacterMenuController>().ShowOtherPlayerCharacter(GameManager.partyUser);
        }
    }
    /// <summary>
    /// The name is kept only so the success message can show it; a second AddFriend before the
    /// response replaces both values.
    /// </summary>
    string addFriendPlayerId = string.Empty;
    string addFriendPlayerName = string.Empty;
    public void AddFriend(string playerId, string playerName)
    {
        addFriendPlayerId = playerId;
        addFriendPlayerName = playerName;
        JSONObject json = new JSONObject();
        json.AddField("friend_id", playerId);
        string info = json.ToString();
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlFriendAdd, info, AddFriendSucceed));
    }
    /// <summary>
    /// The server result is not read; any call to this handler shows the sent-request message and
    /// clears the stored friend.
    /// </summary>
    private void AddFriendSucceed(string result)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.FRI_SendFriendRequest, addFriendPlayerName));
        addFriendPlayerId = string.Empty;
        addFriendPlayerName = string.Empty;
    }

    #endregion

    #region HISTORY MENU

    /// <summary>
    /// Always returns true, so whether a menu tutorial runs depends only on SkipNewTutorial.
    /// </summary>
    bool NeedTutorial(GameMenu menu)
    {

        return true;
    }
    /// <summary>
    /// The level check runs before the duplicate check, so a locked menu shows its message even
    /// when it is already on top. Reopening the top menu does nothing. The previous menu is hidden
    /// but stays in history, so history grows with each new menu.
    /// </summary>
    public void TryEnableMenu(GameMenu menu, int subMenu = 0)
    {
        if (CheckLeverRequirement(menu, GameManager.playerUser.mainChar.level) && lastMenu != menu)
        {
            DisableMenu(lastMenu);
            EnableNewMenu(menu, subMenu);
            if (NeedTutorial(menu) && !DebugManager.staticScript.SkipNewTutorial)
            {
                TutorialManager.staticScript.RunTutorialMenu(menu);
            }
        }
    }

    /// <summary>
    /// Hides the top panel without touching history, so ComeBackHomeAndRestoreMenu can reopen the
    /// same menu after the battle.
    /// </summary>
    public void HideMenuToShowBattle()
    {
        DisableMenu(lastMenu);

    }

    /// <summary>
    /// With an empty menu stack (top None), this also refreshes the HUD and shows any pending
    /// completion notice.
    /// </summary>
    public void ComeBackHomeAndRestoreMenu()
    {
        ReturnMenu(lastMenu);
    }

    /// <summary>
    /// Resets history to just None without disabling any panel, unlike DisableAllMenu.
    /// </summary>
    public void ClearLastMenu()
    {
        historyMenu.Clear();
        historyMenu.Add(GameMenu.None);
    }
    /// <summary>
    /// Example with [None, Inventory, Shop]: Shop is disabled and popped, and Inventory is
    /// reopened. When the top is already None, nothing is popped, so the base None entry always
    /// stays. The HUD is refreshed in both cases.
    /// </summary>
    void BackMenu()
    {
        if (lastMenu != GameMenu.None)
        {
            DisableMenu(lastMenu);
            historyMenu.RemoveAt(historyMenu.Count - 1);
            ReturnMenu(lastMenu);
        }
        HudController.staticScript.RefreshHud();
    }
    /// <summary>
    /// Pushes onto history only when a panel exists, so a menu that maps to null leaves history
    /// unchanged.
    /// </summary>
    void EnableNewMenu(GameMenu menu, int subMenu = 0)
    {

        GameObject menuObject = GetGameMenuObject(menu);
        if (menuObject != null)
        {
            historyMenu.Add(menu);
            menuObject.GetComponent<MzMenuController>().EnableMenu(subMenu);
        }
    }

    /// <summary>
    /// Uses ReopenMenu rather than EnableMenu, restoring a panel that was hidden instead of opening
    /// it fresh. Returning to None refreshes the HUD and shows a pending completion notice.
    /// </summary>
    void ReturnMenu(GameMenu menu, int subMenu = 0)
    {
        GameObject menuObject = GetGameMenuObject(menu);
        if (menuObject != null)
        {
            menuObject.GetComponent<MzMenuController>().ReopenMenu();
        }
        if (menu == GameMenu.None)
        {
            HudController.staticScript.RefreshHud();
            if (notifyMessage != null)
            {
                ShowNotifyComplete();
            }
        }
    }
    /// <summary>
    /// Must only be called while notifyMessage is non-null; assigning null afterwards goes through
    /// the setter and clears the pending notice.
    /// </summary>
    void ShowNotifyComplete()
    {
        PopupMenuController.staticScript.PopupNotificationComplete.ShowPopup(notifyMessage.notifyType, notifyMessage.message);
        notifyMessage = null;
    }
    void DisableMenu(GameMenu menu)
    {
        GameObject menuObject = GetGameMenuObject(menu);
        if (menuObject != null)
        {
            menuObject.GetComponent<MzMenuController>().DisableMenu();
        }

    }

    /// <summary>
    /// Iterates every enum value, including None, whose null panel is skipped, and then seeds
    /// history with None. historyMenu must already exist.
    /// </summary>
    public void DisableAllMenu()
    {
        foreach (GameMenu menu in Enum.GetValues(typeof(GameMenu)))
        {
            DisableMenu(menu);
        }
        historyMenu.Clear();
        historyMenu.Add(GameMenu.None);
    }

    #endregion

    #region ON CLICK NAVIGATION BUTTON
    /// <summary>
    /// Chooses the menu from the clicked button's GameObject name, and some numbered button names
    /// open the same menu. An unknown name leaves None, which passes the level check. If another
    /// menu is on top, it is hidden but nothing is pushed, because None has no panel.
    /// </summary>
    public void OnClickBtnBottomMenu(GameObject sender)
    {
        GameMenu menu = GameMenu.None;
        var subMenuindex = 0;
        switch (sender.name)
        {
            case "BtnCharacter":
                menu = GameMenu.CharacterInfo;
                break;
            case "BtnInventory":
                menu = GameMenu.Inventory;
                break;
            case "BtnSkill":
                menu = GameMenu.SkillMenu;
                break;
            case "BtnFollower":
                menu = GameMenu.FollowerMenu;
                break;
            case "BtnFriend":
                menu = GameMenu.FriendMenu;
                break;
            case "BtnEvent":
                menu = GameMenu.EventMenu;
                break;
            case "BtnMail":
                menu = GameMenu.MailMenu;
                break;
            case "BtnActivity":
                menu = GameMenu.ActivityMenu;
                break;
            case "BtnRanking":
                menu = GameMenu.RankingMenu;
                break;
            case "BtnSupport":
                menu = GameMenu.SupportMenu;
                break;
            case "BtnMap":
                // While an important battle is shown, the map button asks BattleManager to handle
                // leaving, passing the confirm callback, and opens no menu itself.
                if (BattleManager.IsShowBattleImportant)
                {
                    BattleManager.StaticScript.OnBtnNextBattleClick(CallBackConfirmLeaveImportantBattle);
                    return;
                }
                else
                {
                    menu = GameMenu.MapMenu;
                }
                break;
            case "BtnQuestDaTau":
                menu = GameMenu.QuestMenu;
                break;
            case "BtnShop":
                menu = GameMenu.ShopMenu;
                break;
            case "BtnPvp":
                menu = GameMenu.PvpMenu;
                break;
            case "BtnBossFight":
                menu = GameMenu.BossHoangKim;
                break;
            case "BtnToDoi":
                menu = GameMenu.PartyMenu;
                break;
            case "BtnBlackSmith":
                menu = GameMenu.BlacksmithMenu;
                break;
            case "BtnSetting":
                menu = GameMenu.SettingMenu;
                break;
            case "BtnPhongLangDo":
                menu = GameMenu.PhongLangDo;
                break;
            case "BtnThoRenThanBi":
            case "04.BtnThoRenThanBi":
                menu = GameMenu.ThoRenThanBi;
                break;
            case "BtnTongKim":
                menu = GameMenu.TongKim;
                break;
            case "BtnVoLamPho":
                menu = GameMenu.VoLamPho;
                break;
            case "BtnQuestDaily":
                menu = GameMenu.DailyQuest;
                break;
            case "BtnAchievement":
                menu = GameMenu.Achievement;
                break;
            case "BtnClan":
                menu = GameMenu.Clan;
                break;
            case "BtnPayment":
                menu = GameMenu.Payment;
                break;
            case "BtnRewardOnline":
                menu = GameMenu.RewardOnline;
                break;
            case "BtnDailyCheckIn":
                menu = GameMenu.DailyCheckIn;
                break;
            case "BtnEvent7Day":
                menu = GameMenu.Event7Day;
                break;
            case "BtnTheThang":
            case "01.BtnTheThang":
                menu = GameMenu.MonthPayment;
                break;
            case "BtnDoanChu":
                menu = GameMenu.DoanChu;
                break;
            case "Btn123":
                menu = GameMenu.OneTwoThree;
                break;
            case "BtnVanTieu":
                menu = GameMenu.VanTieu;
                break;
            case "BtnFirstCharge":
                menu = GameMenu.FirstCharge;
                break;
            case "BtnCashShop":
            case "05.BtnCashShop":
                menu = GameMenu.CashShop;
                break;
            case "BtnTrade":
            case "06.BtnTrade":
                menu = GameMenu.TradeMenu;
                break;
            case "BtnUserGuide":
            case "07.BtnUserGuide":
                menu = GameMenu.UserGuide;
                break;
            case "BtnFriendship":
                menu = GameMenu.Friendship;
                break;
            case "BtnMatDo":
                menu = GameMenu.MatDo;
                break;
            case "BtnViemDe":
                menu = GameMenu.ViemDe;
                break;
            // This button reuses PvpMenu but opens it at sub-menu 1.
            case "BtnLienDau":
                menu = GameMenu.PvpMenu;
                subMenuindex = 1;
                break;
            case "BtnHuyenTinh":
                menu = GameMenu.HuyenTinh;
                break;
            case "BtnSongDau":
                menu = GameMenu.SongDau;
                break;
            case "BtnDuLong":
                menu = GameMenu.DuLong;
                break;
            case "BtnThienTamThap":
                menu = GameMenu.ThienTamThap;
                break;
            case "BtnLoanDau":
                menu = GameMenu.LoanDau;
                break;
            case "BtnXoSo":
                menu = GameMenu.XoSo;
                break;
            case "BtnHoaDang":
                menu = GameMenu.HoaDang;
                break;
            case "BtnTuongPhung":
                menu = GameMenu.TuongPhung;
                break;
            default:
                break;
        }
        TryEnableMenu(menu, subMenuindex);
    }
    #region CONFIRM LEVAE IMPORTANT BATTLE
    /// <summary>
    /// After leaving is confirmed, clears the important-battle flag and resets history to None;
    /// open panels are not disabled here.
    /// </summary>
    public void CallBackConfirmLeaveImportantBattle(object sender, object data)
    {
        BattleManager.IsShowBattleImportant = false;
        ClearLastMenu();
    }
    #endregion
    public void OnClickCloseMenu()
    {
        BackMenu();
    }

    public void OnClickBtnRanking()
    {
        PopupMenuController.staticScript.PopupRanking.ShowPopup();
    }

    public void OnClickLogout()
    {
        ServerManager.staticScript.Logout();
    }

    /// <summary>
    /// The ShopMenu value is cast to its integer to select the shop's sub-menu.
    /// </summary>
    public void OpenShopSubMenu(ShopMenu subMenu)
    {
        TryEnableMenu(GameMenu.ShopMenu, (int)subMenu);
    }
    public void OpenFirstCharge(int subMenu)
    {
        TryEnableMenu(GameMenu.FirstCharge, subMenu);
    }
    public void OnEventMenu(SuKienManager.EventMenu menu)
    {
        TryEnableMenu(GameMenu.EventMenu, (int)menu);
    }
    #endregion

    #region CHECK BUYING REQUIREMENT
    /// <summary>
    /// An equal balance passes, so coin 100 against a requirement of 100 returns true. A shortfall
    /// shows a prompt and returns false, so callers should stop the purchase on false.
    /// </summary>
    public bool CheckingEnoughCoin(int require)
    {
        if (GameManager.playerUser.player.coin >= require)
        {
            return true;
        }
        else
        {
            OutOfCoin(require);
            return false;
        }
    }
    /// <summary>
    /// Same rule as the coin check, applied to nganphieu, with its own prompt.
    /// </summary>
    public bool CheckingEnoughNganPhieu(int require)
    {
        if (GameManager.playerUser.player.nganphieu >= require)
        {
            return true;
        }
        else
        {
            OutOfNganPhieu(require);
            return false;
        }
    }
    /// <summary>
    /// Takes a double so it can compare directly with the silver balance; a shortfall opens the
    /// silver prompt.
    /// </summary>
    public bool CheckingEnoughSilver(double require)
    {
        if (GameManager.playerUser.player.silver >= require)
        {
            return true;
        }
        else
        {
            OutOfSilver(require);
            return false;
        }
    }
    /// <summary>
    /// Shows the required amount in a confirm dialog, and confirming opens the VIP popup at index
    /// 0.
    /// </summary>
    public void OutOfCoin(int require)
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MES_NOTENOUGHCOIN_BUY, require), OnClickOutOfCoin);
    }

    void OnClickOutOfCoin()
    {
        PopupMenuController.staticScript.PopupVip.ShowPopup(0);
       
    }
    public void OutOfSilver(double require)
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MES_NOTENOUGHSILVER_BUY, require), OnClickOutOfSilver);
    }
    /// <summary>
    /// Confirming the silver shortfall opens the buy-silver popup.
    /// </summary>
    void OnClickOutOfSilver()
    {
        PopupMenuController.staticScript.PopupBuySilver.ShowPopup();
    }
    /// <summary>
    /// Confirming the nganphieu shortfall also opens the VIP popup at index 0, passing true as the
    /// second argument.
    /// </summary>
    public void OutOfNganPhieu(int require)
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MES_NOTENOUGHNP_BUY, require), OnClickOutOfNganPhieu);
    }
    void OnClickOutOfNganPhieu()
    {
        PopupMenuController.staticScript.PopupVip.ShowPopup(0, true);
    }
    /// <summary>
    /// Unlike the other checks, the prompt message carries no amount, and confirming opens the SDK
    /// top-up screen.
    /// </summary>
    public bool CheckingEnoughGosuCoin(double require)
    {
        if (GameManager.playerUser.player.GosuCoin >= require)
        {
            return true;
        }
        else
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MES_NOTENOUGHGOSU_BUY, () =>
            {
                SdkControls.It.shownapThe();
            });
            return false;
        }
    }
    #endregion

    #region OTHER
    /// <summary>
    /// Goes through TryEnableMenu, so the level 15 follower gate still applies.
    /// </summary>
    public void ViewInfoFollower()
    {
        TryEnableMenu(GameMenu.FollowerMenu);
    }

    /// <summary>
    /// Shows a fixed next-version message and opens no menu.
    /// </summary>
    public void OnClickBtnEventNextVersion()
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(GameText.NextVersionUpdate);
    }
    /// <summary>
    /// Opens the trade item picker through the usual history path, so closing it returns to the
    /// menu beneath.
    /// </summary>
    public void EnablePickItemTrade()
    {
        TryEnableMenu(GameMenu.PickItemTrade);
    }

    #endregion

}

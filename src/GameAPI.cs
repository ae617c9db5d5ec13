/// <summary>
/// Addresses of the game server. Every Url* member is the server base plus a path of its own; the
/// stand-in server answers a path from the data file named after it (/user/info: user/info.json).
/// </summary>
public static class GameAPI
{
    /// <summary>
    /// Base of every HTTP address, also the prefix of the relative paths that the server sends
    /// (ranking urls in the player data).
    /// </summary>
    public static string inGameUrl
    {
        // Read through on every access with nothing cached here, so a change to
        // ServerManager.GameServerUrl shows at once in this and in every Url* member. Each path
        // below begins with a slash, so the base is expected to end without one; a base ending in
        // a slash would give a double slash, as in base + "/user/info".
        get { return ServerManager.GameServerUrl; }
    }

    /// <summary>
    /// The same server over WebSocket, without a trailing slash: sockets append their path and the
    /// token ("/chat/" + token).
    /// </summary>
    public static string websocket
    {
        get
        {
            // Read once into a local so that both prefix checks and the Substring work on the same
            // value, even if the server address changes between reads; a null base makes
            // StartsWith throw.
            string url = inGameUrl;
            if (url.StartsWith("https://"))
                return "wss://" + url.Substring("https://".Length);
            if (url.StartsWith("http://"))
                return "ws://" + url.Substring("http://".Length);
            return url;
        }
    }

    #region Start-up, time, tutorial and settings
    /// <summary>
    /// Every Url* member from here on is a getter, not a stored string, so each read joins
    /// inGameUrl with a fixed path and returns a new string: with base B this gives B +
    /// "/init/data". A null base leaves only the path, since C# concatenation treats null as empty.
    /// Every path here has exactly two segments.
    /// </summary>
    public static string UrlInitData { get { return inGameUrl + "/init/data"; } }
    public static string UrlPublicSettingApple { get { return inGameUrl + "/init/apple"; } }
    public static string UrlGetTimeServer { get { return inGameUrl + "/time/server"; } }
    public static string UrlCheckInReward { get { return inGameUrl + "/checkin/reward"; } }
    public static string UrlGetListEvent { get { return inGameUrl + "/event/list"; } }
    public static string UrlSettingSellItem { get { return inGameUrl + "/setting/sell"; } }
    public static string UrlTutorialReward { get { return inGameUrl + "/tutorial/reward"; } }
    public static string UrlTutorialUpdateCheckPoint { get { return inGameUrl + "/tutorial/checkpoint"; } }
    /// <summary>
    /// The path is /activity/time, with no segment spelled like the property name, so a search for
    /// this route should go by the path string.
    /// </summary>
    public static string UrlUpdateTimeHoatDong { get { return inGameUrl + "/activity/time"; } }
    #endregion

    #region Account and player
    /// <summary>
    /// All account calls share the /user first segment; UrlPlayerInfo and UrlPlayerInfoBase differ
    /// only in their second segment, info against base.
    /// </summary>
    public static string UrlLogin { get { return inGameUrl + "/user/login"; } }
    public static string UrlPlayerInfo { get { return inGameUrl + "/user/info"; } }
    public static string UrlPlayerInfoBase { get { return inGameUrl + "/user/base"; } }
    public static string UrlOtherPlayerInfo { get { return inGameUrl + "/user/other"; } }
    public static string UrlPlayerStatistic { get { return inGameUrl + "/user/statistic"; } }
    public static string UrlChangeName { get { return inGameUrl + "/user/rename"; } }
    #endregion

    #region Payment and top-up rewards
    /// <summary>
    /// Payment routes spread over several first segments: /payment for orders and views,
    /// /monthcard, /silver, and the top-up reward pairs below. Most features here come as a view or
    /// info path next to one or more action paths, as /silver/info beside /silver/buy and
    /// /silver/bonus.
    /// </summary>
    public static string UrlInAppPurchaseAndroid { get { return inGameUrl + "/payment/android"; } }
    public static string UrlPaymentView { get { return inGameUrl + "/payment/view"; } }
    public static string UrlPaymentOrderId { get { return inGameUrl + "/payment/order"; } }
    /// <summary>
    /// Keeps the /payment prefix of UrlPaymentOrderId and changes only the second segment, from
    /// order to cardorder.
    /// </summary>
    public static string UrlMcPaymentOrderId { get { return inGameUrl + "/payment/cardorder"; } }
    public static string UrlPaymentAppota { get { return inGameUrl + "/payment/appota"; } }
    public static string UrlMonthPaymentView { get { return inGameUrl + "/monthcard/view"; } }
    public static string UrlMonthPaymentCharge { get { return inGameUrl + "/monthcard/charge"; } }
    public static string UrlBuySilver { get { return inGameUrl + "/silver/buy"; } }
    public static string UrlBuySilverGetRewardBonus { get { return inGameUrl + "/silver/bonus"; } }
    public static string UrlBuySilverInfo { get { return inGameUrl + "/silver/info"; } }
    /// <summary>
    /// Each of the three pairs from here has the same shape, a /view path and a /reward path under
    /// one first segment (naptichluy, napxu, tieuxu), while the property names begin with Get for
    /// the view and with Reward or NhanThuong for the reward.
    /// </summary>
    public static string UrlGetNapTichLuy { get { return inGameUrl + "/naptichluy/view"; } }
    public static string UrlNhanThuongNapTichLuy { get { return inGameUrl + "/naptichluy/reward"; } }
    public static string UrlGetNapXuNhanQua { get { return inGameUrl + "/napxu/view"; } }
    public static string UrlRewardNapXuNhanQua { get { return inGameUrl + "/napxu/reward"; } }
    public static string UrlGetTieuXuNhanQua { get { return inGameUrl + "/tieuxu/view"; } }
    public static string UrlRewardTieuXuNhanQua { get { return inGameUrl + "/tieuxu/reward"; } }
    #endregion

    #region Characters, skills, meridians
    /// <summary>
    /// Character, skill and meridian routes split across /character, /skill, /brand, /kinhmach,
    /// /tkc and /achievement; the names keep their own spelling while the paths are lower-case, so
    /// UrlTayTuy becomes /character/taytuy.
    /// </summary>
    public static string UrlAddPoint { get { return inGameUrl + "/character/addpoint"; } }
    public static string UrlTayTuy { get { return inGameUrl + "/character/taytuy"; } }
    public static string UrlChangeClass { get { return inGameUrl + "/character/changeclass"; } }
    public static string UrlUpdateFrame { get { return inGameUrl + "/character/frame"; } }
    public static string UrlAddSkillPoint { get { return inGameUrl + "/skill/addpoint"; } }
    public static string UrlThoaiCot { get { return inGameUrl + "/skill/thoaicot"; } }
    public static string UrlUpdateListSkillActive { get { return inGameUrl + "/skill/active"; } }
    public static string UrlUpdateListSkillPassive { get { return inGameUrl + "/skill/passive"; } }
    /// <summary>
    /// The digits in the name also appear in the path, /skill/mattich120.
    /// </summary>
    public static string UrlUpgradeMatTich120 { get { return inGameUrl + "/skill/mattich120"; } }
    public static string UrlBrandSet { get { return inGameUrl + "/brand/set"; } }
    public static string UrlBrandsGet { get { return inGameUrl + "/brand/list"; } }
    public static string UrlKinhMachActive { get { return inGameUrl + "/kinhmach/active"; } }
    public static string UrlKinhMachView { get { return inGameUrl + "/kinhmach/view"; } }
    /// <summary>
    /// Of this pair, the member named Once uses the bare /tkc/upgrade and the All member
    /// /tkc/upgradeall.
    /// </summary>
    public static string UrlTkcUpgradeAll { get { return inGameUrl + "/tkc/upgradeall"; } }
    public static string UrlTkcUpgradeOnce { get { return inGameUrl + "/tkc/upgrade"; } }
    public static string UrlTkcUse { get { return inGameUrl + "/tkc/use"; } }
    public static string UrlAchievement { get { return inGameUrl + "/achievement/view"; } }
    public static string UrlAchievementReward { get { return inGameUrl + "/achievement/reward"; } }
    #endregion

    #region Followers
    /// <summary>
    /// Followers use two first segments: /follower for the common actions and /redfollower for the
    /// members named RedFollower.
    /// </summary>
    public static string UrlFollowerAcceptCultivate { get { return inGameUrl + "/follower/acceptcultivate"; } }
    public static string UrlFollowerCultivate { get { return inGameUrl + "/follower/cultivate"; } }
    public static string UrlFollowerDelete { get { return inGameUrl + "/follower/delete"; } }
    public static string UrlFollowerIndividual { get { return inGameUrl + "/follower/individual"; } }
    public static string UrlFollowerRecruit { get { return inGameUrl + "/follower/recruit"; } }
    public static string UrlFollowerSelect { get { return inGameUrl + "/follower/select"; } }
    public static string UrlFollowerSkill { get { return inGameUrl + "/follower/skill"; } }
    public static string UrlRedFollowerPromote { get { return inGameUrl + "/redfollower/promote"; } }
    public static string UrlRedFollowerSkillRefresh { get { return inGameUrl + "/redfollower/skillrefresh"; } }
    public static string UrlRedFollowerSkillThanNongDon { get { return inGameUrl + "/redfollower/thannongdon"; } }
    public static string UrlRedFollowerSkillTrain { get { return inGameUrl + "/redfollower/train"; } }
    public static string UrlRedFollowerSkillTrainReward { get { return inGameUrl + "/redfollower/trainreward"; } }
    #endregion

    #region Items, inventory, smithy
    /// <summary>
    /// Items split by first segment: /inventory for expanding, selling and using, /item for
    /// enhance, advance, reroll, charm, crystal and share, then /mystic, /huyentinh and /thoren.
    /// The charm and crystal members live under /item, with no segment of their own.
    /// </summary>
    public static string UrlExpandInventory { get { return inGameUrl + "/inventory/expand"; } }
    public static string UrlSellAnItem { get { return inGameUrl + "/inventory/sell"; } }
    public static string UrlSellByQuality { get { return inGameUrl + "/inventory/sellquality"; } }
    public static string UrlUseItem { get { return inGameUrl + "/inventory/use"; } }
    /// <summary>
    /// Several actions come in a set under one segment: the action, a view path and often an all or
    /// max path, as /item/enhance, /item/enhanceview and /item/enhancemax. The property names add
    /// View, All or Max in the same way.
    /// </summary>
    public static string UrlEnhanceItem { get { return inGameUrl + "/item/enhance"; } }
    public static string UrlEnhanceItemView { get { return inGameUrl + "/item/enhanceview"; } }
    public static string UrlEnhanceMaxItem { get { return inGameUrl + "/item/enhancemax"; } }
    public static string UrlAdvanceEnhanceItem { get { return inGameUrl + "/item/advance"; } }
    public static string UrlAdvanceEnhanceItemView { get { return inGameUrl + "/item/advanceview"; } }
    public static string UrlRerollItem { get { return inGameUrl + "/item/reroll"; } }
    public static string UrlUpgradeCharm { get { return inGameUrl + "/item/charm"; } }
    public static string UrlUpgradeCharmAll { get { return inGameUrl + "/item/charmall"; } }
    public static string UrlUpgradeCharmView { get { return inGameUrl + "/item/charmview"; } }
    public static string UrlUpgradeCrystal { get { return inGameUrl + "/item/crystal"; } }
    public static string UrlUpgradeCrystalAll { get { return inGameUrl + "/item/crystalall"; } }
    public static string UrlUpgradeCrystalView { get { return inGameUrl + "/item/crystalview"; } }
    public static string UrlShareItem { get { return inGameUrl + "/item/share"; } }
    public static string UrlViewShareItem { get { return inGameUrl + "/item/viewshare"; } }
    /// <summary>
    /// These three share /mystic, although their names spell Hk and HKMP, so a route search should
    /// go by the path, /mystic/forge, /mystic/remake and /mystic/reroll.
    /// </summary>
    public static string UrlForgeHkItem { get { return inGameUrl + "/mystic/forge"; } }
    public static string UrlRemakeHKMP { get { return inGameUrl + "/mystic/remake"; } }
    public static string UrlRerollHkItem { get { return inGameUrl + "/mystic/reroll"; } }
    public static string UrlHuyenTinhCombine { get { return inGameUrl + "/huyentinh/combine"; } }
    public static string UrlHuyenTinhCreate { get { return inGameUrl + "/huyentinh/create"; } }
    public static string UrlHuyenTinhUpgradeHuyenTinh { get { return inGameUrl + "/huyentinh/upgrade"; } }
    public static string UrlHuyenTinhUpgradeStone { get { return inGameUrl + "/huyentinh/stone"; } }
    public static string UrlThoRenCombineItem { get { return inGameUrl + "/thoren/item"; } }
    public static string UrlThoRenCombineMaterial { get { return inGameUrl + "/thoren/material"; } }
    /// <summary>
    /// Both BachKim members sit under /thoren with the ThoRen combine members, at /thoren/bachkim
    /// and /thoren/phangiai.
    /// </summary>
    public static string UrlRenBachKim { get { return inGameUrl + "/thoren/bachkim"; } }
    public static string UrlPhanGiaiBachKim { get { return inGameUrl + "/thoren/phangiai"; } }
    #endregion

    #region Map battles, online rewards, quests
    /// <summary>
    /// Map actions and battle results are kept apart: /map covers joining and map actions, while
    /// several results use /battle/&lt;mode&gt; (map, finish, party, pld, tongkim). Party, Pld and
    /// Tong Kim also have finish paths of their own below (/party/finish, /pld/finish,
    /// /tongkim/finish), distinct from these /battle paths.
    /// </summary>
    public static string UrlJoinMap { get { return inGameUrl + "/map/join"; } }
    public static string UrlMapBuyBoss { get { return inGameUrl + "/map/buyboss"; } }
    public static string UrlMapEntrust { get { return inGameUrl + "/map/entrust"; } }
    public static string UrlMapStatistic { get { return inGameUrl + "/map/statistic"; } }
    /// <summary>
    /// UrlFastFighting maps to /map/fastfight, under /map and not /battle.
    /// </summary>
    public static string UrlFastFighting { get { return inGameUrl + "/map/fastfight"; } }
    public static string UrlBattleMapResult { get { return inGameUrl + "/battle/map"; } }
    public static string UrlBattleFinish { get { return inGameUrl + "/battle/finish"; } }
    public static string UrlBattlePartyResult { get { return inGameUrl + "/battle/party"; } }
    public static string UrlBattlePldResult { get { return inGameUrl + "/battle/pld"; } }
    public static string UrlBattleTkResult { get { return inGameUrl + "/battle/tongkim"; } }
    /// <summary>
    /// The plainer name UrlRewardOnline is the view, /online/view, and UrlRewardOnlineReceive is
    /// /online/reward.
    /// </summary>
    public static string UrlRewardOnline { get { return inGameUrl + "/online/view"; } }
    public static string UrlRewardOnlineReceive { get { return inGameUrl + "/online/reward"; } }
    /// <summary>
    /// Seven quest routes use /quest and a separate pair uses /dailyquest; UrlQuestQuickComplete is
    /// /quest/quick and UrlQuestSubmitItem is /quest/submit, with the last word of the name dropped
    /// from the path.
    /// </summary>
    public static string UrlQuestView { get { return inGameUrl + "/quest/view"; } }
    public static string UrlQuestCancel { get { return inGameUrl + "/quest/cancel"; } }
    public static string UrlQuestChange { get { return inGameUrl + "/quest/change"; } }
    public static string UrlQuestQuickComplete { get { return inGameUrl + "/quest/quick"; } }
    public static string UrlQuestReward { get { return inGameUrl + "/quest/reward"; } }
    public static string UrlQuestRewardMileStone { get { return inGameUrl + "/quest/milestone"; } }
    public static string UrlQuestSubmitItem { get { return inGameUrl + "/quest/submit"; } }
    public static string UrlDailyQuestView { get { return inGameUrl + "/dailyquest/view"; } }
    public static string UrlDailyQuestReward { get { return inGameUrl + "/dailyquest/reward"; } }
    #endregion

    #region World boss and assassin boss
    /// <summary>
    /// The world boss uses /boss and the assassin boss /bossass; UrlBossListSteal reverses its
    /// words into /boss/steallist.
    /// </summary>
    public static string UrlBossView { get { return inGameUrl + "/boss/view"; } }
    public static string UrlBossFight { get { return inGameUrl + "/boss/fight"; } }
    public static string UrlBossListSteal { get { return inGameUrl + "/boss/steallist"; } }
    public static string UrlBossSteal { get { return inGameUrl + "/boss/steal"; } }
    public static string UrlBossAssFight { get { return inGameUrl + "/bossass/fight"; } }
    #endregion

    #region PvP, arena, Song Dau
    /// <summary>
    /// PvP spans /pvp, /pvpsv and /loandau, with Song Dau under /songdau. /pvp and /pvpsv differ
    /// only by the sv suffix, so UrlPvpBuyTurn reaches /pvp/buyturn and UrlPvpSvBuyTurn
    /// /pvpsv/buyturn.
    /// </summary>
    public static string UrlPvpJoin { get { return inGameUrl + "/pvp/join"; } }
    public static string UrlPvpFight { get { return inGameUrl + "/pvp/fight"; } }
    public static string UrlPvpRefresh { get { return inGameUrl + "/pvp/refresh"; } }
    public static string UrlPvpBuyTurn { get { return inGameUrl + "/pvp/buyturn"; } }
    /// <summary>
    /// UrlShareBattlePvp is /pvp/share, separate from /item/share, which items use.
    /// </summary>
    public static string UrlShareBattlePvp { get { return inGameUrl + "/pvp/share"; } }
    public static string UrlPvpShop { get { return inGameUrl + "/pvp/shop"; } }
    public static string UrlPvpShopBuy { get { return inGameUrl + "/pvp/shopbuy"; } }
    public static string UrlPvpSvJoin { get { return inGameUrl + "/pvpsv/join"; } }
    public static string UrlPvpSvFight { get { return inGameUrl + "/pvpsv/fight"; } }
    public static string UrlPvpSvBuyTurn { get { return inGameUrl + "/pvpsv/buyturn"; } }
    public static string UrlPvpSvReward { get { return inGameUrl + "/pvpsv/reward"; } }
    public static string UrlPvpSvTop { get { return inGameUrl + "/pvpsv/top"; } }
    public static string UrlLoanDauView { get { return inGameUrl + "/loandau/view"; } }
    public static string UrlLoanDauBattle { get { return inGameUrl + "/loandau/battle"; } }
    /// <summary>
    /// The name ends in BattleContinuous, but the path drops the battle word: /loandau/continuous
    /// sits beside /loandau/battle.
    /// </summary>
    public static string UrlLoanDauBattleContinuous { get { return inGameUrl + "/loandau/continuous"; } }
    public static string UrlLoanDauMaxRank { get { return inGameUrl + "/loandau/maxrank"; } }
    public static string UrlLoanDauRewardRank { get { return inGameUrl + "/loandau/reward"; } }
    /// <summary>
    /// Index appears only in the name; the path is /songdau/view.
    /// </summary>
    public static string UrlSongDauIndexView { get { return inGameUrl + "/songdau/view"; } }
    public static string UrlSongDauBuyTurn { get { return inGameUrl + "/songdau/buyturn"; } }
    public static string UrlSongDauRanking { get { return inGameUrl + "/songdau/ranking"; } }
    public static string UrlSongDauShopView { get { return inGameUrl + "/songdau/shop"; } }
    public static string UrlSongDauShopBuy { get { return inGameUrl + "/songdau/shopbuy"; } }
    #endregion

    #region Party towers, Thien Tam Thap, San Heo, Viem De, Phong Lang Do, Tong Kim
    /// <summary>
    /// Party routes keep /party; UrlPartyRefreshHelperHard maps to /party/refreshhelper, with Hard
    /// only in the name, and UrlPartyFinishBattle maps to /party/finish.
    /// </summary>
    public static string UrlPartyView { get { return inGameUrl + "/party/view"; } }
    public static string UrlPartyJoin { get { return inGameUrl + "/party/join"; } }
    public static string UrlPartyRefreshHelperHard { get { return inGameUrl + "/party/refreshhelper"; } }
    public static string UrlPartySelectHelper { get { return inGameUrl + "/party/selecthelper"; } }
    public static string UrlPartySelectTower { get { return inGameUrl + "/party/selecttower"; } }
    public static string UrlPartyFinishBattle { get { return inGameUrl + "/party/finish"; } }
    /// <summary>
    /// Thien Tam Thap has two ranking paths, /thientamthap/ranking and /thientamthap/rankingserver,
    /// and UrlThienTamThapJoinFight is /thientamthap/join.
    /// </summary>
    public static string UrlThienTamThapView { get { return inGameUrl + "/thientamthap/view"; } }
    public static string UrlThienTamThapBattle { get { return inGameUrl + "/thientamthap/battle"; } }
    public static string UrlThienTamThapJoinFight { get { return inGameUrl + "/thientamthap/join"; } }
    public static string UrlThienTamThapBuyTurn { get { return inGameUrl + "/thientamthap/buyturn"; } }
    public static string UrlThienTamThapReset { get { return inGameUrl + "/thientamthap/reset"; } }
    public static string UrlThienTamThapRanking { get { return inGameUrl + "/thientamthap/ranking"; } }
    public static string UrlThienTamThapRankingServer { get { return inGameUrl + "/thientamthap/rankingserver"; } }
    public static string UrlSanHeoView { get { return inGameUrl + "/sanheo/view"; } }
    public static string UrlSanHeoJoin { get { return inGameUrl + "/sanheo/join"; } }
    public static string UrlSanHeoBattle { get { return inGameUrl + "/sanheo/battle"; } }
    /// <summary>
    /// Viem De members map to /viemde with shortened second segments: ChooseFriend becomes friend
    /// and BattleResult becomes battle.
    /// </summary>
    public static string UrlViemDeView { get { return inGameUrl + "/viemde/view"; } }
    public static string UrlViemDeChooseFriend { get { return inGameUrl + "/viemde/friend"; } }
    public static string UrlViemDeBattleResult { get { return inGameUrl + "/viemde/battle"; } }
    public static string UrlViemDeShopView { get { return inGameUrl + "/viemde/shop"; } }
    public static string UrlViemDeShopBuy { get { return inGameUrl + "/viemde/shopbuy"; } }
    /// <summary>
    /// The names use Get, Join and JoinFinish while the paths are /pld/view, /pld/join and
    /// /pld/finish; the result route UrlBattlePldResult stays under /battle.
    /// </summary>
    public static string UrlGetPld { get { return inGameUrl + "/pld/view"; } }
    public static string UrlJoinPld { get { return inGameUrl + "/pld/join"; } }
    public static string UrlJoinFinishPld { get { return inGameUrl + "/pld/finish"; } }
    /// <summary>
    /// Tong Kim has seven routes under /tongkim, from view through select and finish to ranking and
    /// a shop pair, and its battle result lives at /battle/tongkim.
    /// </summary>
    public static string UrlGetTongKim { get { return inGameUrl + "/tongkim/view"; } }
    public static string UrlJoinTongKim { get { return inGameUrl + "/tongkim/join"; } }
    public static string UrlSelectTongKim { get { return inGameUrl + "/tongkim/select"; } }
    public static string UrlTongKimFinishBattle { get { return inGameUrl + "/tongkim/finish"; } }
    public static string UrlRankTongKim { get { return inGameUrl + "/tongkim/ranking"; } }
    /// <summary>
    /// A mode's shop uses the pair &lt;mode&gt;/shop and &lt;mode&gt;/shopbuy, here /tongkim; /pvp,
    /// /songdau and /viemde follow the same pattern.
    /// </summary>
    public static string UrlTongKimShop { get { return inGameUrl + "/tongkim/shop"; } }
    public static string UrlTongKimShopBuy { get { return inGameUrl + "/tongkim/shopbuy"; } }
    #endregion

    #region Escort
    /// <summary>
    /// All escort routes sit under /vantieu; the bare UrlVanTieu is the view, /vantieu/view.
    /// </summary>
    public static string UrlVanTieu { get { return inGameUrl + "/vantieu/view"; } }
    public static string UrlVanTieuUpgrade { get { return inGameUrl + "/vantieu/upgrade"; } }
    public static string UrlVanTieuStart { get { return inGameUrl + "/vantieu/start"; } }
    public static string UrlVanTieuFast { get { return inGameUrl + "/vantieu/fast"; } }
    public static string UrlVanTieuReward { get { return inGameUrl + "/vantieu/reward"; } }
    public static string UrlVanTieuSearch { get { return inGameUrl + "/vantieu/search"; } }
    public static string UrlVanTieuSteal { get { return inGameUrl + "/vantieu/steal"; } }
    #endregion

    #region Clan
    /// <summary>
    /// The clan region spans six first segments: /clan for membership, messages and tops, then
    /// /clanboss, /clanmine, /clanshop, /clantower and /clanwar, each with its own property prefix
    /// (UrlClanMining... for /clanmine).
    /// </summary>
    public static string UrlClanGetView { get { return inGameUrl + "/clan/view"; } }
    public static string UrlClanListClans { get { return inGameUrl + "/clan/list"; } }
    public static string UrlClanFinding { get { return inGameUrl + "/clan/find"; } }
    public static string UrlClanCreateClan { get { return inGameUrl + "/clan/create"; } }
    public static string UrlClanJoin { get { return inGameUrl + "/clan/join"; } }
    public static string UrlClanLeaveClan { get { return inGameUrl + "/clan/leave"; } }
    public static string UrlClanDeleteClan { get { return inGameUrl + "/clan/delete"; } }
    /// <summary>
    /// UrlClanModifier is /clan/modify, and UrlKickMember, at /clan/kick, is the only clan member
    /// whose name lacks the Clan prefix.
    /// </summary>
    public static string UrlClanModifier { get { return inGameUrl + "/clan/modify"; } }
    public static string UrlClanMemberList { get { return inGameUrl + "/clan/members"; } }
    public static string UrlClanPromote { get { return inGameUrl + "/clan/promote"; } }
    public static string UrlKickMember { get { return inGameUrl + "/clan/kick"; } }
    /// <summary>
    /// The path is plural, /clan/messages, while UrlClanWriteMessage uses /clan/writemessage.
    /// </summary>
    public static string UrlClanMessage { get { return inGameUrl + "/clan/messages"; } }
    public static string UrlClanWriteMessage { get { return inGameUrl + "/clan/writemessage"; } }
    public static string UrlClanDedicationView { get { return inGameUrl + "/clan/dedication"; } }
    public static string UrlClanDedicateAction { get { return inGameUrl + "/clan/dedicate"; } }
    public static string UrlClanGetTopClans { get { return inGameUrl + "/clan/top"; } }
    public static string UrlClanTopDamage { get { return inGameUrl + "/clan/topdamage"; } }
    public static string UrlClanBossView { get { return inGameUrl + "/clanboss/view"; } }
    public static string UrlClanBossRefresh { get { return inGameUrl + "/clanboss/refresh"; } }
    public static string UrlClanBossSelect { get { return inGameUrl + "/clanboss/select"; } }
    public static string UrlClanBossFight { get { return inGameUrl + "/clanboss/fight"; } }
    /// <summary>
    /// Clan mining uses /clanmine, not the longer word in the names, for eight actions from view
    /// through steal.
    /// </summary>
    public static string UrlClanMiningView { get { return inGameUrl + "/clanmine/view"; } }
    public static string UrlClanMiningActiveMine { get { return inGameUrl + "/clanmine/active"; } }
    public static string UrlClanMiningUpgrade { get { return inGameUrl + "/clanmine/upgrade"; } }
    public static string UrlClanMiningStart { get { return inGameUrl + "/clanmine/start"; } }
    public static string UrlClanMiningFast { get { return inGameUrl + "/clanmine/fast"; } }
    public static string UrlClanMiningReward { get { return inGameUrl + "/clanmine/reward"; } }
    public static string UrlClanMiningProtect { get { return inGameUrl + "/clanmine/protect"; } }
    public static string UrlClanMiningSteal { get { return inGameUrl + "/clanmine/steal"; } }
    public static string UrlClanShopList { get { return inGameUrl + "/clanshop/list"; } }
    public static string UrlClanShopRefresh { get { return inGameUrl + "/clanshop/refresh"; } }
    public static string UrlClanShopBuyItem { get { return inGameUrl + "/clanshop/buy"; } }
    public static string UrlClanTowerView { get { return inGameUrl + "/clantower/view"; } }
    public static string UrlClanTowerActive { get { return inGameUrl + "/clantower/active"; } }
    public static string UrlClanTowerBattle { get { return inGameUrl + "/clantower/battle"; } }
    public static string UrlClanTowerDedicate { get { return inGameUrl + "/clantower/dedicate"; } }
    /// <summary>
    /// Clan war routes share /clanwar; the castle list is /clanwar/castles and the three bidding
    /// members go to /clanwar/bidview, /clanwar/bid and /clanwar/cancelbid.
    /// </summary>
    public static string UrlClanWarDonate { get { return inGameUrl + "/clanwar/donate"; } }
    public static string UrlClanWarCastleView { get { return inGameUrl + "/clanwar/castles"; } }
    public static string UrlClanWarCastleBiddingView { get { return inGameUrl + "/clanwar/bidview"; } }
    public static string UrlClanWarCastleBid { get { return inGameUrl + "/clanwar/bid"; } }
    public static string UrlClanWarCastleCancelBid { get { return inGameUrl + "/clanwar/cancelbid"; } }
    public static string UrlClanWarJoinLane { get { return inGameUrl + "/clanwar/joinlane"; } }
    public static string UrlClanWarBattle { get { return inGameUrl + "/clanwar/battle"; } }
    #endregion

    #region Friends, mail, chat
    /// <summary>
    /// Friends, friendship, mail and chat each have their own first segment; UrlFoeRevenge sits
    /// under /friend with the other friend actions, at /friend/revenge.
    /// </summary>
    public static string UrlFriendList { get { return inGameUrl + "/friend/list"; } }
    public static string UrlFriendSearch { get { return inGameUrl + "/friend/search"; } }
    public static string UrlFriendAdd { get { return inGameUrl + "/friend/add"; } }
    public static string UrlFriendAccept { get { return inGameUrl + "/friend/accept"; } }
    public static string UrlFriendReject { get { return inGameUrl + "/friend/reject"; } }
    public static string UrlFriendRemove { get { return inGameUrl + "/friend/remove"; } }
    public static string UrlFriendChallenge { get { return inGameUrl + "/friend/challenge"; } }
    public static string UrlFoeRevenge { get { return inGameUrl + "/friend/revenge"; } }
    public static string UrlFriendshipView { get { return inGameUrl + "/friendship/view"; } }
    public static string UrlFriendshipCode { get { return inGameUrl + "/friendship/code"; } }
    public static string UrlFriendshipAcceptReward { get { return inGameUrl + "/friendship/reward"; } }
    /// <summary>
    /// Not every mail member has Mail in its name: UrlMessageList is /mail/list and
    /// UrlRewardMessage is /mail/reward.
    /// </summary>
    public static string UrlMessageList { get { return inGameUrl + "/mail/list"; } }
    public static string UrlMailDetail { get { return inGameUrl + "/mail/detail"; } }
    public static string UrlMailSend { get { return inGameUrl + "/mail/send"; } }
    public static string UrlMailReply { get { return inGameUrl + "/mail/reply"; } }
    public static string UrlMailDelete { get { return inGameUrl + "/mail/delete"; } }
    public static string UrlRewardMessage { get { return inGameUrl + "/mail/reward"; } }
    /// <summary>
    /// This is an HTTP route built from inGameUrl; it shares the /chat first segment with the
    /// socket path noted on websocket, which uses the ws or wss form of the same base instead.
    /// </summary>
    public static string UrlChatHistory { get { return inGameUrl + "/chat/history"; } }
    #endregion

    #region Shops, mall, trade, group buying
    /// <summary>
    /// Shops and trade use /shop, /mall, /trade and /groupon. UrlGetShopInfo is /shop/view,
    /// UrlGetListItemUserPick is /trade/mine and UrlCancelExchange is /trade/cancel, so several
    /// names differ from their path words.
    /// </summary>
    public static string UrlGetShopInfo { get { return inGameUrl + "/shop/view"; } }
    public static string UrlRefreshShop { get { return inGameUrl + "/shop/refresh"; } }
    public static string UrlBuyItemInShop { get { return inGameUrl + "/shop/buy"; } }
    public static string UrlBuyAllInShop { get { return inGameUrl + "/shop/buyall"; } }
    public static string UrlMall { get { return inGameUrl + "/mall/view"; } }
    public static string UrlMallInfo { get { return inGameUrl + "/mall/info"; } }
    public static string UrlMallBuy { get { return inGameUrl + "/mall/buy"; } }
    public static string UrlLoadListItemTrade { get { return inGameUrl + "/trade/list"; } }
    public static string UrlGetListItemUserPick { get { return inGameUrl + "/trade/mine"; } }
    public static string UrlPostItemTrade { get { return inGameUrl + "/trade/post"; } }
    public static string UrlBuyItemTrade { get { return inGameUrl + "/trade/buy"; } }
    public static string UrlCancelExchange { get { return inGameUrl + "/trade/cancel"; } }
    public static string UrlExchangeNganPhieu { get { return inGameUrl + "/trade/nganphieu"; } }
    /// <summary>
    /// The group-buying members are named GroupOnConfig but use /groupon, with view, buy and repay.
    /// </summary>
    public static string UrlGroupOnConfigView { get { return inGameUrl + "/groupon/view"; } }
    public static string UrlGroupOnConfigBuy { get { return inGameUrl + "/groupon/buy"; } }
    public static string UrlGroupOnConfigRePay { get { return inGameUrl + "/groupon/repay"; } }
    #endregion

    #region Events and mini-games
    /// <summary>
    /// Each event keeps one first segment, and many follow a view, action and reward shape, as in
    /// /bachbao/view, /bachbao/rotate and /bachbao/reward.
    /// </summary>
    public static string UrlBachBaoView { get { return inGameUrl + "/bachbao/view"; } }
    public static string UrlBachBaoRotate { get { return inGameUrl + "/bachbao/rotate"; } }
    public static string UrlBachBaoAcceptReward { get { return inGameUrl + "/bachbao/reward"; } }
    public static string UrlDoanChuView { get { return inGameUrl + "/doanchu/view"; } }
    public static string UrlDoanChuAnswer { get { return inGameUrl + "/doanchu/answer"; } }
    public static string UrlDoanChuHelpAppear { get { return inGameUrl + "/doanchu/helpappear"; } }
    public static string UrlDoanChuHelpRemove { get { return inGameUrl + "/doanchu/helpremove"; } }
    public static string UrlDoanChuTopTen { get { return inGameUrl + "/doanchu/top"; } }
    public static string UrlDuLongJackpot { get { return inGameUrl + "/dulong/jackpot"; } }
    public static string UrlDuLongSpin { get { return inGameUrl + "/dulong/spin"; } }
    public static string UrlGetEvent7Day { get { return inGameUrl + "/event7day/view"; } }
    public static string UrlEvent7DayBuyItem { get { return inGameUrl + "/event7day/buy"; } }
    public static string UrlEvent7DayGetReward { get { return inGameUrl + "/event7day/reward"; } }
    /// <summary>
    /// Several event names differ from their paths: UrlEventDoiquaNhuYGetInfo is /nhuy/view,
    /// UrlEventExchangeItemUpdate is /exchange/view and UrlEventTiephiLienServerInfo is
    /// /tieuphi/view, so a route search should go by the path string.
    /// </summary>
    public static string UrlEventDoiquaNhuYGetInfo { get { return inGameUrl + "/nhuy/view"; } }
    public static string UrlEventDoiquaNhuYTrade { get { return inGameUrl + "/nhuy/trade"; } }
    public static string UrlEventExchangeItemUpdate { get { return inGameUrl + "/exchange/view"; } }
    public static string UrlEventExchangeItem { get { return inGameUrl + "/exchange/trade"; } }
    public static string UrlEventExchangeRank { get { return inGameUrl + "/exchange/rank"; } }
    public static string UrlEventTiephiLienServerInfo { get { return inGameUrl + "/tieuphi/view"; } }
    public static string UrlEventTiephiLienServerTopList { get { return inGameUrl + "/tieuphi/top"; } }
    /// <summary>
    /// /trungthu2018 and /trungthu are two separate families; the Config member maps to
    /// /trungthu2018/view and the ExchangeQuickly member to /trungthu2018/quick.
    /// </summary>
    public static string UrlEventTrungthu2018Config { get { return inGameUrl + "/trungthu2018/view"; } }
    public static string UrlEventTrungthu2018Exchange { get { return inGameUrl + "/trungthu2018/exchange"; } }
    public static string UrlEventTrungthu2018ExchangeQuickly { get { return inGameUrl + "/trungthu2018/quick"; } }
    public static string UrlEventTrungthu2018Upgrade { get { return inGameUrl + "/trungthu2018/upgrade"; } }
    public static string UrlTrungThuGetView { get { return inGameUrl + "/trungthu/view"; } }
    public static string UrlTrungThuExchange { get { return inGameUrl + "/trungthu/exchange"; } }
    public static string UrlTrungThuClaimReward { get { return inGameUrl + "/trungthu/reward"; } }
    public static string UrlGetCongCao { get { return inGameUrl + "/congcao/view"; } }
    public static string UrlGetRuongTt { get { return inGameUrl + "/ruongtt/view"; } }
    public static string UrlOpenRuongTt { get { return inGameUrl + "/ruongtt/open"; } }
    public static string UrlGetRewardRuongTt { get { return inGameUrl + "/ruongtt/reward"; } }
    /// <summary>
    /// The digits appear only in the name; the path is /oantuti/view.
    /// </summary>
    public static string UrlGetView123 { get { return inGameUrl + "/oantuti/view"; } }
    public static string UrlGiftcodeReceive { get { return inGameUrl + "/giftcode/receive"; } }
    public static string UrlHoaDangMainView { get { return inGameUrl + "/hoadang/view"; } }
    public static string UrlHoaDangUse { get { return inGameUrl + "/hoadang/use"; } }
    public static string UrlHoaDangTop { get { return inGameUrl + "/hoadang/top"; } }
    /// <summary>
    /// UrlJoinTlc is /tlc/join; the other Tlc members put Tlc first in the name, and TradeDoiThuong
    /// maps to /tlc/doithuong.
    /// </summary>
    public static string UrlJoinTlc { get { return inGameUrl + "/tlc/join"; } }
    public static string UrlTlcRefresh { get { return inGameUrl + "/tlc/refresh"; } }
    public static string UrlTlcTradeItem { get { return inGameUrl + "/tlc/trade"; } }
    public static string UrlTlcTradeDoiThuong { get { return inGameUrl + "/tlc/doithuong"; } }
    /// <summary>
    /// Lucky has two play actions, /lucky/rotate and /lucky/dice, with a shared /lucky/reward.
    /// </summary>
    public static string UrlLuckyView { get { return inGameUrl + "/lucky/view"; } }
    public static string UrlLuckyRotation { get { return inGameUrl + "/lucky/rotate"; } }
    public static string UrlLuckyDice { get { return inGameUrl + "/lucky/dice"; } }
    public static string UrlLuckyAcceptReward { get { return inGameUrl + "/lucky/reward"; } }
    /// <summary>
    /// Like UrlVanTieu, the bare name is the view, /matdo/view.
    /// </summary>
    public static string UrlMatDo { get { return inGameUrl + "/matdo/view"; } }
    public static string UrlMatDoExchange { get { return inGameUrl + "/matdo/exchange"; } }
    public static string UrlTuongPhungView { get { return inGameUrl + "/tuongphung/view"; } }
    public static string UrlTuongPhungActive { get { return inGameUrl + "/tuongphung/active"; } }
    public static string UrlTuongPhungQuickQuest { get { return inGameUrl + "/tuongphung/quick"; } }
    public static string UrlTuongPhungClaimReward { get { return inGameUrl + "/tuongphung/reward"; } }
    /// <summary>
    /// This closing pair, /xoso/view and /xoso/play, follows the same form as the rest; a new route
    /// needs only another getter joining inGameUrl and its path, with nothing else in this class to
    /// update.
    /// </summary>
    public static string UrlXoSoMainView { get { return inGameUrl + "/xoso/view"; } }
    public static string UrlXoSoPlay { get { return inGameUrl + "/xoso/play"; } }
    #endregion
}

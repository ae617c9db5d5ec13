// Hoa Sơn PvP and the cross-server arena, Loạn Đấu, Song Đấu with its matchmaking
// socket and the rankings popup, through the player's commands from the start. Their
// fights play in the PvP replay of the map battles.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game through a Harness started at the home screen and asserts on the text each
/// command returns, where every UI element appears as its scene path followed by its label text.
/// Each test opens one mode from HomeMenuController and checks its rivals, rankings and logs. Most
/// then start a fight and wait on the replay popup, or confirm a purchase and read the HUD. Tests
/// that need a different server answer work on a private copy of the data directory, made either by
/// text substitution or by swapping in a variant file. That copy is deleted in a finally block, so
/// a failed assertion still removes it.
/// </summary>
public class PvpTests
{
    /// <summary>
    /// Scene path prefixes, each ending in a slash so a child name can be appended directly; a
    /// renamed object in the scene breaks every assertion built on its prefix.
    /// </summary>
    const string Pvp = "HomeMenuController/PvpMenuObj/";
    const string LoanDau = "HomeMenuController/LoanDauMenuObj/";
    const string SongDau = "HomeMenuController/SongDauMenuObj/";
    const string Ranking = "PopupMenuController/PopupRanking/";
    /// <summary>
    /// The history grid is shared by the Hoa Sơn history, the Loạn Đấu log and the Song Đấu log, so
    /// all three use this prefix.
    /// </summary>
    const string History = "PopupMenuController/PopupPvpHistory/HistoryScroll/Grid/";
    const string Replay = "PopupMenuController/PopupPvp/";
    /// <summary>
    /// Ends in "LblMessage: " so that appending the expected text gives the full output line of the
    /// confirm dialog's message.
    /// </summary>
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    const string Reward = "PopupMenuController/PopupReward/";

    /// <summary>A copy of the server data where a variant file (such as a.fail.json) stands for the path's file.</summary>
    static string DataUsing(string variant, string file)
    {
        // The swap happens inside this fresh copy, and the caller deletes the returned directory
        // in its finally block.
        string data = Harness.CopyData();
        // Passing true as overwrite is needed because the target file already exists in the copy;
        // without it File.Copy throws IOException.
        File.Copy(Path.Combine(data, variant), Path.Combine(data, file), true);
        return data;
    }

    /// <summary>Recruits a follower with silver and sends it out, as Song Đấu needs.</summary>
    static void RecruitFollower(Harness h)
    {
        // Each wait lets the previous step's answer arrive before the next call acts on it.
        // OnClickBtnUsingFollower sends the recruited follower out, which is what sets
        // followerChar.
        h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1", "call FollowerMenuController.OnClickBtnRecruitment",
            "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1", "call FollowerMenuController.OnClickBtnUsingFollower", "wait 1");
        // Checking here makes a failed recruitment fail at its cause, not later as the Song Đấu
        // "needs a follower" refusal.
        Assert.NotNull(GameManager.playerUser.followerChar);
    }

    // ---- Hoa Sơn and the cross-server arena ----

    [Fact]
    public void HoaSon_ShowsRivalsByRankAndTheHistory_AndAFightReplaysTheWin()
    {
        // AtHome without a data argument uses the default data, so there is no copy to delete; the
        // harness is disposed by the using block.
        using (var h = Harness.AtHome())
        {
            // Argument 0 opens the Hoa Sơn tab of PvpMenu. The cross-server test passes 1 to the
            // same menu.
            string menu = h.Run("call HomeMenuController.TryEnableMenu PvpMenu 0", "wait 1");
            Assert.Contains(Pvp + "LblMenuTitle: Khiêu Chiến", menu);
            // Rank 12 is the player's own; every rival row is judged against it.
            Assert.Contains(Pvp + "LblRank: 12", menu);
            Assert.Contains(Pvp + "LblPoint: 120", menu);
            // Green [00ff00] marks a nonzero count. The no-turns test sees red [ff0000] at 0.
            Assert.Contains(Pvp + "LblTurnRemain: Lượt còn lại:[00ff00] 5[-]", menu);
            // The rivals in rank order, with what beating each gives.
            Assert.Contains(Pvp + "listPlayer0/LblRank: Xếp hạng: 5", menu);
            Assert.Contains(Pvp + "listPlayer1/LblName: Lãnh Nguyệt\\nLực chiến [D7801A]1520[-]", menu);
            Assert.Contains(Pvp + "listPlayer1/LblReward: KNB [00ff00]5[-]\\nDanh vọng [00ff00]12[-]", menu);
            // Rank 14 is below the player's 12 yet is still listed; the refusal only comes when it
            // is fought.
            Assert.Contains(Pvp + "listPlayer3/LblRank: Xếp hạng: 14", menu);
            // listPlayer4 is hidden, so the default data yields exactly four rival rows.
            Assert.False(Harness.Shown(Pvp + "listPlayer4"));

            string history = h.Run("call PvpMenuController.OnClickBtnHistory", "wait 1");
            Assert.Contains(History + "000/LblName: Lãnh Nguyệt\\n[ff00ff]Thiên Long[-]\\n[594B3F]Vừa xong[-]\\n", history);
            // A lost rank shows red with a minus sign, and a gain shows green with a plus.
            Assert.Contains(History + "000/LblRankChanged: [ff0000]-3", history);
            Assert.Contains(History + "001/LblRankChanged: [00ff00]+4", history);
            h.Run("call PopupPvpHistoryController.ClosePopup");

            // The row's path is the argument that tells OnClickBtnFight which rival was chosen.
            h.Run("call PvpMenuController.OnClickBtnFight " + Pvp + "listPlayer1", "wait 1");
            // The menu hides as soon as the fight starts, before the replay appears.
            Assert.False(Harness.Shown(Pvp.TrimEnd('/')));
            // Player2Start is the opponent's side of the replay. WaitFor is given up to 30 for it
            // to appear.
            string vs = h.WaitFor(Replay + "Player2Start/InfoHero/LblName", 30);
            Assert.Contains(Replay + "Player2Start/InfoHero/LblName: Lãnh Nguyệt", vs);
            string result = h.WaitFor(Replay + "LblRankFinish", 20);
            // The win moves the rank up by 3. The summary's KNB +5 is the reward the listPlayer1
            // row promised for Lãnh Nguyệt.
            Assert.Contains(Replay + "LblRankFinish: Xếp hạng: [00ff00]+3", result);
            Assert.Contains("Tỷ thí với [ffff00]Lãnh Nguyệt[-]\\nKết quả: [00ff00]Thắng[-]\\nKinh nghiệm: [00ff00]+0[-]\\nKNB: [00ff00]+5[-]", result);
        }
    }

    [Fact]
    public void HoaSon_RefusesLowerRanksAndFightsWithoutTurns_RefreshesRivalsAndBuysTurns()
    {
        // The join answer's turn_remain is rewritten from 5 to 0 in a private copy, so the menu
        // opens with no turns left.
        string data = Harness.DataWith(Path.Combine("pvp", "join.json"), "\"turn_remain\": 5", "\"turn_remain\": 0");
        try
        {
            using (var h = Harness.AtHome(data))
            {
                string menu = h.Run("call HomeMenuController.TryEnableMenu PvpMenu 0", "wait 1");
                Assert.Contains(Pvp + "LblTurnRemain: Lượt còn lại:[ff0000] 0[-]", menu);
                // With no turns, Buy Turn is shown and Refresh is hidden; after buying, Refresh
                // shows again.
                Assert.True(Harness.Shown(Pvp + "BtnBuyTurn"));
                Assert.False(Harness.Shown(Pvp + "BtnRefresh"));
                Assert.Contains(Confirm + "Đã hết lượt khiêu chiến", h.Run("call PvpMenuController.OnClickBtnFight " + Pvp + "listPlayer0"));

                // The refusal must be dismissed before OnClickBtnBuyturn, because the same confirm
                // dialog then asks the price.
                string ask = h.Run("call ConfirmMessageController.OnClickOk", "call PvpMenuController.OnClickBtnBuyturn");
                Assert.Contains(Confirm + "Dùng [ffff00]20 KNB[-] để mua thêm 5 lượt khiêu chiến?", ask);
                // Confirming pays 20 KNB. Turns return to 5 in green, and the HUD coin reads 330.
                string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Pvp + "LblTurnRemain: Lượt còn lại:[00ff00] 5[-]", bought);
                Assert.Contains("HudController/LblCoin: 330", bought);
                Assert.True(Harness.Shown(Pvp + "BtnRefresh"));

                // A rival ranked below the player (14 against 12) cannot be challenged.
                Assert.Contains(Confirm + "Chỉ có thể khiêu chiến người có thứ hạng cao hơn",
                    h.Run("call PvpMenuController.OnClickBtnFight " + Pvp + "listPlayer3"));
                // Dismiss the refusal so the next command does not run with the dialog still open.
                h.Run("call ConfirmMessageController.OnClickOk");

                // Refresh replaces the four rivals with a new list of two, so listPlayer2 is
                // hidden afterwards.
                string refreshed = h.Run("call PvpMenuController.OnClickBtnRefresh", "wait 1");
                Assert.Contains(Pvp + "listPlayer0/LblName: Tiểu Long Nữ\\nLực chiến [D7801A]1760[-]", refreshed);
                Assert.Contains(Pvp + "listPlayer1/LblRank: Xếp hạng: 10", refreshed);
                Assert.False(Harness.Shown(Pvp + "listPlayer2"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void HoaSon_AFightRefusedByTheServerShowsItsMessageAndTheMenuStays()
    {
        // fight.json is overwritten with fight.fail.json, so the fight request gets the refusal
        // answer.
        string data = DataUsing(Path.Combine("pvp", "fight.fail.json"), Path.Combine("pvp", "fight.json"));
        try
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu PvpMenu 0", "wait 1");
                string refused = h.Run("call PvpMenuController.OnClickBtnFight " + Pvp + "listPlayer1", "wait 1");
                // The refusal text is the server's own message, shown as sent.
                Assert.Contains("Đối thủ đang trong trận khác, hãy thử lại sau", refused);
                // A refused fight leaves the menu open, whereas a fight that starts hides it.
                Assert.True(Harness.Shown(Pvp.TrimEnd('/')));
                // Five more seconds pass with no replay popup, so the refusal does not start a
                // battle later either.
                Assert.DoesNotContain(Replay, h.Run("wait 5"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void LienDau_BuysTurnsFightsAcrossServers_AndShowsItsRewardsAndWeeklyRankings()
    {
        using (var h = Harness.AtHome())
        {
            // Argument 1 opens the cross-server tab. It relabels the title, the points caption and
            // each row's rank line.
            string menu = h.Run("call HomeMenuController.TryEnableMenu PvpMenu 1", "wait 1");
            Assert.Contains(Pvp + "LblMenuTitle: Khiêu Chiến Liên Server", menu);
            Assert.Contains(Pvp + "LblDesPoint: Điểm liên server", menu);
            Assert.Contains(Pvp + "LblPoint: 240", menu);
            // Three rivals, highest chaos points first, no reward line.
            Assert.Contains(Pvp + "listPlayer0/LblRank: Điểm liên server: 520", menu);
            // Cross-server rival names carry a server tag such as [S3].
            Assert.Contains(Pvp + "listPlayer1/LblName: Ma Ảnh [S3]\\nLực chiến [D7801A]1610[-]", menu);
            Assert.Contains(Pvp + "listPlayer2/LblRank: Điểm liên server: 180", menu);
            // The label exists but is empty on this tab, so the test reads UILabel.text directly
            // instead of searching the output.
            Assert.Equal(string.Empty, EngineLoop.Find(Pvp + "listPlayer0/LblReward").GetComponent<UILabel>().text);

            // The weekly rankings: this week and last week.
            string top = h.Run("call PvpMenuController.OnClickBtnRaking", "wait 1");
            // This popup has two tabs, this week and last week. OnClickRankingTab takes the tab
            // object's path to choose between them.
            Assert.Contains(Ranking + "GridTab/0/Label: Hiện tại", top);
            Assert.Contains(Ranking + "GridTab/1/Label: Tuần trước", top);
            Assert.Contains(Ranking + "RankingScroll/Grid/000/LblName: Thanh Phong [S1]\\n[fc02fc]Võ Đang Sơn[-]\\nĐiểm: : [D7801A]520[-]\\n", top);
            Assert.Contains(Ranking + "RankingScroll/Grid/003/LblRank: 4", top);
            // Switching to tab 1 reloads the grid, so row 000 now holds last week's leader with
            // 880 points.
            string lastWeek = h.Run("call PopupRankingController.OnClickRankingTab " + Ranking + "GridTab/1", "wait 1");
            Assert.Contains(Ranking + "RankingScroll/Grid/000/LblName: Kiếm Khách [S2]\\n[fc02fc]Thiên Long[-]\\nĐiểm: : [D7801A]880[-]\\n", lastWeek);
            h.Run("call PopupRankingController.ClosePopup");

            // The season rewards, from the exchange button of the cross-server tab.
            h.Run("call PvpMenuController.OnClickTabPvp", "wait 1");
            // "click" sends a tap to a scene object, while "call" invokes a named method directly;
            // this file uses both.
            h.Run("click " + Pvp + "BtnExchange", "wait 1");
            Assert.True(Harness.Shown(Pvp + "PopupReward"));
            // PopupReward/1 selects the second reward tier, which lists 100 as its first item's
            // amount.
            string second = h.Run("call PvpMenuController.OnClickBtnRewardPvp " + Pvp + "PopupReward/1", "wait 1");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 100", second);
            Assert.Contains(Reward + "listReward1/LblName: [ffffff]Hồi Huyết Đan[-]", second);
            // Both the shared reward popup and the menu's own reward panel are closed before the
            // fight.
            h.Run("call PopupRewardController.ClosePopup", "call PvpMenuController.OnClickBtnClosePopupReward");

            // No turns: buy five, then fight the first rival and lose.
            Assert.Contains(Confirm + "Đã hết lượt khiêu chiến", h.Run("call PvpMenuController.OnClickBtnFight " + Pvp + "listPlayer0"));
            h.Run("call ConfirmMessageController.OnClickOk", "call PvpMenuController.OnClickBtnBuyturn");
            // Default data also starts this tab with no turns. Buying restores five and leaves the
            // same 330 coins as in the Hoa Sơn buy test.
            string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Contains(Pvp + "LblTurnRemain: Lượt còn lại:[00ff00] 5[-]", bought);
            Assert.Contains("HudController/LblCoin: 330", bought);
            h.Run("call PvpMenuController.OnClickBtnFight " + Pvp + "listPlayer0", "wait 1");
            // listPlayer0 is Thanh Phong [S1], the rival with 520 points at the top of the list.
            Assert.Contains(Replay + "Player2Start/InfoHero/LblName: Thanh Phong [S1]", h.WaitFor(Replay + "Player2Start", 30));
            string result = h.WaitFor(Replay + "LblRankFinish", 20);
            Assert.Contains(Replay + "LblRankFinish: Xếp hạng: [00ff00]+3", result);
            // A loss still shows a green +3 on the rank line, next to a red Thua result.
            Assert.Contains("Tỷ thí với [ffff00]Thanh Phong [S1][-]\\nKết quả: [ff0000]Thua[-]", result);
        }
    }

    // ---- Loạn Đấu ----

    [Fact]
    public void LoanDau_ShowsTheTableRewardsAndLog_FightsARivalAndAChain()
    {
        using (var h = Harness.AtHome())
        {
            // Loạn Đấu has its own HomeMenu entry. Its grid rows are named by index and carry
            // lblIndex, lblName, lblPoint and a btnFight.
            string view = h.Run("call HomeMenuController.TryEnableMenu LoanDau 0", "wait 1");
            Assert.Contains(LoanDau + "lblDescription: Thời gian còn lại", view);
            Assert.Contains(LoanDau + "btnListReward/Label: Bạc Bài", view);
            Assert.Contains(LoanDau + "loadDauScroll/Grid/002/lblName: Tiêu Dao Khách", view);
            Assert.Contains(LoanDau + "loadDauScroll/Grid/003/lblIndex: 4", view);
            // Row 003 shows index 4 and 4 points; its fight button is the one left enabled below.
            Assert.Contains(LoanDau + "loadDauScroll/Grid/003/lblPoint: 4", view);
            // Neither the player's own row nor a rival already beaten can be challenged.
            Assert.True(FightEnabled(LoanDau + "loadDauScroll/Grid/003"));
            // Row 002 (Tiêu Dao Khách) and row 004 both have disabled fight buttons.
            Assert.False(FightEnabled(LoanDau + "loadDauScroll/Grid/002"));
            Assert.False(FightEnabled(LoanDau + "loadDauScroll/Grid/004"));
            // While the tour runs, groupLienHoan shows and groupMaxRank and the claim button stay
            // hidden; the reward test reverses all three.
            Assert.True(Harness.Shown(LoanDau + "groupLienHoan"));
            Assert.False(Harness.Shown(LoanDau + "groupMaxRank"));
            Assert.False(Harness.Shown(LoanDau + "btnClaimReward"));

            // The ranks and their rewards, in order.
            const string Ranks = "PopupMenuController/popupLoanDauRankReward/RankRewardScroll/Grid/";
            string ranks = h.Run("click " + LoanDau + "btnListReward", "wait 1");
            Assert.Contains(Ranks + "000/lblName: Kim Bài", ranks);
            Assert.Contains(Ranks + "002/lblName: Đồng Bài", ranks);
            // OnClickBtnReward takes no row argument here. The reward popup then lists 100 as the
            // first item's amount.
            string gold = h.Run("call LoanDauRankInfiObject.OnClickBtnReward", "wait 1");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 100", gold);
            // The reward popup is closed before the rank list it was opened from.
            h.Run("call PopupRewardController.ClosePopup", "call PopupLoanDauRankReward.ClosePopup");

            // The log reuses the PvP history popup, so the History paths apply. Its rows carry no
            // rank change, so row 001's label stays hidden.
            string log = h.Run("click " + LoanDau + "btnLog", "wait 1");
            Assert.Contains(History + "000/LblName: Vô Danh\\n[ff00ff]Cái Bang[-]\\n[594B3F]Vừa xong[-]\\n", log);
            Assert.False(Harness.Shown(History + "001/LblRankChanged"));
            h.Run("call PopupPvpHistoryController.ClosePopup");

            // Fights row 003, the one row whose button is enabled.
            h.Run("call LoanDauMenuController.OnClickBtnFight " + LoanDau + "loadDauScroll/Grid/003", "wait 1");
            Assert.False(Harness.Shown(LoanDau.TrimEnd('/')));
            Assert.Contains(Replay + "Player2Start/InfoHero/LblName: Bạch Vân", h.WaitFor(Replay + "Player2Start", 30));
            // Player2Finish names the same rival on the end screen.
            Assert.Contains(Replay + "Player2Finish/LblName: Bạch Vân", h.WaitFor(Replay + "Player2Finish", 20));
            // The arena opens again when the fight ends.
            h.WaitFor(LoanDau + "lblDescription", 10);
            Assert.True(Harness.Shown(LoanDau.TrimEnd('/')));

            // The chained fight: the streak popup while it plays; the server ends the chain.
            string chain = h.Run("call LoanDauMenuController.OnClickBtnFightClear", "wait 1");
            // The streak label reads 0 at the start of the chain.
            Assert.Contains("PopupMenuController/PopupLoanDauFighting/LblWinstreak: Bạn đang thắng [00ff00]0[-] trận", chain);
            // The chain picks its own first rival, Lãnh Nguyệt, rather than a row the player
            // chose.
            Assert.Contains(Replay + "Player2Start/InfoHero/LblName: Lãnh Nguyệt", h.WaitFor(Replay + "Player2Start", 30));
            h.WaitFor(LoanDau + "lblDescription", 30);
            // Once the arena is back, the fighting popup is gone.
            Assert.False(Harness.Shown("PopupMenuController/PopupLoanDauFighting"));
            Assert.True(Harness.Shown(LoanDau.TrimEnd('/')));
        }
    }

    /// <summary>
    /// Finds the row's btnFight child and returns its UIButton.isEnabled, so a disabled button
    /// counts as not fightable.
    /// </summary>
    static bool FightEnabled(string row)
    {
        return EngineLoop.Find(row + "/btnFight").GetComponent<UIButton>().isEnabled;
    }

    [Fact]
    public void LoanDau_PaysTheRankRewardAfterTheTourAndTheMaxRankReward()
    {
        // Turns max_rank and tour_ended on and leaves both reward flags false, so both rewards can
        // be claimed. The search text must match view.json's exact layout, including the newlines
        // and two-space indents.
        string data = Harness.DataWith(Path.Combine("loandau", "view.json"), "\"max_rank\": false,\n  \"reward_rank\": false,\n  \"reward_max\": false,\n  \"tour_ended\": false",
            "\"max_rank\": true,\n  \"reward_rank\": false,\n  \"reward_max\": false,\n  \"tour_ended\": true");
        try
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu LoanDau 0", "wait 1");
                // Once the tour has ended, the claim button and groupMaxRank show and
                // groupLienHoan hides.
                Assert.True(Harness.Shown(LoanDau + "btnClaimReward"));
                Assert.True(Harness.Shown(LoanDau + "groupMaxRank"));
                Assert.False(Harness.Shown(LoanDau + "groupLienHoan"));

                string rank = h.Run("click " + LoanDau + "btnClaimReward", "wait 1");
                Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 50000", rank);
                // The rank reward's first item is 50000, and silver reads 175,400 with a thousands
                // separator.
                Assert.Contains("HudController/LblSilver: 175,400", rank);
                h.Run("call PopupRewardController.ClosePopup");

                // The max-rank reward has its own button. Its second item is 10, and the HUD coin
                // then reads 450.
                string max = h.Run("click " + LoanDau + "btnRewardMax", "wait 1");
                Assert.Contains(Reward + "listReward1/LblDescription: Số lượng: 10", max);
                Assert.Contains("HudController/LblCoin: 450", max);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void LoanDau_AViewRefusedByTheServerShowsItsMessageAndClosesTheMenu()
    {
        // view.json is overwritten with view.fail.json, so opening the arena gets the refusal
        // answer.
        string data = DataUsing(Path.Combine("loandau", "view.fail.json"), Path.Combine("loandau", "view.json"));
        try
        {
            using (var h = Harness.AtHome(data))
            {
                string refused = h.Run("call HomeMenuController.TryEnableMenu LoanDau 0", "wait 1");
                Assert.Contains("Loạn Đấu chỉ mở cho đại hiệp từ cấp 30", refused);
                // Unlike a refused Hoa Sơn fight, a refused view closes the menu.
                Assert.False(Harness.Shown(LoanDau.TrimEnd('/')));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Song Đấu ----

    [Fact]
    public void SongDau_QueuesOverTheSocket_CancelsAndTimesOut_AndShowsRankingAndLog()
    {
        // No rival is found: no battle follows the start, whose estimate is 15 seconds.
        string data = Harness.DataWith(Path.Combine("ws", "songdau", "join", "start.json"), "\"end_looking\": 301000", "\"end_looking\": 16000");
        // Keeps start.json in the join folder but leaves no follow-up answers, so the queue never
        // finds a rival.
        Harness.NoFollowUps(data, Path.Combine("ws", "songdau", "join"), "start.json");
        try
        {
            using (var h = Harness.AtHome(data))
            {
                // A follower is required before Song Đấu opens; see the follower test.
                RecruitFollower(h);
                string menu = h.Run("call HomeMenuController.TryEnableMenu SongDau 0", "wait 1");
                Assert.Contains(SongDau + "LblRating: 1250", menu);
                Assert.Contains(SongDau + "LblRank: 18", menu);
                Assert.Contains(SongDau + "LblTurnRemain: Lượt còn lại:[00ff00] 3[-]", menu);
                Assert.False(Harness.Shown(SongDau + "BtnBuyTurn"));

                // The first tap starts the search. With end_looking rewritten to 16000, the
                // estimate reads 15 seconds and the button turns into Hủy.
                string finding = h.Run("click " + SongDau + "BtnFindMatch", "wait 1");
                Assert.Contains(SongDau + "LblEstimatedTime: Thời gian chờ dự kiến: 15 giây", finding);
                Assert.Contains(SongDau + "BtnFindMatch/Child0: Hủy", finding);
                Assert.True(Harness.Shown(SongDau + "IconSearching"));
                // A second tap cancels: the label returns to Bắt đầu and the searching icon hides.
                Assert.Contains(SongDau + "BtnFindMatch/Child0: Bắt đầu", h.Run("click " + SongDau + "BtnFindMatch", "wait 1"));
                Assert.False(Harness.Shown(SongDau + "IconSearching"));

                // No match within the server's estimate: the search ends by itself.
                h.Run("click " + SongDau + "BtnFindMatch", "wait 1");
                // Up to 20 seconds are allowed, more than the 15-second estimate, for the timeout
                // message.
                string timeout = h.WaitFor("Không tìm thấy đối thủ", 20);
                Assert.Contains("Không tìm thấy đối thủ, hãy thử lại", timeout);
                Assert.Contains(SongDau + "BtnFindMatch/Child0: Bắt đầu", timeout);

                string top = h.Run("click " + SongDau + "BtnRanking", "wait 1");
                Assert.Contains(Ranking + "RankingScroll/Grid/000/LblName: Tiểu Long Nữ\\n[fc02fc]Cổ Mộ[-]\\nĐiểm Song Đấu: : [D7801A]1680[-]\\n", top);
                // The Song Đấu board has no tabs, so GridTab/0 stays hidden.
                Assert.False(Harness.Shown(Ranking + "GridTab/0"));
                h.Run("call PopupRankingController.ClosePopup");
                string log = h.Run("click " + SongDau + "BtnLog", "wait 1");
                // A Song Đấu log row shows a rating change, +18 in green.
                Assert.Contains(History + "001/LblRankChanged: [00ff00]+18", log);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void SongDau_AMatchFoundPlaysTheBattleWithThePlayerFirst_ThenReopensTheMenu()
    {
        using (var h = Harness.AtHome())
        {
            RecruitFollower(h);
            h.Run("call HomeMenuController.TryEnableMenu SongDau 0", "wait 1");
            // A cancel at once stops the battle that the server would send a second after the start.
            h.Run("click " + SongDau + "BtnFindMatch", "click " + SongDau + "BtnFindMatch");
            // Three seconds cover the one-second server delay, so the absence of a battle shows
            // the cancel stopped it.
            Assert.DoesNotContain(Replay + "Player2Start", h.Run("wait 3"));
            // The server answers the start, then sends the battle of the rival found unasked, a
            // second later on the player's clock.
            Assert.Contains(SongDau + "BtnFindMatch/Child0: Hủy", h.Run("click " + SongDau + "BtnFindMatch"));
            // The wait gives the battle, which the server sends a second after the start, time to
            // arrive.
            string vs = h.Run("wait 3");
            // The find button is disabled while the battle plays and is enabled again once the
            // menu returns.
            Assert.False(EngineLoop.Find(SongDau + "BtnFindMatch").GetComponent<UIButton>().isEnabled);
            // The server lists the rival first; the player is put first.
            Assert.Contains(Replay + "Player1Start/InfoHero/LblName: Tiêu Dao Khách", vs);
            Assert.Contains(Replay + "Player2Start/InfoHero/LblName: Tiểu Long Nữ", vs);
            Assert.Contains(Replay + "Player2Finish/LblName: Tiểu Long Nữ", h.WaitFor(Replay + "Player2Finish", 20));
            // LblRating reappearing marks the menu's return after the battle.
            h.WaitFor(SongDau + "LblRating", 10);
            Assert.True(Harness.Shown(SongDau.TrimEnd('/')));
            Assert.True(EngineLoop.Find(SongDau + "BtnFindMatch").GetComponent<UIButton>().isEnabled);
        }
    }

    [Fact]
    public void SongDau_NeedsAFollowerAndTurns_AndBuysTurns()
    {
        // The view's turn_remain is rewritten from 3 to 0, so the menu opens with no turns.
        string data = Harness.DataWith(Path.Combine("songdau", "view.json"), "\"turn_remain\": 3", "\"turn_remain\": 0");
        try
        {
            using (var h = Harness.AtHome(data))
            {
                // Without a follower the menu refuses to open, before the turn count matters.
                Assert.Contains(Confirm + "Cần có đồng hành để tham gia Song Đấu", h.Run("call HomeMenuController.TryEnableMenu SongDau 0", "wait 1"));
                Assert.False(Harness.Shown(SongDau.TrimEnd('/')));
                h.Run("call ConfirmMessageController.OnClickOk");

                RecruitFollower(h);
                string menu = h.Run("call HomeMenuController.TryEnableMenu SongDau 0", "wait 1");
                Assert.Contains(SongDau + "LblTurnRemain: Lượt còn lại:[ff0000] 0[-]", menu);
                // Finding a match with no turns is refused with the same message as in Hoa Sơn.
                Assert.Contains(Confirm + "Đã hết lượt khiêu chiến", h.Run("click " + SongDau + "BtnFindMatch", "wait 1"));
                h.Run("call ConfirmMessageController.OnClickOk");

                // Song Đấu turns cost 30 KNB, so the coin ends at 320, where Hoa Sơn's 20 left
                // 330.
                Assert.Contains(Confirm + "Dùng [ffff00]30 KNB[-] để mua thêm 5 lượt khiêu chiến?", h.Run("click " + SongDau + "BtnBuyTurn"));
                string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(SongDau + "LblTurnRemain: Lượt còn lại:[00ff00] 5[-]", bought);
                Assert.Contains("HudController/LblCoin: 320", bought);
                // Once turns exist, the buy button hides again.
                Assert.False(Harness.Shown(SongDau + "BtnBuyTurn"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void SongDau_AViewRefusedByTheServerShowsItsMessageAndClosesTheMenu()
    {
        // view.json is overwritten with view.fail.json; a follower is still recruited, so the
        // refusal comes from this answer and not from the follower check.
        string data = DataUsing(Path.Combine("songdau", "view.fail.json"), Path.Combine("songdau", "view.json"));
        try
        {
            using (var h = Harness.AtHome(data))
            {
                RecruitFollower(h);
                string refused = h.Run("call HomeMenuController.TryEnableMenu SongDau 0", "wait 1");
                // The server's opening-hours message is shown in the confirm dialog, and the menu
                // stays closed.
                Assert.Contains(Confirm + "Song Đấu chỉ mở từ 20:00 đến 22:00", refused);
                Assert.False(Harness.Shown(SongDau.TrimEnd('/')));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The rankings popup ----

    [Fact]
    public void Rankings_ShowTheServersBoardsByTab_AndARowOffersToViewOrBefriend()
    {
        using (var h = Harness.AtHome())
        {
            // This popup opens from the home screen's own ranking button, not from a PvP menu, and
            // shows the server boards.
            string power = h.Run("call HomeMenuController.OnClickBtnRanking", "wait 1");
            // The tabs follow the boards' order, not the order the player data lists them in.
            Assert.Contains(Ranking + "GridTab/0/Label: Lực chiến", power);
            Assert.Contains(Ranking + "GridTab/1/Label: Cấp độ", power);
            // There are only two boards, so no third tab is shown.
            Assert.False(Harness.Shown(Ranking + "GridTab/2"));
            Assert.Contains(Ranking + "RankingScroll/Grid/000/LblName: Kiếm Khách\\n[fc02fc]Thiên Long[-]\\nLực chiến: [D7801A]1890[-]\\n", power);
            Assert.Contains(Ranking + "RankingScroll/Grid/003/LblRank: 4", power);
            // Row 000 hides its LblRank, while row 003 shows 4.
            Assert.False(Harness.Shown(Ranking + "RankingScroll/Grid/000/LblRank"));

            string level = h.Run("call PopupRankingController.OnClickRankingTab " + Ranking + "GridTab/1", "wait 1");
            Assert.Contains(Ranking + "RankingScroll/Grid/001/LblName: Tiểu Long Nữ\\n[fc02fc]Cổ Mộ[-]\\nCấp: [D7801A]33[-]\\n", level);
            // The level board holds two rows, so row 002 is hidden.
            Assert.False(Harness.Shown(Ranking + "RankingScroll/Grid/002"));

            // OnClickPlayer takes a row path and opens a quick popup offering Xem and Kết bạn.
            string quick = h.Run("call PopupRankingController.OnClickPlayer " + Ranking + "RankingScroll/Grid/001", "wait 1");
            Assert.Contains("PopupMenuController/PopupQuick/GridButton/0/Label: Xem", quick);
            Assert.Contains("PopupMenuController/PopupQuick/GridButton/1/Label: Kết bạn", quick);

            // The player's own row offers nothing.
            h.Run("call PopupRankingController.OnClickRankingTab " + Ranking + "GridTab/0", "wait 1");
            // Row 003 on the power board is the player's own, so clicking it opens no quick popup.
            Assert.DoesNotContain("PopupQuick", h.Run("call PopupRankingController.OnClickPlayer " + Ranking + "RankingScroll/Grid/003", "wait 1"));
        }
    }
}

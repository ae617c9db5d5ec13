// The mini-games: Đoán Chữ, Oẳn tù tì, Du Long, Xổ Số, Hoa Đăng and
// Tương Phùng, through the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test makes a fresh harness and enters home. Tests of rules run inside Harness.WithData on a
/// copied data folder. There, Harness.Use puts an alternative reply file in place of a reply, and
/// it is also called mid-test to change the reply for the next request.
/// </summary>
public class MiniGameTests
{
    /// <summary>
    /// Dialog matches a message cloned into the dialog's group; Confirm matches the confirm
    /// dialog's label.
    /// </summary>
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    const string DoanChu = "HomeMenuController/DoanChuMenuObj/";
    const string Ott = "HomeMenuController/OneTwoThreeMenuObj/";
    const string DuLong = "HomeMenuController/DuLongMenuObj/";
    const string XoSo = "HomeMenuController/XoSoMenuObj/";
    const string HoaDang = "HomeMenuController/HoaDangMenuObj/";
    const string TuongPhung = "HomeMenuController/TuongPhungMenuObj/";

    static void EnterHome(Harness h)
    {
        h.EnterHome();
    }

    /// <summary>A tap on a toggle (the bets and the hands are each one group).</summary>
    static void Toggle(Harness h, string path)
    {
        // A click selects a toggle. Because the bets form one group and the hands another, each
        // click replaces the earlier choice in its group.
        h.Run("click " + path);
    }

    static string Letter(int index)
    {
        // Builds the call that taps the answer grid's button at the given index; each tap fills
        // the next free slot of the answer form.
        return "call DoanChuGameController.OnClickBtnAnswer " + DoanChu + "GridAnswer/" + index;
    }

    // A free hint opens a letter, a paid one takes away the extra letters, the right answer
    // scores and loads the next question, and the top ten shows the scores.
    [Fact]
    public void DoanChu_HintsAnswerAndTopTen()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu DoanChu 0", "wait 1");
            // The game opens with 100 points, 1 free hint, and an N in grid slot 8.
            Assert.Contains(DoanChu + "LblScore: 100", open);
            Assert.Contains(DoanChu + "LblHintCount: [00ff00]1", open);
            Assert.Contains(DoanChu + "GridAnswer/8/Child0: N", open);

            // The free hint puts V in form slot 0, and the hint count drops from 1 to 0, now shown
            // in red.
            string free = h.Run("call DoanChuGameController.OnClickBtnHelp1", "wait 1");
            Assert.Contains(DoanChu + "0/Child0: V", free);
            Assert.Contains(DoanChu + "LblHintCount: [ff0000]0", free);

            string ask = h.Run("call DoanChuGameController.OnClickBtnHelp2");
            Assert.Contains(Confirm + "Dùng [ffff00]20 KNB[-] để loại bỏ các chữ thừa?", ask);
            // The paid hint costs 20 KNB, taking coin from 350 to 330. The extra letters are
            // hidden, so grid slot 1 goes inactive while slot 2 stays.
            string paid = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Contains("HudController/LblCoin: 330", paid);
            Assert.False(EngineLoop.Find(DoanChu + "GridAnswer/1").activeSelf);
            Assert.True(EngineLoop.Find(DoanChu + "GridAnswer/2").activeSelf);

            // Grid letters 2, 4, 6 and 7 complete "Võ Lâm" after the revealed V. The score goes
            // from 100 to 130 and silver rises by 5,000 to 130,400. The next question is longer:
            // grid slot 10 now holds N and form slot 7 is active.
            string answer = h.Run(Letter(2), Letter(4), Letter(6), Letter(7), "wait 1");
            Assert.Contains(DoanChu + "popupCorrect/LblAnswer: [00ff00]Võ Lâm", answer);
            Assert.Contains(DoanChu + "popupCorrect/LblScore: Bạn nhận được: [ffff00]30[-] điểm", answer);
            Assert.Contains("HudController/LblSilver: 130,400", answer);
            Assert.Contains(DoanChu + "LblScore: 130", answer);
            Assert.Contains(DoanChu + "GridAnswer/10/Child0: N", answer);
            Assert.True(EngineLoop.Find(DoanChu + "GridFormAnswer/7").activeSelf);

            // The top ten uses the PopupTopDamage popup, with rows of "name - Lv.level" and the
            // score.
            string top = h.Run("call DoanChuGameController.OnClickBtnTop", "wait 1");
            Assert.Contains("PopupMenuController/PopupTopDamage/LblTitle: Bảng xếp hạng", top);
            Assert.Contains("PopupMenuController/PopupTopDamage/listTopDamageObj0/LblName: Kiếm Khách - Lv.40\\nĐiểm: 980", top);
            Assert.Contains("PopupMenuController/PopupTopDamage/listTopDamageObj2/LblName: Tiêu Dao Khách - Lv.25\\nĐiểm: 100", top);
        }
    }

    // Rules: revealed letters are locked and stop the hints two letters before the end, a
    // wrong answer is marked and its letters can be taken back, a paid hint needs the coin, and a
    // refused answer shows the server's message.
    [Fact]
    public void DoanChu_LockedLettersWrongAnswerCoinAndServerError()
    {
        Harness.WithData(data =>
        {
            // Answers in this test get answer.fail.json.
            Harness.Use(data, "doanchu", "answer.json", "answer.fail.json");
            string help = Path.Combine(data, "doanchu", "helpappear.json");
            // The free hint reply is changed to reveal "VOL", so three of the five letters are
            // locked. L lands in form slot 2.
            File.WriteAllText(help, File.ReadAllText(help).Replace("\"user_answer\": \"V\"", "\"user_answer\": \"VOL\""));
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu DoanChu 0", "wait 1");
                string free = h.Run("call DoanChuGameController.OnClickBtnHelp1", "wait 1");
                Assert.Contains(DoanChu + "GridFormAnswer/2/Child0: L", free);
                // With three of five letters revealed only two remain, so a second hint is refused
                // with DOANCHU_HELPLIMIT.
                Assert.Contains(Dialog + GameText.DOANCHU_HELPLIMIT, h.Run("call DoanChuGameController.OnClickBtnHelp1"));

                // Letters 7 and then 6 fill the last two slots with a wrong word. The status shows
                // DOANCHU_WRONGANSWER, and grid slot 7 is hidden as used.
                string wrong = h.Run(Letter(7), Letter(6));
                Assert.Contains(DoanChu + "LblStatus: " + GameText.DOANCHU_WRONGANSWER, wrong);
                Assert.False(EngineLoop.Find(DoanChu + "GridAnswer/7").activeSelf);
                // Tapping form slot 3 sends its letter back to grid slot 7 and hides the status.
                // Tapping slot 1, a locked revealed letter, leaves its O in place.
                h.Run("call DoanChuGameController.OnClickBtnFormAnswer " + DoanChu + "GridFormAnswer/3",
                    "call DoanChuGameController.OnClickBtnFormAnswer " + DoanChu + "GridFormAnswer/1");
                Assert.True(EngineLoop.Find(DoanChu + "GridAnswer/7").activeSelf);
                Assert.False(EngineLoop.Find(DoanChu + "LblStatus").activeSelf);
                Assert.Equal("O", EngineLoop.Find(DoanChu + "GridFormAnswer/1/Child0").GetComponent<UILabel>().text);

                // With 5 coin the 20 KNB hint gives MES_NOTENOUGHCOIN_BUY. Coin goes back to 350
                // before the dialog is cancelled.
                GameManager.playerUser.player.coin = 5;
                Assert.Contains(Confirm + string.Format(GameText.MES_NOTENOUGHCOIN_BUY, 20), h.Run("call DoanChuGameController.OnClickBtnHelp2"));
                GameManager.playerUser.player.coin = 350;
                h.Run("call ConfirmMessageController.OnClickCancel");

                // Slot 4 is cleared and letters 6 and 7 refill slots 3 and 4. The completed answer
                // gets the failure reply: its message shows, and silver (125,400) and score (100)
                // stay unchanged.
                string refused = h.Run("call DoanChuGameController.OnClickBtnFormAnswer " + DoanChu + "GridFormAnswer/4", Letter(6), Letter(7), "wait 1");
                Assert.Contains(Dialog + "Câu hỏi đã thay đổi, hãy tải lại", refused);
                Assert.Equal(125400, GameManager.playerUser.player.silver);
                Assert.Contains(DoanChu + "LblScore: 100", h.Run("show " + DoanChu + "LblScore"));
            }
        });
    }

    /// <summary>Opens Oẳn tù tì, bets the second stake with the given hand and plays.</summary>
    static string PlayOtt(Harness h, string hand)
    {
        // Opens the menu, selects the second stake (50) and the given hand, and plays. It returns
        // the play output, and the caller must have closed the menu first.
        h.Run("call HomeMenuController.TryEnableMenu OneTwoThree 0", "wait 1");
        Toggle(h, Ott + "Bet2");
        Toggle(h, Ott + hand);
        return h.Run("call OneTwoThreeMenuController.OnClickBtnPlay", "wait 1");
    }

    static string HandResult(string hand)
    {
        // Reads the result label of the HandJob123 on a hand object.
        return EngineLoop.Find(Ott + hand).GetComponent<HandJob123>().LblResult.text;
    }

    // The bet and the hand go over the socket; the match shows the opponent and the hands,
    // the winner is paid, and the next game goes back to the bets.
    [Fact]
    public void OanTuTi_BetChooseAndWin()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The stakes run from 10 on Bet1 to 100 on Bet3, and Player1 is the player. The menu
            // is closed again because PlayOtt opens it itself.
            string open = h.Run("call HomeMenuController.TryEnableMenu OneTwoThree 0", "wait 1");
            Assert.Contains(Ott + "Bet1/Label: 10", open);
            Assert.Contains(Ott + "Bet3/Label: 100", open);
            Assert.Contains(Ott + "Player1/Label: Tiêu Dao Khách", open);
            h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");

            // Playing charges the 50 stake at once: coin 350 becomes 300 while the opponent shows.
            string match = PlayOtt(h, "Keo");
            Assert.Contains(Ott + "LblCurrentBet: 50", match);
            Assert.Contains(Ott + "PlayerEnemy/Label: Tiểu Long Nữ", match);
            Assert.Contains(Ott + "PlayerEnemy/Avatar/LblLevel: 27", match);
            Assert.Equal(300, GameManager.playerUser.player.coin);

            // The hands' clip ends: each turns to the hand played and shows its result.
            string result = h.Run("wait 3");
            Assert.Contains(Ott + "Hand1/LblResult: " + GameText.OTT_WIN, result);
            Assert.Contains(Ott + "Hand2/LblResult: " + GameText.OTT_LOSE, result);
            Assert.Equal("ott_la", EngineLoop.Find(Ott + "Hand2").GetComponent<UISprite>().spriteName);
            Assert.Equal(395, GameManager.playerUser.player.coin);
            Assert.True(EngineLoop.Find(Ott + "BtnNextGame").activeSelf);

            // The next game shows the bets view (View1) and hides the match view (View2).
            h.Run("call OneTwoThreeMenuController.OnClickBtnNextGame");
            Assert.True(EngineLoop.Find(Ott + "View1").activeSelf);
            Assert.False(EngineLoop.Find(Ott + "View2").activeSelf);
        }
    }

    // Rules: no opponent within the time sends time_out and refunds the bet, a draw pays the
    // stake back to both, and a player below the level cannot start.
    [Fact]
    public void OanTuTi_TimeOutRefundDrawAndLevelLimit()
    {
        Harness.WithData(data =>
        {
            // With start.wait.json no opponent is found; the 50 stake is held (coin 300) and the
            // finding label shows.
            Harness.Use(data, Path.Combine("ws", "oantuti", "join"), "start.json", "start.wait.json");
            using (var h = new Harness(data))
            {
                EnterHome(h);
                PlayOtt(h, "Dam");
                Assert.Equal(300, GameManager.playerUser.player.coin);
                Assert.True(EngineLoop.Find(Ott + "LblFindingOpponent").activeSelf);
                // Sixteen seconds pass the wait. OTT_CANTFIND shows, coin goes back to 350, and
                // the bets view returns.
                string timeout = h.Run("wait 16");
                Assert.Contains(Dialog + GameText.OTT_CANTFIND, timeout);
                Assert.Equal(350, GameManager.playerUser.player.coin);
                Assert.True(EngineLoop.Find(Ott + "View1").activeSelf);
                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");

                // With start.draw.json the opponent is Kiếm Khách. Both hands show OTT_EVEN, and
                // coin ends at 350, the stake returned.
                Harness.Use(data, Path.Combine("ws", "oantuti", "join"), "start.json", "start.draw.json");
                string draw = PlayOtt(h, "Dam");
                Assert.Contains(Ott + "PlayerEnemy/Label: Kiếm Khách", draw);
                h.Run("wait 3");
                Assert.Equal(GameText.OTT_EVEN, HandResult("Hand1"));
                Assert.Equal(GameText.OTT_EVEN, HandResult("Hand2"));
                Assert.Equal(350, GameManager.playerUser.player.coin);
                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");

                // At level 5, below the limit of 10, the menu shows OTT_LevelLimit and BtnStart's
                // UIButton is disabled.
                GameManager.playerUser.mainChar.level = 5;
                string low = h.Run("call HomeMenuController.TryEnableMenu OneTwoThree 0", "wait 1");
                Assert.Contains(Ott + "LblError: " + string.Format(GameText.OTT_LevelLimit, 10), low);
                Assert.False(EngineLoop.Find(Ott + "BtnStart").GetComponent<UIButton>().enabled);
            }
        });
    }

    // A spin charges the bet of every line, the reels stop on the server's result, and the
    // winnings, the won lines and the jackpot show.
    [Fact]
    public void DuLong_SpinPaysTheWonLinesAndJackpot()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The default total bet is 450 over 9 lines, 50 per line.
            string open = h.Run("call HomeMenuController.TryEnableMenu DuLong 0", "wait 1");
            Assert.Contains(DuLong + "lblTopFund: 1250000", open);
            Assert.Contains(DuLong + "lblBetSum: Tổng cược: 450", open);
            Assert.Contains(DuLong + "paylines/lblLines: Dòng: 9", open);

            // The dotted path clicks a button held by the named object: the bet rises to 100 and
            // the lines drop to 8, so 100 × 8 = 800.
            string bet = h.Run("click " + DuLong + "betQA.buttonIncrease", "click " + DuLong + "paylines/linesAdjustment.buttonDecrease");
            Assert.Contains(DuLong + "lblBet: Cược: 100", bet);
            Assert.Contains(DuLong + "lblBetSum: Tổng cược: 800", bet);

            GameManager.playerUser.player.nganphieu = 1000;
            string spin = h.Run("click " + DuLong + "btnSpin", "wait 2");
            Assert.Contains(DuLong + "lblWon: 1500", spin);
            Assert.Contains(DuLong + "lblTopFund: 1268000", spin);
            Assert.Contains(DuLong + "lblNganPhieu: 1700", spin);
            Assert.Equal(1700, GameManager.playerUser.player.nganphieu);
            var machine = EngineLoop.Find(DuLong).GetComponent<DuLongMenuController>();
            Assert.Equal(new[] { 1, 5 }, machine.paylines.latestWonLine);
            Assert.True(machine.btnSpin.isEnabled);
        }
    }

    // Rules: auto-spin counts its spins down and stops when the ngân phiếu runs short, which
    // offers to buy more; a refused spin charges nothing.
    [Fact]
    public void DuLong_AutoSpinStopsWhenShortAndRefusedSpinChargesNothing()
    {
        Harness.WithData(data =>
        {
            string spin = Path.Combine(data, "dulong", "spin.json");
            // Setting change to 0 makes every spin pay nothing.
            File.WriteAllText(spin, File.ReadAllText(spin).Replace("\"change\": 1500", "\"change\": 0"));
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu DuLong 0", "wait 1");
                GameManager.playerUser.player.nganphieu = 1000;
                // Auto-spin runs 1,000 → 550 → 100 at 450 a spin. With 100 short of 450 it stops
                // with MES_NOTENOUGHNP_BUY, lblAuto shows 9, and btnAuto is enabled again.
                string auto = h.Run("click " + DuLong + "btnAuto", "wait 10");
                Assert.Contains(Confirm + string.Format(GameText.MES_NOTENOUGHNP_BUY, 450), auto);
                Assert.Equal(100, GameManager.playerUser.player.nganphieu);
                Assert.Contains(DuLong + "lblAuto: 9", auto);
                Assert.True(EngineLoop.Find(DuLong).GetComponent<DuLongMenuController>().btnAuto.isEnabled);
                h.Run("call ConfirmMessageController.OnClickCancel");

                // With spin.fail.json the maintenance message shows, ngân phiếu stays at 1,000,
                // and btnAuto remains enabled.
                Harness.Use(data, "dulong", "spin.json", "spin.fail.json");
                GameManager.playerUser.player.nganphieu = 1000;
                string refused = h.Run("click " + DuLong + "btnSpin", "wait 2");
                Assert.Contains(Dialog + "Du Long đang bảo trì, hãy quay lại sau", refused);
                Assert.Equal(1000, GameManager.playerUser.player.nganphieu);
                Assert.True(EngineLoop.Find(DuLong).GetComponent<DuLongMenuController>().btnAuto.isEnabled);
            }
        });
    }

    // The day's prizes and the player's numbers show; ten tickets draw ten numbers, each with
    // its prize, and the prize list shows every tier.
    [Fact]
    public void XoSo_BuysTenTicketsAndShowsThePrizes()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The player's numbers are listed with the winning 12 in yellow, and 17 of 20 daily
            // purchases are left.
            string open = h.Run("call HomeMenuController.TryEnableMenu XoSo 0", "wait 1");
            Assert.Contains(XoSo + "lblSpecialPrize: 88", open);
            Assert.Contains(XoSo + "lblFirstPrize: 12  -  34", open);
            Assert.Contains(XoSo + "btn10Times/LblPrice: 100", open);
            Assert.Contains(XoSo + "lblListNumber: 07, [ffff00]12[-], 45", open);
            Assert.Contains(XoSo + "lblTurnRemain: Số lần mua trong ngày: 17/20", open);

            // Ten tickets take the count from 17 to 7. The three old numbers and ten new ones are
            // listed in ascending order, duplicates kept and winners in yellow. The reward list
            // has one row per ticket, rows 000 to 009.
            string ten = h.Run("click " + XoSo + "btn10Times", "wait 1");
            Assert.Contains(XoSo + "lblTurnRemain: Số lần mua trong ngày: 7/20", ten);
            Assert.Contains(XoSo + "lblListNumber: 03, [ffff00]05[-], 07, [ffff00]12[-], [ffff00]12[-], 19, [ffff00]27[-], 40, 45, 58, 66, 77, 91", ten);
            Assert.Contains("PopupMenuController/PopupListReward/RewardScroll/Grid/000/LblDescription: 12 - Giải nhất", ten);
            Assert.Contains("PopupMenuController/PopupListReward/RewardScroll/Grid/002/LblDescription: 05 - Giải nhì", ten);
            Assert.Contains("PopupMenuController/PopupListReward/RewardScroll/Grid/009/LblDescription: 19 - Giải khuyến khích", ten);
            Assert.Contains("HudController/LblSilver: 272,400", ten);

            // Closing the reward popup and opening the prize list shows the tiers, from the
            // special prize in row 000 to the encouragement prize in row 003.
            string prizes = h.Run("call PopupListRewardController.ClosePopup", "click " + XoSo + "btnListReward", "wait 1");
            Assert.Contains("PopupMenuController/PopupListReward/RewardScroll/Grid/000/LblDescription: Giải đặc biệt", prizes);
            Assert.Contains("PopupMenuController/PopupListReward/RewardScroll/Grid/003/LblDescription: Giải khuyến khích", prizes);
        }
    }

    // Rules: one ticket shows its prize alone, buying past the day's limit is refused, a
    // server refusal shows its message, and the menu stays shut without the lottery's settings.
    [Fact]
    public void XoSo_OneTicketDailyLimitServerErrorAndNoSettings()
    {
        Harness.WithData(data =>
        {
            // With play.one.json, one ticket takes the count from 17 to 16 and shows a single
            // PopupReward titled with its number and prize.
            Harness.Use(data, "xoso", "play.json", "play.one.json");
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu XoSo 0", "wait 1");
                string one = h.Run("click " + XoSo + "btn1Time", "wait 1");
                Assert.Contains(XoSo + "lblTurnRemain: Số lần mua trong ngày: 16/20", one);
                Assert.Contains("PopupMenuController/PopupReward/LblTitle: 88 - Giải đặc biệt", one);
                Assert.Contains("HudController/LblCoin: 850", one);

                string ten = h.Run("call PopupRewardController.ClosePopup", "click " + XoSo + "btn10Times", "wait 1");
                Assert.Contains(XoSo + "lblTurnRemain: Số lần mua trong ngày: 6/20", ten);
                // Ten more left 6, so another ten exceeds them and is refused with a confirm
                // message.
                Assert.Contains(Confirm + "Không thế mua quá số lần còn lại", h.Run("call PopupRewardController.ClosePopup", "click " + XoSo + "btn10Times"));
                h.Run("call ConfirmMessageController.OnClickOk");

                // With play.fail.json the server's message shows, and the count stays at 6/20.
                Harness.Use(data, "xoso", "play.json", "play.fail.json");
                string refused = h.Run("click " + XoSo + "btn1Time", "wait 1");
                Assert.Contains(Dialog + "Không đủ KNB để mua vé", refused);
                Assert.Contains(XoSo + "lblTurnRemain: Số lần mua trong ngày: 6/20", h.Run("show " + XoSo + "lblTurnRemain"));

                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");
                // Without lottery_config the menu is refused with SYS_FeatureLocked and its object
                // stays inactive.
                GameManager.gameData.lottery_config = null;
                Assert.Contains(Confirm + GameText.SYS_FeatureLocked, h.Run("call HomeMenuController.TryEnableMenu XoSo 0", "wait 1"));
                Assert.False(EngineLoop.Find(XoSo.TrimEnd('/')).activeSelf);
            }
        });
    }

    // Lighting a lantern spends it, pays its reward and adds its points and turns; the ranking
    // shows this server and all servers.
    [Fact]
    public void HoaDang_LightsALanternAndShowsTheRanking()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The view opens with 120 points and 18 of 20 daily lightings.
            string open = h.Run("call HomeMenuController.TryEnableMenu HoaDang 0", "wait 1");
            Assert.Contains(HoaDang + "lblType2Des2: +200 điểm", open);
            Assert.Contains(HoaDang + "lblScore: Điểm đang có:\\n 120", open);
            Assert.Contains(HoaDang + "lblTurn1: Số lần thắp trong ngày: 18/20", open);

            // Lighting one ordinary lantern takes points from 120 to 125, turns from 18 to 17 and
            // item_hoadang_thuong to 14. The 5,000 reward brings silver from 125,400 to 130,400.
            string lit = h.Run("click " + HoaDang + "btnType1Use1", "wait 1");
            Assert.Contains(HoaDang + "lblScore: Điểm đang có:\\n 125", lit);
            Assert.Contains(HoaDang + "lblTurn1: Số lần thắp trong ngày: 17/20", lit);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 5000", lit);
            Assert.Contains("HudController/LblSilver: 130,400", lit);
            Assert.Equal(14, GameManager.playerUser.GetItemByParentId("item_hoadang_thuong").quantity);

            const string Ranking = "PopupMenuController/PopupRanking/";
            // The ranking opens on this server. Each row shows the name, a colored title line and
            // the score.
            string top = h.Run("call PopupRewardController.ClosePopup", "click " + HoaDang + "btnRanking", "wait 1");
            Assert.Contains(Ranking + "GridTab/1/Label: Liên Server", top);
            Assert.Contains(Ranking + "RankingScroll/Grid/000/LblName: Kiếm Khách\\n[fc02fc]Thiên Long[-]\\nĐiểm: : [D7801A]860[-]\\n", top);
            Assert.Contains(Ranking + "RankingScroll/Grid/002/Avatar/LblLevel: 35", top);
            // On the all-servers tab names carry a server tag, and row 002 is inactive because
            // that list is shorter.
            string all = h.Run("call PopupRankingController.OnClickRankingTab " + Ranking + "GridTab/1", "wait 1");
            Assert.Contains(Ranking + "RankingScroll/Grid/000/LblName: [S1] Vân Nhi\\n[fc02fc]Thần Kiếm[-]\\nĐiểm: : [D7801A]4200[-]\\n", all);
            Assert.False(EngineLoop.Find(Ranking + "RankingScroll/Grid/002").activeSelf);
        }
    }

    // Rules: too few lanterns or too few turns left stop before the server, several rewards
    // show as a list, a server refusal changes nothing, and outside the event the points and
    // ranking are hidden.
    [Fact]
    public void HoaDang_MaterialTurnsRewardListServerErrorAndOutOfEvent()
    {
        Harness.WithData(data =>
        {
            // Lightings in this test get use.many.json.
            Harness.Use(data, "hoadang", "use.json", "use.many.json");
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu HoaDang 0", "wait 1");
                // Golden lanterns run short for btnType2Use2, so a confirm message stops it
                // without a request.
                Assert.Contains(Confirm + "Không đủ số lượng [ffff00]Hoa Đăng Hoàng Kim[-]", h.Run("click " + HoaDang + "btnType2Use2"));
                h.Run("call ConfirmMessageController.OnClickOk");

                // btnType1Use2 spends ten lightings: turns 18 → 8, lanterns 15 → 5, points 120 →
                // 320. The several rewards show in PopupListReward, and it_21101 ends at 5.
                string many = h.Run("click " + HoaDang + "btnType1Use2", "wait 1");
                Assert.Contains("PopupMenuController/PopupListReward/RewardScroll/Grid/001/LblDescription: Phần thưởng Hoa Đăng", many);
                Assert.Contains(HoaDang + "lblTurn1: Số lần thắp trong ngày: 8/20", many);
                Assert.Contains(HoaDang + "lblScore: Điểm đang có:\\n 320", many);
                Assert.Equal(5, GameManager.playerUser.GetItemByParentId("item_hoadang_thuong").quantity);
                Assert.Equal(5, GameManager.playerUser.GetItemById("it_21101").quantity);

                // Twenty lanterns but only 8 turns left, so the ten-lantern lighting is refused
                // with a confirm message.
                GameManager.playerUser.GetItemByParentId("item_hoadang_thuong").quantity = 20;
                Assert.Contains(Confirm + "Không thế thắp quá số lần còn lại", h.Run("call PopupListRewardController.ClosePopup", "click " + HoaDang + "btnType1Use2"));
                h.Run("call ConfirmMessageController.OnClickOk");

                // With use.fail.json the event-ended message shows, and item_hoadang_vang stays at
                // 3.
                Harness.Use(data, "hoadang", "use.json", "use.fail.json");
                string refused = h.Run("click " + HoaDang + "btnType2Use1", "wait 1");
                Assert.Contains(Dialog + "Sự kiện Hoa Đăng đã kết thúc", refused);
                Assert.Equal(3, GameManager.playerUser.GetItemByParentId("item_hoadang_vang").quantity);

                // With in_event false, reopening hides the points and the ranking button but keeps
                // the lighting buttons.
                string view = Path.Combine(data, "hoadang", "view.json");
                File.WriteAllText(view, File.ReadAllText(view).Replace("\"in_event\": true", "\"in_event\": false"));
                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1", "call HomeMenuController.TryEnableMenu HoaDang 0", "wait 1");
                Assert.False(EngineLoop.Find(HoaDang + "lblScore").activeSelf);
                Assert.False(EngineLoop.Find(HoaDang + "btnRanking").activeSelf);
                Assert.True(EngineLoop.Find(HoaDang + "btnType1Use1").activeSelf);
            }
        });
    }

    /// <summary>Opens Tương Phùng and takes up its quests with a Tương Phùng Lệnh.</summary>
    static string TakeQuests(Harness h)
    {
        // Opens the menu and takes up the quests, which spends a Tương Phùng Lệnh.
        h.Run("call HomeMenuController.TryEnableMenu TuongPhung 0", "wait 1");
        return h.Run("call TuongPhungMenuController.OnClickShowQuest", "wait 1");
    }

    // A Tương Phùng Lệnh starts the quests, a token finishes one quickly, and the claim with
    // the bonus box pays the milestone's reward and the bonus.
    [Fact]
    public void TuongPhung_TakesQuestsSpeedsOneAndClaimsWithBonus()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu TuongPhung 0", "wait 1");
            Assert.Contains(TuongPhung + "lblView1Mes: Sử dụng [00aeff]Tương Phùng Lệnh[-] để tham gia (hiện có: [00ff00]2[-])", open);

            // Taking the quests spends one Lệnh (2 → 1). Unmet progress shows red and met progress
            // green. Claim stays disabled until every quest is met, and only unmet quests show
            // btnQuick.
            string quests = h.Run("call TuongPhungMenuController.OnClickShowQuest", "wait 1");
            Assert.Contains(TuongPhung + "Quest1/lblProgress: [ff0000]3/5[-]", quests);
            Assert.Contains(TuongPhung + "Quest3/lblDescription: Giữ hạng luận kiếm trong top 100", quests);
            Assert.Contains(TuongPhung + "Quest3/lblProgress: [00ff00]45/100[-]", quests);
            Assert.Contains(TuongPhung + "togSpecialReward/Label: Sử dụng [ff00ff]Tương Phùng Bảo Hạp[-] để nhận phần thưởng đặc biệt (hiện có: [00ff00]1[-])", quests);
            Assert.Equal(1, GameManager.playerUser.GetItemByParentId("item_tuongphunglenh").quantity);
            Assert.False(EngineLoop.Find(TuongPhung + "btnClaim").GetComponent<UIButton>().isEnabled);
            Assert.True(EngineLoop.Find(TuongPhung + "Quest1/btnQuick").activeSelf);
            Assert.False(EngineLoop.Find(TuongPhung + "Quest3/btnQuick").activeSelf);

            string popup = h.Run("call TuongPhungMenuController.OnClickQuickQuest " + TuongPhung + "Quest1");
            Assert.Contains("PopupMenuController/PopupUsingItem/LblName: [00ff00]Tương Phùng Tín Vật[-]", popup);
            // The using-item popup's quantity is raised and a token is used. Quest1 reaches 5/5, 2
            // Tín Vật remain, and Claim is enabled.
            string quick = h.Run("call PopupUsingItemController.AddQuantity", "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
            Assert.Contains(TuongPhung + "Quest1/lblProgress: [00ff00]5/5[-]", quick);
            Assert.Equal(2, GameManager.playerUser.GetItemByParentId("item_tuongphungtinvat").quantity);
            Assert.True(EngineLoop.Find(TuongPhung + "btnClaim").GetComponent<UIButton>().isEnabled);

            // Toggling the bonus spends the Bảo Hạp, so it is gone after the claim. Coin rises
            // from 350 to 380 and silver from 125,400 to 155,400.
            Toggle(h, TuongPhung + "togSpecialReward");
            string claim = h.Run("call TuongPhungMenuController.OnClickBtnClaimReward", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 30", claim);
            Assert.Contains("HudController/LblSilver: 155,400", claim);
            Assert.Contains("HudController/LblCoin: 380", claim);
            Assert.Null(GameManager.playerUser.GetItemByParentId("item_tuongphungbaohap"));
            Assert.Contains(TuongPhung + "lblView1Mes: Sử dụng [00aeff]Tương Phùng Lệnh[-] để tham gia (hiện có: [00ff00]1[-])", claim);
        }
    }

    // Rules: a player below the milestone's level cannot take the quests, a quest cannot be
    // sped up without a token, a milestone without a bonus hides it, and a closed event shuts the
    // menu with the server's message.
    [Fact]
    public void TuongPhung_LevelTokenBonusAndServerError()
    {
        Harness.WithData(data =>
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // At level 15, below 20, the level message shows and the show-quests button is
                // disabled; level 25 is restored afterwards.
                GameManager.playerUser.player.level = 15;
                string low = h.Run("call HomeMenuController.TryEnableMenu TuongPhung 0", "wait 1");
                Assert.Contains(TuongPhung + "lblView1Mes: Cấp [00ff00]20[-] mới có thể nhận nhiệm vụ", low);
                Assert.False(EngineLoop.Find(TuongPhung + "btnView1Show").GetComponent<UIButton>().isEnabled);
                GameManager.playerUser.player.level = 25;

                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");
                TakeQuests(h);
                // Without a Tín Vật, the quick quest shows a dialog and PopupUsingItem stays
                // closed.
                GameManager.playerUser.RemoveItem(GameManager.playerUser.GetItemByParentId("item_tuongphungtinvat"));
                string none = h.Run("call TuongPhungMenuController.OnClickQuickQuest " + TuongPhung + "Quest1");
                Assert.Contains(Dialog + "Không có đủ số lượng [00ff00]Tương Phùng Tín Vật[-] trong hòm đồ", none);
                Assert.False(EngineLoop.Find("PopupMenuController/PopupUsingItem").activeSelf);

                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");
                // The view is rewritten to a level-30 milestone with two quests, the second
                // already met. Quest3 is hidden, Quest2 has no quick button, and with no bonus the
                // toggle and bonus button hide while the plain reward button shows.
                File.WriteAllText(Path.Combine(data, "tuongphung", "view.json"),
                    "{\"level_active\": 30, \"quest_id\": [\"tp_q4\", \"tp_q5\"], \"progress\": [1, 5], \"completed\": false, \"end_time\": 4102444800000}");
                GameManager.playerUser.player.level = 35;
                string high = h.Run("call HomeMenuController.TryEnableMenu TuongPhung 0", "wait 1");
                Assert.Contains(TuongPhung + "Quest1/lblDescription: Đánh bại 2 Boss Hoàng Kim", high);
                Assert.Contains(TuongPhung + "Quest2/lblProgress: [00ff00]5/5[-]", high);
                Assert.False(EngineLoop.Find(TuongPhung + "Quest3/content").activeSelf);
                Assert.False(EngineLoop.Find(TuongPhung + "Quest2/btnQuick").activeSelf);
                Assert.False(EngineLoop.Find(TuongPhung + "togSpecialReward").activeSelf);
                Assert.False(EngineLoop.Find(TuongPhung + "btnRewardSpecial").activeSelf);
                Assert.True(EngineLoop.Find(TuongPhung + "btnReward").activeSelf);

                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");
                // With view.fail.json the server's message shows and the menu object stays
                // inactive.
                Harness.Use(data, "tuongphung", "view.json", "view.fail.json");
                string closed = h.Run("call HomeMenuController.TryEnableMenu TuongPhung 0", "wait 1");
                Assert.Contains("Sự kiện Tương Phùng chưa mở", closed);
                Assert.False(EngineLoop.Find(TuongPhung.TrimEnd('/')).activeSelf);
            }
        });
    }
}

// The timed events through the player's commands from the start: Phong Lăng Độ with its boat
// battle, Tống Kim with its sides, live score, result and ranking, Vận Tiêu with its
// upgrade, run, robbery and history, and the activities timetable.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the timed events through the same commands a player would send, each test starting from
/// the home screen of a Harness and checking the view text that each run or wait returns. Most
/// tests first change a copy of the server's JSON files through WithData, Write or ServerTime, so
/// each case is set up by the replies the game reads. Some tests rewrite a file while the harness
/// runs, which changes the next reply without restarting. The constants are path prefixes of view
/// objects, joined in the asserts with a child path and ": " and the expected text. Asserts check
/// both shown labels and static game state such as silver, tokens, the Tống Kim session and the
/// player's side.
/// </summary>
public class EventBattleTests
{
    const string Act = "HomeMenuController/ActivityMenuObj/";
    const string Vt = "HomeMenuController/VanTieuMenuObj/";
    /// <summary>
    /// Confirm and Dialog already end in the label's ": " separator, so asserts append only the
    /// message; Dialog matches a cloned message label.
    /// </summary>
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Reward = "PopupMenuController/PopupReward/";

    /// <summary>Runs a test on its own copy of the server data, changed by <paramref name="change"/>.</summary>
    static void WithData(Action<string> change, Action<string> test)
    {
        // change runs on the directory before test does, so the edited files are in place before
        // the test builds its Harness from that path.
        Harness.WithData(data => { change(data); test(data); });
    }

    static void Write(string data, string path, string json)
    {
        // Overwrites the whole file; path is relative to the data directory and may name a
        // subfolder, as "time/server.json" does.
        File.WriteAllText(Path.Combine(data, path), json);
    }

    /// <summary>The server's clock fixed at a time of today (local), as "HH:mm:ss".</summary>
    static void ServerTime(string data, string time)
    {
        // The parsed time is added to today's local midnight: "11:00:00" gives 11:00 today.
        DateTime at = DateTime.Today.Add(TimeSpan.Parse(time));
        // A DateTimeOffset built from a local DateTime carries the local offset, so the Unix
        // milliseconds written name that local time of day.
        Write(data, "time/server.json", "{\"time\": " + new DateTimeOffset(at).ToUnixTimeMilliseconds() + "}");
    }

    // ---- Vận Tiêu ----

    [Fact]
    public void VanTieu_UpgradesStartsFinishesForCoinAndClaimsTheReward()
    {
        using (var h = Harness.AtHome())
        {
            string view = h.Run("call HomeMenuController.TryEnableMenu VanTieu 0", "wait 1");
            Assert.Contains(Vt + "Button1/Child0: Nâng cấp", view);
            Assert.Contains(Vt + "Button1/Child1: Miễn phí [00ff00]1/1[-]", view);
            Assert.Contains(Vt + "Button2/Child1: Miễn phí [00ff00]2/2[-]", view);
            // The free counts are each total less the "turn" used in vantieu/view.json: with turn
            // [0, 0, 1] they read 1/1, 2/2 and 2-1 = 1/2.
            Assert.Contains(Vt + "Button3/Child1: Miễn phí [00ff00]1/2[-]", view);
            // The history button's count of 2 matches the two rows, 000 and 001, listed in the
            // history test below.
            Assert.Contains(Vt + "BtnHistory/Child0: 2", view);
            // Each cart level's reward, by the level its object is named after.
            string rewards = h.Run("call VanTieuMenuController.OnClickBtnReviewRewardVanTieu " + Vt + "4/BtnReward");
            // The popup lists the rewards of the cart named "4", picked through the object path of
            // its reward button.
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 10", rewards);
            Assert.Contains(Reward + "listReward1/LblDescription: Số lượng: 80000", rewards);
            h.Run("call PopupRewardController.ClosePopup");

            // This upgrade spends the one free upgrade, so Button1 then shows the coin cost of 10.
            string upgraded = h.Run("call VanTieuMenuController.OnClickBtnUpgrade", "wait 1");
            Assert.Contains(Dialog + "Nâng cấp thành công", upgraded);
            Assert.Contains(Vt + "Button1/Child1: 10", upgraded);

            // Once a cart runs, Button1 turns to instant completion for 30, the 30-minute timer
            // shows 00:29:59 one second in, and Button2 is hidden.
            string started = h.Run("call VanTieuMenuController.OnClickBtnVanTieu", "wait 1");
            Assert.Contains(Vt + "Button1/Child0: Hoàn thành ngay", started);
            Assert.Contains(Vt + "Button1/Child1: 30", started);
            Assert.Contains(Vt + "LblTimeRemain: 00:29:59", started);
            Assert.False(Harness.Shown(Vt + "Button2"));

            // Fast completion only asks first, quoting the 30 KNB cost; the request goes with
            // OnClickOk.
            Assert.Contains(Confirm + "Dùng [ffff00]30 KNB[-] để hoàn thành vận tiêu ngay?", h.Run("call VanTieuMenuController.OnClickFastCompleteVanTieu"));
            string fast = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // 350 coin less 30 gives 320; the failed paid upgrade below takes the same 350 down to
            // 340.
            Assert.Contains("HudController/LblCoin: 320", fast);
            Assert.Contains(Vt + "Button1/Child0: Nhận", fast);
            Assert.Contains(Vt + "LblTimeRemain/Child0: [00ff00]Đã hoàn thành[-]", fast);

            string claimed = h.Run("call VanTieuMenuController.OnClickRewardVanTieu", "wait 1");
            // Claiming adds 40,000 silver to the starting 125,400, giving 165,400 in the HUD.
            Assert.Contains("HudController/LblSilver: 165,400", claimed);
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 40000", claimed);
            // Button1 is back to the upgrade, so a new run can start.
            Assert.Contains(Vt + "Button1/Child0: Nâng cấp", claimed);
        }
    }

    [Fact]
    public void VanTieu_SearchesRobsACartInABattleAndListsTheHistory()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu VanTieu 0", "wait 1");
            // History rows are named by index; the name label holds the name, an escaped newline
            // and the power in colour.
            string history = h.Run("call VanTieuMenuController.OnClickBtnHistory", "wait 1");
            Assert.Contains("PopupVanTieuHistory/HistoryScroll/Grid/000/LblName: Lãnh Nguyệt\\nLực chiến: [ff00ff]1520[-]", history);
            Assert.Contains("PopupVanTieuHistory/HistoryScroll/Grid/001/Avatar/LblLevel: 24", history);
            h.Run("call VanTieuHistoryController.ClosePopup");

            // Searching shows its label at once, with the day's robberies as 3 of 4.
            string searching = h.Run("call VanTieuMenuController.OnClickBtnCuopTieu");
            Assert.Contains(Vt + "LblSearching: Đang tìm xe tiêu...", searching);
            Assert.Contains(Vt + "Button2/Child1: Lượt cướp trong ngày: [00ff00]3[-]/4", searching);
            // WaitFor runs frames until the text appears or 8 elapses; both found carts are
            // listed, in different colours.
            string found = h.WaitFor("Tiểu Long Nữ", 8);
            Assert.Contains("/Child0: [00aeff]Lãnh Nguyệt[-]", found);
            Assert.Contains("/Child0: [ffffff]Tiểu Long Nữ[-]", found);

            // The carts share one name, the first of them unloaded: "#1" is the first one shown.
            string fight = h.Run("call VanTieuMenuController.OnClickCuopXeTieu " + Vt + "SelectCuopTieu/XeCuopTieu(Clone)#1", "wait 1") + h.WaitFor(Reward + "LblTitle", 20);
            // The click's run and the wait until the reward popup's title are joined, so the map
            // name, the opponent and the reward are all checked in one text.
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Cướp tiêu", fight);
            Assert.Contains("PopupPvp/Player2Start/InfoHero/LblName: Lãnh Nguyệt", fight);
            // Won: the silver robbed is shown once the fight has been played.
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 15000", fight);
        }
    }

    [Fact]
    public void VanTieu_UpgradeRules_PaidFailedAndAtTheTopLevel()
    {
        // Replacing the turn array with [1, 2, 1] uses up both free counts: 1-1 = 0 upgrades, so
        // Button1 shows the cost 10, and 2-2 = 0 escorts, shown red.
        WithData(data => Write(data, "vantieu/view.json", File.ReadAllText(Path.Combine(data, "vantieu/view.json")).Replace("\"turn\": [0, 0, 1]", "\"turn\": [1, 2, 1]")), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                // The free upgrade and escort are used up: both cost coin.
                string view = h.Run("call HomeMenuController.TryEnableMenu VanTieu 0", "wait 1");
                Assert.Contains(Vt + "Button1/Child1: 10", view);
                Assert.Contains(Vt + "Button2/Child1: Miễn phí [ff0000]0/2[-]", view);

                // Copying the fail reply over upgrade.json while the harness runs makes the next
                // upgrade request get it.
                File.Copy(Path.Combine(data, "vantieu/upgrade.fail.json"), Path.Combine(data, "vantieu/upgrade.json"), true);
                string failed = h.Run("call VanTieuMenuController.OnClickBtnUpgrade", "wait 1");
                Assert.Contains(Dialog + "Nâng cấp thất bại", failed);
                // A failed upgrade still charges its 10 coin: 350 becomes 340.
                Assert.Contains("HudController/LblCoin: 340", failed);

                // Too little coin: the escort asks for a top-up, not the server.
                GameManager.playerUser.player.coin = 5;
                // With 5 coin neither the confirm nor the running cart shows.
                string poor = h.Run("call VanTieuMenuController.OnClickBtnVanTieu", "wait 1");
                Assert.DoesNotContain(Confirm + "Dùng", poor);
                Assert.DoesNotContain(Vt + "Button1/Child0: Hoàn thành ngay", poor);

                // The fifth level is the top: no request.
                h.Run("call HomeMenuController.OnClickCloseMenu");
                // The menu is closed first and view.json edited, so reopening reads level 5.
                Write(data, "vantieu/view.json", File.ReadAllText(Path.Combine(data, "vantieu/view.json")).Replace("\"level\": 1,", "\"level\": 5,"));
                h.Run("call HomeMenuController.TryEnableMenu VanTieu 0", "wait 1");
                Assert.Contains(Dialog + "Đã đạt cấp tối đa", h.Run("call VanTieuMenuController.OnClickBtnUpgrade", "wait 1"));
            }
        });
    }

    [Fact]
    public void VanTieu_AServerFailureShowsItsMessage_AndASearchWithNoCartSaysSo()
    {
        WithData(data =>
        {
            // The start reply is an error with a code and message; the message is shown and
            // Button1 stays on the upgrade, so the cart did not start.
            Write(data, "vantieu/start.json", "{\"error\": {\"code\": \"error.100301\", \"message\": \"Tiêu xa đang trên đường\"}}");
            // An empty cart list here and a null list in the next test both end in the same "not
            // found" text.
            Write(data, "vantieu/search.json", "{\"tieu_xa\": []}");
        }, data =>
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu VanTieu 0", "wait 1");
                string refused = h.Run("call VanTieuMenuController.OnClickBtnVanTieu", "wait 1");
                Assert.Contains("Tiêu xa đang trên đường", refused);
                Assert.Contains(Vt + "Button1/Child0: Nâng cấp", h.Run("show " + Vt + "Button1"));

                h.Run("call VanTieuMenuController.OnClickBtnCuopTieu");
                Assert.Contains(Vt + "LblSearching: Không tìm thấy xe tiêu nào", h.WaitFor("LblSearching: Không", 8));
            }
        });
    }

    [Fact]
    public void VanTieu_ASearchWhoseReplyHasNoCartListSaysSoAndFreesTheClicks()
    {
        WithData(data => Write(data, "vantieu/search.json", "{\"tieu_xa\": null}"), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu VanTieu 0", "wait 1", "call VanTieuMenuController.OnClickBtnCuopTieu");
                Assert.Contains(Vt + "LblSearching: Không tìm thấy xe tiêu nào", h.WaitFor("LblSearching: Không", 8));
                // BlockNGUIClick is inactive after the empty reply, so clicks are not left
                // blocked.
                Assert.False(SystemManager.staticScript.BlockNGUIClick.activeSelf);
            }
        });
    }

    // ---- The activities timetable ----

    [Fact]
    public void Activities_ShowEachEventsCountdownFromOneSnapshot()
    {
        // At 11:00 the snapshot gives a 12:00 Phong Lăng Độ slot, a boss countdown of 01:29:59
        // (12:30 less the first second) and the other groups' start or end times.
        WithData(data => ServerTime(data, "11:00:00"), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                // Minutes are whole: 59 minutes and some seconds to 12:00 show as 59.
                string menu = h.Run("call HomeMenuController.TryEnableMenu ActivityMenu 0", "wait 1");
                Assert.Contains(Act + "LblMenuTitle: Hoạt động", menu);
                Assert.Contains(Act + "groupPvp/Blur/LblTimeDetail: Lượt khiêu chiến còn lại: 5", menu);
                // Phong Lăng Độ's next slot (12:00) is worked out from the server's clock.
                Assert.Contains(Act + "groupPld/Blur/LblTimeDetail: Bắt đầu sau 59 phút", menu);
                Assert.Contains(Act + "groupBossHk/Blur/LblTimeCountDown: 01:29:59", menu);
                Assert.Contains(Act + "groupBossHk/Blur/LblTimeDetail: Bắt đầu sau 01 giờ 29 phút", menu);
                Assert.Contains(Act + "groupTongKim/Blur/LblTimeDetail: Đang diễn ra", menu);
                Assert.Contains(Act + "groupParty/Blur/LblTimeDetail: Bắt đầu sau 29 phút", menu);
                Assert.Contains(Act + "groupVanTieu/Blur/LblTimeDetail: Kết thúc sau 44 phút", menu);

                // Sixty seconds later each label is a minute lower, so the countdowns run on
                // locally from the one snapshot.
                string later = h.Run("wait 60");
                Assert.Contains(Act + "groupBossHk/Blur/LblTimeCountDown: 01:28:59", later);
                Assert.Contains(Act + "groupVanTieu/Blur/LblTimeDetail: Kết thúc sau 43 phút", later);
            }
        });
    }

    [Fact]
    public void Activities_OpenSlotsRunOutCountdownsAndMissingEvents()
    {
        WithData(data =>
        {
            ServerTime(data, "12:10:00");
            // Both countdowns run out within the four seconds waited below; with no tongkim or
            // vantieu key the snapshot leaves those events out, and turn_fighting 0 shows no
            // challenges left.
            Write(data, "activity/time.json", "{\"countdown_boss\": 2000, \"countdown_party\": 3000, \"turn_fighting\": 0," +
                " \"phonglangdo\": {\"start_time\": [\"12:00\", \"20:00\"], \"end_time\": [\"12:30\", \"20:30\"]}}");
        }, data =>
        {
            using (var h = Harness.AtHome(data))
            {
                string menu = h.Run("call HomeMenuController.TryEnableMenu ActivityMenu 0", "wait 1");
                // 12:10 lies inside the 12:00 to 12:30 window, so the slot reads as ongoing.
                Assert.Contains(Act + "groupPld/Blur/LblTimeDetail: Đang diễn ra", menu);
                Assert.Contains(Act + "groupPvp/Blur/LblTimeDetail: Lượt khiêu chiến còn lại: 0", menu);
                // No Tống Kim and no Vận Tiêu in the snapshot: their overlays are hidden.
                Assert.False(Harness.Shown(Act + "groupTongKim/Blur"));
                Assert.False(Harness.Shown(Act + "groupVanTieu/Blur"));
                Assert.True(Harness.Shown(Act + "groupParty/Blur"));

                string ran = h.Run("wait 4");
                // The boss countdown turns to the ongoing text; the party's runs out and hides.
                Assert.Contains(Act + "groupBossHk/Blur/LblTimeDetail: Đang diễn ra", ran);
                Assert.False(Harness.Shown(Act + "groupParty/Blur"));
            }
        });
        // After the day's last slot, the next is the first slot of tomorrow.
        WithData(data => ServerTime(data, "21:00:00"), data =>
        {
            // At 21:00 the 20:30 end is past; tomorrow's 12:00 is 15 hours away, shown as 14 h 59
            // min once a second has run.
            using (var h = Harness.AtHome(data))
                Assert.Contains(Act + "groupPld/Blur/LblTimeDetail: Bắt đầu sau 14 giờ 59 phút",
                    h.Run("call HomeMenuController.TryEnableMenu ActivityMenu 0", "wait 1"));
        });
    }

    // ---- Phong Lăng Độ ----

    const string Pld = "HomeMenuController/PhongLangDoObj/";

    static int Tokens()
    {
        // No item with that parent id counts as zero tokens.
        ItemScript item = GameManager.playerUser.GetItemByParentId("item_lenhbai_pld");
        return item == null ? 0 : item.quantity;
    }

    [Fact]
    public void PhongLangDo_JoinsABoatFightsItsMobsAndBossAndReturnsToTheField()
    {
        WithData(data => ServerTime(data, "11:00:00"), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                string view = h.Run("call HomeMenuController.TryEnableMenu PhongLangDo 0", "wait 1");
                Assert.Contains(Pld + "LblTimeStart: 00h, 12h khai chiến", view);
                Assert.Contains(Pld + "LblDetail: Phong Lăng Độ sắp khai chiến, hãy chuẩn bị", view);
                Assert.Contains(Pld + "Group1/LblName: Thuyền Gỗ", view);
                // The progress reads the three tokens held against the one the boat needs.
                Assert.Contains(Pld + "Group1/LblProgress: [00ff00]3[-]/1", view);
                Assert.Contains(Pld + "Group2/LblName: Thuyền Sắt", view);
                Assert.Contains(Pld + "Group2/LblLevelRequired: 40", view);
                // Level 25 with three tokens: the first boat is open, the second needs level 40.
                Assert.True(EngineLoop.Find(Pld + "Group1/BtnThamGia").GetComponent<UIButton>().isEnabled);
                Assert.False(EngineLoop.Find(Pld + "Group2/BtnThamGia").GetComponent<UIButton>().isEnabled);

                // Silver before joining, for the check that the fights paid out.
                long silver = GameManager.playerUser.player.silver;
                // Clicking the button, not calling the method, also proves it is enabled; the wait
                // runs until the boss encounter appears, up to 30.
                string boat = h.Run("click " + Pld + "Group1/BtnThamGia", "wait 1") + h.WaitFor("Gặp [ffff00]Trại Chủ Hắc Phong", 30);
                // Joining spends one token: 3 becomes 2.
                Assert.Equal(2, Tokens());
                Assert.False(Harness.Shown(Pld.TrimEnd('/')));
                Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Phong Lăng Độ", boat);
                // One or two mobs a fight until two are killed (the boat's target): then the boss comes out.
                Assert.Contains("Gặp [ffff00]Sơn Tặc", boat);
                Assert.Contains("Kết quả: [00ff00]Thắng[-]\\nKinh nghiệm: [00ff00]+800[-]\\nBạc: [00ff00]+500[-]", boat);
                Assert.Contains("Gặp [ffff00]Trại Chủ Hắc Phong", boat);

                // After the boss fight the battle map returns to the field.
                string back = h.WaitFor("LblMapName: Hắc Phong Trại", 30);
                Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", back);
                // At least a mob fight and the boss fight, 500 silver each.
                Assert.True(GameManager.playerUser.player.silver >= silver + 1000);
            }
        });
    }

    [Fact]
    public void PhongLangDo_BeforeTheSlotCountsDownThenOpensTheBoats()
    {
        WithData(data => ServerTime(data, "23:59:00"), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                // The server's clock has run on a few seconds since the start.
                string view = h.Run("call HomeMenuController.TryEnableMenu PhongLangDo 0", "wait 1");
                // 23:59:00 plus the time already run leaves under a minute, shown as 00:00:5 and
                // some seconds.
                Assert.Contains(Pld + "LblTimeCountDown: 00:00:5", view);
                Assert.False(EngineLoop.Find(Pld + "Group1/BtnThamGia").GetComponent<UIButton>().isEnabled);
                // GroupWaitng is the object's name as it stands.
                Assert.True(Harness.Shown(Pld + "GroupWaitng"));

                // At midnight the first slot opens: the schedule is read again and the boat opens.
                string open = h.WaitFor("LblDetail: Phong Lăng Độ sắp khai chiến", 65);
                Assert.Contains(Pld + "LblDetail: Phong Lăng Độ sắp khai chiến, hãy chuẩn bị", open);
                // One more second lets the reread schedule switch to GroupReady and enable the
                // boat.
                h.Run("wait 1");
                Assert.True(Harness.Shown(Pld + "GroupReady"));
                Assert.True(EngineLoop.Find(Pld + "Group1/BtnThamGia").GetComponent<UIButton>().isEnabled);
            }
        });
    }

    // The countdown runs to the nearest start, whatever the order the windows are listed in.
    [Fact]
    public void PhongLangDo_CountsDownToTheNearestOfWindowsListedOutOfOrder()
    {
        WithData(data =>
        {
            ServerTime(data, "05:00:00");
            // The windows now start at 12:00 and 06:00 in that order; at 05:00 the nearest is
            // 06:00, so the countdown reads 00:59 and not 06:59.
            Harness.Replace(data, "pld/view.json", "\"time_start\": [\"00:00\", \"12:00\"], \"time_end\": [\"12:00\", \"23:59\"]",
                "\"time_start\": [\"12:00\", \"06:00\"], \"time_end\": [\"23:59\", \"11:00\"]");
        }, data =>
        {
            using (var h = Harness.AtHome(data))
            {
                Assert.Contains(Pld + "LblTimeCountDown: 00:59:", h.Run("call HomeMenuController.TryEnableMenu PhongLangDo 0", "wait 1"));
            }
        });
    }

    [Fact]
    public void PhongLangDo_ABattleFailureShowsItsMessageAndGoesBackToTheField()
    {
        WithData(data =>
        {
            ServerTime(data, "11:00:00");
            // The boat battle reply is an error; its message is shown and the player goes back to
            // the field.
            Write(data, "battle/pld.json", "{\"error\": {\"code\": \"error.100160\", \"message\": \"Thuyền đã rời bến\"}}");
        }, data =>
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu PhongLangDo 0", "wait 1");
                // JoinGroup 1 is called directly, so the join button's state does not matter.
                string failed = h.Run("call PhongLangDoManager.JoinGroup 1", "wait 1") + h.WaitFor("Thuyền đã rời bến", 20);
                Assert.Contains("Thuyền đã rời bến", failed);
                // The field map may come after the message, so a further wait up to 10 is joined.
                Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", failed + h.WaitFor("LblMapName: Hắc Phong Trại", 10));
            }
        });
    }

    // ---- Tống Kim ----

    const string Tk = "HomeMenuController/TongKimObj/";
    const string TkInfo = "PopupMenuController/PopupTkInfoBattle/";

    [Fact]
    public void TongKim_RankingJoinASideAndTheBattleWithItsLiveScore()
    {
        using (var h = Harness.AtHome())
        {
            string main = h.Run("call HomeMenuController.TryEnableMenu TongKim 0", "wait 1");
            Assert.Contains(Tk + "MainMenu/LblTimeStart: Tống Kim khai chiến lúc 21h hằng ngày", main);
            Assert.True(Harness.Shown(Tk + "MainMenu/ReadyMenu"));

            // The ranking has a tab per tier; rows are named by index.
            string rank = h.Run("call TongKimMainMenu.OnBtnXepHangClick", "wait 1");
            Assert.Contains("PopupRanking/GridTab/0/Label: Tống Kim Sơ Cấp", rank);
            Assert.Contains("PopupRanking/GridTab/1/Label: Tống Kim Cao Cấp", rank);
            Assert.Contains("PopupRanking/RankingScroll/Grid/000/LblName: Lãnh Nguyệt\\n[fc02fc]Thiên Long[-]\\nĐiểm: [D7801A]420[-]", rank);
            Assert.Contains("PopupRanking/RankingScroll/Grid/001/Avatar/LblLevel: 25", rank);
            h.Run("call PopupRankingController.ClosePopup");

            // Joining the first tier charges 20,000: 125,400 becomes 105,400, the same change as
            // in the join reply written below.
            string join = h.Run("call TongKimMainMenu.JoinGroup 0", "wait 1");
            Assert.Contains(Tk + "JoinMenu/GroupType: [00fe00]Tống Kim Sơ Cấp", join);
            Assert.Contains(Tk + "JoinMenu/TongGroup/LblProgress: [ff0000]12[-]/20", join);
            Assert.Contains(Tk + "JoinMenu/KimGroup/LblProgress: [ff0000]2[-]/20", join);
            Assert.Contains("HudController/LblSilver: 105,400", join);

            // Joining Kim sets the session id from the reply and the player's side.
            string battle = h.Run("call TongKimJoinMenu.OnBtnJoinKimClick", "wait 1");
            Assert.Equal("tks_77", TongKimManager.SessionId);
            Assert.Equal(BattleTongKimController.StatusP.Kim, BattleTongKimController.StaticScript.SttPlayer);
            Assert.Contains(TkInfo + "LblTitle: Tống Kim Sơ Cấp", battle);
            Assert.Contains(TkInfo + "LblKimPoint: 0/20\\nĐiểm: 0", battle);

            // The live score is polled until Kim's count reaches 9, up to 30.
            string score = battle + h.WaitFor("LblKimPoint: 9/20", 30);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Tống Kim", score);
            Assert.Contains(TkInfo + "LblTongPoint: 12/20\\nĐiểm: 350", score);
            Assert.Contains(TkInfo + "LblKimPoint: 9/20\\nĐiểm: 410", score);
            Assert.Contains(TkInfo + "LblDetail: Hạ gục: [00ff00]2[-]  Tử vong: [ff0000]1[-]\\nLiên trảm: [ffff00]3[-]  NPC: [ffff00]6[-]\\nĐiểm: [ffff00]180[-]", score);
            // Opening the event during the battle shows the score instead of the menus.
            h.Run("call HomeMenuController.TryEnableMenu TongKim 0");
            // While a battle runs, opening the event shows the score and keeps its menus hidden.
            Assert.False(Harness.Shown(Tk.TrimEnd('/')));
        }
    }

    [Fact]
    public void TongKim_TheSecondTiersCardJoinsThatTier()
    {
        using (var h = Harness.AtHome())
        {
            // Setting the level in memory to 45 is enough to enable the second tier's button.
            GameManager.playerUser.mainChar.level = 45;
            h.Run("call HomeMenuController.TryEnableMenu TongKim 0", "wait 1");
            // The card's join button is enabled at level 45.
            Assert.Contains("Tống Kim Cao Cấp", h.Run("click " + Tk + "MainMenu/Group2/BtnJoin", "wait 1", "show " + Tk + "JoinMenu/GroupType"));
        }
    }

    [Fact]
    public void TongKim_TheEndShowsThePlayersResult()
    {
        // The empty change still gives this test its own copy, which it rewrites during the
        // battle.
        WithData(data => { }, data =>
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu TongKim 0", "wait 1", "call TongKimMainMenu.JoinGroup 0", "wait 1", "call TongKimJoinMenu.OnBtnJoinKimClick", "wait 1");
                h.WaitFor("LblKimPoint: 9/20", 30);
                // Writing the end error as the battle file makes the next poll end the battle; the
                // popup keeps the last score seen, 2 kills, 180 points and 6 NPC.
                Write(data, "battle/tongkim.json", "{\"error\": {\"code\": \"error.100174\", \"message\": \"Hết giờ\"}}");
                string end = h.WaitFor("Tống Kim đã kết thúc", 30);
                Assert.Contains(Confirm + "Tống Kim đã kết thúc", end);
                Assert.Contains("PopupMenuController/PopupTongKim/LblKilled: 2", end);
                Assert.Contains("PopupMenuController/PopupTongKim/LblPoint: 180", end);
                Assert.Contains("PopupMenuController/PopupTongKim/LblNpc: 6", end);
                // The live score overlay is hidden at the end.
                Assert.False(Harness.Shown(TkInfo.TrimEnd('/')));
                Assert.Contains("LblMapName: Hắc Phong Trại", end + h.WaitFor("LblMapName: Hắc Phong Trại", 10));
            }
        });
    }

    [Fact]
    public void TongKim_SidesStayBalancedAndFullSidesClose_AndAJoinFailureGoesBack()
    {
        // The join reply puts Tống at 20 of 20 and Kim at 9: Tống is full and 11 ahead.
        WithData(data => Write(data, "tongkim/join.json", "{\"tong\": 20, \"kim\": 9, \"silver_change\": {\"change\": -20000, \"remain\": 105400}}"), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                string join = h.Run("call HomeMenuController.TryEnableMenu TongKim 0", "wait 1", "call TongKimMainMenu.JoinGroup 0", "wait 1");
                Assert.Contains(Tk + "JoinMenu/TongGroup/LblProgress: [00ff00]20[-]/20", join);
                Assert.True(Harness.Shown(Tk + "JoinMenu/TongGroup/LblFull"));
                Assert.False(EngineLoop.Find(Tk + "JoinMenu/TongGroup/BtnJoin").GetComponent<UIButton>().isEnabled);
                // Tống is full and 11 ahead: its button does nothing.
                h.Run("call TongKimJoinMenu.OnBtnJoinTongClick", "wait 1");
                // Either no session exists or the battle status is still Normal, so no battle
                // began.
                Assert.True(string.IsNullOrEmpty(TongKimManager.SessionId) || TongKimManager.staticScript.SttBattle == TongKimManager.StatusBattle.Normal);
                Assert.True(Harness.Shown(Tk + "JoinMenu"));

                // The next join reply is an error, used after the menu is closed.
                Write(data, "tongkim/join.json", "{\"error\": {\"code\": \"error.100170\", \"message\": \"Không đủ bạc\"}}");
                // Closing the join menu returns to the main menu before the second join.
                h.Run("call TongKimManager.OnBtnCloseClick");
                Assert.True(Harness.Shown(Tk + "MainMenu"));
                // The join menu's own failure handler takes the player back to the main view.
                string refused = h.Run("call TongKimMainMenu.JoinGroup 0", "wait 1");
                Assert.DoesNotContain("JoinMenu/TongGroup/LblProgress", refused);
                Assert.False(Harness.Shown(Tk + "JoinMenu"));
                Assert.True(Harness.Shown(Tk + "MainMenu"));
            }
        });
    }

    [Fact]
    public void TongKim_BeforeTheStartCountsDown_AndAJoinedPlayerResumesTheBattle()
    {
        // A 3000ms countdown keeps the view in its waiting state.
        WithData(data => Write(data, "tongkim/view.json", File.ReadAllText(Path.Combine(data, "tongkim/view.json")).Replace("\"countdown\": \"0ms\"", "\"countdown\": \"3000ms\"")), data =>
        {
            using (var h = Harness.AtHome(data))
            {
                string wait = h.Run("call HomeMenuController.TryEnableMenu TongKim 0", "wait 1");
                // The countdown shows under 3 seconds, as 00:00:0 and a digit.
                Assert.Contains(Tk + "MainMenu/LblTimeCountDown: 00:00:0", wait);
                Assert.True(Harness.Shown(Tk + "MainMenu/WaitMenu"));
                Assert.False(Harness.Shown(Tk + "MainMenu/ReadyMenu"));
                // The countdown runs out: the view is read again (now with the player's log).
                Write(data, "tongkim/view.json", File.ReadAllText(Path.Combine(data, "tongkim/view.json")).Replace("3000ms", "0ms")
                    .Replace("\"log\": null", "\"log\": {\"tongkim_session_id\": \"tks_78\", \"tongkim_config_id\": \"tk_so\", \"side\": \"TONG\", \"pk\": 1, \"point\": 60, \"die\": 0, \"npc\": 2, \"lien_tram\": 1}"));
                // The wait runs until the battle overlay's title appears, up to 10.
                string resumed = h.WaitFor(TkInfo + "LblTitle", 10);
                Assert.Contains(TkInfo + "LblTitle: Tống Kim Sơ Cấp", resumed);
                Assert.Contains(TkInfo + "LblDetail: Hạ gục: [00ff00]1[-]", resumed);
                Assert.Equal("tks_78", TongKimManager.SessionId);
                // The log's side "TONG" puts the player on Tống, with the session id read from the
                // log.
                Assert.Equal(BattleTongKimController.StatusP.Tong, BattleTongKimController.StaticScript.SttPlayer);
            }
        });
    }
}

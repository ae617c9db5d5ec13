// The event hub and its tabs: Công cáo, Tàng Long Cốc, Chiếc nón kỳ diệu
// and Rương Thần Tài, through the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EventHubTests
{
    const string Hub = "HomeMenuController/EventMenuObj/";
    static readonly string[] Tabs = { "01.BtnCongCao", "02.BtnTangLongCoc", "03.BtnChiecNonKyDieu", "04.BtnRuongThanTai", "05.BtnSanHeo", "06.BtnBachBaoRuong" };

    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Tlc = Hub + "TangLongCocMenu/";

    static string EndTime(long milliseconds)
    {
        DateTime end = MzConverter.TimeStampMillisecondsToDateTimeLocalTime(milliseconds);
        return string.Format(GameText.timeFormat, end.Hour, end.Minute, end.Day, end.Month);
    }

    static string Tab(string tab)
    {
        return "call SuKienManager.OnGroupButtonClick " + Hub + "GridBtn/" + tab;
    }

    // The hub shows the tabs that the server lists as open, each with its end time, and
    // opens on Công cáo with the server's news.
    [Fact]
    public void Hub_ListsOpenEventsAndShowsNews()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            Assert.Contains(Hub + "GridBtn/02.BtnTangLongCoc/LblTimeEnd: " + EndTime(1893463200000), open);
            Assert.Contains(Hub + "GridBtn/05.BtnSanHeo/LblTimeEnd: " + EndTime(1893722400000), open);
            Assert.Contains(Hub + "CongCaoMenu/ScrollInfo/Grid/000/LblDetail: [ffff00]Bảo trì:[-]\\nMáy chủ bảo trì lúc 10:00 sáng mai.", open);
            Assert.Contains(Hub + "CongCaoMenu/ScrollInfo/Grid/001/LblDetail: [ffff00]Sự kiện mới:[-]\\nTàng Long Cốc đã mở, hãy tham gia!", open);
            Assert.True(Harness.Shown(Hub + "GridBtn/04.BtnRuongThanTai"));
            Assert.True(EngineLoop.Find(Hub + "GridBtn/01.BtnCongCao").GetComponent<UIToggle>().value);
        }
    }

    // A row shown again with a notice that has no thumbnail drops the last notice's image.
    [Fact]
    public void CongCao_ANoticeWithoutAThumbnailClearsTheRowsImage()
    {
        Harness.WithData(data =>
        {
            Harness.Replace(data, "congcao/view.json", "\"thumb_url\": \"\"}", "\"thumb_url\": \"${BASE}/congcao/view\"}");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
                UITexture image = EngineLoop.Find(Hub + "CongCaoMenu/ScrollInfo/Grid/000/TxtImage").GetComponent<UITexture>();
                Assert.NotNull(image.mainTexture);

                Harness.Replace(data, "congcao/view.json", "${BASE}/congcao/view", "");
                h.Run(Tab("02.BtnTangLongCoc"), "wait 1", Tab("01.BtnCongCao"), "wait 1");
                Assert.Null(image.mainTexture);
            }
        });
    }

    // Rules: a tab the server keeps closed (maintain false) is hidden and asking for it falls
    // back to Công cáo; the time window comes from the list, 1970 for an event not listed.
    [Fact]
    public void Hub_ClosedEventFallsBackToNewsAndTimeWindows()
    {
        using (var h = new Harness(Harness.DataWith("event/list.json", "Bách Bảo Rương\", \"create_time\": 1764547200000, \"time_end\": 1893722400000, \"maintain\": true",
            "Bách Bảo Rương\", \"create_time\": 1764547200000, \"time_end\": 1893722400000, \"maintain\": false")))
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu " + (int)SuKienManager.EventMenu.PBOX, "wait 2");
            Assert.Equal("Hidden", EngineLoop.Find(Hub + "Hidden/06.BtnBachBaoRuong").transform.parent.name);
            Assert.DoesNotContain("06.BtnBachBaoRuong/LblTimeEnd", open);
            Assert.Contains(Hub + "CongCaoMenu/ScrollInfo/Grid/000/LblDetail", open);
            Assert.True(Harness.Shown(Hub + "CongCaoMenu"));

            SuKienManager hub = SuKienManager.StaticScript;
            Assert.Equal(MzConverter.TimeStampMillisecondsToDateTimeLocalTime(1764547200000), hub.GetTimeStartEvent(SuKienManager.EventMenu.LUCKY_ROTATION));
            Assert.Equal(MzConverter.TimeStampMillisecondsToDateTimeLocalTime(1893636000000), hub.GetTimeEndEvent(SuKienManager.EventMenu.RUONGTHANTAI));
            Assert.Equal(new DateTime(1970, 1, 1), hub.GetTimeEndEvent(SuKienManager.EventMenu.TrongCay));
        }
    }

    // Tàng Long Cốc lists the exchanges with their points, trades one for its reward, and a
    // refresh loads new exchanges and starts the wait for the next free one.
    [Fact]
    public void TangLongCoc_TradeAndRefresh()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run(Tab("02.BtnTangLongCoc"), "wait 1");
            Assert.Contains(Tlc + "LblFree: Miễn phí", open);
            Assert.Contains(Tlc + "LblDetail: Điểm hiện có: 40[-]\\n[fbf223]Tổng điểm tích lũy: 120[-]", open);
            Assert.Contains(Tlc + "ScrollItemTrade/Grid/000/LblItem1: x50,000", open);
            Assert.Contains(Tlc + "ScrollItemTrade/Grid/000/LblPoint: +10 điểm", open);
            Assert.Contains(Tlc + "ScrollItemTrade/Grid/001/LblItem2: x20", open);

            string trade = h.Run("call TangLongCocManager.OnBtnTradeClick " + Tlc + "ScrollItemTrade/Grid/000", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ffffff]Hồi Huyết Đan[-]", trade);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 5", trade);
            Assert.False(EngineLoop.Find(Tlc + "ScrollItemTrade/Grid/000/BtnTrade").GetComponent<UIButton>().isEnabled);

            string refresh = h.Run("call TangLongCocManager.OnBtnLamMoiClick", "wait 1");
            Assert.Contains(Tlc + "LblFree: Miễn phí sau 00:00:59", refresh);
            Assert.Contains(Tlc + "LblCoin: [fbf223]10[-](+5 điểm)", refresh);
            Assert.Contains(Tlc + "ScrollItemTrade/Grid/000/LblItem2: x20,000", refresh);
            Assert.Equal(340, GameManager.playerUser.player.coin);
            // The refresh's answer has no reward list or ranking: the reward popup keeps the last ones.
            Assert.Contains("PopupSuKienManager/TlcPopup/ScrollDoiThuongTlc/Grid/000/LblName: Bí Phổ Thần Bí",
                h.Run("call TangLongCocManager.OnBtnDoiThuongClick", "call PopupTLCManager.OnGroupChangeValue", "wait 1"));
        }
    }

    // Rules: an exchange whose material the player lacks is refused before asking the server,
    // and a trade that the server refuses gives nothing and leaves the exchange open.
    [Fact]
    public void TangLongCoc_MissingMaterialAndServerRefusal()
    {
        Harness.WithData(data =>
        {
            File.Copy(Path.Combine(data, "tlc", "trade.fail.json"), Path.Combine(data, "tlc", "trade.json"), true);
            using (var h = new Harness(data))
            {
                h.EnterHome();
                h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2", Tab("02.BtnTangLongCoc"), "wait 1");
                Assert.Contains(Dialog + GameText.EVT_TLC_NOTENOUGH_MATERIAL, h.Run("call TangLongCocManager.OnBtnTradeClick " + Tlc + "ScrollItemTrade/Grid/001", "wait 1"));
                // The trade's failure callback is empty: nothing is given and the exchange stays open.
                Assert.DoesNotContain("PopupReward", h.Run("call TangLongCocManager.OnBtnTradeClick " + Tlc + "ScrollItemTrade/Grid/000", "wait 1"));
                Assert.False(Harness.Shown("PopupMenuController/PopupReward"));
                Assert.True(EngineLoop.Find(Tlc + "ScrollItemTrade/Grid/000/BtnTrade").GetComponent<UIButton>().isEnabled);
            }
        });
    }

    // Rương Thần Tài shows the event's end time from the hub's list and loads the
    // chests' rewards.
    [Fact]
    public void RuongThanTai_ShowsEndTime()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run(Tab("04.BtnRuongThanTai"), "wait 1");
            Assert.Contains(Hub + "RuongThanTaiMenu/LblTimeEnd: " + EndTime(1893636000000), open);
            Assert.Equal(5, RuongThanTaiManager.StaticScript._rtt.ruongthantai_silver[0].items[0].quantity);
            Assert.False(Harness.Shown(Hub + "CongCaoMenu"));
        }
    }

    // Chiếc nón kỳ diệu lays out the wheel's rewards and the free turns, a free
    // turn making one spin cost nothing.
    [Fact]
    public void ChiecNonKyDieu_ShowsWheelAndFreeTurns()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run(Tab("03.BtnChiecNonKyDieu"), "wait 1");
            const string Wheel = Hub + "ChiecNonKyDieuMenu/";
            Assert.Contains(Wheel + "spSoLanFree: " + GameText.EVT_MCTB_FREE + ": 1 " + GameText.EVT_MCTB_TURN, open);
            Assert.Contains(Wheel + "ListItem/item_00/LblQuantity: 3", open);
            Assert.Contains(Wheel + "ListItem/item_01/LblQuantity: 2", open);
            Assert.Equal("0", EngineLoop.Find(Wheel + "Gold1").GetComponent<UILabel>().text);
            Assert.True(EngineLoop.Find(Wheel + "BtnQuay1").GetComponent<UIButton>().isEnabled);
        }
    }

    const string Wheel = Hub + "ChiecNonKyDieuMenu/";
    const string Dice = "PopupSuKienManager/ChiecNonKiDIeuPopup/";
    const string Reward = "PopupMenuController/PopupReward/";

    // A free spin lands on its reward and opens the dice; a right guess shows its reward,
    // takes the dice's price, and claiming it adds the reward.
    [Fact]
    public void ChiecNonKyDieu_SpinDiceAndClaim()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2", Tab("03.BtnChiecNonKyDieu"), "wait 1");
            string spin = h.Run("call ChiecNonKyDieuManager.OnBtnQuay1_Click", "wait 6");
            Assert.Contains(Wheel + "spSoLanFree: " + GameText.EVT_MCTB_FREE + ": 0 " + GameText.EVT_MCTB_TURN, spin);
            Assert.Contains(Wheel + "Gold1: 20", spin);
            Assert.Contains(Dice + "GroupItemRewardNormal/LblName: ", spin);
            Assert.Contains(Dice + "ListLblCoinRequire0: 10", spin);

            string dice = h.Run("call PopupChiecNonKiDieu.OnBtnChooseNextClick", "wait 15");
            Assert.Contains(Dice + "LblTitleGroupActive: " + GameText.EVT_MCTB_CORRECTGUEST, dice);
            Assert.Contains("HudController/LblCoin: 340", dice);
            Assert.Equal(340, GameManager.playerUser.player.coin);

            string claim = h.Run("call PopupChiecNonKiDieu.OnBtnAcceptRewardClick", "wait 1");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 4", claim);
            Assert.Contains(GameManager.playerUser.listItem, x => x.parent_id == "item_manhhoangkim" && x.quantity == 4);
            Assert.False(Harness.Shown("PopupSuKienManager"));
        }
    }

    const string Chest = "PopupSuKienManager/RuongThanTaiPopup/";

    // The silver chest lays out its 24 rewards with the one already won covered; its first
    // opening needs no key, lands on its reward, and the next one asks a key the player lacks.
    [Fact]
    public void RuongThanTai_OpenChestForReward()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2", Tab("04.BtnRuongThanTai"), "wait 1");
            string open = h.Run("call RuongThanTaiManager.OnBtnJoinClick " + Hub + "RuongThanTaiMenu/BtnChon2", "wait 1");
            Assert.Contains(Chest + "LblTitle: " + GameText.EVT_RTT_SILVER_CHEST, open);
            Assert.Contains(Chest + "LblQuantity: [00ff00]0[-]/0", open);
            Assert.True(Harness.Shown(Chest + "GridItem/item_01/che_00"));
            Assert.True(Harness.Shown(Chest + "GridItem/item_23"));

            string reward = h.Run("call PopupRuongThanTaiManager.OnBtnStartClick", "wait 8");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 5", reward);
            Assert.Contains(Chest + "LblQuantity: [ff0000]0[-]/1", reward);
            Assert.False(EngineLoop.Find(Chest + "BtnStart").GetComponent<UIButton>().isEnabled);
            Assert.Contains(GameManager.playerUser.listItem, x => x.parent_id == "item_hoihuyetdan" && x.quantity == 5);
        }
    }

    const string TlcPopup = "PopupSuKienManager/TlcPopup/";

    // The reward popup lists the rewards still to be had for points and the ranking,
    // trades points for a reward, and refuses one whose price is above the player's points.
    [Fact]
    public void TangLongCoc_RewardsForPointsAndRanking()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2", Tab("02.BtnTangLongCoc"), "wait 1");
            // Opening turns the reward tab's toggle on, and its onChange fills the tab.
            string open = h.Run("call TangLongCocManager.OnBtnDoiThuongClick", "wait 1");
            Assert.True(EngineLoop.Find(TlcPopup + "TgDoiThuong").GetComponent<UIToggle>().value);
            Assert.Contains(TlcPopup + "LblPoint: " + GameText.EVT_TLC_CURRENT_POINT + ": [fbf223]40", open);
            Assert.Contains(TlcPopup + "ScrollDoiThuongTlc/Grid/000/LblName: Bí Phổ Thần Bí", open);
            Assert.Contains(TlcPopup + "ScrollDoiThuongTlc/Grid/001/LblPoint: " + GameText.EVT_TLC_POINTNEED + ": [ffff00]60[-]", open);
            // The reward whose turns are used up is not listed.
            Assert.DoesNotContain("ScrollDoiThuongTlc/Grid/002", open);
            Assert.True(Harness.Shown(TlcPopup + "ScrollDoiThuongTlc/Grid/000/LblOnlyOne"));

            Assert.Contains(Dialog + GameText.EVT_TLC_NOTENOUGH_POINT, h.Run("call PopupTLCManager.OnBtnDoiThuongClick " + TlcPopup + "ScrollDoiThuongTlc/Grid/001", "wait 1"));
            string traded = h.Run("call PopupTLCManager.OnBtnDoiThuongClick " + TlcPopup + "ScrollDoiThuongTlc/Grid/000", "wait 1");
            Assert.Contains(Reward + "listReward0/LblName: [ff00ff]Bí Phổ Thần Bí[-]", traded);
            Assert.Contains(TlcPopup + "LblPoint: " + GameText.EVT_TLC_CURRENT_POINT + ": [fbf223]10", traded);
            Assert.Contains(TlcPopup + "ScrollDoiThuongTlc/Grid/000/LblName: Huyền Tinh", traded);
            Assert.Contains(GameManager.playerUser.listItem, x => x.parent_id == "item_bipho");

            // A tap on the toggle turns it off: the ranking tab.
            string top = h.Run("click " + TlcPopup + "TgDoiThuong", "wait 1");
            Assert.Contains(TlcPopup + "LblPoint: " + GameText.EVT_TLC_ALLPOINT + ": [fbf223]120", top);
            Assert.Contains(TlcPopup + "ScrollTopTlc/Grid/000/LblName: KiemKhach", top);
            Assert.Contains(TlcPopup + "ScrollTopTlc/Grid/001/LblRank: " + GameText.EVT_TLC_RANK + " 2", top);
            Assert.Contains(TlcPopup + "ScrollTopTlc/Grid/000/LblTotalPoint: " + GameText.EVT_TLC_ALLPOINT2 + ": [ffff00]980", top);
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 20", h.Run("call PopupTLCManager.OnBtnViewRewardTopClick " + TlcPopup + "ScrollTopTlc/Grid/000", "wait 1"));
        }
    }

    const string Pig = Hub + "GoldenPigMenu/";

    // Săn Heo Vàng shows its description and the turns left, and a fight joins the hunt,
    // plays the battle on its own map, adds and shows its reward, and goes back to the field.
    [Fact]
    public void SanHeoVang_FightsThePigForItsReward()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run(Tab("05.BtnSanHeo"), "wait 1");
            Assert.Contains(Pig + "lblDescription: Săn Heo Vàng mỗi ngày để nhận bạc và vật phẩm quý.", open);
            Assert.Contains(Pig + "lblTurn: Lượt còn lại: [00ff00]2[-]", open);
            Assert.True(Harness.Shown(Pig + "btnFight"));

            long silver = GameManager.playerUser.player.silver;
            string fight = h.Run("click " + Pig + "btnFight") + h.WaitFor(Reward + "listReward2/LblDescription", 40);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: " + GameText.Title_GoldenPig, fight);
            Assert.Contains("Gặp [ffff00]Sói Xám[-]", fight);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblSilver: Bạc +5000", fight);
            Assert.Contains(Reward + "listReward2/LblName: [ffff00]Mảnh Hoàng Kim[-]", fight);
            Assert.Contains(Reward + "listReward2/LblDescription: Số lượng: 3", fight);
            Assert.Equal(silver + 5000, GameManager.playerUser.player.silver);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", fight);
        }
    }

    // Rules: with no turn left the fight button stays hidden; a battle that the server refuses
    // shows its message and ends the hunt with nothing given.
    [Fact]
    public void SanHeoVang_NoTurnHidesTheFight_AndARefusedBattleShowsItsMessage()
    {
        Harness.WithData(data =>
        {
            Harness.Replace(data, "sanheo/view.json", "\"turn\": 2", "\"turn\": 0");
            File.Copy(Path.Combine(data, "sanheo", "battle.fail.json"), Path.Combine(data, "sanheo", "battle.json"), true);
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
                Assert.Contains(Pig + "lblTurn: Lượt còn lại: [00ff00]0[-]", h.Run(Tab("05.BtnSanHeo"), "wait 1"));
                Assert.False(Harness.Shown(Pig + "btnFight"));

                Harness.Replace(data, "sanheo/view.json", "\"turn\": 0", "\"turn\": 1");
                string open = h.Run(Tab("01.BtnCongCao"), "wait 1", Tab("05.BtnSanHeo"), "wait 1");
                Assert.Contains(Pig + "lblTurn: Lượt còn lại: [00ff00]1[-]", open);

                long silver = GameManager.playerUser.player.silver;
                string refused = h.Run("click " + Pig + "btnFight") + h.WaitFor("Heo vàng đã bị săn hết", 30);
                Assert.Contains(Dialog + "Heo vàng đã bị săn hết, hãy quay lại sau", refused);
                Assert.DoesNotContain(Reward + "LblTitle", refused);
                Assert.Equal(silver, GameManager.playerUser.player.silver);
                Assert.Contains("LblMapName: Hắc Phong Trại", refused + h.WaitFor("LblMapName: Hắc Phong Trại", 10));
            }
        });
    }

    // Rules: with no free turn a spin costs its price in coin; a wrong guess at the dice says
    // so, takes the dice's price and offers no reward claim; another guess costs more, and with too
    // little coin it is refused before asking the server.
    [Fact]
    public void ChiecNonKyDieu_PaidSpinWrongGuessAndTooLittleCoin()
    {
        Harness.WithData(data =>
        {
            Harness.Replace(data, "lucky/view.json", "\"turn_remain\": 1", "\"turn_remain\": 0");
            Harness.Replace(data, "lucky/rotate.json", "]}", "], \"coin_change\": {\"change\": -20, \"remain\": 320}}");
            Harness.Replace(data, "lucky/dice.json", "\"success\": true", "\"success\": false");
            Harness.Replace(data, "lucky/dice.json", "\"remain\": 340", "\"remain\": 310");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
                string open = h.Run(Tab("03.BtnChiecNonKyDieu"), "wait 1");
                Assert.Contains(Wheel + "spSoLanFree: " + GameText.EVT_MCTB_FREE + ": 0 " + GameText.EVT_MCTB_TURN, open);
                Assert.Contains(Wheel + "Gold1: 20", open);

                string spin = h.Run("call ChiecNonKyDieuManager.OnBtnQuay1_Click", "wait 6");
                Assert.Contains("HudController/LblCoin: 320", spin);
                Assert.Contains(Dice + "ListLblCoinRequire0: 10", spin);
                Assert.Equal(320, GameManager.playerUser.player.coin);

                string wrong = h.Run("call PopupChiecNonKiDieu.OnBtnChoosePrevClick", "wait 15");
                Assert.Contains(Dice + "LblTitleGroupActive: " + GameText.EVT_MCTB_WRONGGUEST, wrong);
                Assert.Contains(Dice + "LblTextDetailActive: " + GameText.EVT_MCTB_WRONGANDGOODBYE, wrong);
                Assert.True(Harness.Shown(Dice + "GroupChooseFalse"));
                Assert.False(Harness.Shown(Dice + "GroupChooseTrue"));
                Assert.Equal(310, GameManager.playerUser.player.coin);

                Assert.Contains(Dice + "ListLblCoinRequire0: 20", h.Run("call PopupChiecNonKiDieu.OnBtnChooseAgainClick"));
                GameManager.playerUser.player.coin = 15;
                string poor = h.Run("call PopupChiecNonKiDieu.OnBtnChooseNextClick", "wait 15");
                Assert.Contains(Dialog + GameText.EVT_MCTB_NOTENOUGHGOLD, poor);
                Assert.False(Harness.Shown(Dice + "GroupActive"));
                Assert.Equal(15, GameManager.playerUser.player.coin);
            }
        });
    }
}

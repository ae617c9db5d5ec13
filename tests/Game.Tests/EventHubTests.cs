// The event hub (J78) and its tabs: Công cáo (J79), Tàng Long Cốc (J80), Chiếc nón kỳ diệu (J81)
// and Rương Thần Tài (J82), through the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EventHubTests
{
    const string Hub = "HomeMenuController/EventMenuObj/";
    static readonly string[] Tabs = { "01.BtnCongCao", "02.BtnTangLongCoc", "03.BtnChiecNonKyDieu", "04.BtnRuongThanTai", "05.BtnSanHeo", "06.BtnBachBaoRuong" };

    static readonly string[] Menus = { "CongCaoMenu", "TangLongCocMenu", "ChiecNonKyDieuMenu", "RuongThanTaiMenu", "GoldenPigMenu" };

    /// <summary>Enters the game with the hub's tab buttons under its grid, as the scene holds
    /// them, and no menu tutorial waiting.</summary>
    static void EnterHome(Harness h)
    {
        TutorialManager.staticScript.listMenuTutorial.Clear();
        foreach (string tab in Tabs) EngineLoop.Find(Hub + "GridBtn/" + tab);
        foreach (string menu in Menus) EngineLoop.Find(Hub + menu).SetActive(false);
        for (int i = 0; i < 12; i++) EngineLoop.Find(Hub + "ChiecNonKyDieuMenu/ListItem/" + i);
        h.EnterHome();
    }

    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Tlc = Hub + "TangLongCocMenu/";

    /// <summary>Runs a test on its own copy of the server data, which it may change.</summary>
    static void WithData(Action<string> test)
    {
        string data = Harness.CopyData();
        try { test(data); }
        finally { Directory.Delete(data, true); }
    }

    static string EndTime(long milliseconds)
    {
        DateTime end = MzConverter.TimeStampMillisecondsToDateTimeLocalTime(milliseconds);
        return string.Format(GameText.timeFormat, end.Hour, end.Minute, end.Day, end.Month);
    }

    static string Tab(string tab)
    {
        return "call SuKienManager.OnGroupButtonClick " + Hub + "GridBtn/" + tab;
    }

    // J78, J79: the hub shows the tabs that the server lists as open, each with its end time, and
    // opens on Công cáo with the server's news.
    [Fact]
    public void Hub_ListsOpenEventsAndShowsNews()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            Assert.Contains(Hub + "GridBtn/02.BtnTangLongCoc/LblTimeEnd: " + EndTime(1893463200000), open);
            Assert.Contains(Hub + "GridBtn/05.BtnSanHeo/LblTimeEnd: " + EndTime(1893722400000), open);
            Assert.Contains(Hub + "CongCaoMenu/ScrollInfo/Grid/000/LblDetail: [ffff00]Bảo trì:[-]\\nMáy chủ bảo trì lúc 10:00 sáng mai.", open);
            Assert.Contains(Hub + "CongCaoMenu/ScrollInfo/Grid/001/LblDetail: [ffff00]Sự kiện mới:[-]\\nTàng Long Cốc đã mở, hãy tham gia!", open);
            Assert.True(Harness.Shown(Hub + "GridBtn/04.BtnRuongThanTai"));
            Assert.True(EngineLoop.Find(Hub + "GridBtn/01.BtnCongCao").GetComponent<UIToggle>().value);
        }
    }

    // J78 rules: a tab the server keeps closed (maintain false) is hidden and asking for it falls
    // back to Công cáo; the time window comes from the list, 1970 for an event not listed.
    [Fact]
    public void Hub_ClosedEventFallsBackToNewsAndTimeWindows()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu " + (int)SuKienManager.EventMenu.PBOX, "wait 2");
            Assert.Equal("Hidden", EngineLoop.Find(Hub + "Hidden/06.BtnBachBaoRuong").transform.parent.name);
            Assert.DoesNotContain("06.BtnBachBaoRuong/LblTimeEnd", open);
            Assert.Contains(Hub + "CongCaoMenu/ScrollInfo/Grid/000/LblDetail", open);
            Assert.True(Harness.Shown(Hub + "CongCaoMenu"));

            SuKienManager hub = SuKienManager.StaticScript;
            Assert.Equal(MzConverter.TimeStampMillisecondsToDateTimeLocalTime(1764547200000), hub.GetTimeStartEvent(SuKienManager.EventMenu.LUCKY_ROTATION));
            Assert.Equal(MzConverter.TimeStampMillisecondsToDateTimeLocalTime(1893636000000), hub.GetTimeEndEvent(SuKienManager.EventMenu.RUONGTHANTAI));
            Assert.Equal(new DateTime(1970, 1, 1), hub.GetTimeEndEvent(SuKienManager.EventMenu.MuaChung));
        }
    }

    // J80: Tàng Long Cốc lists the exchanges with their points, trades one for its reward, and a
    // refresh loads new exchanges and starts the wait for the next free one.
    [Fact]
    public void TangLongCoc_TradeAndRefresh()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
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
        }
    }

    // J80 rules: an exchange whose material the player lacks is refused before asking the server,
    // and a trade that the server refuses gives nothing and leaves the exchange open.
    [Fact]
    public void TangLongCoc_MissingMaterialAndServerRefusal()
    {
        WithData(data =>
        {
            File.Copy(Path.Combine(data, "tlc", "trade.fail.json"), Path.Combine(data, "tlc", "trade.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2", Tab("02.BtnTangLongCoc"), "wait 1");
                Assert.Contains(Dialog + GameText.EVT_TLC_NOTENOUGH_MATERIAL, h.Run("call TangLongCocManager.OnBtnTradeClick " + Tlc + "ScrollItemTrade/Grid/001", "wait 1"));
                // The trade's failure callback is empty: nothing is given and the exchange stays open.
                Assert.DoesNotContain("PopupReward", h.Run("call TangLongCocManager.OnBtnTradeClick " + Tlc + "ScrollItemTrade/Grid/000", "wait 1"));
                Assert.False(Harness.Shown("PopupMenuController/PopupReward"));
                Assert.True(EngineLoop.Find(Tlc + "ScrollItemTrade/Grid/000/BtnTrade").GetComponent<UIButton>().isEnabled);
            }
        });
    }

    // J82 (its tab): Rương Thần Tài shows the event's end time from the hub's list and loads the
    // chests' rewards.
    [Fact]
    public void RuongThanTai_ShowsEndTime()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run(Tab("04.BtnRuongThanTai"), "wait 1");
            Assert.Contains(Hub + "RuongThanTaiMenu/LblTimeEnd: " + EndTime(1893636000000), open);
            Assert.Equal(5, RuongThanTaiManager.StaticScript._rtt.ruongthantai_silver[0].items[0].quantity);
            Assert.False(Harness.Shown(Hub + "CongCaoMenu"));
        }
    }

    // J81 (its view): Chiếc nón kỳ diệu lays out the wheel's rewards and the free turns, a free
    // turn making one spin cost nothing.
    [Fact]
    public void ChiecNonKyDieu_ShowsWheelAndFreeTurns()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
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
}

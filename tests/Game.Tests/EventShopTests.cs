// The event hub's reward and exchange tabs: Nạp xu / Tiêu xu nhận quà (J83), Nạp tích lũy (J84),
// Đổi quà Như Ý (J90), Tiêu phí liên server (J91), through the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class EventShopTests
{
    const string Hub = "HomeMenuController/EventMenuObj/";
    static readonly string[] Tabs = { "01.BtnCongCao", "07.BtnNapXuNhanQua", "08.BtnTieuXuNhanQua", "09.BtnNapTichLuy", "10.BtnTieuphiLienServer", "11.BtnDoiquaNhuY" };
    static readonly string[] Menus = { "NapXuNhanQuaMenu", "TieuXuNhanQuaMenu", "NapTichLuyMenu" };

    /// <summary>Enters the game with the hub's tab buttons under its grid, as the scene holds
    /// them, and no menu tutorial waiting.</summary>
    static void EnterHome(Harness h)
    {
        TutorialManager.staticScript.listMenuTutorial.Clear();
        foreach (string tab in Tabs) EngineLoop.Find(Hub + "GridBtn/" + tab);
        foreach (string menu in Menus) EngineLoop.Find(Hub + menu).SetActive(false);
        h.EnterHome();
    }

    const string NapXu = Hub + "NapXuNhanQuaMenu/";
    const string TieuXu = Hub + "TieuXuNhanQuaMenu/";
    const string NapTichLuy = Hub + "NapTichLuyMenu/";
    const string TieuPhi = Hub + "TieuphiLienServer/";
    const string NhuY = Hub + "DoiquaNhuY/";

    const string Reward = "PopupMenuController/PopupReward/";

    static bool Enabled(string path) { return EngineLoop.Find(path).GetComponent<UIButton>().isEnabled; }

    // J83: the top-up milestones open on their tab and the reached one is claimed; the spend
    // milestones' tab beside it claims the same way.
    [Fact]
    public void NapXuTieuXu_OpenOnTheirTabsAndClaimTheReachedMilestone()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 3", "wait 2");
            Assert.Contains(NapXu + "LblDaNap: Đã nạp: [ffff00] 150 KNB", open);
            Assert.Contains(NapXu + "ScrollTichLuy/Grid/001/LblTitle: Mốc 2: nạp [ffff00]100 KNB[-]", open);
            string claim = h.Run("call NapXuNhanQuaManager.OnBtnNhanThuongClick " + NapXu + "ScrollTichLuy/Grid/001", "wait 2");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 20", claim);
            Assert.Contains(Reward + "listReward1/LblName: [ffff00]Kinh nghiệm[-]", claim);
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/001/BtnDaNhan"));
            Assert.False(Harness.Shown(NapXu + "ScrollTichLuy/Grid/001/BtnNhan"));

            h.Run("call PopupRewardController.ClosePopup");
            string spend = h.Run("call SuKienManager.OnGroupButtonClick " + Hub + "GridBtn/08.BtnTieuXuNhanQua", "wait 2");
            Assert.Contains(TieuXu + "LblDaNap: Đã nạp: [ffff00]300 KNB", spend);
            Assert.Contains(TieuXu + "ScrollTichLuy/Grid/001/LblTitle: Tiêu [ffff00]1000 KNB[-] để nhận", spend);
            Assert.False(Harness.Shown(NapXu));
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 500", h.Run("call TieuXuNhanQuaManager.OnBtnNhanThuongClick " + TieuXu + "ScrollTichLuy/Grid/000", "wait 2"));
            Assert.True(Harness.Shown(TieuXu + "ScrollTichLuy/Grid/000/BtnDaNhan"));
        }
    }

    // J83 rules: a milestone is claimed, claimable or not reached by the top-up total, and the bar
    // fills towards the first milestone above it.
    [Fact]
    public void NapXu_MilestoneStatesAndProgressTowardsTheNextOne()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 3", "wait 2");
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/000/BtnDaNhan"));
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/001/BtnNhan"));
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/002/BtnChuaDat"));
            Assert.False(Harness.Shown(NapXu + "ScrollTichLuy/Grid/002/BtnNhan"));
            Assert.Equal(150 / 500f, EngineLoop.Find(NapXu + "SliderKnb").GetComponent<UIProgressBar>().value, 3);
        }
    }

    // J84: the daily top-up tab shows the event's day and its milestones; claiming the reached
    // one shows its reward and closes the hub.
    [Fact]
    public void NapTichLuy_ClaimsTheReachedDayAndClosesTheHub()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run("call SuKienManager.OnGroupButtonClick " + Hub + "GridBtn/09.BtnNapTichLuy", "wait 2");
            Assert.Contains(NapTichLuy + "LblDaily: 2 ngày", open);
            Assert.Contains(NapTichLuy + "ScrollTichLuy/Grid/000/lblDetails: Mốc 1 nạp tối thiểu 100 KNB, có thể nhận:", open);
            string claim = h.Run("click " + NapTichLuy + "ScrollTichLuy/Grid/000/btnStatus", "wait 2");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 800", claim);
            Assert.Equal(HomeMenuController.GameMenu.None, HomeMenuController.staticScript.lastMenu);
        }
    }

    // J84 rules: a day below the milestone cannot be claimed, even one marked received; a failed
    // view closes the tab.
    [Fact]
    public void NapTichLuy_DaysBelowTheMilestoneAreLockedAndAFailedViewClosesTheTab()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 6", "wait 2");
            Assert.True(Enabled(NapTichLuy + "ScrollTichLuy/Grid/000/btnStatus"));
            Assert.False(Enabled(NapTichLuy + "ScrollTichLuy/Grid/001/btnStatus"));
            Assert.False(Enabled(NapTichLuy + "ScrollTichLuy/Grid/002/btnStatus"));
            Assert.Equal("Chưa đạt", EngineLoop.Find(NapTichLuy + "ScrollTichLuy/Grid/002/btnStatus/Child0").GetComponent<UILabel>().text);
        }
        string data = Harness.CopyData();
        File.WriteAllText(Path.Combine(data, "naptichluy", "view.json"), "{\"error\": {\"code\": \"error.naptichluy\", \"message\": \"Sự kiện đã kết thúc.\"}}");
        using (var h = new Harness(data))
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 6", "wait 2");
            Assert.False(Harness.Shown(NapTichLuy));
            Assert.True(Harness.Shown("HomeMenuController/EventMenuObj"));
        }
    }

    // J91: the cross-server spend tab shows the points, the time window and the rank rewards; its
    // button opens the top list.
    [Fact]
    public void TieuPhiLienServer_ShowsPointsAndRewardsAndOpensTheTopList()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 16", "wait 2");
            Assert.Contains(TieuPhi + "lblCurrentPoint: Điểm tích lũy: [ffff00]7200[-]", open);
            Assert.Contains("Điểm tối thiểu để xếp hạng : [ffff00]5000", open);
            Assert.Contains(TieuPhi + "scrollRewardItems/Grid/002/lblChisoXephang: 3", open);
            Assert.Contains(TieuPhi + "scrollRewardItems/Grid/000/listItemCell0/Label: x500", open);
            string top = h.Run("call TieuphiLienServerController.OnBtnViewTop", "wait 2");
            Assert.Contains("PopupMenuController/FormSukienTopRank/ScrollPanel/Grid/000/LblName: Kiếm Khách\\n[fc02fc]Thiên Long[-]\\nTổng điểm: [D7801A]12000[-]\\n", top);
            Assert.Contains("PopupMenuController/FormSukienTopRank/ScrollPanel/Grid/002/LblRank: 4", top);
            Assert.False(Harness.Shown("PopupMenuController/FormSukienTopRank/ScrollPanel/Grid/000/LblRank"));
        }
    }

    // J90: the Như Ý exchange shows each trade's materials against what the player holds; a
    // one-turn trade is made at once, spends the silver and the material and uses up its turn.
    [Fact]
    public void DoiQuaNhuY_TradesTheMaterialsForTheGiftAndUsesTheTurn()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 15", "wait 2");
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/Require1/Label: [00ff00] 125400[-][00ff00]/1000[-]", open);
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/LblDetail: Số lần đổi: [ffff00] 0/1", open);
            string trade = h.Run("call DoiquaNhuYManager.OnBtnAcceptRewardClick " + NhuY + "ScrollDoiquaNhuY/Grid/000", "wait 2");
            Assert.Contains(Reward + "listReward0/LblName: [ffffff]Hồi Huyết Đan[-]", trade);
            Assert.Contains("HudController/LblSilver: 124,400", trade);
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/Require2/Label: [00ff00] 3[-][00ff00]/1[-]", trade);
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/LblDetail: Số lần đổi: [ff0000] 1/1", trade);
            Assert.False(Enabled(NhuY + "ScrollDoiquaNhuY/Grid/000/BtnAccept"));
        }
    }

    // J90 rule: a trade whose coin the player lacks shows the shortfall in red and cannot be made.
    [Fact]
    public void DoiQuaNhuY_TooLittleCoinLocksTheTrade()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 15", "wait 2");
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/001/Require1/Label: [00ff00] [ff0000]350[-][00ff00]/5000[-]", open);
            Assert.False(Enabled(NhuY + "ScrollDoiquaNhuY/Grid/001/BtnAccept"));
            Assert.True(Enabled(NhuY + "ScrollDoiquaNhuY/Grid/000/BtnAccept"));
        }
    }
}

// The event hub's reward and exchange tabs: Nạp xu / Tiêu xu nhận quà, Nạp tích lũy,
// Bách Bảo Rương, the multi-event exchange, Mua chung, the Trung thu exchange,
// Đổi quà Như Ý, Tiêu phí liên server, Trung thu 2018, through the
// player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the event hub end to end through a Harness: each test starts a game from canned server
/// data, enters the home screen, opens one tab by its index in TryEnableMenu, then calls controller
/// methods or types into inputs by object path. Each Run returns output whose lines read "path:
/// text", so most checks are substring matches on those lines. Button enablement, visibility,
/// sliders and sprites are read from the live objects after the run. Rule tests take a copy of the
/// data and rewrite one server answer before the Harness is built, so each variation starts from a
/// whole game with one changed field.
/// </summary>
public class EventShopTests
{
    /// <summary>
    /// Tab constants end in a slash so child names are appended directly; passing the bare constant
    /// to Shown tests the tab root itself.
    /// </summary>
    const string Hub = "HomeMenuController/EventMenuObj/";
    const string NapXu = Hub + "NapXuNhanQuaMenu/";
    const string TieuXu = Hub + "TieuXuNhanQuaMenu/";
    const string NapTichLuy = Hub + "NapTichLuyMenu/";
    const string TieuPhi = Hub + "TieuphiLienServer/";
    const string NhuY = Hub + "DoiquaNhuY/";

    /// <summary>
    /// Reward popup used by every tab; listRewardN is the Nth reward row. Tests that go on after a
    /// claim close it first with PopupRewardController.ClosePopup.
    /// </summary>
    const string Reward = "PopupMenuController/PopupReward/";

    /// <summary>
    /// Reads the button's isEnabled flag rather than its visibility, so a button can be shown yet
    /// locked; the output text does not carry this state.
    /// </summary>
    static bool Enabled(string path) { return EngineLoop.Find(path).GetComponent<UIButton>().isEnabled; }

    // The top-up milestones open on their tab and the reached one is claimed; the spend
    // milestones' tab beside it claims the same way.
    [Fact]
    public void NapXuTieuXu_OpenOnTheirTabsAndClaimTheReachedMilestone()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 3 opens the hub straight onto the top-up tab. The total of 150 KNB puts
            // milestone 2, at 100 KNB, within reach for the claim below.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 3", "wait 2");
            Assert.Contains(NapXu + "LblDaNap: Đã nạp: [ffff00] 150 KNB", open);
            Assert.Contains(NapXu + "ScrollTichLuy/Grid/001/LblTitle: Mốc 2: nạp [ffff00]100 KNB[-]", open);
            // The claim handler takes the row's path; row 001 is the second milestone, the one row
            // the next test shows as claimable.
            string claim = h.Run("call NapXuNhanQuaManager.OnBtnNhanThuongClick " + NapXu + "ScrollTichLuy/Grid/001", "wait 2");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 20", claim);
            Assert.Contains(Reward + "listReward1/LblName: [ffff00]Kinh nghiệm[-]", claim);
            // After the claim the row swaps its claim button for the claimed marker, so both the
            // new state and the old one are checked.
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/001/BtnDaNhan"));
            Assert.False(Harness.Shown(NapXu + "ScrollTichLuy/Grid/001/BtnNhan"));

            // The reward popup is closed before the group button is clicked, so the tab switch
            // happens on the hub.
            h.Run("call PopupRewardController.ClosePopup");
            // Switching through the hub's group button replaces the top-up tab, which is checked
            // hidden below; the spend tab prints its own total of 300 KNB in a label of the same
            // name.
            string spend = h.Run("call SuKienManager.OnGroupButtonClick " + Hub + "GridBtn/08.BtnTieuXuNhanQua", "wait 2");
            Assert.Contains(TieuXu + "LblDaNap: Đã nạp: [ffff00]300 KNB", spend);
            Assert.Contains(TieuXu + "ScrollTichLuy/Grid/001/LblTitle: Tiêu [ffff00]1000 KNB[-] để nhận", spend);
            Assert.False(Harness.Shown(NapXu));
            // Row 000 of the spend tab is claimed by row path; its first reward counts 500, and
            // the row flips to claimed like the top-up rows.
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 500", h.Run("call TieuXuNhanQuaManager.OnBtnNhanThuongClick " + TieuXu + "ScrollTichLuy/Grid/000", "wait 2"));
            Assert.True(Harness.Shown(TieuXu + "ScrollTichLuy/Grid/000/BtnDaNhan"));
        }
    }

    // Rules: a milestone is claimed, claimable or not reached by the top-up total, and the bar
    // fills towards the first milestone above it.
    [Fact]
    public void NapXu_MilestoneStatesAndProgressTowardsTheNextOne()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 3", "wait 2");
            // Against the 150 KNB total, rows 000 to 002 cover the three states: already claimed,
            // claimable at 100 KNB, and not reached, which shows only its not-reached button.
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/000/BtnDaNhan"));
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/001/BtnNhan"));
            Assert.True(Harness.Shown(NapXu + "ScrollTichLuy/Grid/002/BtnChuaDat"));
            Assert.False(Harness.Shown(NapXu + "ScrollTichLuy/Grid/002/BtnNhan"));
            // The bar is the total over the first milestone above it: 150 of 500 gives 0.3,
            // compared to three decimal places.
            Assert.Equal(150 / 500f, EngineLoop.Find(NapXu + "SliderKnb").GetComponent<UIProgressBar>().value, 3);
        }
    }

    // The daily top-up tab shows the event's day and its milestones; claiming the reached
    // one shows its reward and closes the hub.
    [Fact]
    public void NapTichLuy_ClaimsTheReachedDayAndClosesTheHub()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 0 opens the hub on another tab, so the daily top-up tab is reached through
            // group button 09 rather than by index.
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 0", "wait 2");
            string open = h.Run("call SuKienManager.OnGroupButtonClick " + Hub + "GridBtn/09.BtnNapTichLuy", "wait 2");
            Assert.Contains(NapTichLuy + "LblDaily: 2 ngày", open);
            Assert.Contains(NapTichLuy + "ScrollTichLuy/Grid/000/lblDetails: Mốc 1 nạp tối thiểu 100 KNB, có thể nhận:", open);
            // The row's status button is clicked rather than its handler called, so the click is
            // routed onto btnStatus.
            string claim = h.Run("click " + NapTichLuy + "ScrollTichLuy/Grid/000/btnStatus", "wait 2");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 800", claim);
            // The claim closes the hub; the test sees this as lastMenu falling back to None.
            Assert.Equal(HomeMenuController.GameMenu.None, HomeMenuController.staticScript.lastMenu);
        }
    }

    // Rules: a day below the milestone cannot be claimed, even one marked received; a failed
    // view closes the tab.
    [Fact]
    public void NapTichLuy_DaysBelowTheMilestoneAreLockedAndAFailedViewClosesTheTab()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 6 opens the daily top-up tab directly.
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 6", "wait 2");
            // Only row 000 is enabled; rows below the milestone stay locked whatever their mark.
            // The not-reached text sits on the button's first child label.
            Assert.True(Enabled(NapTichLuy + "ScrollTichLuy/Grid/000/btnStatus"));
            Assert.False(Enabled(NapTichLuy + "ScrollTichLuy/Grid/001/btnStatus"));
            Assert.False(Enabled(NapTichLuy + "ScrollTichLuy/Grid/002/btnStatus"));
            Assert.Equal("Chưa đạt", EngineLoop.Find(NapTichLuy + "ScrollTichLuy/Grid/002/btnStatus/Child0").GetComponent<UILabel>().text);
        }
        // A fresh copy of the data is taken after the first Harness is disposed. Its view answer
        // is overwritten with an error object that carries a code and a message.
        string data = Harness.CopyData();
        File.WriteAllText(Path.Combine(data, "naptichluy", "view.json"), "{\"error\": {\"code\": \"error.naptichluy\", \"message\": \"Sự kiện đã kết thúc.\"}}");
        using (var h = new Harness(data))
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 6", "wait 2");
            // On the error the tab closes, but the hub itself stays open.
            Assert.False(Harness.Shown(NapTichLuy));
            Assert.True(Harness.Shown("HomeMenuController/EventMenuObj"));
        }
    }

    // The cross-server spend tab shows the points, the time window and the rank rewards; its
    // button opens the top list.
    [Fact]
    public void TieuPhiLienServer_ShowsPointsAndRewardsAndOpensTheTopList()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 16 opens the cross-server spend tab; its output carries the points, the
            // ranking minimum and the reward grid.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 16", "wait 2");
            Assert.Contains(TieuPhi + "lblCurrentPoint: Điểm tích lũy: [ffff00]7200[-]", open);
            // Matched without a path. The 7200 points held are above this 5000 minimum.
            Assert.Contains("Điểm tối thiểu để xếp hạng : [ffff00]5000", open);
            // Each reward row shows its rank index, so row 002 holds rank 3. listItemCell0 of row
            // 000 shows its first item's count as x500.
            Assert.Contains(TieuPhi + "scrollRewardItems/Grid/002/lblChisoXephang: 3", open);
            Assert.Contains(TieuPhi + "scrollRewardItems/Grid/000/listItemCell0/Label: x500", open);
            // The top list opens in a popup under PopupMenuController. Each name line carries the
            // server and the total, joined by the escaped \n the output prints.
            string top = h.Run("call TieuphiLienServerController.OnBtnViewTop", "wait 2");
            Assert.Contains("PopupMenuController/FormSukienTopRank/ScrollPanel/Grid/000/LblName: Kiếm Khách\\n[fc02fc]Thiên Long[-]\\nTổng điểm: [D7801A]12000[-]\\n", top);
            Assert.Contains("PopupMenuController/FormSukienTopRank/ScrollPanel/Grid/002/LblRank: 4", top);
            // Row 000's rank label is hidden while row 002's reads 4, so this label is not shown
            // on every row.
            Assert.False(Harness.Shown("PopupMenuController/FormSukienTopRank/ScrollPanel/Grid/000/LblRank"));
        }
    }

    // The Như Ý exchange shows each trade's materials against what the player holds; a
    // one-turn trade is made at once, spends the silver and the material and uses up its turn.
    [Fact]
    public void DoiQuaNhuY_TradesTheMaterialsForTheGiftAndUsesTheTurn()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 15 opens the Như Ý exchange. Each Require label shows held over needed,
            // wrapped in green when enough is held.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 15", "wait 2");
            // Row 000 needs 1000 silver, and 125400 is held.
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/Require1/Label: [00ff00] 125400[-][00ff00]/1000[-]", open);
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/LblDetail: Số lần đổi: [ffff00] 0/1", open);
            // The single trade takes the 1000 silver, leaving 124,400 in the HUD's format. The
            // second material falls to 3, so 4 were held, and the turn count turns red at 1/1.
            string trade = h.Run("call DoiquaNhuYManager.OnBtnAcceptRewardClick " + NhuY + "ScrollDoiquaNhuY/Grid/000", "wait 2");
            Assert.Contains(Reward + "listReward0/LblName: [ffffff]Hồi Huyết Đan[-]", trade);
            Assert.Contains("HudController/LblSilver: 124,400", trade);
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/Require2/Label: [00ff00] 3[-][00ff00]/1[-]", trade);
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/000/LblDetail: Số lần đổi: [ff0000] 1/1", trade);
            // With its only turn used, the accept button locks even though the materials remain.
            Assert.False(Enabled(NhuY + "ScrollDoiquaNhuY/Grid/000/BtnAccept"));
        }
    }

    // Rule: a trade whose coin the player lacks shows the shortfall in red and cannot be made.
    [Fact]
    public void DoiQuaNhuY_TooLittleCoinLocksTheTrade()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 15", "wait 2");
            // Row 001 needs 5000 coin and 350 is held. The held figure is wrapped in red inside
            // the green prefix, and the row locks while row 000 stays open.
            Assert.Contains(NhuY + "ScrollDoiquaNhuY/Grid/001/Require1/Label: [00ff00] [ff0000]350[-][00ff00]/5000[-]", open);
            Assert.False(Enabled(NhuY + "ScrollDoiquaNhuY/Grid/001/BtnAccept"));
            Assert.True(Enabled(NhuY + "ScrollDoiquaNhuY/Grid/000/BtnAccept"));
        }
    }

    /// <summary>
    /// Output paths of the cloned message line in the system dialog, used for refusals, and of the
    /// confirm box's message, used where a choice is offered.
    /// </summary>
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";

    const string BachBao = Hub + "BachBaoRuongMenu/";

    // A bet of two keys spins to the server's box, the star ladder shows what each star
    // pays, and the item is collected.
    [Fact]
    public void BachBaoRuong_BetsKeysSpinsAndCollectsTheItem()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 7 opens the key bet tab. Two keys are held, and the bet button under path 2 is
            // labelled 5.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 7", "wait 2");
            Assert.Contains(BachBao + "LblMyKey: Chìa khóa hiện có: [ffff00]2[-]", open);
            Assert.Contains(BachBao + "2/Label: 5", open);
            // The bet button's path picks the bet: path 1 bets both keys held. Start then spins,
            // and the long wait lets the spin finish before the output is read.
            string spin = h.Run("call BachBaoRuongManager.OnBtnUseKeyClick " + BachBao + "1", "call BachBaoRuongManager.OnBtnStartClick", "wait 30");
            Assert.Contains(BachBao + "LblKeyUse: Đã đặt [ffff00]2[-] chìa khóa", spin);
            Assert.Contains(BachBao + "LblMyKey: Chìa khóa hiện có: [ffff00]0[-]", spin);
            // The claimable reward and the key line share one label, joined by an escaped \n.
            Assert.Contains(BachBao + "LblRewardCanAccept: Phần thưởng có thể nhận: [ffff00]6 Hồng Tinh Thạch[-]\\nChìa khóa hiện có: [ffff00]Tương Phùng Lệnh 2[-]", spin);
            Assert.Contains(BachBao + "Star6/LblDetail: 24", spin);
            // The highlight on the second random-reward slot marks where the spin stopped.
            Assert.True(Harness.Shown(BachBao + "ListItemRandomReward1/HighLight"));
            // Collecting pays the 6 stones and resets the bet label to its prompt, so the next
            // round starts with no bet.
            string take = h.Run("call BachBaoRuongManager.OnBtnAcceptRewardClick", "wait 2");
            Assert.Contains(Reward + "listReward0/LblName: [ff0000]Hồng Tinh Thạch[-]", take);
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 6", take);
            Assert.Contains(BachBao + "LblKeyUse: Chọn số chìa khóa", take);
        }
    }

    // Rules: no spin without a bet or with too few keys; a missed spin ends the round.
    [Fact]
    public void BachBaoRuong_RefusesWithoutABetOrKeysAndAMissEndsTheRound()
    {
        string data = Harness.CopyData();
        // Replace edits the copied rotate answer in place, so every spin in this test misses.
        Harness.Replace(data, "bachbao/rotate.json", "\"rotate_success\": true", "\"rotate_success\": false");
        using (var h = new Harness(data))
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 7", "wait 2");
            // Starting with no bet selected is refused with a prompt to pick a key count.
            Assert.Contains(Dialog + "Hãy chọn số chìa khóa muốn dùng", h.Run("call BachBaoRuongManager.OnBtnStartClick", "wait 1"));
            // Path 2 bets 5 keys, more than the 2 held, so the spin is refused.
            Assert.Contains(Dialog + "Không đủ chìa khóa", h.Run("call BachBaoRuongManager.OnBtnUseKeyClick " + BachBao + "2", "call BachBaoRuongManager.OnBtnStartClick", "wait 1"));
            // Path 0 bets a single key. The miss still costs that key, leaving 1, and hides the
            // active group, ending the round.
            string miss = h.Run("call BachBaoRuongManager.OnBtnUseKeyClick " + BachBao + "0", "call BachBaoRuongManager.OnBtnStartClick", "wait 30");
            Assert.Contains(Confirm + "Tiếc quá, bạn đã trượt. Hãy thử lại!", miss);
            Assert.Contains(BachBao + "LblMyKey: Chìa khóa hiện có: [ffff00]1[-]", miss);
            Assert.False(Harness.Shown(BachBao + "GroupActive"));
        }
    }

    const string Multi = Hub + "MultiEventMenu/";
    const string Rank = "PopupSuKienManager/MultiEventPopup/";

    // The multi-event exchange trades the materials for its item and points; the ranking
    // lists the top players and each rank's reward.
    [Fact]
    public void MultiEvent_TradesForPointsAndShowsTheRanking()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 8 opens the multi-event exchange. Row 000 holds 5 of the 3 needed, and each
            // trade gives 10 points.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 8", "wait 2");
            Assert.Contains(Multi + "ScrollMultiEvent/Grid/000/Require1/Label: [00ff00] 5[-][00ff00]/3[-]", open);
            Assert.Contains(Multi + "ScrollMultiEvent/Grid/000/LblDetail: * Mỗi lần đổi nhận [ffff00] 10 điểm", open);
            // One trade uses 3 of the 5, leaving 2 shown in red, and brings the points to 10. The
            // row then locks.
            string trade = h.Run("call MultiEventManager.OnBtnAcceptRewardClick " + Multi + "ScrollMultiEvent/Grid/000", "wait 2");
            Assert.Contains(Multi + "LblCurrentPoint: Điểm tích lũy: [ffff00]10[-]", trade);
            Assert.Contains(Reward + "listReward0/LblName: [ff0000]Hồng Tinh Thạch[-]", trade);
            Assert.Contains(Multi + "ScrollMultiEvent/Grid/000/Require1/Label: [00ff00] [ff0000]2[-][00ff00]/3[-]", trade);
            Assert.False(Enabled(Multi + "ScrollMultiEvent/Grid/000/BtnAccept"));
            h.Run("call PopupRewardController.ClosePopup");
            // The ranking popup repeats the player's 10 points. Slot 0 is the top player at 900,
            // and slot 2 has no name and 0 points.
            string rank = h.Run("call MultiEventManager.OnBtnViewRankClick", "wait 2");
            Assert.Contains(Rank + "CurrentPoint: Điểm tích lũy: [ffff00]10[-]", rank);
            Assert.Contains(Rank + "0/LblDetail: Kiếm Khách \\n Tổng điểm: [ffff00]900[-]", rank);
            Assert.Contains(Rank + "2/LblDetail: \\n Tổng điểm: [ffff00]0[-]", rank);
            // Each slot's button opens that rank's reward in the reward popup: 10 for slot 0 and 2
            // for slot 2.
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 10", h.Run("call PopupMultiEventManager.OnBtnViewRankClick " + Rank + "0", "wait 1"));
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 2", h.Run("call PopupMultiEventManager.OnBtnViewRankClick " + Rank + "2", "wait 1"));
        }
    }

    // Rules: a trade whose materials are short is locked; a refused trade shows the server's
    // message and adds no points.
    [Fact]
    public void MultiEvent_ShortMaterialsLockTheTradeAndARefusalShowsItsMessage()
    {
        string data = Harness.CopyData();
        // The trade answer becomes an error, so the trade below is refused by the server rather
        // than by the row's own checks.
        File.WriteAllText(Path.Combine(data, "exchange", "trade.json"), "{\"error\": {\"code\": \"error.exchange\", \"message\": \"Sự kiện đổi quà đã kết thúc.\"}}");
        using (var h = new Harness(data))
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 8", "wait 2");
            // Row 001 holds 3 of 5 and is locked. It has no second material, so Require2 is
            // hidden.
            Assert.Contains(Multi + "ScrollMultiEvent/Grid/001/Require1/Label: [00ff00] [ff0000]3[-][00ff00]/5[-]", open);
            Assert.False(Enabled(Multi + "ScrollMultiEvent/Grid/001/BtnAccept"));
            Assert.False(Harness.Shown(Multi + "ScrollMultiEvent/Grid/001/Require2"));
            // Row 000 passes the local checks and is sent. The server's message goes to the
            // dialog, and no points line is printed because the points are not redrawn.
            string refused = h.Run("call MultiEventManager.OnBtnAcceptRewardClick " + Multi + "ScrollMultiEvent/Grid/000", "wait 2");
            Assert.Contains(Dialog + "Sự kiện đổi quà đã kết thúc.", refused);
            Assert.DoesNotContain("LblCurrentPoint", refused);
        }
    }

    /// <summary>
    /// Quantity popup shared by the multi-event and festival exchanges. It opens when the materials
    /// cover more than one trade.
    /// </summary>
    const string Picker = "PopupMenuController/PopupTradeItem/";

    // Rule: with materials for several trades the row's button opens the quantity picker,
    // which holds the choice within what the materials allow (4 here); the trade sends the count
    // and adds its points and uses its materials that many times.
    [Fact]
    public void MultiEvent_SeveralTradesAtOncePickedUpToWhatTheMaterialsAllow()
    {
        // The row's needs drop to 1 and 1, so the 5 and 4 held cover several trades. AtHome gives
        // a Harness with no separate EnterHome call.
        using (var h = Harness.AtHome(Harness.DataWith("exchange/view.json", "\"quantity\": [3, 1]", "\"quantity\": [1, 1]")))
        {
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 8", "wait 2");
            // With more than one trade possible, the accept button opens the picker instead of
            // trading.
            h.Run("call MultiEventManager.OnBtnAcceptRewardClick " + Multi + "ScrollMultiEvent/Grid/000", "wait 1");
            Assert.True(Harness.Shown(Picker));
            // Typing 9 is clamped to 4, the fewest trades any material allows: 5 of the first and
            // 4 of the second at 1 each. The add button locks at that cap.
            h.Run("type " + Picker + "InputQuantity 9", "wait 1");
            Assert.Equal("4", EngineLoop.Find(Picker + "InputQuantity").GetComponent<UIInput>().value);
            Assert.False(Enabled(Picker + "BtnAdd"));
            string shown;
            // ServerLog returns the requests sent during the steps and hands the printed output
            // back through shown. One minus takes the picker to 3, and using it sends that count.
            string sent = h.ServerLog(out shown, "call PopupTradeItemReward.MinusQuantity", "call PopupTradeItemReward.OnClickBtnUsing", "wait 2");
            Assert.Contains("POST /exchange/trade {\"index\":0,\"quantity\":3}", sent);
            Assert.False(Harness.Shown(Picker));
            // Three trades at 10 points give 30, and each material drops by 3: from 5 to 2 and
            // from 4 to 1.
            Assert.Contains(Multi + "LblCurrentPoint: Điểm tích lũy: [ffff00]30[-]", shown);
            Assert.Contains(Multi + "ScrollMultiEvent/Grid/000/Require1/Label: [00ff00] 2[-][00ff00]/1[-]", shown);
            Assert.Contains(Multi + "ScrollMultiEvent/Grid/000/Require2/Label: [00ff00] 1[-][00ff00]/1[-]", shown);
        }
    }

    const string MuaChung = Hub + "MuaChungMenu/";
    const string Bought = "PopupSuKienManager/MuaChungPopup/";

    // A group-buy item sells at the discount its buyers reached; the bought list shows what
    // each purchase will get back.
    [Fact]
    public void MuaChung_BuysAtTheReachedDiscountAndListsWhatWasBought()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 9 opens the group buy. Row 000 sells at 80 against a 100 list price; the -30%
            // Sale tag on ListPrefap2 differs from the 20% actually paid, as the bought list
            // shows.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 9", "wait 2");
            Assert.Contains(MuaChung + "ScrollMuaChung/Grid/000/LblPriceNow: 80 KNB", open);
            Assert.Contains(MuaChung + "ScrollMuaChung/Grid/000/LblPriceOld: [s]100 KNB", open);
            Assert.Contains(MuaChung + "ScrollMuaChung/Grid/000/ListPrefap2/Sale: -30%", open);
            // Row 002's buy button is locked from the start.
            Assert.False(Enabled(MuaChung + "ScrollMuaChung/Grid/002/BtnBuy"));
            // Buying row 000 takes 80 of the 350 coin, leaving 270, and locks the row so it is
            // bought only once.
            string buy = h.Run("call MuaChungManager.OnBtnBuyItemClick " + MuaChung + "ScrollMuaChung/Grid/000", "wait 2");
            Assert.Contains(Reward + "listReward0/LblName: [9cffff]Bạch Kim Thạch[-]", buy);
            Assert.Contains("HudController/LblCoin: 270", buy);
            Assert.False(Enabled(MuaChung + "ScrollMuaChung/Grid/000/BtnBuy"));
            h.Run("call PopupRewardController.ClosePopup");
            // The bought list shows each purchase's paid price against the original, and
            // LblDetail3 shows the coin due back; row 001 is due 50. The accept button stays
            // hidden while the event runs.
            string list = h.Run("call MuaChungManager.OnBtnTradeClick", "wait 1");
            Assert.Contains(Bought + "ScrollListItemBuy/Grid/000/LblDetail1: Giá gốc: [ffff00]100 KNB[-], đã trả: [ffff00]80 KNB[-] (giảm 20%)", list);
            Assert.Contains(Bought + "ScrollListItemBuy/Grid/001/LblDetail3: KNB được hoàn lại: [ffff00]50[-]", list);
            Assert.False(Harness.Shown(Bought + "BtnAccept"));
        }
    }

    // Rules: an item dearer than the player's coin asks to top up; once the event is over the
    // difference is refunded once.
    [Fact]
    public void MuaChung_TooLittleCoinAsksToTopUpAndTheRefundIsClaimedOnce()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 9", "wait 2");
            // Row 001 costs 2000 KNB, more than the coin held, so a confirm box offers to top up
            // instead of buying.
            Assert.Contains(Confirm + "Không đủ KNB, cần [ffff00]2000 KNB[-]. Bạn có muốn nạp thêm?", h.Run("call MuaChungManager.OnBtnBuyItemClick " + MuaChung + "ScrollMuaChung/Grid/001", "wait 1"));
        }
        // DataWith swaps only the Mua chung entry's time_end in the event list, so the event
        // counts as over.
        string data = Harness.DataWith("event/list.json", "\"Mua chung\", \"create_time\": 1764547200000, \"time_end\": 1893463200000", "\"Mua chung\", \"create_time\": 1764547200000, \"time_end\": 1764633600000");
        using (var h = new Harness(data))
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 9", "wait 2");
            // Once the event is over, buying locks even on row 000.
            Assert.False(Enabled(MuaChung + "ScrollMuaChung/Grid/000/BtnBuy"));
            string list = h.Run("call MuaChungManager.OnBtnTradeClick", "wait 1");
            Assert.Contains(Bought + "LblTotalKnb: Tổng KNB được hoàn lại: [ffff00]50[-]", list);
            Assert.True(Enabled(Bought + "BtnAccept"));
            // Accepting adds the 50 refund to the 350 coin, giving 400. The button then reads
            // received and locks, so the refund is paid once.
            string repay = h.Run("call PopupMuaChungManager.OnBtnAcceptRewardClick", "wait 2");
            Assert.Contains("HudController/LblCoin: 400", repay);
            Assert.Contains(Bought + "BtnAccept/Child0: Đã nhận", repay);
            Assert.False(Enabled(Bought + "BtnAccept"));
        }
    }

    const string TrungThu = Hub + "TrungThuMenu/";

    // The festival exchange trades within the day's turns for event points; the bonus popup
    // pays a reached point milestone.
    [Fact]
    public void TrungThu_ExchangesWithinTheDayTurnsAndClaimsAMilestone()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // Index 12 opens the festival exchange. The label shows 120 points and 1 of 5 daily
            // turns left, in green while any remain.
            string open = h.Run("call HomeMenuController.TryEnableMenu EventMenu 12", "wait 2");
            Assert.Contains(TrungThu + "LblCurrentPoint: Điểm sự kiện: [ffff00]120[-]\\nLượt đổi trong ngày: [00ff00]1/5[-]", open);
            // One trade adds 1 point and uses the last turn, turning the count red at 0/5. The
            // material drops from 7 to 4 against the 3 needed.
            string trade = h.Run("call EventTrungThuController.OnBtnAcceptRewardClick " + TrungThu + "ScrollMultiEvent/Grid/000", "wait 2");
            Assert.Contains(TrungThu + "LblCurrentPoint: Điểm sự kiện: [ffff00]121[-]\\nLượt đổi trong ngày: [ff0000]0/5[-]", trade);
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 2", trade);
            Assert.Contains(TrungThu + "ScrollMultiEvent/Grid/000/Require1/Label: [00ff00] 4[-][00ff00]/3[-]", trade);
            h.Run("call PopupRewardController.ClosePopup");
            // With no turns left, the trade is refused with the no-turns message even though 4 of
            // the 3 needed remain.
            Assert.Contains(Dialog + "Đã hết lượt đổi trong ngày", h.Run("call EventTrungThuController.OnBtnAcceptRewardClick " + TrungThu + "ScrollMultiEvent/Grid/000", "wait 1"));
            // The bonus popup lists point milestones. Row 001 asks 500, more than the 121 held, so
            // its claim is refused.
            string bonus = h.Run("call EventTrungThuController.OnClickBtnBonus", "wait 1");
            Assert.Contains(TrungThu + "ScrollRewardTrungThu/Grid/001/LblDescription: Điểm tích lũy yêu cầu: [ffff00]500[-]", bonus);
            Assert.Contains(Dialog + "Không đủ điểm để đổi", h.Run("call EventTrungThuController.OnClickClaimRewardTrungThu " + TrungThu + "ScrollRewardTrungThu/Grid/001", "wait 1"));
            // Row 000 is within the 121 points and pays 5. Reopening the popup shows its claim
            // button locked and labelled received.
            string claim = h.Run("call EventTrungThuController.OnClickClaimRewardTrungThu " + TrungThu + "ScrollRewardTrungThu/Grid/000", "wait 2");
            Assert.Contains(Reward + "listReward0/LblDescription: Số lượng: 5", claim);
            h.Run("call PopupRewardController.ClosePopup", "call EventTrungThuController.OnClickBtnBonus", "wait 1");
            Assert.False(Enabled(TrungThu + "ScrollRewardTrungThu/Grid/000/BtnClaim"));
            Assert.Equal("Đã nhận", EngineLoop.Find(TrungThu + "ScrollRewardTrungThu/Grid/000/BtnClaim/Child0").GetComponent<UILabel>().text);
        }
    }

    // Rule: the event's thumb picks the season's banner: Trung thu by default, Noel when the
    // event list says so.
    [Fact]
    public void TrungThu_TheEventThumbPicksTheSeasonBanner()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 12", "wait 2");
            // With the default event list, the thumb gives the festival banner sprite.
            Assert.Equal("hud_trungthu", EngineLoop.Find(TrungThu + "Banner").GetComponent<UISprite>().spriteName);
        }
        // Only the thumb field changes: the banner switches sprite while the exchange rows still
        // load.
        using (var h = new Harness(Harness.DataWith("event/list.json", "\"thumb\": \"MID_AUTUMN\"", "\"thumb\": \"NOEL\"")))
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 12", "wait 2");
            Assert.Equal("hud_giangsinhanlanh", EngineLoop.Find(TrungThu + "Banner").GetComponent<UISprite>().spriteName);
            Assert.True(Harness.Shown(TrungThu + "ScrollMultiEvent/Grid/000"));
        }
    }

    // Rule: the quantity picker of the festival exchange is held to the day's turns left (5)
    // though the materials allow 7; trading several uses that many turns at once.
    [Fact]
    public void TrungThu_SeveralTradesAtOnceAreHeldToTheTurnsLeft()
    {
        // Two edits on the same copy: the day's turns go from 1 to 5 and the row's need from 3 to
        // 1. The 7 held then allow 7 trades but only 5 turns.
        string data = Harness.DataWith("trungthu/view.json", "\"turn_exchange\": 1,", "\"turn_exchange\": 5,");
        Harness.Replace(data, "trungthu/view.json", "\"quantity\": [3]", "\"quantity\": [1]");
        using (var h = Harness.AtHome(data))
        {
            h.Run("call HomeMenuController.TryEnableMenu EventMenu 12", "wait 2");
            h.Run("call EventTrungThuController.OnBtnAcceptRewardClick " + TrungThu + "ScrollMultiEvent/Grid/000", "wait 1");
            Assert.True(Harness.Shown(Picker));
            // Typing 7 is clamped to the 5 turns, the lower of the two limits, and the add button
            // locks.
            h.Run("type " + Picker + "InputQuantity 7", "wait 1");
            Assert.Equal("5", EngineLoop.Find(Picker + "InputQuantity").GetComponent<UIInput>().value);
            Assert.False(Enabled(Picker + "BtnAdd"));
            string shown;
            // One minus leaves 4, the count sent. Points go from 120 to 124, turns from 5 to 1
            // (green while any remain), and the material from 7 to 3.
            string sent = h.ServerLog(out shown, "call PopupTradeItemReward.MinusQuantity", "call PopupTradeItemReward.OnClickBtnUsing", "wait 2");
            Assert.Contains("POST /trungthu/exchange {\"index\":0,\"quantity\":4}", sent);
            Assert.Contains(TrungThu + "LblCurrentPoint: Điểm sự kiện: [ffff00]124[-]\\nLượt đổi trong ngày: [00ff00]1/5[-]", shown);
            Assert.Contains(TrungThu + "ScrollMultiEvent/Grid/000/Require1/Label: [00ff00] 3[-][00ff00]/1[-]", shown);
        }
    }

    const string T18 = Hub + "Trungthu2018/";

    /// <summary>Opens the hub straight onto the Trung thu 2018 tab; what the tab printed. (The
    /// tab's Start hides it in the call's frame; the event list's answer then opens it.)</summary>
    static string OpenTrungthu2018(Harness h)
    {
        // Index 17 selects this tab; the returned text is where the tests read both steps' labels
        // from.
        return h.Run("call HomeMenuController.TryEnableMenu EventMenu 17", "wait 2");
    }

    /// <summary>
    /// The tab has two panels: the current pack's craft step and the next tier's upgrade step, each
    /// with its own materials and button.
    /// </summary>
    const string Step = T18 + "objectBuocHientai/";
    const string NextStep = T18 + "objectBuocKetiep/";

    // The first gift pack is crafted from its materials, waits out its time and is claimed;
    // crafting again, the pack is upgraded to the next tier, which starts its own wait.
    [Fact]
    public void Trungthu2018_CraftsWaitsClaimsAndUpgradesThePack()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = OpenTrungthu2018(h);
            // At first the current step is the tier 1 pack, holding 12 of the 3 needed of its
            // second material, and its button offers to craft.
            Assert.Contains(Step + "lblBanh: Thu thập nguyên liệu chế tạo [ffffff] Gói quà cấp 1 [-]", open);
            Assert.Contains(Step + "listMaterialItem1/Label: [00ff00] 12[-][00ff00]/3[-]", open);
            Assert.Contains(NextStep + "lblBanh: Thêm nguyên liệu để nâng cấp [00ff00] Gói quà cấp 2 [-]", open);
            Assert.Contains(Step + "btnThuchien/Label: Đổi quà", open);
            // Crafting uses 3 of that material, from 12 to 9, and starts the wait. The step shows
            // the 20 KNB an early finish costs, and its button now reads finish.
            string craft = h.Run("call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 1");
            Assert.Contains(Step + "lblKNB: [ffff00](20 KNB)[-]", craft);
            Assert.Contains(Step + "listMaterialItem1/Label: [00ff00] 9[-][00ff00]/3[-]", craft);
            Assert.Contains(Step + "btnThuchien/Label: Hoàn tất", craft);
            // Once the wait is over the same button turns to claim; one handler crafts, finishes
            // or claims depending on the step's state.
            Assert.Contains(Step + "btnThuchien/Label: Nhận thưởng", h.Run("wait 6"));
            // Claiming pays the Hoa Đăng reward and returns the step to crafting.
            string claim = h.Run("call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 2");
            Assert.Contains(Reward + "listReward0/LblName: [00ff00]Hoa Đăng[-]", claim);
            Assert.Contains(Step + "btnThuchien/Label: Đổi quà", claim);

            // Crafting a second pack enables the upgrade button on the next step.
            h.Run("call PopupRewardController.ClosePopup", "call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 1");
            Assert.True(Enabled(NextStep + "btnNangcap"));
            // The upgrade moves the current step to tier 2 with a 40 KNB early finish and the next
            // step to tier 3, each tier in its own color.
            string up = h.Run("call Trungthu2018NextStep.BtnNangcapOnClick", "wait 2");
            Assert.Contains(Step + "lblBanh: Thu thập nguyên liệu chế tạo [00ff00] Gói quà cấp 2 [-]", up);
            Assert.Contains(Step + "lblKNB: [ffff00](40 KNB)[-]", up);
            Assert.Contains(NextStep + "lblBanh: Thêm nguyên liệu để nâng cấp [ff8c00] Gói quà cấp 3 [-]", up);
        }
    }

    // Rules: finishing at once pays the pack's KNB; a failed upgrade says so and still uses
    // the next tier's materials; too few materials lock the craft.
    [Fact]
    public void Trungthu2018_QuickFinishCostsKnbAndAFailedUpgradeUsesTheMaterials()
    {
        // The upgrade answer is set to fail for this whole Harness.
        using (var h = new Harness(Harness.DataWith("trungthu2018/upgrade.json", "\"success\": true", "\"success\": false")))
        {
            h.EnterHome();
            OpenTrungthu2018(h);
            // The second press, during the wait, finishes at once, so the step turns to claim
            // without waiting. The claim then shows coin at 330 after the 20 KNB.
            Assert.Contains(Step + "btnThuchien/Label: Nhận thưởng", h.Run("call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 1", "call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 1"));
            string quick = h.Run("call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 2");
            Assert.Contains(Reward + "listReward0/LblName: [00ff00]Hoa Đăng[-]", quick);
            Assert.Contains("HudController/LblCoin: 330", quick);

            h.Run("call PopupRewardController.ClosePopup", "call Trungthu2018CurrentStep.BtnThuchienOnClick", "wait 1");
            // A failed upgrade shows its message, yet the next step's materials are redrawn after
            // being used.
            string failed = h.Run("call Trungthu2018NextStep.BtnNangcapOnClick", "wait 2");
            Assert.Contains(Dialog + "Nâng cấp thất bại", failed);
            Assert.Contains(NextStep + "listMaterialItem0/Label: [00ff00] 10[-][00ff00]/5[-]", failed);
            Assert.Contains(NextStep + "listMaterialItem1/Label: [00ff00] 2[-][00ff00]/2[-]", failed);
        }
        // The second material's need goes from 3 to 30, above the 12 held.
        string data = Harness.DataWith("trungthu2018/view.json", "\"quantity\": [2, 3]", "\"quantity\": [2, 30]");
        using (var h = new Harness(data))
        {
            h.EnterHome();
            string open = OpenTrungthu2018(h);
            // The held 12 turns red, and the button locks with a not-enough-materials label.
            Assert.Contains(Step + "listMaterialItem1/Label: [00ff00] [ff0000]12[-][00ff00]/30[-]", open);
            Assert.Contains(Step + "btnThuchien/Label: Không đủ NL", open);
            Assert.False(Enabled(Step + "btnThuchien"));
        }
    }
}

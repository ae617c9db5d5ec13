// The HUD of the home screen and the battle and PK report with revenge, as the player
// drives them: fast fight, the quick online reward, the player-info refresh, item sharing, the
// HUD's buttons, the report's PK list and its revenge.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class HudTests
{
    /// <summary>
    /// Scene-path prefixes of the report popup and of the quick-action popup; the tests append
    /// child names such as GroupPk/Grid/001 or a button index such as 2 and match them against the
    /// harness's printed "path: text" lines.
    /// </summary>
    const string Report = "PopupMenuController/PopupDetailMessage/";
    const string Quick = "PopupMenuController/PopupQuick/GridButton/";

    // ---- The HUD ----

    [Fact]
    public void FastFight_PaysCoinAndShowsTheBattleReport()
    {
        // Each test builds its own harness at the home screen with the default data and disposes
        // it at the end of the using block.
        using (var h = Harness.AtHome())
        {
            // The exp bar is read before the fight so the check at the end can show that the fight
            // raised it, without depending on exact exp numbers.
            float expBefore = EngineLoop.Find("HudController/HudExp").GetComponent<UISlider>().value;
            // The click only opens a confirm dialog with the price, 10 KNB, and the day's count,
            // 1/3; nothing is paid until the Ok below.
            string confirm = h.Run("call HudController.OnClickBtnFastFight", "wait 1");
            Assert.Contains("giá [ffff00]10 KNB[-]", confirm);
            Assert.Contains("[00ff00]1/3[-]", confirm);

            string fought = h.Run("call ConfirmMessageController.OnClickOk", "wait 2");
            // Coin goes from 350 to 340, the 10 KNB price that the floating message repeats as
            // -10; the same output also carries the battle report with the fight count, the drop
            // and the items sold automatically.
            Assert.Contains("HudController/LblCoin: 340", fought);
            Assert.Contains("HudController/LblSilver: 131,400", fought);
            Assert.Contains("KNB: [ff0000]-10", fought);
            Assert.Contains(Report + "LblTitle: Báo cáo chiến đấu", fought);
            Assert.Contains("đã chiến đấu [F6931D]48[-] lần", fought);
            Assert.Contains("Rơi: [00aeff]Trang bị lam x1[-]", fought);
            Assert.Contains("Tự bán: [ffffff]Trang bị trắng x3[-]", fought);
            Assert.True(EngineLoop.Find("HudController/HudExp").GetComponent<UISlider>().value > expBefore);
            // The fast fight's report has no PK tab.
            Assert.False(EngineLoop.Find(Report + "BtnPk").GetComponent<UIButton>().isEnabled);
            // The dialog showed 1/3 and the counter now reads 2, so a paid fight adds one to
            // turnFastFighting.
            Assert.Equal(2, GameManager.playerUser.turnFastFighting);
        }
    }

    [Fact]
    public void FastFight_RefusedAtTheDailyLimitOrWithTooLittleCoin_AndAServerFailureShowsItsMessage()
    {
        // CopyData gives this test its own copy of the server data, which the finally block
        // deletes, so overwriting a response file here reaches no other test.
        string data = Harness.CopyData();
        try
        {
            // Replaces the fast-fight response with an error body, so the fight sent below is
            // answered with this code and message.
            File.WriteAllText(Path.Combine(data, "map", "fastfight.json"),
                "{\"error\": {\"code\": \"error.10120\", \"message\": \"Bản đồ này chưa thể chiến đấu nhanh\"}}");
            using (var h = Harness.AtHome(data))
            {
                // Three is the daily limit shown as the 3 of 1/3, so setting the counter to 3
                // makes the click show the limit message.
                GameManager.playerUser.turnFastFighting = 3;
                Assert.Contains("Đã đạt số lần tối đa trong ngày", h.Run("call HudController.OnClickBtnFastFight", "wait 1"));

                GameManager.playerUser.turnFastFighting = 1;
                GameManager.playerUser.player.coin = 5;
                // Each new attempt first cancels the dialog the previous one left open; with 5
                // coin against the 10 KNB price the click shows the shortfall instead of a fight.
                string poor = h.Run("call ConfirmMessageController.OnClickCancel", "call HudController.OnClickBtnFastFight", "wait 1");
                Assert.Contains("Không đủ KNB, cần [ffff00]10 KNB[-]", poor);

                GameManager.playerUser.player.coin = 350;
                // With enough coin again the fight is confirmed and sent, and the error body
                // written above comes back.
                string failed = h.Run("call ConfirmMessageController.OnClickCancel", "call HudController.OnClickBtnFastFight", "wait 1",
                    "call ConfirmMessageController.OnClickOk", "wait 2");
                Assert.Contains("Bản đồ này chưa thể chiến đấu nhanh", failed);
                // No LblCoin line means the coin label was not redrawn, and the counter stays at
                // 1: a failed fight costs neither coin nor a turn.
                Assert.DoesNotContain("LblCoin", failed);
                Assert.Equal(1, GameManager.playerUser.turnFastFighting);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void OnlineReward_IsClaimedOnlyOnceTheCountdownEnds()
    {
        using (var h = Harness.AtHome())
        {
            // Clicked before the countdown ends, the button opens no reward popup.
            Assert.DoesNotContain("PopupReward", h.Run("call HudController.OnClickRewardOnline", "wait 1"));

            // The long wait runs the countdown out; its label is then empty and the notification
            // dot shows.
            string ready = h.Run("wait 300");
            // Dropping carriage returns and adding a trailing newline lets "Label: \n" match an
            // empty label even when it is the last line of the output.
            Assert.Contains("HudController/BtnOnlineReward/Label: \n", ready.Replace("\r", "") + "\n");
            Assert.True(EngineLoop.Find("HudController/BtnOnlineReward/Noti").activeSelf);

            string claimed = h.Run("call HudController.OnClickRewardOnline", "wait 2");
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 5000", claimed);
            // 130,400 is the 5000 silver shown in the popup on top of the starting 125,400;
            // claiming also hides the dot and starts the next countdown.
            Assert.Equal(130400, GameManager.playerUser.player.silver);
            Assert.False(EngineLoop.Find("HudController/BtnOnlineReward/Noti").activeSelf);
            // The next countdown is the server's duration, ten minutes.
            Assert.Contains("HudController/BtnOnlineReward/Label: 00:09:", h.Run("wait 1"));
        }
    }

    [Fact]
    public void PlayerInfoRefresh_RedrawsTheServersCurrencies()
    {
        using (var h = Harness.AtHome())
        {
            GameManager.playerUser.player.coin = 1;
            GameManager.playerUser.player.nganphieu = 0;
            // The HUD is first redrawn from the altered local values, 1 coin and 0 nganphieu, so
            // the 350 and 20 seen after the refresh can only come from the server's answer.
            h.Run("call HudController.RefreshHud");
            string refreshed = h.Run("call HudController.RequestRefreshPlayerInfo", "wait 1");
            Assert.Contains("HudController/LblCoin: 350", refreshed);
            Assert.Contains("HudController/LblNganPhieu: 20", refreshed);
        }
    }

    /// <summary>The share button of an item (in the inventory or a character slot) hands the item
    /// to the HUD, which asks for a message and posts it.</summary>
    [Fact]
    public void ShareItem_AsksForAMessageAndPostsIt()
    {
        using (var h = Harness.AtHome())
        {
            // The share is started directly on the first inventory item, as an item's share button
            // would start it.
            HudController.staticScript.ShareAnItem(GameManager.playerUser.listItem[0]);
            Assert.Contains("SystemManager/InputForm/lblTitle: Chia sẻ", h.Run("wait 1"));
            // The typed text is the message posted with the item; after the success message the
            // input form is hidden.
            string shared = h.Run("type SystemManager/InputForm/input Ai cần gậy không?", "call InputFormController.OnClickSubmit", "wait 1");
            Assert.Contains("Chia sẻ thành công", shared);
            Assert.False(EngineLoop.Find("SystemManager/InputForm").activeSelf);
        }
    }

    [Fact]
    public void HudButtons_OpenTheirScreens()
    {
        using (var h = Harness.AtHome())
        {
            Assert.Contains("PopupMenuController/PopupPlayerInfo/LblName: Tiêu Dao Khách", h.Run("call HudController.OnClickViewPlayerInfo", "wait 1"));
            Assert.Contains("PopupMenuController/PopupPrivateSetting/labelTitle: Cài đặt", h.Run("call HudController.OnClickBtnPrivateSetting", "wait 1"));
            Assert.Contains("Bạn có muốn khiêu chiến Boss tại [ffff00]Hắc Phong Trại[-]?", h.Run("call HudController.OnClickQuickBoss", "wait 1"));

            // The stat-point shortcut does nothing without unspent points; the follower avatar
            // nothing without a follower.
            Assert.False(EngineLoop.Find("HudController/BtnAddStatsPoint").activeSelf);
            Assert.False(EngineLoop.Find("HudController/HudAvatarFollower").activeSelf);

            // The chat and battle-log tabs toggle one another.
            h.Run("call HudController.OnClickBtnChatGroup");
            Assert.True(EngineLoop.Find("HudController/ChatGroup").activeSelf);
            h.Run("call HudController.OnClickBtnBattlelogGroup");
            Assert.True(EngineLoop.Find("HudController/BattleLogGroup").activeSelf);
            Assert.False(EngineLoop.Find("HudController/ChatGroup").activeSelf);
            // A second click on the battle-log tab hides it again rather than switching back to
            // chat.
            h.Run("call HudController.OnClickBtnBattlelogGroup");
            Assert.False(EngineLoop.Find("HudController/BattleLogGroup").activeSelf);

            // The battle button switches the town view to the battle view and back.
            h.Run("call HudController.OnClickBtnBattleHome", "wait 1");
            // InMain reports the town view; after the click it is false and the battle log is
            // shown with the battle view.
            Assert.False(HudController.staticScript.InMain);
            Assert.True(EngineLoop.Find("HudController/BattleLogGroup").activeSelf);
            h.Run("call HudController.OnClickBtnBattleHome", "wait 1");
            Assert.True(HudController.staticScript.InMain);
        }
    }

    // ---- The battle and PK report, with revenge ----

    static string Resume(Harness h)
    {
        // A pause followed by a resume is what brings up the battle and PK report in these tests;
        // the wait lets it draw before the output is returned.
        EngineLoop.SendApplicationPause(true);
        EngineLoop.SendApplicationPause(false);
        return h.Run("wait 2");
    }

    [Fact]
    public void BattleReport_RevengeOnThePlayerWhoBeatYouReplaysTheFight()
    {
        using (var h = Harness.AtHome())
        {
            string report = Resume(h);
            Assert.Contains(Report + "LblTitle: Báo cáo chiến đấu", report);
            // Row 001 is a PK in which Lãnh Nguyệt beat the player; rows are named by their index
            // in the grid.
            Assert.Contains(Report + "GroupPk/Grid/001/LblDetail: [F6931D]Lãnh Nguyệt[-] tấn công và đánh bại bạn", report);

            // Clicking the row opens the quick-action popup; its third button, named 2, is
            // revenge.
            string quick = h.Run("click " + Report + "GroupPk/Grid/001", "wait 1");
            Assert.Contains(Quick + "2/Label: Báo thù", quick);

            // The long wait covers the revenge request and the replayed fight; the success
            // message, the duel title and leaving the town view together show the replay ran.
            string revenge = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "2", "wait 20");
            Assert.Contains("Khiêu chiến Lãnh Nguyệt thành công", revenge);
            Assert.Contains("Tỷ thí với [ffff00]Lãnh Nguyệt[-]", revenge);
            Assert.False(HudController.staticScript.InMain);
        }
    }

    [Fact]
    public void BattleReport_RowsOfferOnlyTheActionsThatFit_AndAFailedRevengeShowsTheServersMessage()
    {
        string data = Harness.CopyData();
        try
        {
            // Replaces the revenge response with an error body, so the revenge below is refused by
            // the server.
            File.WriteAllText(Path.Combine(data, "friend", "revenge.json"),
                "{\"error\": {\"code\": \"error.10300\", \"message\": \"Đối thủ đang được bảo hộ\"}}");
            using (var h = Harness.AtHome(data))
            {
                Resume(h);
                // A friend you beat: only watch.
                string friendRow = h.Run("click " + Report + "GroupPk/Grid/000", "wait 1");
                Assert.Contains(Quick + "0/Label: Xem", friendRow);
                Assert.DoesNotContain("Kết bạn", friendRow);
                Assert.DoesNotContain("Báo thù", friendRow);

                // A stranger who beat you: watch, add friend, revenge; the server refuses.
                string strangerRow = h.Run("click " + Report + "GroupPk/Grid/001", "wait 1");
                Assert.Contains(Quick + "1/Label: Kết bạn", strangerRow);
                // Button 2 on this row is revenge; the server's message is shown, no success text
                // appears, and InMain shows the view stayed in town.
                string refused = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "2", "wait 2");
                Assert.Contains("Đối thủ đang được bảo hộ", refused);
                Assert.DoesNotContain("thành công", refused);
                Assert.True(HudController.staticScript.InMain);
            }
        }
        finally { Directory.Delete(data, true); }
    }

}

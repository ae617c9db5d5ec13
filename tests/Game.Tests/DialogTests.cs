// System dialogs, badges, shared popups: opened from the home screen as the player
// opens them.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DialogTests
{
    const string Login = "SdkControls/obLogin(Clone)/";
    /// <summary>
    /// Tests build their pushes from this text by swapping the substrings "\"number\": 3" and
    /// "ACHIEVEMENT", so those pieces must stay spelled exactly as here or the Replace calls
    /// silently leave the push unchanged.
    /// </summary>
    const string Push = "{\"kind\": \"warning\", \"action\": \"ACHIEVEMENT\", \"number\": 3, \"message\": \"Mở khóa thành tựu Tân Thủ\", \"time\": 1}";

    /// <summary>
    /// The returned string is the harness's dump of what is on screen, one "path: text" entry per
    /// label, which the tests search with Assert.Contains.
    /// </summary>
    static string Home(Harness h)
    {
        return h.EnterHome();
    }

    /// <summary>A copy of the shipped server data whose chat socket pushes <paramref name="push"/> on
    /// connect, and none of the shipped notices after it.</summary>
    static string DataPushing(string push)
    {
        // Each call makes a fresh copy; the callers delete it in their finally blocks, so a
        // failing assertion still removes it.
        string copy = Harness.CopyData();
        Harness.NoFollowUps(copy, Path.Combine("ws", "chat"), "open.json");
        // open.json is written after NoFollowUps runs, so the socket's connect push is exactly the
        // given text.
        File.WriteAllText(Path.Combine(copy, "ws", "chat", "open.json"), push);
        return copy;
    }

    static NotificationAlert Badge(VLNotificationType kind)
    {
        // Find returns null when no alert of that kind is registered; the callers dereference the
        // result directly, so the kind must have a badge.
        return NotificationController.staticScript.listNotiAlert.Find(a => a.Type == kind);
    }

    // ---- System dialogs ----

    [Fact]
    public void SystemDialogs_TickerToastConfirmAndInputForm()
    {
        using (var h = new Harness())
        {
            string home = Home(h);
            Assert.Contains("SystemManager/NewsMessage/LblNews: [000000][ffffff][u][ffff00] Hệ thống[-][/u]:  [FFCC9E]Chào mừng đại hiệp trở lại giang hồ", home);
            // A news message that comes while the ticker fades out is shown all the same.
            var fade = EngineLoop.Find("SystemManager/NewsMessage").GetComponent<TweenAlpha>();
            // Polls in 0.1 s steps, for at most 150 s of game time, until the ticker's fade is
            // running with a finish callback queued, which is the window the next message must
            // survive; the Assert.True after it fails if the loop only ran out.
            for (int i = 0; i < 1500 && !(fade.enabled && fade.onFinished.Count > 0); i++) h.Run("wait 0.1");
            Assert.True(fade.enabled);
            Assert.Contains("SystemManager/NewsMessage/LblNews: [000000]Tin_mới", h.Run("call NewsMessageController.ShowMessage Tin_mới", "wait 5"));

            // A feature that is not yet available is refused with a toast, not with a confirm box.
            Assert.Contains("SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): Tính năng sẽ có trong phiên bản tới",
                h.Run("call HomeMenuController.OnClickBtnEventNextVersion"));

            // Opening a locked menu, here one gated by level and floor, shows a one-button notice;
            // the hidden BtnCancel checked below is what sets it apart from a yes/no confirm.
            string confirm = h.Run("call HomeMenuController.TryEnableMenu HuyenTinh 0");
            Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Cần đạt cấp 40 và vượt qua tầng 20 để mở Huyền Tinh", confirm);
            Assert.Contains("SystemManager/ConfirmMessage/LblTitle: Thông báo", confirm);
            Assert.False(Harness.Shown("SystemManager/ConfirmMessage/BtnCancel"));
            h.Run("call ConfirmMessageController.OnClickOk");
            Assert.False(Harness.Shown("SystemManager/ConfirmMessage"));

            // The one-second wait lets the inventory menu open before its share button is called.
            string form = h.Run("call HomeMenuController.TryEnableMenu Inventory 0", "wait 1", "call InventoryMenuController.OnClickBtnShare");
            Assert.Contains("SystemManager/InputForm/lblTitle: Chia sẻ", form);
            Assert.Contains("SystemManager/InputForm/lblOk: Xác nhận", form);
            Assert.Contains("SystemManager/InputForm/lblCancel: Hủy", form);
            // The typed text must not outlive a cancel: the input's value is checked to be empty
            // afterwards.
            h.Run("type SystemManager/InputForm/input Đồ tốt đây", "call InputFormController.OnClickCancel");
            Assert.False(Harness.Shown("SystemManager/InputForm"));
            Assert.Equal("", SystemManager.staticScript.InputForm.input.value);
        }
    }

    [Fact]
    public void ConfirmBox_CancelRunsNothingOkRunsTheRequestAndAServerFailureIsToasted()
    {
        string data = Harness.CopyData();
        // The expand request now gets an error reply, so OK reaches the server and the failure
        // path runs.
        File.WriteAllText(Path.Combine(data, "inventory", "expand.json"),
            "{\"error\": {\"code\": \"error.100200\", \"message\": \"Túi đồ đã mở rộng tối đa\"}}");
        try
        {
            using (var h = new Harness(data))
            {
                Home(h);
                h.Run("call HomeMenuController.TryEnableMenu Inventory 0", "wait 1");
                // Unlike the locked-menu notice, this confirm has both buttons, and the Cancel
                // child's label confirms it.
                Assert.Contains("ConfirmMessage/BtnCancel/Child0: Hủy", h.Run("call InventoryMenuController.OnClickExpandInventory"));
                Assert.True(Harness.Shown("SystemManager/ConfirmMessage/BtnCancel"));
                // Cancel sends nothing, so no toast can appear in the dump after the one-second
                // wait.
                Assert.DoesNotContain("DialogMessage", h.Run("call ConfirmMessageController.OnClickCancel", "wait 1"));
                Assert.False(Harness.Shown("SystemManager/ConfirmMessage"));

                h.Run("call InventoryMenuController.OnClickExpandInventory");
                string failed = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("LblMessage(Clone): Túi đồ đã mở rộng tối đa", failed);
                // The failed expansion leaves coin at 350, so nothing is charged when the server
                // refuses.
                Assert.Equal(350, GameManager.playerUser.player.coin);

                // Too little coin: the shortage box asks to top up instead.
                GameManager.playerUser.player.coin = 50;
                // With 50 coin, below the 100 the expansion costs, the client asks to top up and
                // sends no request.
                Assert.Contains("ConfirmMessage/LblMessage: Không đủ KNB, cần [ffff00]100 KNB[-]. Bạn có muốn nạp thêm?",
                    h.Run("call InventoryMenuController.OnClickExpandInventory"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void Toasts_ComeOneAFifthOfASecondApartAndLeaveAfterThreeSeconds()
    {
        using (var h = new Harness())
        {
            Home(h);
            // One second lets the home screen's own toasts clear before the group's children are
            // counted.
            h.Run("wait 1");
            DialogMessageController dialog = SystemManager.staticScript.DialogMessage;
            dialog.ShowMessage("Một");
            dialog.ShowMessage("Hai");
            dialog.ShowMessage("Ba");
            h.Run("wait 0.05");
            // After 0.05 s only "Một" has come out; the other two are still queued.
            Assert.Equal(1, dialog.GroupMessage.transform.childCount);
            string shown = h.Run("wait 0.5");
            Assert.Contains(": Hai", shown);
            Assert.Contains(": Ba", shown);
            // At 0.55 s all three are shown: at one fifth of a second apart, "Hai" appears at 0.2
            // s and "Ba" at 0.4 s.
            Assert.Equal(3, dialog.GroupMessage.transform.childCount);
            h.Run("wait 4");
            // Four more seconds, about 4.55 s in all, passes the three-second life of each toast;
            // both the shown group and the fading group must then be empty.
            Assert.Equal(0, dialog.GroupMessage.transform.childCount);
            Assert.Equal(0, dialog.FadingGroup.transform.childCount);

            // A list replaces what is queued and on show.
            dialog.ShowMessage("Bốn");
            h.Run("wait 0.05");
            // "Bốn" is already on show after 0.05 s, yet the list drops it together with anything
            // still queued.
            dialog.ShowMessage(new System.Collections.Generic.List<string> { "Năm" });
            Assert.Contains(": Năm", h.Run("wait 0.3"));
            // Only "Năm" remains, so the single child is the list's message.
            Assert.Equal(1, dialog.GroupMessage.transform.childCount);
        }
    }

    [Fact]
    public void LoadingScreen_ShowsItsSpinnerOnlyAfterTheDelay()
    {
        using (var h = new Harness())
        {
            Home(h);
            LoadingScreenController loading = SystemManager.staticScript.LoadingScreen;
            loading.SetActive(true, "/demo");
            // At 0.5 s the screen is up but the spinner is still hidden.
            h.Run("wait 0.5");
            Assert.True(loading.gameObject.activeSelf);
            Assert.False(loading.Icon.activeSelf);
            h.Run("wait 0.6");
            // By 1.1 s the delay has passed, so it lies between 0.5 s and 1.1 s, and the icon and
            // blur are both on.
            Assert.True(loading.Icon.activeSelf && loading.Blur.activeSelf);
            loading.SetActive(false);
            Assert.False(loading.gameObject.activeSelf || loading.Icon.activeSelf);
            // Hiding also clears the URL that was passed in ("/demo" here).
            Assert.Equal("", loading.currentUrlLoading);
        }
    }

    // ---- Badges ----

    [Fact]
    public void Badges_FromLoginNotifiesAndAChatPush()
    {
        string data = DataPushing(Push);
        try
        {
            using (var h = new Harness(data))
            {
                string home = Home(h);
                // Mail and friend counts come from the login data; the achievement count of 3
                // comes from the push's "number" field.
                Assert.Contains("NotificationController/BadgeMAIL/label: 2", home);
                Assert.Contains("NotificationController/BadgeFRIEND/label: 1", home);
                Assert.Contains("NotificationController/BadgeACHIEVEMENT/label: 3", home);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void Badge_ZeroHidesNegativeShowsTheDotOnly()
    {
        // A negative number in the push is the case where only the dot is shown.
        string data = DataPushing(Push.Replace("\"number\": 3", "\"number\": -1"));
        try
        {
            using (var h = new Harness(data))
            {
                Home(h);
                NotificationAlert alert = Badge(VLNotificationType.ACHIEVEMENT);
                Assert.True(alert.gameObject.activeSelf && alert.sprite.activeSelf);
                Assert.False(alert.label.activeSelf);

                // The same file is rewritten with number 0, and the reconnect below makes the
                // socket push it again.
                File.WriteAllText(Path.Combine(data, "ws", "chat", "open.json"), Push.Replace("\"number\": 3", "\"number\": 0"));
                h.Run("call ChatManager.TryToReconnectChat", "wait 2");
                Assert.False(alert.gameObject.activeSelf);
                // Zero hides only the achievement badge; the mail badge from login is still shown.
                Assert.True(Badge(VLNotificationType.MAIL).gameObject.activeSelf);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Shared popups ----

    [Fact]
    public void SharedPopups_HelperEquipmentInfoAndNotificationGo()
    {
        string data = DataPushing(Push);
        try
        {
            using (var h = new Harness(data))
            {
                string home = Home(h);
                // The ACHIEVEMENT push also opens the completion popup with the push's message as
                // its description.
                Assert.Contains("PopupMenuController/PopupNotificationComplete/LblName: [ffff00]Đạt thành tựu mới[-]", home);
                Assert.Contains("PopupMenuController/PopupNotificationComplete/LblDescription: Mở khóa thành tựu Tân Thủ", home);
                // BtnOk closes the popup and opens the achievement menu, whose title is in the
                // dump after a one-second wait.
                Assert.Contains("HomeMenuController/AchievementObj/lblLeftWndTitle: Thành tựu",
                    h.Run("click PopupMenuController/PopupNotificationComplete/BtnOk", "wait 1"));
                Assert.False(Harness.Shown("PopupMenuController/PopupNotificationComplete"));

                string item = h.Run("call ChatManager.ActionOnClickItem it_9001", "wait 1");
                Assert.Contains("PopupMenuController/PopupEquipmentInfo/LblName: [00aeff]Thiền Trượng[-] [ffff00]+5[-]", item);
                // The "\\n" in the expected text is a backslash followed by n, as it appears in
                // the dump.
                Assert.Contains("PopupMenuController/PopupEquipmentInfo/ScrollInfo/Child0: [ffffff]Sát thương vật lý: +52[-]\\n[00aeff]Sức mạnh: +15[-]", item);
                h.Run("call PopupEquipmentInfoController.ClosePopup");
                Assert.False(Harness.Shown("PopupMenuController/PopupEquipmentInfo"));

                string help = h.Run("call HomeMenuController.TryEnableMenu SkillMenu 0", "wait 1", "call SkillMenuController.OnClickBtnHelper");
                Assert.Contains("PopupMenuController/PopupHelper/LblInfo: Trang bị tối đa 3 võ công chủ động, nâng cấp bằng bạc.", help);
                h.Run("call PopupHelperController.ClosePopup");
                Assert.False(Harness.Shown("PopupMenuController/PopupHelper"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void NotificationPopup_PushedWhileAMenuIsOpen_IsKeptNotShown()
    {
        // The connect push is a system notice, so no completion popup is open before the settings
        // menu is.
        string data = DataPushing("{\"kind\": \"system\", \"message\": \"Bảo trì lúc 0 giờ\", \"time\": 1}");
        try
        {
            using (var h = new Harness(data))
            {
                Home(h);
                h.Run("call HomeMenuController.TryEnableMenu SettingMenu 0", "wait 1");
                // The second push is a QUEST_DAILY action that arrives while the settings menu is
                // open.
                File.WriteAllText(Path.Combine(data, "ws", "chat", "open.json"), Push.Replace("ACHIEVEMENT", "QUEST_DAILY"));
                h.Run("call ChatManager.TryToReconnectChat", "wait 2");
                Assert.False(Harness.Shown("PopupMenuController/PopupNotificationComplete"));
                // The push is not shown, but it is kept on HomeMenuController, its action mapped
                // to DAILY_QUEST.
                Assert.Equal(VLNotificationType.DAILY_QUEST, HomeMenuController.staticScript.notifyMessage.notifyType);
            }
        }
        finally { Directory.Delete(data, true); }
    }
}

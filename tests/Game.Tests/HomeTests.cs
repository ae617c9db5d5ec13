// The home screen: its menus and their history, the settings with logout and the
// giftcode, through the player's commands from the start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the home screen through a Harness that runs text commands (call, click, type, wait,
/// show), returns the resulting label lines, and then checks that output together with the game's
/// static state. Each test creates its own Harness in a using block, so disposal ends that session,
/// and each test starts with EnterHome. The menu tests read the history list directly from the
/// controller's static instance. The settings test logs out and back in, tracking the server log
/// across both sessions. The refused-giftcode test swaps response files in a copied data folder and
/// deletes the copy afterwards.
/// </summary>
public class HomeTests
{
    const string Login = "SdkControls/obLogin(Clone)/";
    /// <summary>
    /// Each prefix is joined with a child name, giving the same path form that appears in Run's
    /// output lines and in click and type commands.
    /// </summary>
    const string Settings = "HomeMenuController/SettingMenuObj/";
    const string Giftcode = "PopupGiftcode/rootContainer/";

    /// <summary>Boots, registers an account and enters the home screen.</summary>
    static void EnterHome(Harness h)
    {
        h.EnterHome();
    }

    static List<HomeMenuController.GameMenu> History()
    {
        // Returns the controller's own list rather than a snapshot, so every call sees the current
        // stack; the base entry is None.
        return HomeMenuController.staticScript.historyMenu;
    }

    // A menu opened over another hides it; closing goes back through the history.
    [Fact]
    public void HomeMenus_OpenOverEachOtherAndCloseBackThroughHistory()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The title label in Run's output shows the menu opened; "wait 1" lets it finish
            // before the output is read.
            Assert.Contains(Settings + "labelTitle: Cài đặt", h.Run("call HomeMenuController.TryEnableMenu SettingMenu 0", "wait 1"));
            Assert.Contains("HomeMenuController/PvpMenuObj/LblMenuTitle: Khiêu Chiến", h.Run("call HomeMenuController.TryEnableMenu PvpMenu 0"));
            // Opening PvP over settings hides settings without dropping it, so the history holds
            // both entries under None.
            Assert.False(Harness.Shown("HomeMenuController/SettingMenuObj"));
            Assert.Equal(new[] { HomeMenuController.GameMenu.None, HomeMenuController.GameMenu.SettingMenu, HomeMenuController.GameMenu.PvpMenu }, History());

            // Closing pops PvP and shows settings again; the settings close button then pops the
            // last menu, leaving only None.
            h.Run("call HomeMenuController.OnClickCloseMenu");
            Assert.False(Harness.Shown("HomeMenuController/PvpMenuObj"));
            Assert.True(Harness.Shown("HomeMenuController/SettingMenuObj"));
            h.Run("click " + Settings + "btnClose");
            Assert.False(Harness.Shown("HomeMenuController/SettingMenuObj"));
            Assert.Equal(new[] { HomeMenuController.GameMenu.None }, History());
        }
    }

    // Rules: level requirements, the top menu opened again, closing at home.
    [Fact]
    public void TryEnableMenu_RefusesBelowTheLevelAndLeavesTheHistory()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu SettingMenu 0");
            // The level is written straight onto the main character, so the next check sees it; at
            // level 10, both PvP and followers report the level-15 requirement.
            GameManager.playerUser.mainChar.level = 10;
            Assert.Contains("Cần đạt cấp 15 để mở tính năng này", h.Run("call HomeMenuController.TryEnableMenu PvpMenu 0", "wait 1"));
            Assert.Contains("Cần đạt cấp 15 để mở tính năng này", h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1"));
            GameManager.playerUser.mainChar.level = 25;
            // At level 25 this menu is still refused, by a confirm dialog whose message also asks
            // for a tower floor.
            string huyenTinh = h.Run("call HomeMenuController.TryEnableMenu HuyenTinh 0");
            Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Cần đạt cấp 40 và vượt qua tầng 20 để mở Huyền Tinh", huyenTinh);
            // Refused menus push nothing, and settings stays on top and visible.
            Assert.Equal(new[] { HomeMenuController.GameMenu.None, HomeMenuController.GameMenu.SettingMenu }, History());
            Assert.True(Harness.Shown("HomeMenuController/SettingMenuObj"));

            // The menu on top is not pushed twice; closing at home keeps the None entry.
            h.Run("call HomeMenuController.TryEnableMenu SettingMenu 0");
            // Reopening the top menu keeps the count at 2 (None plus settings).
            Assert.Equal(2, History().Count);
            // The first close pops settings; the second runs at home and must not remove None.
            h.Run("call HomeMenuController.OnClickCloseMenu", "call HomeMenuController.OnClickCloseMenu");
            Assert.Equal(new[] { HomeMenuController.GameMenu.None }, History());
        }
    }

    // The currency checks and the friend request that the home controller runs.
    [Fact]
    public void HomeChecks_CurrencyShortfallsAndFriendRequest()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // Asking for exactly the coin held passes, so the check is inclusive; one more silver
            // or ngân phiếu than held fails.
            Assert.True(HomeMenuController.staticScript.CheckingEnoughCoin((int)GameManager.playerUser.player.coin));
            Assert.Contains("Không đủ KNB, cần [ffff00]1000 KNB[-]", h.Run("call HomeMenuController.CheckingEnoughCoin 1000"));
            Assert.False(HomeMenuController.staticScript.CheckingEnoughSilver(GameManager.playerUser.player.silver + 1));
            Assert.False(HomeMenuController.staticScript.CheckingEnoughNganPhieu(GameManager.playerUser.player.nganphieu + 1));

            // The friend-request message appears after a wait, with the name wrapped in yellow
            // color markup.
            string friend = h.Run("call HomeMenuController.AddFriend p_200118 Kiếm_Khách", "wait 1");
            Assert.Contains("Đã gửi lời mời kết bạn tới [ffff00]Kiếm_Khách[-]", friend);
        }
    }

    // The settings page shows the contacts, opens Võ Lâm Phổ, switches the sound and logs out
    // to the sign-in form.
    [Fact]
    public void Settings_ShowsContactsSwitchesSoundAndLogsOut()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string page = h.Run("call HomeMenuController.TryEnableMenu SettingMenu 0");
            Assert.Contains(Settings + "areaQuit/Child0: Tài khoản: tieudao", page);
            Assert.Contains(Settings + "areaInfo/Child0: Hỗ trợ: 1900 6868", page);
            Assert.Contains(Settings + "areaInfo/Child1: Hỗ trợ: hotro@vothuat.vn", page);
            // Võ Lâm Phổ opens from a button inside settings and is pushed onto the history above
            // it.
            Assert.Contains("HomeMenuController/VoLamPhoObj/lblTitle: Võ Lâm Phổ", h.Run("click " + Settings + "areaGiftcode/BtnVoLamPho", "wait 1"));
            Assert.Equal(HomeMenuController.GameMenu.VoLamPho, History()[History().Count - 1]);
            h.Run("call HomeMenuController.OnClickCloseMenu");

            // Sound is switched off, then the page is closed and reopened, so the toggle must
            // reflect the stored sound state rather than a stale widget value.
            h.Run("call SettingMenuController.SetMusicSFX false", "click " + Settings + "btnClose", "call HomeMenuController.TryEnableMenu SettingMenu 0");
            Assert.False(SoundManager.staticScript.StatusOfSounds);
            Assert.False(EngineLoop.Find(Settings + "areaMusicSFX/Child1").GetComponent<UIToggle>().value);

            // The logout button only asks for confirmation; the OK in the next step does the
            // logout.
            Assert.Contains("LblMessage: Bạn có chắc chắn muốn đăng xuất?", h.Run("click " + Settings + "areaQuit/Child1"));
            // After OK, the token and player are cleared and the HUD is swapped for the sign-in
            // form.
            string log = h.ServerLog(out _, "call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.True(string.IsNullOrEmpty(ServerManager.token));
            Assert.Null(GameManager.playerUser);
            Assert.False(Harness.Shown("HudController"));
            Assert.True(Harness.Shown(Login.TrimEnd('/')));

            // Signing in again with the same account and entering the game must reload the player,
            // the HUD name and a new token.
            log += h.ServerLog(out string again, "type " + Login + "lblId tieudao", "type " + Login + "lblPass matkhau9", "call LoginControls.login", "wait 1",
                "call TaiKhoanControls.vaogame", "wait 3");
            Assert.Contains("lblNameTaiKhoan: tieudao", again);
            Assert.True(Harness.Shown("HudController"));
            Assert.Equal("Tiêu Dao Khách", GameManager.playerUser.player.name);
            Assert.Equal("Tiêu Dao Khách", EngineLoop.Find("HudController/HudAvatar/LblName").GetComponent<UILabel>().text);
            Assert.False(string.IsNullOrEmpty(ServerManager.token));
            // The HUD shows the reloaded player's strength and health, as after the first login.
            Assert.Equal(GameManager.playerUser.mainChar.numMetaPower.ToString(), EngineLoop.Find("HudController/HudMetaPower").GetComponent<UILabel>().text);

            // The first chat socket closed at logout; the second entry opens one, and the history and
            // a message sent show once.
            log += h.ServerLog(out _, "type HudController/InputChatBox Lần nữa đây", "call ChatManager.OnClickBtnSend", "wait 2");
            // The log accumulates from logout onward, so it must contain the old socket's close
            // and exactly one new open; a single copy of each chat line guards against a duplicate
            // listener.
            Assert.Contains("WS closed /chat/", log);
            Assert.Single(Regex.Matches(log, "WS open /chat/"));
            string chat = EngineLoop.Find("HudController/ChatLogObject").GetComponent<UILabel>().text;
            Assert.Single(Regex.Matches(chat, "Chúc mọi người một ngày vui vẻ!"));
            Assert.Single(Regex.Matches(chat, "Lần nữa đây"));
        }
    }

    // A giftcode gives its reward: the player's silver, coin and items, and the reward popup.
    [Fact]
    public void Giftcode_GivesItsReward()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The refused-code test shows a starting silver of 125,400, so reaching 175,400 means
            // this code adds 50,000 silver.
            string reward = h.Run("call PopupGiftcode.Show", "type " + Giftcode + "inpCode VOTHUAT2024", "click " + Giftcode + "btnEnter", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/LblTitle: Phần thưởng", reward);
            Assert.Contains("PopupMenuController/PopupReward/ItemScroll/Grid/001/LblName: [ffff00]Bạc[-]", reward);
            Assert.Contains("HudController/LblSilver: 175,400", reward);
            // Coin and item quantities are read from the player's state, not from the popup.
            Assert.Equal(370, GameManager.playerUser.player.coin);
            Assert.Equal(17, GameManager.playerUser.GetItemById("it_5005").quantity);
            Assert.NotNull(GameManager.playerUser.GetItemById("it_9101"));
            // The popup's widgets are in its container, so they hide with it.
            Assert.DoesNotContain("PopupGiftcode/", h.Run("show PopupGiftcode"));
        }
    }

    // Errors: an empty code, a used code (error.100127) and a code the server refuses otherwise.
    [Fact]
    public void Giftcode_ShowsWhyACodeIsRefused()
    {
        // A writable copy of the data lets the test change server responses; the finally block
        // deletes it even when an assertion fails.
        string data = Harness.CopyData();
        try
        {
            string receive = Path.Combine(data, "giftcode", "receive.json");
            // Overwriting the receive response with the used variant makes the first real
            // submission come back as already used.
            File.Copy(Path.Combine(data, "giftcode", "receive.used.json"), receive, true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // Typing with no text leaves the field empty, which is caught before any request.
                string empty = h.Run("call PopupGiftcode.Show", "type " + Giftcode + "inpCode", "click " + Giftcode + "btnEnter");
                Assert.Contains(Giftcode + "lblWrongMsg: Bạn chưa nhập giftcode", empty);
                h.Run("type " + Giftcode + "inpCode VOTHUAT2024");
                // Typing a new code hides the earlier error label.
                Assert.False(Harness.Shown(Giftcode + "lblWrongMsg"));

                string used = h.Run("click " + Giftcode + "btnEnter", "wait 1");
                Assert.Contains(Giftcode + "lblWrongMsg: Giftcode đã được sử dụng", used);
                // A used code leaves silver unchanged.
                Assert.Equal(125400L, GameManager.playerUser.player.silver);

                // Without the receive response file, the next submission falls into the generic
                // refusal message.
                File.Delete(receive);
                string wrong = h.Run("type " + Giftcode + "inpCode SAIMA", "click " + Giftcode + "btnEnter", "wait 1");
                Assert.Contains(Giftcode + "lblWrongMsg: Giftcode không đúng hoặc đã hết hạn", wrong);
                // Closing the popup hides all of its widgets, so none of them appear in the show
                // output.
                Assert.DoesNotContain("PopupGiftcode/", h.Run("click " + Giftcode + "btnClose", "show PopupGiftcode"));
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

}

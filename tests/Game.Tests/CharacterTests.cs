// The character screen with its slots, equipping and another player's read-only view, stat
// points and their reset, the player's profile with its name, titles, change of class,
// private settings and battle statistics, the skill books of Tàng Kinh Các and the
// meridians, through the player's commands from the start.
// Choosing a title (its rows) is not reached here.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Every test works through a Harness inside a using block and reads the game's statics, such as
/// GameManager.playerUser and the controllers' staticScript, after each Run. Tests that need
/// another server answer first take a copy of the data with Harness.CopyData, change one JSON file
/// there, and delete the copy in a finally block so that a failed assert still removes it.
/// </summary>
public class CharacterTests
{
    const string Login = "SdkControls/obLogin(Clone)/";
    /// <summary>
    /// These are prefixes of object paths. The asserts add a child's name to them, because the text
    /// that Run returns shows each label as "path: text".
    /// </summary>
    const string Menu = "HomeMenuController/CharacterMenuObj/";
    const string Detail = "PopupMenuController/PopupCharacterDetail/";
    const string Info = "PopupMenuController/PopupPlayerInfo/";
    const string KinhMach = "HomeMenuController/KinhMachMenuObj/";
    const string Tkc = "PopupMenuController/PopupTangKinhCac/";
    const string ChangeClass = "PopupMenuController/PopupChangeClass/";

    /// <summary>The unequipped item of a type, of most power, that the character can wear.</summary>
    static string Strongest(ItemScript.ItemType type = ItemScript.ItemType.HELM)
    {
        ItemScript best = null;
        // An item counts only if it has the asked type, is not equipped and CanEquipAnItem accepts
        // it. A strict greater-than on meta_power means that, among items of equal power, the
        // first in listItem wins.
        foreach (ItemScript item in GameManager.playerUser.listItem)
            if (item.itemType == type && !item.equipped && Main.CanEquipAnItem(item) && (best == null || item.meta_power > best.meta_power))
                best = item;
        // When no item qualifies, best stays null and reading its id throws. Callers therefore
        // need such an item in the inventory at the moment they call this.
        return best.id;
    }

    /// <summary>
    /// This is read anew on each use, because GameManager.playerUser is a static that a run can
    /// change. After a change of class it becomes null, and then reading this throws.
    /// </summary>
    static CharacterScript Main { get { return GameManager.playerUser.mainChar; } }

    static TKCPopupController Books { get { return PopupMenuController.staticScript.PopupTangKinhCac; } }

    /// <summary>A book level of the using menu, by index (the scene's first one keeps its place).</summary>
    static TKCSingleBookObject Book(int level) { return Books.listSingleBook[level].GetComponent<TKCSingleBookObject>(); }

    /// <summary>
    /// The row indexes listUpgradeBook, and the button is the name of a child of that row, such as
    /// BtnUpgradeOnce or BtnUpgradeAll.
    /// </summary>
    static UIButton UpgradeButton(int row, string button) { return Books.listUpgradeBook[row].transform.Find(button).GetComponent<UIButton>(); }

    // ---- The character screen ----

    [Fact]
    public void CharacterScreen_ShowsStatsAndEquipsAnItemIntoAnEmptySlot()
    {
        using (var h = Harness.AtHome())
        {
            string screen = h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0");
            Assert.Contains(Menu + "LblTitle: Tiêu Dao Khách", screen);
            Assert.Contains(Menu + "LblLevel: 25", screen);
            Assert.Contains(Menu + "LblMetaPower: Lực chiến: " + Main.numMetaPower, screen);
            // In the source, "\\n" is a backslash followed by n. The label's line breaks appear in
            // that escaped form in Run's text, here with strength first and then dexterity.
            Assert.Contains(Menu + "BasicInfoGroup/LblValue: " + Main.TotalStrength + "\\n" + Main.TotalDexterity + "\\n", screen);
            // The weapon slot starts with it_5001. Later tests rely on this when they unequip or
            // refuse that item.
            Assert.Equal("it_5001", EngineLoop.Find(Menu + "WEAPON").GetComponent<CharacterSlotObject>().itemScript.id);

            string select = h.Run("call CharacterMenuController.OnClickCharacterSlot " + Menu + "HELM", "wait 1");
            Assert.Contains("PopupSelectItem", select);
            // Row 000 is the first row of the grid. The assert below requires it to be the helm
            // that Strongest picks, that is, the most powerful helm the character can wear.
            const string Row = "PopupMenuController/PopupSelectItem/ItemScroll/Grid/000";
            string helm = EngineLoop.Find(Row).GetComponent<SelectItemRowObject>().itemScript.id;
            Assert.Equal(Strongest(), helm);
            h.Run("call PopupSelectItemController.OnClickItemInventory " + Row);
            string equipped = h.Run("call PopupSelectItemController.OnClickBtnSelect", "wait 1");
            Assert.Contains(Menu + "LblHp:", equipped);
            // frame holds one item id per slot. These tests use index 0 for the weapon and 1 for
            // the helm, and an empty slot holds an empty string.
            Assert.Equal(helm, Main.frame[1]);
            Assert.True(GameManager.playerUser.GetItemById(helm).equipped);
            Assert.Equal(helm, EngineLoop.Find(Menu + "HELM").GetComponent<CharacterSlotObject>().itemScript.id);
        }
    }

    // A filled slot offers unequip; quick equip fills the badged slots with the strongest item.
    [Fact]
    public void CharacterSlots_UnequipAndQuickEquip()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0");
            // A slot that holds an item opens the slot-info popup, with its unequip button,
            // instead of the item selection.
            string info = h.Run("call CharacterMenuController.OnClickCharacterSlot " + Menu + "WEAPON");
            Assert.Contains("PopupMenuController/PopupCharacterSlotInfo/LblName:", info);
            h.Run("call PopupCharacterSlotInfoController.OnClickBtnUnequip", "wait 1");
            Assert.Equal("", Main.frame[0]);
            Assert.False(GameManager.playerUser.GetItemById("it_5001").equipped);
            Assert.Null(EngineLoop.Find(Menu + "WEAPON").GetComponent<CharacterSlotObject>().itemScript);

            // An empty slot with nothing to wear says so.
            Assert.Contains("Không có trang bị phù hợp", h.Run("call CharacterMenuController.OnClickCharacterSlot " + Menu + "BOOTS", "wait 1"));

            // Only the first two slots get the badge flag by hand. Slot 2 is not flagged, and
            // afterwards it is still expected to hold it_5002.
            NotificationController.staticScript.characterNotify[0] = true;
            NotificationController.staticScript.characterNotify[1] = true;
            // Both ids are taken before quick equip. Once those items are equipped, Strongest
            // skips them and would return other ids. it_5001 is unequipped above, so it is a
            // candidate again.
            string weapon = Strongest(ItemScript.ItemType.WEAPON), helm = Strongest();
            h.Run("call CharacterMenuController.OnClickBtnQuickEquip", "wait 1");
            Assert.Equal(weapon, Main.frame[0]);
            Assert.Equal(helm, Main.frame[1]);
            Assert.Equal("it_5002", Main.frame[2]);
        }
    }

    // Another player's character is shown read-only, with an add-friend button.
    [Fact]
    public void OtherPlayer_IsShownReadOnlyWithAddFriend()
    {
        using (var h = Harness.AtHome())
        {
            string other = h.Run("call HomeMenuController.ViewOtherPlayerInfo p_200118", "wait 1");
            Assert.Contains(Menu + "LblTitle: Kiếm Khách", other);
            Assert.Contains(Menu + "BtnDetail/Child0: Kết bạn", other);
            // Viewing another player hides the buttons that only act on one's own character.
            Assert.False(Harness.Shown(Menu + "BtnQuickEquip"));
            Assert.False(Harness.Shown(Menu + "BtnTangKinhCac"));
            Assert.Contains("Đã gửi lời mời kết bạn tới [ffff00]Kiếm Khách[-]", h.Run("call CharacterMenuController.OnClickCharacterDetail", "wait 1"));
            // Viewing another player must not overwrite the logged-in player's own data.
            Assert.Equal("Tiêu Dao Khách", GameManager.playerUser.player.name);
        }
    }

    // Error: a frame the server refuses shows its message and leaves the slots as they were.
    [Fact]
    public void UpdateFrame_Refused_ShowsTheMessageAndKeepsTheFrame()
    {
        string data = Harness.CopyData();
        try
        {
            // The frame answer is replaced with an error object. Its message is what the popup is
            // expected to show.
            File.WriteAllText(Path.Combine(data, "character", "frame.json"),
                "{\"error\": {\"code\": \"error.10210\", \"message\": \"Trang bị không phù hợp\"}}");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0", "call CharacterMenuController.OnClickCharacterSlot " + Menu + "WEAPON");
                Assert.Contains("Trang bị không phù hợp", h.Run("call PopupCharacterSlotInfoController.OnClickBtnUnequip", "wait 1"));
                // After the refusal, the weapon slot and the item's equipped flag are unchanged,
                // so the client did not apply the change before the server accepted it.
                Assert.Equal("it_5001", Main.frame[0]);
                Assert.True(GameManager.playerUser.GetItemById("it_5001").equipped);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Stat points and their reset ----

    [Fact]
    public void StatPoints_ResetUsesTheItemThenAddedPointsAreSent()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0");
            string detail = h.Run("call CharacterMenuController.OnClickCharacterDetail");
            Assert.Contains(Detail + "LblValue: 95\\n35\\n70\\n20", detail);
            // The four values start at 95, 35, 70 and 20, with no free points.
            Assert.Contains(Detail + "LblPoint: Điểm tiềm năng: [00ff00]0", detail);

            // The reset first asks for confirmation, naming 120 of the reset item. OK then
            // performs it.
            Assert.Contains("Dùng [ffff00]120[-] Tẩy Tủy Đơn", h.Run("call PopupCharacterDetailController.OnClickBtnReset"));
            string reset = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Contains(Detail + "LblPoint: Điểm tiềm năng: [00ff00]360", reset);
            // 30 of the item are left after the reset.
            Assert.Equal(30, GameManager.playerUser.GetItemById("it_6201").quantity);

            // Each click of BtnStr adds one pending point: +2 after two clicks, and 360 - 2 = 358
            // free points are shown. Nothing is sent until submit.
            string added = h.Run("call PopupCharacterDetailController.OnClickBtnAdd " + Detail + "GroupButtonAdd/BtnStr",
                "call PopupCharacterDetailController.OnClickBtnAdd " + Detail + "GroupButtonAdd/BtnStr");
            Assert.Contains(Detail + "LblAddValue: +2\\n+0\\n+0\\n+0", added);
            Assert.Contains("Điểm tiềm năng: [00ff00]358", added);
            // After submit the values read 97, 35, 71 and 20, and the character holds 2 stat
            // points.
            string sent = h.Run("call PopupCharacterDetailController.OnClickBtnSubmit", "wait 1");
            Assert.Contains(Detail + "LblValue: 97\\n35\\n71\\n20", sent);
            Assert.Equal(2, Main.stat_point);
        }
    }

    // Rules: too few reset items refuses; cancel drops unsent points; a refused add shows why.
    [Fact]
    public void StatPoints_RefusedResetCancelAndServerFailure()
    {
        string data = Harness.CopyData();
        try
        {
            File.WriteAllText(Path.Combine(data, "character", "addpoint.json"),
                "{\"error\": {\"code\": \"error.10220\", \"message\": \"Không đủ điểm tiềm năng\"}}");
            using (var h = Harness.AtHome(data))
            {
                // 119 is one fewer than the 120 that a reset needs.
                GameManager.playerUser.GetItemById("it_6201").quantity = 119;
                // The character starts with no stat points, and the HUD button then opens no
                // popup. Setting three points lets the next click open it.
                h.Run("call HudController.OnClickAddStatsPoint");
                Assert.False(Harness.Shown("PopupMenuController/PopupCharacterDetail"));
                Main.stat_point = 3;
                h.Run("call HudController.OnClickAddStatsPoint");
                // With 119 items the reset is refused with the shortage message.
                Assert.Contains("Không đủ Tẩy Tủy Đơn", h.Run("call PopupCharacterDetailController.OnClickBtnReset", "wait 1"));

                h.Run("call PopupCharacterDetailController.OnClickBtnAdd " + Detail + "GroupButtonAdd/BtnVit");
                // Cancel drops the pending point, so all four additions read +0 again.
                Assert.Contains(Detail + "LblAddValue: +0\\n+0\\n+0\\n+0", h.Run("call PopupCharacterDetailController.OnClickBtnCancel"));

                h.Run("call PopupCharacterDetailController.OnClickBtnAdd " + Detail + "GroupButtonAdd/BtnEne");
                // The add-point answer was replaced with an error. The pending energy point is
                // refused, energy stays 20 and the 3 points stay unspent.
                Assert.Contains("Không đủ điểm tiềm năng", h.Run("call PopupCharacterDetailController.OnClickBtnSubmit", "wait 1"));
                Assert.Equal(20, Main.energy);
                Assert.Equal(3, Main.stat_point);

                // The meridians button closes the popup and opens their menu.
                h.Run("call PopupCharacterDetailController.OnClickBtnKinhMach", "wait 1");
                // The last entry of historyMenu is taken as the menu now open.
                Assert.Equal(HomeMenuController.GameMenu.KinhMach, HomeMenuController.staticScript.historyMenu[HomeMenuController.staticScript.historyMenu.Count - 1]);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The player's profile ----

    [Fact]
    public void Profile_ShowsThePlayerRenamesAndChangesTitle()
    {
        using (var h = Harness.AtHome())
        {
            string profile = h.Run("call HudController.OnClickViewPlayerInfo", "wait 1");
            Assert.Contains(Info + "LblName: Tiêu Dao Khách", profile);
            Assert.Contains("Tài khoản: [00ff00]tieudao[-]", profile);
            Assert.Contains("Danh hiệu: [ffff00]Tân Thủ Giang Hồ[-]", profile);
            // 52000 of the 129700 experience that this level needs.
            Assert.Contains(Info + "ExpBar/Label: 52000/129700", profile);

            // The click opens the rename popup, and type writes the new name into its input field.
            h.Run("click " + Info + "BtnChangeName", "type PopupMenuController/PopupChangePlayerName/InputName Tiêu Dao Tử");
            string renamed = h.Run("call PopupChangePlayerNameController.OnSubmit", "wait 1");
            Assert.Contains(Info + "LblName: Tiêu Dao Tử", renamed);
            Assert.Contains("Đổi tên thành công: [ffff00]Tiêu Dao Tử[-]", renamed);

            // The title popup counts the titles reached; here there are 2.
            string titles = h.Run("click " + Info + "BtnChangeTitle", "wait 1");
            Assert.Contains("PopupMenuController/PopupBrand/lblStatus: Danh hiệu đã đạt: 2", titles);
            // Row 001 is the second title in the list. Saving it sets achievement_name on the
            // player.
            string chosen = h.Run("click PopupMenuController/PopupBrand/scrlBrands/Grid/001", "click PopupMenuController/PopupBrand/btnSave", "wait 1");
            Assert.Contains("Đổi danh hiệu thành công", chosen);
            Assert.Equal("Đạo Hiệp", GameManager.playerUser.player.achievement_name);
        }
    }

    // The private settings are sent and kept; the battle statistics show the rates.
    [Fact]
    public void PrivateSettingsAndBattleStatistics()
    {
        using (var h = Harness.AtHome())
        {
            string settings = h.Run("call HudController.OnClickBtnPrivateSetting");
            Assert.Contains("PopupMenuController/PopupPrivateSetting/fieldWhiteItem/Child0: Trang bị trắng", settings);
            // Clicking Child1 of the white-item field, then submitting, makes setting_sell_item[0]
            // true and [1] false. The popup closes after the submit.
            h.Run("click PopupMenuController/PopupPrivateSetting/fieldWhiteItem/Child1", "call PopupPrivateSettingController.SubmitNewSetting", "wait 1");
            Assert.True(GameManager.playerUser.setting.setting_sell_item[0]);
            Assert.False(GameManager.playerUser.setting.setting_sell_item[1]);
            Assert.False(Harness.Shown("PopupMenuController/PopupPrivateSetting"));

            string stats = h.Run("call HudController.OnClickBtnStatistic", "wait 1");
            Assert.Contains("PopupMenuController/PopupBattleStatistic/LblValue: [00ff00]120[-]/giờ\\n[00ff00]30[-] giây/trận", stats);
            Assert.Contains("[00ff00]36000[-]/giờ\\n[00ff00]52000[-]/giờ", stats);
            // 129700 - 52000 = 77700 experience to level 26. At 36000 per hour that is about 2.16
            // hours, shown as 2 hours 9 minutes.
            Assert.Contains("Lên cấp 26 cần 77700 kinh nghiệm, mất khoảng 2 giờ 9 phút", stats);
        }
    }

    // No battles in the hour shows no seconds per battle and no time to the next level.
    [Fact]
    public void BattleStatistics_WithoutBattlesShowZeroSecondsPerBattle()
    {
        // DataWith is given the statistic file, a text in it and the text that replaces it. Here
        // every rate and the experience per hour become zero.
        using (var h = new Harness(Harness.DataWith("user/statistic.json", "\"battle_turns\": 120, \"time_average\": 30, \"percent_win\": 95, \"percent_fall\": 5, \"experience_hour\": 36000",
            "\"battle_turns\": 0, \"time_average\": 0, \"percent_win\": 0, \"percent_fall\": 0, \"experience_hour\": 0")))
        {
            // With this constructor, the test enters the home screen itself.
            h.EnterHome();
            string stats = h.Run("call HudController.OnClickBtnStatistic", "wait 1");
            Assert.Contains("PopupMenuController/PopupBattleStatistic/LblValue: [00ff00]0[-]/giờ\\n[00ff00]0[-] giây/trận", stats);
            // With zero experience per hour, the time to the next level reads 0 seconds.
            Assert.Contains("Lên cấp 26 cần 77700 kinh nghiệm, mất khoảng 0 giây", stats);
        }
    }

    // Errors: a taken name, no titles, saving without a chosen title.
    [Fact]
    public void Profile_TakenNameAndTitleFailures()
    {
        string data = Harness.CopyData();
        try
        {
            // The rename answer is replaced by the "name taken" one, so the rename is refused.
            File.Copy(Path.Combine(data, "user", "rename.taken.json"), Path.Combine(data, "user", "rename.json"), true);
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HudController.OnClickViewPlayerInfo", "wait 1", "click " + Info + "BtnChangeName",
                    "type PopupMenuController/PopupChangePlayerName/InputName Kiếm Khách");
                Assert.Contains("Tên nhân vật đã được sử dụng", h.Run("call PopupChangePlayerNameController.OnSubmit", "wait 1"));
                // A refused rename keeps the old name on the player.
                Assert.Equal("Tiêu Dao Khách", GameManager.playerUser.player.name);

                h.Run("click " + Info + "BtnChangeTitle", "wait 1");
                // Saving with no title chosen is refused with a prompt to choose one.
                Assert.Contains("Hãy chọn một danh hiệu", h.Run("click PopupMenuController/PopupBrand/btnSave", "wait 1"));

                // The title list file is deleted while the run goes on. The next opening of the
                // title popup gets no list and shows that there are no titles.
                File.Delete(Path.Combine(data, "brand", "list.json"));
                // OK closes the message and btnClose closes the title popup, so the profile's
                // button can open it again.
                h.Run("call ConfirmMessageController.OnClickOk", "click PopupMenuController/PopupBrand/btnClose");
                Assert.Contains("Bạn chưa có danh hiệu nào", h.Run("click " + Info + "BtnChangeTitle", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The meridians ----

    [Fact]
    public void Meridians_ShowTheSpotsAndActivateTheNext()
    {
        using (var h = Harness.AtHome())
        {
            // Opening loads the first type through its button.
            string view = h.Run("call HomeMenuController.TryEnableMenu KinhMach 0", "wait 1");
            // The first meridian type starts on floor 1 at spot 2 of 20.
            Assert.Contains(KinhMach + "LblLevel: Tầng 1", view);
            Assert.Contains(KinhMach + "LblProgress: Tiến độ 2/20", view);
            // "4/2" reads as 4 of the material held against 2 needed per attempt.
            Assert.Contains(KinhMach + "LblCost: 4/2", view);
            Assert.Contains("[00ff00]+50 Sinh lực[-]", view);
            // Green lines are effects already gained, and grey ones effects not yet reached.
            Assert.Contains("[555555]+5 Phòng thủ vật lý[-]", view);

            // A success moves progress from 2 to 3 and spends 2 material: 4 - 2 = 2 left, which
            // the item's quantity confirms.
            string active = h.Run("call KinhMachMenuController.OnClickBtnUpgrade", "wait 1");
            Assert.Contains("Đả thông kinh mạch thành công", active);
            Assert.Contains(KinhMach + "LblProgress: Tiến độ 3/20", active);
            Assert.Contains(KinhMach + "LblCost: 2/2", active);
            Assert.Equal(2, GameManager.playerUser.GetItemById("it_6202").quantity);
            // Column 1 selects another meridian type, which has its own progress.
            Assert.Contains(KinhMach + "LblProgress: Tiến độ 1/20", h.Run("click " + KinhMach + "KmTypeColumn/1"));
            Assert.Contains(KinhMach + "LblProgress: Tiến độ 2/20", h.Run("call KinhMachMenuController.OnClickBtnUpgrade", "wait 1")); // Đốc Mạch's next spot
        }
    }

    // A type whose floor is full opens on the next floor.
    [Fact]
    public void Meridians_AFullFloorOpensOnTheNextFloor()
    {
        // The view answer's index_mach for the first type is raised from 2 to 10.
        using (var h = new Harness(Harness.DataWith("kinhmach/view.json", "\"index_floor\": 1, \"index_mach\": 2", "\"index_floor\": 1, \"index_mach\": 10")))
        {
            h.EnterHome();
            string view = h.Run("call HomeMenuController.TryEnableMenu KinhMach 0", "wait 1");
            // The menu then opens on floor 2, and the previous-floor button is shown.
            Assert.Contains(KinhMach + "LblLevel: Tầng 2", view);
            Assert.True(Harness.Shown(KinhMach + "BtnPrev"));
        }
    }

    // Rules: a failed attempt spends the material; too little material disables the button.
    [Fact]
    public void Meridians_FailedAttemptSpendsTheMaterial_AndTooLittleDisablesIt()
    {
        string data = Harness.CopyData();
        try
        {
            // The activation answer is replaced by a failing one, so every attempt here fails.
            File.Copy(Path.Combine(data, "kinhmach", "active.fail.json"), Path.Combine(data, "kinhmach", "active.json"), true);
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu KinhMach 0", "wait 1");
                string failed = h.Run("call KinhMachMenuController.OnClickBtnUpgrade", "wait 1");
                Assert.Contains("Đả thông kinh mạch thất bại", failed);
                // Even the failed attempt spends the 2 material: 4 goes to 2.
                Assert.Contains(KinhMach + "LblCost: 2/2", failed);
                Assert.True(EngineLoop.Find(KinhMach + "BtnUpgrade").GetComponent<UIButton>().isEnabled);

                // A second failed attempt leaves 0 of the 2 needed, and the upgrade button is then
                // disabled.
                Assert.Contains(KinhMach + "LblCost: 0/2", h.Run("call KinhMachMenuController.OnClickBtnUpgrade", "wait 1"));
                Assert.False(EngineLoop.Find(KinhMach + "BtnUpgrade").GetComponent<UIButton>().isEnabled);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Change of class ----

    [Fact]
    public void ChangeClass_UnequipsAllThenChangesAndLogsOut()
    {
        using (var h = Harness.AtHome())
        {
            // The confirm button stays hidden until a class is chosen.
            h.Run("call HudController.OnClickViewPlayerInfo", "wait 1", "click " + Info + "BtnChangeClass");
            Assert.False(Harness.Shown(ChangeClass + "BtnConfirm"));
            // Choosing Nga My hides BtnMale.
            h.Run("click " + ChangeClass + "NgaMy");
            Assert.False(Harness.Shown(ChangeClass + "BtnMale"));
            Assert.True(Harness.Shown(ChangeClass + "BtnConfirm"));

            // While any slot is filled, confirm first asks to unequip everything. OK then empties
            // every slot.
            Assert.Contains("Hãy tháo hết trang bị trước khi chuyển môn phái", h.Run("click " + ChangeClass + "BtnConfirm"));
            h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.All(Main.frame, slot => Assert.Equal("", slot));
            Assert.False(GameManager.playerUser.GetItemById("it_5001").equipped);

            // With all slots empty, confirm asks about the change itself, naming the old class and
            // the new one.
            Assert.Contains("chuyển từ môn phái [ffff00]Thiếu Lâm[-] sang [ffff00]Nga My[-]", h.Run("click " + ChangeClass + "BtnConfirm"));
            h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // After the change is confirmed, the player is logged out: playerUser is null, the HUD
            // is hidden and the login screen is shown. Main cannot be read after this.
            Assert.Null(GameManager.playerUser);
            Assert.False(Harness.Shown("HudController"));
            Assert.True(Harness.Shown("SdkControls/obLogin(Clone)"));
        }
    }

    // Rules: a refused change keeps the player in; a follower of the chosen class blocks it.
    [Fact]
    public void ChangeClass_RefusedOrBlockedByAFollowerOfThatClass()
    {
        string data = Harness.CopyData();
        try
        {
            // The change-class answer is replaced with a refusal.
            File.WriteAllText(Path.Combine(data, "character", "changeclass.json"),
                "{\"error\": {\"code\": \"error.10230\", \"message\": \"Chưa đủ điều kiện chuyển môn phái\"}}");
            using (var h = Harness.AtHome(data))
            {
                // Slots 0 and 2 are emptied directly, so the first confirm below goes straight to
                // the change, without the unequip prompt.
                foreach (int slot in new[] { 0, 2 }) GameManager.playerUser.CharacterUnequipItem(Main, slot, true);
                h.Run("call HudController.OnClickViewPlayerInfo", "wait 1", "click " + Info + "BtnChangeClass", "click " + ChangeClass + "NgaMy", "click " + ChangeClass + "BtnConfirm");
                Assert.Contains("Chưa đủ điều kiện chuyển môn phái", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));
                // A refused change keeps the player logged in, with the same name.
                Assert.Equal("Tiêu Dao Khách", GameManager.playerUser.player.name);

                // This closes the popups, opens the follower menu and makes a normal recruitment,
                // which gives a follower of Nga My for the next check.
                h.Run("call ConfirmMessageController.OnClickOk", "call PopupChangeClassController.ClosePopup", "call PopupPlayerInfoController.ClosePopup",
                    "call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1",
                    "call FollowerMenuController.OnClickBtnRecruitment", "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
                h.Run("call HudController.OnClickViewPlayerInfo", "wait 1", "click " + Info + "BtnChangeClass", "click " + ChangeClass + "NgaMy");
                // A follower of the chosen class blocks the change. OK then closes the popup and
                // opens the follower menu.
                Assert.Contains("Đồng hành của bạn đã thuộc môn phái [ffff00]Nga My[-]", h.Run("click " + ChangeClass + "BtnConfirm"));
                h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.False(Harness.Shown(ChangeClass));
                Assert.Equal(HomeMenuController.GameMenu.FollowerMenu, HomeMenuController.staticScript.historyMenu[HomeMenuController.staticScript.historyMenu.Count - 1]);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The skill books of Tàng Kinh Các ----

    [Fact]
    public void SkillBooks_ShowTheLevelsAndUseTheBooksOnLearn()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0");
            // The power is kept so it can be compared after the books are used.
            var power = Main.numMetaPower;
            string books = h.Run("call CharacterMenuController.OnClickBtnTangKinhCac");
            Assert.Contains(Tkc + "GroupTabUsing/3/Label: Sách Nội Công", books);
            // The scene's first book (named "0") stays where the popup holds it; Init adds four.
            Assert.Contains(Tkc + "0/LblQuantity: Số lượng: [00ff00]10[-]\\nĐã dùng: 300/300", books);
            // The second book level holds 4 books, 40 of 300 are used, and each used book adds one
            // strength point.
            Assert.Contains(Tkc + "GroupBookUsing/1/LblQuantity: Số lượng: [00ff00]4[-]\\nĐã dùng: 40/300", books);
            Assert.Contains(Tkc + "GroupBookUsing/1/LblPoint: Tăng [00ff00]40[-] điểm Sức Mạnh", books);
            Assert.Contains(Tkc + "GroupBookUsing/4/LblName: [ffff00]Sách cấp 5[-]", books);
            // The first level is full at 300/300, so it shows complete and its use button is
            // disabled.
            Assert.True(Book(0).Complete.activeSelf);
            Assert.False(Book(0).BtnUse.isEnabled);
            Assert.True(Book(1).BtnUse.isEnabled);
            Assert.False(Book(1).Complete.activeSelf);

            // The use popup gets the quantity 4, which is every book of that level.
            h.Run("call TKCPopupController.OnClickBtnUsingBook " + Tkc + "GroupBookUsing/1", "type PopupMenuController/PopupUsingItem/InputQuantity 4");
            string used = h.Run("call PopupUsingItemController.OnClickBtnUsing", "wait 1");
            Assert.Contains("Sử dụng [ffff00][00ff00]Sách Sức Mạnh cấp 2[-][-] thành công", used);
            // 40 + 4 = 44 used, and 0 are left, shown in red.
            Assert.Contains(Tkc + "GroupBookUsing/1/LblQuantity: Số lượng: [ff0000]0[-]\\nĐã dùng: 44/300", used);
            Assert.Contains(Tkc + "GroupBookUsing/1/LblPoint: Tăng [00ff00]44[-] điểm Sức Mạnh", used);
            // With none left, the item is gone from the inventory.
            Assert.Null(GameManager.playerUser.GetItemById("it_6302"));

            // Closing the popup shows the character with the new points, four power each.
            string closed = h.Run("call TKCPopupController.ClosePopup");
            // 4 new strength points at 4 power each give 16.
            Assert.Equal(power + 16, Main.numMetaPower);
            Assert.Contains(Menu + "LblMetaPower: Lực chiến: " + Main.numMetaPower, closed);
        }
    }

    // Three books of a level and the material make one of the next; "all" makes as many as both allow.
    [Fact]
    public void SkillBooks_UpgradeOnceThenAll()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0", "call CharacterMenuController.OnClickBtnTangKinhCac");
            string view = h.Run("call TKCPopupController.ShowUpgradeBook");
            // Book requirements read as held/needed: 10 books against 3 per upgrade. Red marks a
            // shortfall, like 15 material against 16 on the fourth row.
            Assert.Contains(Tkc + "0/LblBookRequire: [00ff00]10[-]/[00ff00]3[-]", view);
            Assert.Contains(Tkc + "GroupUpgrade/1/LblName: [ffff00]Sách cấp 3[-]", view);
            Assert.Contains(Tkc + "GroupUpgrade/3/LblMaterialRequire: [ff0000]15[-]/[ff0000]16[-]", view);
            Assert.False(UpgradeButton(2, "BtnUpgradeOnce").isEnabled);

            // One upgrade of row 1 uses 3 of its 4 books, leaving 1, and adds one book to the next
            // level, which shows 1/3.
            string once = h.Run("call TKCPopupController.OnClickBtnUpgradeOnce " + Tkc + "GroupUpgrade/1", "wait 1");
            Assert.Contains(Tkc + "GroupUpgrade/1/LblBookRequire: [ff0000]1[-]/[ff0000]3[-]", once);
            // Row 1 shows 11 material held against 4 needed.
            Assert.Contains(Tkc + "GroupUpgrade/1/LblMaterialRequire: [00ff00]11[-]/[00ff00]4[-]", once);
            Assert.Contains(Tkc + "GroupUpgrade/2/LblBookRequire: [ff0000]1[-]/[ff0000]3[-]", once);
            // This item is expected to be 1 after the single upgrade.
            Assert.Equal(1, GameManager.playerUser.GetItemById("it_6305").quantity);

            // Ten books and eleven material at two each make three. The handlers read the row from
            // the object's name: the scene's first row, tab and book are all named "0".
            string confirm = h.Run("call TKCPopupController.OnClickBtnUpgradeAll " + Tkc + "0");
            // For the first row, 10 / 3 = 3 upgrades by books, and 11 / 2 = 5 by material. The
            // smaller number, 3, is made.
            Assert.Contains("PopupMenuController/PopupUpgradeMaterial/LblQuantity: x3", confirm);
            Assert.Contains("PopupMenuController/PopupUpgradeMaterial/LblSilver: 9", confirm);
            // The material spent is 3 upgrades × 2 = 6. The silver shown is 9.
            Assert.Contains("PopupMenuController/PopupUpgradeMaterial/LblMaterial: 6", confirm);
            string all = h.Run("call PopupUpgradeMaterialController.OnClickOk", "wait 1");
            Assert.Contains(Tkc + "0/LblBookRequire: [ff0000]1[-]/[ff0000]3[-]", all);
            Assert.Contains(Tkc + "GroupUpgrade/1/LblBookRequire: [00ff00]4[-]/[00ff00]3[-]", all);
            // Row 0 keeps 10 - 9 = 1 book, and row 1 goes from 1 to 4.
            Assert.Equal(5, GameManager.playerUser.GetItemById("it_6304").quantity);
            // With 4 books against 3 needed, row 1's upgrade-all button is enabled again.
            Assert.True(UpgradeButton(1, "BtnUpgradeAll").isEnabled);

            // The other tracks: two books of the first level are too few.
            h.Run("call TKCPopupController.OnClickTabUpgradeBook " + Tkc + "GroupTabUpgrade/1");
            // On the second track, the first row's single upgrade is disabled, because 2 books are
            // fewer than 3.
            Assert.False(UpgradeButton(0, "BtnUpgradeOnce").isEnabled);
        }
    }

    // Errors: a refused use shows the server's message and changes nothing; no config, no popup.
    [Fact]
    public void SkillBooks_RefusedUseAndMissingConfig()
    {
        string data = Harness.CopyData();
        try
        {
            // The use answer is replaced by the limit refusal.
            File.Copy(Path.Combine(data, "tkc", "use.limit.json"), Path.Combine(data, "tkc", "use.json"), true);
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu CharacterInfo 0", "call CharacterMenuController.OnClickBtnTangKinhCac",
                    "call TKCPopupController.OnClickBtnUsingBook " + Tkc + "GroupBookUsing/1", "type PopupMenuController/PopupUsingItem/InputQuantity 2");
                Assert.Contains("Sách cấp này đã dùng đủ 300 quyển", h.Run("call PopupUsingItemController.OnClickBtnUsing", "wait 1"));
                // The refused use leaves the 4 books held.
                Assert.Equal(4, GameManager.playerUser.GetItemById("it_6302").quantity);
                // It also leaves the used count of the second strength level at 40.
                Assert.Equal(40, Main.tangkinhcac.strength_book[1].quantity_used);

                h.Run("call TKCPopupController.ClosePopup");
                // Clearing the static config makes the Tàng Kinh Các button show the missing-data
                // message instead of the popup.
                GameManager.gameData.tangkinhcac = null;
                Assert.Contains("Thiếu dữ liệu Tàng Kinh Các", h.Run("call CharacterMenuController.OnClickBtnTangKinhCac"));
                Assert.False(Harness.Shown("PopupMenuController/PopupTangKinhCac"));
            }
        }
        finally { Directory.Delete(data, true); }
    }
}

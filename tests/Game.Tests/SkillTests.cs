// The skills, through the player's commands from the start: the active and passive slots,
// adding skill points, equipping from the list, Thoái Cốt (reset) and the level-120 secret book.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SkillTests
{
    const string Menu = "HomeMenuController/SkillMenuObj/";
    const string UpPopup = "PopupMenuController/PopupSkillUpgrade/";
    const string Book = "PopupMenuController/PopupUpgradeMatTich120/";

    /// <summary>Boots, registers an account, enters the home screen and opens the skills on a tab
    /// (0 active, 1 passive, 2 all).</summary>
    static void OpenSkills(Harness h, int tab = 0)
    {
        h.EnterHome();
        // The tab number is passed as a text argument of the call command, and a wait of 1 follows
        // it before any list or label is read.
        h.Run("call HomeMenuController.TryEnableMenu SkillMenu " + tab, "wait 1");
    }

    /// <summary>The scene path of the row of a scrolled list of the skill screen that shows the skill.</summary>
    static string Row(string scroll, string skillId)
    {
        // Only shown rows that carry a skill are searched, so hidden rows and rows without a skill
        // are skipped. First throws when no such row has the id, which fails the test instead of
        // yielding a wrong path.
        GameObject row = EngineLoop.Find(Menu + scroll).GetComponent<InfiniteScroll>().listItemInScroll
            .First(r => r.activeSelf && SkillOf(r) != null && SkillOf(r).id == skillId);
        // The full scene path is returned so it can be appended to a call command, in the same way
        // as the fixed slot paths like Menu + "SkillSlot1".
        return EngineLoop.PathOf(row.transform);
    }

    /// <summary>The skill of a row: the list of all skills has slot rows, the list to choose from info rows.</summary>
    static SkillScript SkillOf(GameObject row)
    {
        // The list is identified by the row's grandparent name. Rows under ListSkillScroll read
        // their skill from SkillSlotObject, and rows in any other list read it from
        // SkillInfoObject. If a row lacks the chosen component, GetComponent returns null and the
        // property read throws.
        return row.transform.parent.parent.name == "ListSkillScroll"
            ? row.GetComponent<SkillSlotObject>().skillScript : row.GetComponent<SkillInfoObject>().skillScript;
    }

    static string[] Rows(string scroll)
    {
        // Rows applies the same filter as Row but keeps list order. Tests compare that order
        // directly unless they sort it first, as the first test does.
        return EngineLoop.Find(Menu + scroll).GetComponent<InfiniteScroll>().listItemInScroll
            .Where(r => r.activeSelf && SkillOf(r) != null).Select(r => SkillOf(r).id).ToArray();
    }

    static SkillScript Skill(string id)
    {
        // Skill looks the skill up on GameManager.playerUser at each call, so an assert sees the
        // state left by the last server reply.
        return GameManager.playerUser.GetSkillById(id);
    }

    static CharacterScript Main
    {
        get { return GameManager.playerUser.mainChar; }
    }

    static bool Enabled(string path)
    {
        // Enabled reads UIButton.isEnabled, which is separate from whether the button is shown.
        // Harness.Shown checks visibility.
        return EngineLoop.Find(path).GetComponent<UIButton>().isEnabled;
    }

    static int Quantity(string parentId)
    {
        ItemScript item = GameManager.playerUser.GetItemByParentId(parentId);
        // A missing item counts as 0, so a check for 0 holds whether the stack was removed or kept
        // empty.
        return item == null ? 0 : item.quantity;
    }

    // A point is added to an active skill, another skill is equipped from the list, and
    // Thoái Cốt gives the points back.
    [Fact]
    public void Skills_AddPointEquipAndReset()
    {
        using (var h = new Harness())
        {
            OpenSkills(h);
            // h.Run returns text made of "path: value" lines, so every check here is a substring
            // match on that text.
            string detail = h.Run("call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot1");
            Assert.Contains(Menu + "LblName: La Hán Trận - Cấp 8", detail);
            Assert.Contains(Menu + "LblMana: [00adee]MP: 26[-]", detail);

            string popup = h.Run("call SkillMenuController.OnClickUpgrade");
            // The popup shows the current value and the next one: +155% at level 8 and +160% at
            // level 9.
            Assert.Contains(UpPopup + "LblValue: +155%", popup);
            Assert.Contains(UpPopup + "LblNewValue: +160%", popup);
            string added = h.Run("call PopupSkillUpgradeController.OnClickBtnUpgrade", "wait 1");
            Assert.Contains(Menu + "LblName: La Hán Trận - Cấp 9", added);
            // The player starts with 2 points, as the refused-point test shows. One point raises
            // the skill from level 8 to 9 and leaves 2 - 1 = 1.
            Assert.Contains(UpPopup + "LblSkillPoint: Điểm kỹ năng: [00ff00]1", added);
            Assert.Equal(9, Skill("s_7001").level);

            h.Run("call PopupSkillUpgradeController.ClosePopup",
                "call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot2", "call SkillMenuController.OnClickBtnChange");
            // The list to choose from leaves out s_7002, which is equipped in slot 2. It is sorted
            // because its order is not checked here.
            Assert.Equal(new[] { "s_7004", "s_7007" }, Rows("SkillSelectScroll").OrderBy(x => x).ToArray());
            h.Run("call SkillMenuController.OnClickSkillSelectObject " + Row("SkillSelectScroll", "s_7007"), "wait 1");
            // left_frame always has four entries, with empty strings for the empty slots. Choosing
            // s_7007 puts it in slot 2 and unequips s_7002.
            Assert.Equal(new[] { "s_7001", "s_7007", "", "" }, Main.left_frame.ToArray());
            Assert.True(Skill("s_7007").equipped);
            Assert.False(Skill("s_7002").equipped);

            Assert.Contains("LblMessage: Dùng [ffff00]24[-] Thoái Cốt Đơn để tẩy điểm kỹ năng?", h.Run("call SkillMenuController.OnClickBtnReset"));
            h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // The reset holds 30 Thoái Cốt Đơn, as the refused test shows. It spends 24 of them,
            // leaving 30 - 24 = 6, and sets skill_point to 24 and both equipped skills to level 0.
            Assert.Equal(24, Main.skill_point);
            Assert.Equal(6, Quantity("item_thoaicotdon"));
            Assert.Equal(0, Skill("s_7001").level);
            Assert.Equal(0, Skill("s_7007").level);
            // A second reset is refused because the 6 left are fewer than the 24 it asks for.
            Assert.Contains("Không đủ Thoái Cốt Đơn", h.Run("call SkillMenuController.OnClickBtnReset"));
        }
    }

    // The passive tab keeps the level-120 slot locked below level 120; a point added to the
    // equipped passive keeps it in its slot; the list to choose from holds the other passives.
    [Fact]
    public void PassiveTab_LevelsTheEquippedPassiveAndListsTheOthers()
    {
        using (var h = new Harness())
        {
            OpenSkills(h, 1);
            // show dumps every label under the menu, including the lock label of the level-120
            // passive slot.
            Assert.Contains(Menu + "Passive120/LockGroup/Label: Mở ở cấp 120", h.Run("show " + Menu));
            Assert.Contains(Menu + "LblName: Bất Động Minh Vương - Cấp 3", h.Run("call SkillMenuController.OnClickActiveSkillEquip " + Menu + "Passive"));
            // A passive skill has no mana cost, so LblMana is left as an empty string.
            Assert.Equal("", EngineLoop.Find(Menu + "LblMana").GetComponent<UILabel>().text);

            string added = h.Run("call SkillMenuController.OnClickUpgrade", "call PopupSkillUpgradeController.OnClickBtnUpgrade", "wait 1");
            Assert.Contains(Menu + "LblName: Bất Động Minh Vương - Cấp 4", added);
            Assert.Equal("s_7003", Main.right_frame[0]);
            Assert.True(Skill("s_7003").equipped);
            // The point raises the skill from level 3 to 4, takes skill_point from 2 to 1, and
            // keeps s_7003 in right_frame[0].
            Assert.Equal(1, Main.skill_point);

            h.Run("call PopupSkillUpgradeController.ClosePopup", "call SkillMenuController.OnClickBtnChange");
            // The choice list holds only the unequipped passives, in this exact order.
            Assert.Equal(new[] { "s_7005", "s_7008" }, Rows("SkillSelectScroll"));
        }
    }

    // The level-120 passive is raised with the secret books: the lower books are bound into
    // a higher one, which the skill then uses up.
    [Fact]
    public void SecretBook120_BindsBooksThenRaisesTheSkill()
    {
        using (var h = new Harness())
        {
            OpenSkills(h, 2);
            // Tab 2 lists all eight skills, and the order is checked exactly.
            Assert.Equal(new[] { "s_7001", "s_7002", "s_7005", "s_7007", "s_7003", "s_7004", "s_7008", "s_7006" }, Rows("ListSkillScroll"));
            string row = Row("ListSkillScroll", "s_7006");
            Assert.Contains(Menu + "LblQuantityMatTich: 0/1", h.Run("call SkillMenuController.OnClickActiveSkillEquip " + row));
            // s_7006 needs 1 book and has 0, so the raise button is disabled. On this skill
            // BtnMatTich is shown in place of the upgrade and reset buttons.
            Assert.False(Enabled(Menu + "BtnTangCap120"));
            Assert.True(Harness.Shown(Menu + "BtnMatTich"));
            Assert.False(Harness.Shown(Menu + "BtnUpgrade") || Harness.Shown(Menu + "BtnResetSkill"));

            // Row 0 of the book popup needs 5 lower books, and the player holds 6.
            Assert.Contains(Book + "0/LblItemRequire: 6/5", h.Run("call SkillMenuController.OnClickBtnMatTich"));
            Assert.Contains("PopupUpgradeMaterial/LblQuantity: x1", h.Run("call PopupUpgradeMatTich120Controller.OnClickBtnUpgradeAll " + Book + "0"));
            // Binding all turns 5 of them into x1 higher book and leaves 6 - 5 = 1.
            Assert.Contains(Book + "0/LblItemRequire: 1/5", h.Run("call PopupUpgradeMaterialController.OnClickOk", "wait 1"));
            Assert.Equal(1, Quantity("item_mattich_so"));
            Assert.Equal(1, Quantity("item_mattich_trung"));

            // A second press on the same row closes the detail; a third opens it again.
            string again = h.Run("call PopupUpgradeMatTich120Controller.ClosePopup", "call SkillMenuController.OnClickActiveSkillEquip " + row,
                "call SkillMenuController.OnClickActiveSkillEquip " + row);
            // After the reopen, the detail shows the bound book as 1/1.
            Assert.Contains(Menu + "LblQuantityMatTich: 1/1", again);
            // The raise spends the book, so the next level needs 2. skill_point is still 2, which
            // shows that no points are spent.
            string raised = h.Run("call SkillMenuController.OnClickBtnTangCap120", "wait 1");
            Assert.Contains(Menu + "LblName: Đạt Ma Tâm Kinh - Cấp 1", raised);
            Assert.Contains(Menu + "LblQuantityMatTich: 0/2", raised);
            Assert.Equal(0, Quantity("item_mattich_trung"));
            Assert.Equal(1, Skill("s_7006").level);
            Assert.Equal(2, Main.skill_point);
        }
    }

    // Rules: a locked slot does nothing; an unlearned skill shows the hint; points run out;
    // the equipped skills are swapped, then the swap is cancelled or saved.
    [Fact]
    public void SkillRules_LocksHintsPointsAndSwap()
    {
        using (var h = new Harness())
        {
            OpenSkills(h, 2);
            h.Run("call SkillMenuController.OnClickActiveSkillEquip " + Row("ListSkillScroll", "s_7004"));
            // BtnUpgrade stays shown next to the hint, so points can still be added to the
            // unlearned skill.
            Assert.True(Harness.Shown(Menu + "LblHint"));
            Assert.True(Harness.Shown(Menu + "BtnUpgrade"));

            h.Run("call SkillMenuController.OnClickChangeTab " + Menu + "BtnActive");
            // Slot 3 is locked, so pressing it opens no detail and no LblName appears in the
            // output.
            Assert.DoesNotContain("LblName", h.Run("call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot3"));

            h.Run("call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot1", "call SkillMenuController.OnClickUpgrade");
            // Two points take skill_point from 2 to 0 and the level from 8 to 10. With none left,
            // the popup's BtnUpgrade is disabled and the menu's BtnUpgrade is hidden.
            string spent = h.Run("call PopupSkillUpgradeController.OnClickBtnUpgrade", "wait 1", "call PopupSkillUpgradeController.OnClickBtnUpgrade", "wait 1");
            Assert.Contains(UpPopup + "LblSkillPoint: Điểm kỹ năng: [00ff00]0", spent);
            Assert.Equal(10, Skill("s_7001").level);
            Assert.False(Enabled(UpPopup + "BtnUpgrade"));
            Assert.False(Harness.Shown(Menu + "BtnUpgrade"));

            h.Run("call PopupSkillUpgradeController.ClosePopup", "call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot1");
            Assert.True(Enabled(Menu + "BtnSwap"));
            h.Run("call SkillMenuController.OnClickBtnSwap", "call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot1",
                "call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot2");
            // In swap mode, picking slot 1 and then slot 2 exchanges the frames at once, before
            // anything is saved.
            Assert.Equal(new[] { "s_7002", "s_7001", "", "" }, Main.left_frame.ToArray());
            Assert.Equal("Hủy", EngineLoop.Find(Menu + "BtnRemove/Label").GetComponent<UILabel>().text);
            // In swap mode BtnRemove reads Hủy, and pressing it puts the frames back in their
            // earlier order.
            h.Run("call SkillMenuController.OnClickBtnRemove");
            Assert.Equal(new[] { "s_7001", "s_7002", "", "" }, Main.left_frame.ToArray());

            h.Run("call SkillMenuController.OnClickBtnSwap", "call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot2",
                "call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot1", "call SkillMenuController.OnClickBtnChange", "wait 1");
            // Picking in the reverse order gives the same swap. BtnChange keeps it and returns the
            // menu to the Active state.
            Assert.Equal(new[] { "s_7002", "s_7001", "", "" }, Main.left_frame.ToArray());
            Assert.Equal(SkillMenuController.SkillMenuState.Active, HomeMenuController.staticScript.SkillMenuObj.GetComponent<SkillMenuController>().CurrentState);
        }
    }

    // Errors: the server's refusals of a point, of the reset and of binding books are shown,
    // and nothing changes.
    [Fact]
    public void Skills_ServerRefusalsChangeNothing()
    {
        // The test works on a copy of the data, so overwriting its JSON files leaves other tests
        // unaffected. The finally block deletes the copy even when an assert fails.
        string data = Harness.CopyData();
        try
        {
            foreach (string path in new[] { "addpoint", "thoaicot", "mattich120" })
                File.Copy(Path.Combine(data, "skill", path + ".fail.json"), Path.Combine(data, "skill", path + ".json"), true);
            using (var h = new Harness(data))
            {
                OpenSkills(h);
                h.Run("call SkillMenuController.OnClickActiveSkillEquip " + Menu + "SkillSlot1", "call SkillMenuController.OnClickUpgrade");
                Assert.Contains("LblMessage(Clone): Không đủ điểm kỹ năng", h.Run("call PopupSkillUpgradeController.OnClickBtnUpgrade", "wait 1"));
                Assert.Equal(8, Skill("s_7001").level);
                // The refusal is shown as a message, and the level stays at 8 with 2 points.
                Assert.Equal(2, Main.skill_point);

                h.Run("call PopupSkillUpgradeController.ClosePopup", "call SkillMenuController.OnClickBtnReset");
                Assert.Contains("LblMessage(Clone): Nhân vật đang trong trận chiến, không thể tẩy điểm", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));
                // The refused reset keeps all 30 Thoái Cốt Đơn and the skill's level.
                Assert.Equal(30, Quantity("item_thoaicotdon"));
                Assert.Equal(8, Skill("s_7001").level);

                h.Run("call SkillMenuController.OnClickBtnMatTich");
                Assert.Contains("LblMessage(Clone): Không đủ Mật Tịch để nâng cấp", h.Run("call PopupUpgradeMatTich120Controller.OnClickBtnUpgrade " + Book + "0", "wait 1"));
                Assert.Equal(6, Quantity("item_mattich_so"));
                // The refused binding leaves 6 lower books and 0 higher ones.
                Assert.Equal(0, Quantity("item_mattich_trung"));
            }
        }
        finally
        {
            // The delete is recursive, so the skill folder and its files go with the copy.
            Directory.Delete(data, true);
        }
    }
}

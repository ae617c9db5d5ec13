// Followers, the blacksmith, the mystic blacksmith, Huyền Tinh and the
// Võ Lâm Phổ codex, through the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FollowerSmithTests
{
    /// <summary>
    /// Path prefix for the follower menu's objects. The harness's returned text lists each label as
    /// its path, a colon and its text, so an expected line is this prefix joined to a child name.
    /// </summary>
    const string Follower = "HomeMenuController/FollowerMenuObj/";
    /// <summary>
    /// Path prefix for the blacksmith menu's objects. It is used both in expected label lines and
    /// in click commands.
    /// </summary>
    const string Smith = "HomeMenuController/BlacksmithMenuObj/";
    /// <summary>
    /// Prefix of the dialog message label. Appending the expected text means an assertion matches
    /// that text only when it shows in the dialog, not in some other label.
    /// </summary>
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";

    static void EnterHome(Harness h)
    {
        // Every test starts from the home screen before opening a menu.
        h.EnterHome();
    }

    /// <summary>Opens the follower menu and recruits a follower with silver.</summary>
    static string Recruit(Harness h)
    {
        // Opens the follower menu, then takes the silver recruit. The waits give the menu and the
        // recruit response time to settle before the text is returned. Callers read that text to
        // check the new follower's labels.
        return h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1",
            "call FollowerMenuController.OnClickBtnRecruitment", "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
    }

    /// <summary>
    /// Looks up the character with id c_300001, which the default recruit response gives the first
    /// follower. It is looked up anew on each use, so it reads null once the follower is disbanded.
    /// </summary>
    static CharacterScript Recruited { get { return GameManager.playerUser.GetCharacterById("c_300001"); } }

    // Recruit, deploy, cultivate and keep the new stats, train with Thần Nông Đơn, then disband.
    [Fact]
    public void Followers_RecruitDeployCultivateTrainAndDisband()
    {
        // The parameterless harness runs on the default data, so this test writes no files and
        // needs no cleanup.
        using (var h = new Harness())
        {
            EnterHome(h);
            string recruit = Recruit(h);
            Assert.Contains(Follower + "LblName: [ffff00]Tĩnh Huyền [Nga My][-]", recruit);
            // Silver shows 105,400 after the silver recruit, and the recruit counter holds one.
            Assert.Contains("HudController/LblSilver: 105,400", recruit);
            Assert.Equal(1, GameManager.playerUser.totalFollowerRecruitingSilver);

            // Deploying turns the deploy button's label into the rest label and sets the
            // character's follower flag.
            Assert.Contains(Follower + "BtnXuatChien/Label: Nghỉ ngơi", h.Run("call FollowerMenuController.OnClickBtnUsingFollower", "wait 1"));
            Assert.True(Recruited.follower);

            // The cultivation roll costs silver: 105,400 before and 82,900 after, so one normal
            // cultivation costs 22,500 here.
            string cultivate = h.Run("call FollowerMenuController.OnClickBtnUpgradeNormal", "call PopupUpgradeFollowerController.OnClickBtnUpgrade", "wait 1");
            // Each line holds the rolled value and its change: 43(+3), 54(-1), 64(+4) and 47(+2).
            // Green marks a gain and red a loss, so the values before were 40, 55, 60 and 45.
            Assert.Contains("PopupMenuController/PopupUpgradeFollower/LblNewValue: [00ff00]43(+3)[-]\\n[ff0000]54(-1)[-]\\n[00ff00]64(+4)[-]\\n[00ff00]47(+2)[-]", cultivate);
            Assert.Contains("HudController/LblSilver: 82,900", cultivate);
            // After saving, the old-value column shows the rolled values, and strength reads 43.
            // Together these prove the save kept the roll, including the stat that fell.
            Assert.Contains("PopupMenuController/PopupUpgradeFollower/LblOldValue: 43\\n54\\n64\\n47",
                h.Run("call PopupUpgradeFollowerController.OnClickBtnSave", "wait 1"));
            Assert.Equal(43, Recruited.strength);

            // The upgrade popup is closed first so that the super-upgrade button opens it again in
            // its training mode. Only OnClickBtnUpgrade1 is pressed, so just one training is
            // spent.
            string train = h.Run("call PopupUpgradeFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnUpgradeSuper",
                "call PopupUpgradeFollowerController.OnClickBtnUpgrade1", "wait 1");
            // One training is enough here to raise the follower's tier, shown in the dialog. The
            // bar then reads 20 of 800.
            Assert.Contains(Dialog + "[00ff00]Đồng hành lên bậc 3[-]", train);
            Assert.Contains("PopupMenuController/PopupUpgradeFollower/ExpBar/Label: 20/800", train);
            // After the training, 50 Thần Nông Đơn remain, and the follower gains s_8004 in its
            // bonus skills.
            Assert.Equal(50, GameManager.playerUser.GetItemByParentId("item_thannongdon").quantity);
            Assert.Contains("s_8004", Recruited.bonus_frame);

            // Disbanding asks for confirmation. The OK press runs in a second call, after the
            // confirm message exists.
            h.Run("call PopupUpgradeFollowerController.ClosePopup", "call FollowerMenuController.OnclickBtnDisband");
            h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // Disbanding removes the follower character and its skill s_8001. It also clears the
            // name label to an empty string rather than leaving the old name.
            Assert.Null(Recruited);
            Assert.Null(GameManager.playerUser.GetSkillById("s_8001"));
            Assert.Equal(string.Empty, EngineLoop.Find(Follower + "LblName").GetComponent<UILabel>().text);
        }
    }

    // The follower's skills, the red promotion, the red skills' training and refresh, and Thần
    // Nông Đơn made into its higher grade.
    [Fact]
    public void RedFollower_PromotesTrainsAndRefreshesSkills()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            Recruit(h);
            // The normal skill refresh fills the first two of the four left slots and puts s_8012
            // in the first right slot.
            h.Run("call FollowerMenuController.OnClickBtnSkillFollower", "call PopupSkillFollowerController.OnClickBtnRefresh", "wait 1");
            Assert.Equal(new[] { "s_8001", "s_8011", "", "" }, Recruited.left_frame);
            Assert.Equal("s_8012", Recruited.right_frame[0]);

            // Opening the red promotion shows the material line, 5 held of 5 needed, so the
            // upgrade can proceed.
            string red = h.Run("call PopupSkillFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnUpgradeRedFollower");
            Assert.Contains("PopupMenuController/PopupUpgradeFollowerRed/lblMaterial: [ff0000]Hồng Tinh Thạch[-]\\n5/5", red);
            h.Run("call PopupUpgradeFollowerRedController.OnClickBtnUpgrade", "wait 1");
            // Promotion raises qualityNum to 5 and starts the bonus skills with s_8101.
            Assert.Equal(5, Recruited.qualityNum);
            Assert.Equal("s_8101", Recruited.bonus_frame[0]);

            const string Skills = "PopupMenuController/PopupSkillFollower/";
            // Tapping the first red skill slot shows the remaining training turns. It must come
            // before OnClickUpgradeSkillRed, which acts on the selected slot.
            string slot = h.Run("call FollowerMenuController.OnClickBtnSkillFollower",
                "call PopupSkillFollowerController.OnClickBtnSkillRedSlot " + Skills + "listSkillRedSlot0");
            Assert.Contains(Skills + "lblUpgradeSkillRed: Lượt truyền công còn lại: 3/3", slot);
            // The first press starts a training, and the turn counter becomes 1.
            Assert.Contains(Dialog + "Bắt đầu truyền công cho kỹ năng \"Từ Hàng Phổ Độ\"", h.Run("call PopupSkillFollowerController.OnClickUpgradeSkillRed", "wait 1"));
            Assert.Equal(1, GameManager.playerUser.skill_train.turn);
            // Selecting the same slot again and pressing the same button collects the training
            // instead of starting one. It grants 150 mastery points and ends the training.
            string reward = h.Run("call PopupSkillFollowerController.OnClickBtnSkillRedSlot " + Skills + "listSkillRedSlot0",
                "call PopupSkillFollowerController.OnClickUpgradeSkillRed", "wait 1");
            Assert.Contains(Dialog + "Đã nhận được 150 điểm thuần thục", reward);
            Assert.False(GameManager.playerUser.skill_train.IsOnTraining);

            // The red refresh replaces all three bonus skills and spends item_tamphapquyet,
            // leaving 2.
            h.Run("call PopupSkillFollowerController.OnClickBtnRefreshRed", "wait 1");
            Assert.Equal(new[] { "s_8201", "s_8202", "s_8203" }, Recruited.bonus_frame);
            Assert.Equal(2, GameManager.playerUser.GetItemByParentId("item_tamphapquyet").quantity);

            // The Thần Nông Đơn upgrade popup has rows named 10 and 50. The needed amount is five
            // per made pill: 10 needs 50 and 50 needs 250.
            string tnd = h.Run("call PopupSkillFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnUpgradeSuper",
                "call PopupUpgradeFollowerController.OnClickBtnUpgradeTND");
            // With 60 held, the label turns green where 60 covers 50 and red where it falls short
            // of 250.
            Assert.Contains("PopupMenuController/PopupUpgradeTND/10/LblItemRequire: [00ff00]60[-] / 50", tnd);
            Assert.Contains("PopupMenuController/PopupUpgradeTND/50/LblItemRequire: [ff0000]60[-] / 250", tnd);
            // Making the 10 row takes 50 of the 60 pills, leaving 10, and gives 10 of the higher
            // grade.
            string made = h.Run("call PopupUpgradeThanNongDonController.OnClickBtnUpgrade PopupMenuController/PopupUpgradeTND/10", "wait 1");
            Assert.Contains(Dialog + "Nhận được [ff0000]Thần Nông Đơn Cao Cấp[-] x10", made);
            Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thannongdon").quantity);
            Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thannongdon_cc").quantity);
        }
    }

    // With two followers the player selects each by its slot, and a tapped skill of the
    // selected follower shows its details.
    [Fact]
    public void Followers_SelectsEachFollowerAndShowsItsSkill()
    {
        // This test rewrites a response file while the harness runs, so it works on its own copy
        // of the server data.
        string data = Harness.CopyData();
        // The finally block deletes that copy even when an assertion fails. The harness is
        // disposed first because its using block ends inside the try.
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                Recruit(h);
                // recruit.json is the response file for a recruit. The harness reads it at request
                // time, so rewriting it between recruits makes the second recruit return a
                // different follower.
                string recruit = Path.Combine(data, "follower", "recruit.json");
                // Swapping the id, class, name and the s_800 skill prefix for s_830 makes a
                // distinct second follower. For example, s_8001 becomes s_8301, the skill checked
                // at the end of this test.
                File.WriteAllText(recruit, File.ReadAllText(recruit).Replace("c_300001", "c_300002").Replace("char_ngamy", "char_thieulam")
                    .Replace("Tĩnh Huyền", "Huyền Trừng").Replace("s_800", "s_830"));
                // The main character is raised to level 40 before the further recruit; the refusal
                // test does the same before its second recruit.
                GameManager.playerUser.mainChar.level = 40;
                // The follower menu is already open, so only the recruitment popup is driven here.
                h.Run("call FollowerMenuController.OnClickBtnRecruitment", "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
                // Three characters: the main character and two followers.
                Assert.Equal(3, GameManager.playerUser.characters.Count);

                // Slot 2, then slot 1, then slot 2 again. Each pick must change the name label,
                // not just the first.
                Assert.Contains(Follower + "LblName: [ffff00]Huyền Trừng [Thiếu Lâm][-]", h.Run("call FollowerMenuController.OnClickIconDeTu " + Follower + "2"));
                Assert.Contains(Follower + "LblName: [ffff00]Tĩnh Huyền [Nga My][-]", h.Run("call FollowerMenuController.OnClickIconDeTu " + Follower + "1"));
                Assert.Contains(Follower + "LblName: [ffff00]Huyền Trừng [Thiếu Lâm][-]", h.Run("call FollowerMenuController.OnClickIconDeTu " + Follower + "2"));

                const string Skills = "PopupMenuController/PopupSkillFollower/";
                // With the second follower selected, its first skill slot holds s_8301, which came
                // from the rewritten s_8001. The label matches that skill's name with its level.
                string skill = h.Run("call FollowerMenuController.OnClickBtnSkillFollower", "call PopupSkillFollowerController.OnClickBtnSkillSlot " + Skills + "listSkillSlot0");
                Assert.Contains(Skills + "LblName: " + GameManager.playerUser.GetSkillById("s_8301").GetNameWithLevel, skill);
                // Tapping a skill slot opens the details group.
                Assert.True(EngineLoop.Find(Skills + "DetailGroup").activeSelf);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Rules: the recruit's level gate, too little coin, a server refusal, and training without
    // enough Thần Nông Đơn.
    [Fact]
    public void Followers_RefuseBelowTheLevelShortOfCoinAndOnServerError()
    {
        // A copy of the server data, because the recruit response is swapped for a failing one
        // later in this test.
        string data = Harness.CopyData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // The level gate is checked on the recruitment button. The menu is opened before
                // the level is lowered to 14.
                h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1");
                GameManager.playerUser.mainChar.level = 14;
                // Level 14 is refused with the level-15 message, shown in the confirm message.
                // Level 25 then lets the later recruits through.
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Cần đạt cấp 15 để mở tính năng này", h.Run("call FollowerMenuController.OnClickBtnRecruitment"));
                GameManager.playerUser.mainChar.level = 25;

                // 20 coin is below the 50 the coin recruit asks for, so the coin recruit is
                // refused.
                GameManager.playerUser.player.coin = 20;
                string coin = h.Run("call FollowerMenuController.OnClickBtnRecruitment", "call PopupRecruitmentController.OnClickCoinRecruit", "wait 1");
                Assert.Contains("Không đủ KNB, cần [ffff00]50 KNB[-]", coin);
                // Only the main character remains, so a refused recruit adds nothing.
                Assert.Single(GameManager.playerUser.characters);

                // The popup is closed first, and the silver recruit then succeeds, so the follower
                // exists for the training check.
                h.Run("call PopupRecruitmentController.ClosePopup", "call FollowerMenuController.OnClickBtnRecruitment",
                    "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
                // Removing the whole Thần Nông Đơn stack leaves none for training.
                GameManager.playerUser.RemoveItem(GameManager.playerUser.GetItemByParentId("item_thannongdon"));
                // The 50-pill training is refused with the not-enough message, and
                // level_individual stays at 2.
                string none = h.Run("call FollowerMenuController.OnClickBtnUpgradeSuper", "call PopupUpgradeFollowerController.OnClickBtnUpgrade50", "wait 1");
                Assert.Contains(Dialog + GameText.MENUPU_NOTENOUGH_TND, none);
                Assert.Equal(2, Recruited.level_individual);

                // Overwriting recruit.json with recruit.fail.json mid-run makes the next recruit
                // answer with the server's refusal.
                File.Copy(Path.Combine(data, "follower", "recruit.fail.json"), Path.Combine(data, "follower", "recruit.json"), true);
                GameManager.playerUser.mainChar.level = 40;
                string refused = h.Run("call PopupUpgradeFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnRecruitment",
                    "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
                // The refusal text is shown, and the character count stays at two: the main
                // character and the one follower.
                Assert.Contains("Đệ tử đã đủ số lượng", refused);
                Assert.Equal(2, GameManager.playerUser.characters.Count);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // The blacksmith breaks equipment down into material, forges with it, and its tabs switch.
    [Fact]
    public void Blacksmith_BreaksDownAndForges()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // OnBtnTuDongClick fills the breakdown selection by itself. The breakdown button
            // enables only after that.
            h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "call ThoRenController.OnBtnTuDongClick");
            Assert.True(EngineLoop.Find(Smith + "BtnDungLuyen").GetComponent<UIButton>().isEnabled);
            // Breaking down it_5006 removes it and yields 10 Thiết Khoáng. The five-unit wait lets
            // the breakdown finish before the text is read.
            Assert.Contains(Dialog + "Đã nhận x10 [ffffff]Thiết Khoáng[-]", h.Run("call ThoRenController.OnBtnDungLuyenClick", "wait 5"));
            Assert.Null(GameManager.playerUser.GetItemById("it_5006"));
            Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thietkhoang").quantity);

            // The forge tab compares held material with what each group needs. Green has 10 of 10,
            // so its button enables. Blue has 0 of 10, shown red inside blue markup, so its button
            // stays disabled.
            string tab = h.Run("click " + Smith + "BtnRenTrangBi", "wait 1");
            Assert.Contains(Smith + "groupGreen/LblQuantity: [00ff00]10[-][00ff00]/10", tab);
            Assert.Contains(Smith + "groupBlue/LblQuantity: [00ADFF][ff0000]0[-][00ADFF]/10", tab);
            Assert.True(EngineLoop.Find(Smith + "groupGreen/BtnRen").GetComponent<UIButton>().isEnabled);
            Assert.False(EngineLoop.Find(Smith + "groupBlue/BtnRen").GetComponent<UIButton>().isEnabled);

            // The green forge spends all 10 Thiết Khoáng, so no stack remains. It makes it_16202
            // and shows its info popup.
            string forge = h.Run("call ThoRenController.OnBtnGroupGreenClick", "wait 5");
            Assert.Contains("PopupMenuController/PopupEquipmentInfo/LblName: [00ff00]Tăng Mạo[-]", forge);
            Assert.NotNull(GameManager.playerUser.GetItemById("it_16202"));
            Assert.Null(GameManager.playerUser.GetItemByParentId("item_thietkhoang"));
            // After the forge the menu is on its second tab object and the first is hidden, so the
            // tab buttons switch these objects.
            Assert.True(EngineLoop.Find(Smith + "listMenuObj1").activeSelf);
            Assert.False(EngineLoop.Find(Smith + "listMenuObj0").activeSelf);
        }
    }

    // A forge before the breakdown's effect ends: the effect's closing message counts what the
    // forge gave.
    [Fact]
    public void Blacksmith_ForgeDuringTheBreakdownEffectIsCountedInItsMessage()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // Only one unit is waited after the breakdown, so the forge starts while the breakdown
            // effect is still running.
            h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "call ThoRenController.OnBtnTuDongClick",
                "call ThoRenController.OnBtnDungLuyenClick", "wait 1", "click " + Smith + "BtnRenTrangBi");
            // The six-unit wait covers the effect's end. Its closing message then counts the one
            // Tăng Mạo the forge gave, not only the breakdown's material.
            Assert.Contains("Đã nhận x1 [00ff00]Tăng Mạo[-]", h.Run("call ThoRenController.OnBtnGroupGreenClick", "wait 6"));
        }
    }

    // Rules: a failed forge still spends its material, and a full bag stops the forge.
    [Fact]
    public void Blacksmith_FailedForgeSpendsMaterialAndFullBagRefuses()
    {
        string data = Harness.CopyData();
        try
        {
            // The failing forge response replaces item.json before the harness starts.
            File.Copy(Path.Combine(data, "thoren", "item.fail.json"), Path.Combine(data, "thoren", "item.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "call ThoRenController.OnBtnTuDongClick",
                    "call ThoRenController.OnBtnDungLuyenClick", "wait 3", "click " + Smith + "BtnRenTrangBi", "wait 1");
                // The bag size is saved and then set to the number of items held, which makes the
                // bag full.
                int size = GameManager.playerUser.inventory.size;
                GameManager.playerUser.inventory.size = GameManager.playerUser.getNumberItemInventory;
                // A full bag stops the forge with the full-inventory message before any material
                // is spent, so all 10 Thiết Khoáng remain.
                Assert.Contains(Dialog + GameText.LOG_BATTLE_FULLINVENTORY, h.Run("call ThoRenController.OnBtnGroupGreenClick", "wait 1"));
                Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thietkhoang").quantity);

                // The saved size is restored so the next forge passes the bag check and reaches
                // the failing response.
                GameManager.playerUser.inventory.size = size;
                // The failed forge shows CombineItemFailed. It still takes all the material and
                // gives no equipment.
                Assert.Contains(GameText.CombineItemFailed, h.Run("wait 5", "call ThoRenController.OnBtnGroupGreenClick", "wait 5"));
                Assert.Null(GameManager.playerUser.GetItemByParentId("item_thietkhoang"));
                Assert.Null(GameManager.playerUser.GetItemById("it_16202"));
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    /// <summary>
    /// The first row of the item selection popup's grid, which PickFirst taps and tests inspect.
    /// </summary>
    const string Select = "PopupMenuController/PopupSelectItem/ItemScroll/Grid/000";

    /// <summary>Picks the first row of the item selection popup, as the player taps it and confirms.</summary>
    static string PickFirst(Harness h)
    {
        // Tapping the row selects it, and OnClickBtnSelect confirms. The selection only reaches
        // the calling menu after the confirm.
        return h.Run("call PopupSelectItemController.OnClickItemInventory " + Select, "call PopupSelectItemController.OnClickBtnSelect", "wait 1");
    }

    /// <summary>A copy of the server data where the player also holds two level-80 Hoàng Kim pieces,
    /// Bạch Kim Thạch and the mystic blacksmith's materials.</summary>
    static string SmithData()
    {
        // Each call makes a new copy, which the calling test deletes.
        string data = Harness.CopyData();
        string info = Path.Combine(data, "user", "info.json");
        // The Hoàng Kim shard entry is the anchor. New items are inserted in front of it and its
        // quantity is rewritten from 5 to 15.
        const string Shards = "{\"id\": \"it_5004\", \"parent_id\": \"item_manhhoangkim\", \"quantity\": 5,";
        string text = File.ReadAllText(info);
        // The anchor is asserted first. Without it Replace would change nothing, and later tests
        // would fail for a reason far from the cause.
        Assert.Contains(Shards, text);
        // Adds a level-80 weapon (it_16401) and hat (it_16404), 10 Bạch Kim Thạch, 2 item_bipho
        // and 6 item_thanbikhoangthach, and ends by reopening the shard entry with quantity 15.
        File.WriteAllText(info, text.Replace(Shards,
            "{\"id\": \"it_16401\", \"parent_id\": \"item_hk_tl_vukhi\", \"quantity\": 1, \"level\": 80, \"meta_power\": 900, \"equipped\": false, \"lock_trade\": true, \"options\": [{\"parent_id\": \"opt_physical_damage\", \"value\": \"160\", \"type\": \"BASIC\"}]},\n" +
            "{\"id\": \"it_16404\", \"parent_id\": \"item_hk_tl_mu\", \"quantity\": 1, \"level\": 80, \"meta_power\": 700, \"equipped\": false, \"lock_trade\": true, \"options\": [{\"parent_id\": \"opt_physical_defense\", \"value\": \"90\", \"type\": \"BASIC\"}]},\n" +
            "{\"id\": \"it_16402\", \"parent_id\": \"item_bachkimthach\", \"quantity\": 10, \"level\": 1, \"meta_power\": 0, \"equipped\": false, \"lock_trade\": true},\n" +
            "{\"id\": \"it_16501\", \"parent_id\": \"item_bipho\", \"quantity\": 2, \"level\": 1, \"meta_power\": 0, \"equipped\": false, \"lock_trade\": true},\n" +
            "{\"id\": \"it_16502\", \"parent_id\": \"item_thanbikhoangthach\", \"quantity\": 6, \"level\": 1, \"meta_power\": 0, \"equipped\": false, \"lock_trade\": true},\n" +
            "{\"id\": \"it_5004\", \"parent_id\": \"item_manhhoangkim\", \"quantity\": 15,"));
        return data;
    }

    // The platinum tabs: a Hoàng Kim weapon is forged into its platinum form with the
    // config's materials, and another is broken down into material.
    [Fact]
    public void Blacksmith_ForgesAndBreaksDownPlatinum()
    {
        string data = SmithData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // The platinum forge tab starts with its forge button disabled until a piece is
                // chosen.
                h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "click " + Smith + "BtnRenTrangBiBK", "wait 1");
                Assert.False(EngineLoop.Find(Smith + "BtnRenBk").GetComponent<UIButton>().isEnabled);
                h.Run("click " + Smith + "RenBKItemSelectedObj", "wait 1");
                // The selection popup lists it_16401 in its first row, so PickFirst chooses that
                // weapon.
                Assert.Equal("it_16401", EngineLoop.Find(Select).GetComponent<SelectItemRowObject>().itemScript.id);
                string chosen = PickFirst(h);
                // Material1 is 10 held of 10 needed, and Material2 is 15 shards held of 5 needed.
                // Both are green, so the forge enables.
                Assert.Contains(Smith + "Material1/Child1: [00ff00]10/10[-]", chosen);
                Assert.Contains(Smith + "Material2/Child1: [00ff00]15/5[-]", chosen);
                Assert.True(EngineLoop.Find(Smith + "BtnRenBk").GetComponent<UIButton>().isEnabled);

                // The forge replaces it_16401 with it_16403, spends all 10 Bạch Kim Thạch and
                // takes 5 shards, leaving 15 - 5 = 10.
                string forged = h.Run("click " + Smith + "BtnRenBk", "wait 3");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [9cffff]Phục Ma Bạch Kim Trượng[-]", forged);
                Assert.Null(GameManager.playerUser.GetItemById("it_16401"));
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16403"));
                Assert.Null(GameManager.playerUser.GetItemByParentId("item_bachkimthach"));
                Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_manhhoangkim").quantity);

                // The reward popup is closed before switching to the breakdown tab. With it_16401
                // gone, the selection popup now lists it_16404 first.
                h.Run("call PopupRewardController.ClosePopup", "click " + Smith + "BtnPhanGiaiBK", "wait 1", "click " + Smith + "PgbkItemSelectedObj", "wait 1");
                Assert.Equal("it_16404", EngineLoop.Find(Select).GetComponent<SelectItemRowObject>().itemScript.id);
                PickFirst(h);
                // Breaking down it_16404 gives 6 Bạch Kim Thạch and 2 shards, so the shards go
                // from 10 to 12. The button then disables because nothing is selected.
                string broken = h.Run("click " + Smith + "PgbkBtnPhanGiai", "wait 3");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [9cffff]Bạch Kim Thạch[-]", broken);
                Assert.Null(GameManager.playerUser.GetItemById("it_16404"));
                Assert.Equal(6, GameManager.playerUser.GetItemByParentId("item_bachkimthach").quantity);
                Assert.Equal(12, GameManager.playerUser.GetItemByParentId("item_manhhoangkim").quantity);
                Assert.False(EngineLoop.Find(Smith + "PgbkBtnPhanGiai").GetComponent<UIButton>().isEnabled);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Rules: a refused platinum break-down keeps the equipment and shows the server's message.
    [Fact]
    public void Blacksmith_PlatinumBreakDownRefusedKeepsTheItem()
    {
        string data = SmithData();
        try
        {
            // The failing breakdown response replaces phangiai.json before the harness starts.
            File.Copy(Path.Combine(data, "thoren", "phangiai.fail.json"), Path.Combine(data, "thoren", "phangiai.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "click " + Smith + "BtnPhanGiaiBK", "wait 1",
                    "click " + Smith + "PgbkItemSelectedObj", "wait 1");
                // Here no forge ran first, so the first row picked is it_16401.
                PickFirst(h);
                // The server's refusal text is shown. The weapon stays, and Bạch Kim Thạch stays
                // at 10.
                Assert.Contains("Trang bị đang khóa, không thể phân giải", h.Run("click " + Smith + "PgbkBtnPhanGiai", "wait 3"));
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16401"));
                Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_bachkimthach").quantity);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    /// <summary>
    /// Path prefix for the mystic blacksmith's objects.
    /// </summary>
    const string Mystic = "HomeMenuController/MysticBlackSmithObj/";

    // The mystic blacksmith lists the Hoàng Kim pieces with their three materials and forges
    // the one the player has enough for.
    [Fact]
    public void MysticBlacksmith_ForgesAHoangKimPiece()
    {
        string data = SmithData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // Each row lists its materials as held and needed. Row 000 needs 20 shards but 15
                // are held, so it is red and its button is disabled. Row 001 needs 10, so it is
                // green and enabled.
                string open = h.Run("call HomeMenuController.TryEnableMenu ThoRenThanBi 0", "wait 1");
                Assert.Contains(Mystic + "ItemScroll/Grid/000/LblName: [ffff00]Vũ Khí Hoàng Kim[-]", open);
                Assert.Contains(Mystic + "ItemScroll/Grid/000/listMaterial0/Child0: [ff0000]15[-]\\20", open);
                Assert.Contains(Mystic + "ItemScroll/Grid/001/listMaterial0/Child0: [00ff00]15[-]\\10", open);
                Assert.False(EngineLoop.Find(Mystic + "ItemScroll/Grid/000/BtnForge").GetComponent<UIButton>().isEnabled);
                Assert.True(EngineLoop.Find(Mystic + "ItemScroll/Grid/001/BtnForge").GetComponent<UIButton>().isEnabled);

                // Forging row 001 makes it_16503 and spends its three materials. Shards go 15 to
                // 5, item_bipho 2 to 1 and item_thanbikhoangthach 6 to 3.
                string forged = h.Run("click " + Mystic + "ItemScroll/Grid/001/BtnForge", "wait 5");
                Assert.Contains("PopupMenuController/PopupEquipmentInfo/LblName: [ffff00]Phục Ma Hoàng Kim Mạo[-]", forged);
                // The row refreshes after the forge. Its shard count, now 5 of 10, turns red.
                Assert.Contains(Mystic + "ItemScroll/Grid/001/listMaterial0/Child0: [ff0000]5[-]\\10", forged);
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16503"));
                Assert.Equal(1, GameManager.playerUser.GetItemByParentId("item_bipho").quantity);
                Assert.Equal(3, GameManager.playerUser.GetItemByParentId("item_thanbikhoangthach").quantity);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Rules: a failed forge still spends the materials, and a piece short of material does
    // not forge.
    [Fact]
    public void MysticBlacksmith_FailedForgeSpendsMaterialAndShortPieceRefuses()
    {
        string data = SmithData();
        try
        {
            // The failing forge response replaces forge.json before the harness starts.
            File.Copy(Path.Combine(data, "mystic", "forge.fail.json"), Path.Combine(data, "mystic", "forge.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu ThoRenThanBi 0", "wait 1");
                // The returned text would list a request to /mystic/forge if one were sent. Its
                // absence shows the disabled row 000 sends nothing, and the shards stay at 15.
                Assert.DoesNotContain("/mystic/forge", h.Run("click " + Mystic + "ItemScroll/Grid/000/BtnForge", "wait 1"));
                Assert.Equal(15, GameManager.playerUser.GetItemByParentId("item_manhhoangkim").quantity);

                // A failed forge of row 001 shows LBL_FAILURE, gives no item and still takes 10
                // shards, leaving 5. Five is below the 10 needed, so the button disables.
                Assert.Contains(Dialog + GameText.LBL_FAILURE, h.Run("click " + Mystic + "ItemScroll/Grid/001/BtnForge", "wait 3"));
                Assert.Null(GameManager.playerUser.GetItemById("it_16503"));
                Assert.Equal(5, GameManager.playerUser.GetItemByParentId("item_manhhoangkim").quantity);
                Assert.False(EngineLoop.Find(Mystic + "ItemScroll/Grid/001/BtnForge").GetComponent<UIButton>().isEnabled);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    /// <summary>
    /// Prefix of the reroll group inside the mystic blacksmith.
    /// </summary>
    const string Reroll = Mystic + "GroupHkUpgrade/";
    /// <summary>
    /// Prefix of the remake group inside the mystic blacksmith.
    /// </summary>
    const string Remake = Mystic + "GroupRemakeHKMP/";

    /// <summary>SmithData with five level-60 Hoàng Kim pieces to reroll, three more level-80 ones to
    /// remake, and six Bắc Đẩu Luyện Kim Thuật.</summary>
    static string MysticData()
    {
        // Starts from SmithData, so the level-80 weapon, hat and shards are present too.
        string data = SmithData();
        string pieces = "";
        // Five level-60 pieces, it_16711 to it_16715. Odd numbers are weapons and even numbers are
        // hats, with meta_power 601 to 605.
        for (int i = 1; i <= 5; i++)
            pieces += "{\"id\": \"it_1671" + i + "\", \"parent_id\": \"" + (i % 2 == 1 ? "item_hk_tl_vukhi" : "item_hk_tl_mu") + "\", \"quantity\": 1, \"level\": 60, \"meta_power\": " + (600 + i) + ", \"equipped\": false, \"lock_trade\": true},\n";
        // Three level-80 hats, it_16721 to it_16723, with meta_power 701 to 703.
        for (int i = 1; i <= 3; i++)
            pieces += "{\"id\": \"it_1672" + i + "\", \"parent_id\": \"item_hk_tl_mu\", \"quantity\": 1, \"level\": 80, \"meta_power\": " + (700 + i) + ", \"equipped\": false, \"lock_trade\": true},\n";
        pieces += "{\"id\": \"it_16730\", \"parent_id\": \"item_bacdauluyenkimthuat\", \"quantity\": 6, \"level\": 1, \"meta_power\": 0, \"equipped\": false, \"lock_trade\": true},\n";
        // The new entries go in front of the it_16402 entry that SmithData added, so the JSON list
        // stays well formed.
        Harness.Replace(data, Path.Combine("user", "info.json"), "{\"id\": \"it_16402\",", pieces + "{\"id\": \"it_16402\",");
        return data;
    }

    /// <summary>Fills the five slots of a mystic group, each through the item selection popup.</summary>
    static void FillSlots(Harness h, string controller, string group)
    {
        // A group has five slots, named by the group prefix and an index from 0 to 4. Each slot
        // opens the selection popup and takes its first row.
        for (int i = 0; i < 5; i++)
        {
            h.Run("call " + controller + ".OnClickBtnSlotItem " + group + i, "wait 1");
            PickFirst(h);
        }
    }

    // Reroll: five level-60 Hoàng Kim pieces and the class picked on the wheel make a new
    // piece, spending the config's Bắc Đẩu Luyện Kim Thuật.
    [Fact]
    public void MysticBlacksmith_RerollsFivePiecesForTheChosenClass()
    {
        string data = MysticData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // The upgrade tab hides the normal group. It shows 6 Bắc Đẩu held against 5
                // needed, in green.
                string open = h.Run("call HomeMenuController.TryEnableMenu ThoRenThanBi 0", "wait 1", "call MysticMenuController.OnBtnHkUpgradeClick", "wait 1");
                Assert.Contains(Reroll + "LblBacDau: [00ff00]6[-]/5", open);
                Assert.False(EngineLoop.Find(Mystic + "GroupHkNormal").activeSelf);
                // The reroll button stays disabled until all five slots are filled.
                Assert.False(EngineLoop.Find(Reroll + "BtnReroll").GetComponent<UIButton>().isEnabled);
                FillSlots(h, "MysticRerollItemController", Reroll);
                Assert.True(EngineLoop.Find(Reroll + "BtnReroll").GetComponent<UIButton>().isEnabled);

                const string Wheel = Reroll + "mysticSelectClassMenu/SelectClassGroup/";
                // The class wheel lists the classes. Picking ngamy closes the wheel and puts that
                // class's active sprite on the selection button.
                string wheel = h.Run("call MysticRerollItemController.OnClickBtnClassSelection", "wait 1");
                Assert.Contains(Wheel + "ngamy/Child0: " + GameText.CLASS_NGAMY, wheel);
                h.Run("call MysticClassSelectionController.OnClickBtnClassSelection " + Wheel + "ngamy", "wait 1");
                Assert.False(Harness.Shown(Reroll + "mysticSelectClassMenu"));
                Assert.Equal("create_bt_ngamy_active", EngineLoop.Find(Reroll + "btnClassSelection").GetComponent<UIButton>().normalSprite);

                // The reroll makes it_16701, removes the five level-60 pieces and spends 5 Bắc
                // Đẩu, leaving 1, which shows red. The button disables as the slots clear.
                string made = h.Run("call MysticRerollItemController.OnClickBtnReroll", "wait 5");
                Assert.Contains("PopupMenuController/PopupEquipmentInfo/LblName: [ffff00]Phục Ma Hoàng Kim Trượng[-]", made);
                Assert.Contains(Reroll + "LblBacDau: [ff0000]1[-]/5", made);
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16701"));
                for (int i = 1; i <= 5; i++) Assert.Null(GameManager.playerUser.GetItemById("it_1671" + i));
                Assert.False(EngineLoop.Find(Reroll + "BtnReroll").GetComponent<UIButton>().isEnabled);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Rules: a reroll without a class is refused before any request, and the server's refusal
    // is shown with the pieces kept.
    [Fact]
    public void MysticBlacksmith_RerollNeedsAClassAndKeepsThePiecesWhenRefused()
    {
        string data = MysticData();
        try
        {
            // The failing reroll response replaces reroll.json before the harness starts.
            File.Copy(Path.Combine(data, "mystic", "reroll.fail.json"), Path.Combine(data, "mystic", "reroll.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu ThoRenThanBi 0", "wait 1", "call MysticMenuController.OnBtnHkUpgradeClick", "wait 1");
                FillSlots(h, "MysticRerollItemController", Reroll);
                // With no class picked, the client refuses with Bls_SelectClass before sending a
                // request.
                Assert.Contains(Dialog + GameText.Bls_SelectClass, h.Run("call MysticRerollItemController.OnClickBtnReroll", "wait 1"));

                // A class is then picked, so the next reroll reaches the failing response.
                h.Run("wait 3", "call MysticRerollItemController.OnClickBtnClassSelection", "wait 1",
                    "call MysticClassSelectionController.OnClickBtnClassSelection " + Reroll + "mysticSelectClassMenu/SelectClassGroup/thieulam", "wait 1");
                // The server's refusal is shown. All five pieces remain, Bắc Đẩu stays at 6, and
                // no new piece appears.
                Assert.Contains("Không đủ Bắc Đẩu Luyện Kim Thuật để đúc lại", h.Run("call MysticRerollItemController.OnClickBtnReroll", "wait 3"));
                for (int i = 1; i <= 5; i++) Assert.NotNull(GameManager.playerUser.GetItemById("it_1671" + i));
                Assert.Equal(6, GameManager.playerUser.GetItemByParentId("item_bacdauluyenkimthuat").quantity);
                Assert.Null(GameManager.playerUser.GetItemById("it_16701"));
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Remake: five level-80 Hoàng Kim pieces and one of each box material make the server's
    // reward.
    [Fact]
    public void MysticBlacksmith_RemakesFivePiecesWithTheBoxMaterials()
    {
        string data = MysticData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // The remake tab shows its shard material as 15 held of 1 needed. The button stays
                // disabled until five slots are filled.
                string open = h.Run("call HomeMenuController.TryEnableMenu ThoRenThanBi 0", "wait 1", "call MysticMenuController.OnBtnRemakeHKMPClick", "wait 1");
                Assert.Contains(Remake + "Material/Child1: [00ff00]15/1[-]", open);
                Assert.False(EngineLoop.Find(Remake + "BtnReroll").GetComponent<UIButton>().isEnabled);
                FillSlots(h, "MysticRemakeHKMPController", Remake);
                Assert.True(EngineLoop.Find(Remake + "BtnReroll").GetComponent<UIButton>().isEnabled);

                // The remake makes it_16801 and consumes it_16401 among the five picked pieces. It
                // spends one shard (15 to 14) and one item_hongtinhthach (5 to 4, as the refusal
                // test shows 5 when nothing is spent).
                string made = h.Run("call MysticRemakeHKMPController.OnClickBtnRemake", "wait 5");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ffff00]Phục Ma Hoàng Kim Mạo[-]", made);
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16801"));
                Assert.Null(GameManager.playerUser.GetItemById("it_16401"));
                Assert.Equal(14, GameManager.playerUser.GetItemByParentId("item_manhhoangkim").quantity);
                Assert.Equal(4, GameManager.playerUser.GetItemByParentId("item_hongtinhthach").quantity);
                Assert.False(EngineLoop.Find(Remake + "BtnReroll").GetComponent<UIButton>().isEnabled);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Rules: a missing box material keeps the remake shut, and the server's refusal is shown
    // with the pieces and materials kept.
    [Fact]
    public void MysticBlacksmith_RemakeNeedsEveryMaterialAndKeepsAllWhenRefused()
    {
        string data = MysticData();
        try
        {
            File.Copy(Path.Combine(data, "mystic", "remake.fail.json"), Path.Combine(data, "mystic", "remake.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // The whole item_hongtinhthach stack is removed before the menu opens, so the
                // remake group sees a box material missing.
                ItemScript red = GameManager.playerUser.GetItemByParentId("item_hongtinhthach");
                GameManager.playerUser.RemoveItem(red);
                h.Run("call HomeMenuController.TryEnableMenu ThoRenThanBi 0", "wait 1", "call MysticMenuController.OnBtnRemakeHKMPClick", "wait 1");
                FillSlots(h, "MysticRemakeHKMPController", Remake);
                // Even with five slots filled, the button stays disabled while any box material is
                // missing.
                Assert.False(EngineLoop.Find(Remake + "BtnReroll").GetComponent<UIButton>().isEnabled);

                // The same stack is added back. Switching to the normal group and back rebuilds
                // the remake group so it counts the returned material, and its slots are filled
                // again.
                GameManager.playerUser.AddItem(red);
                h.Run("call MysticMenuController.OnBtnHkNormalClick", "call MysticMenuController.OnBtnRemakeHKMPClick", "wait 1");
                FillSlots(h, "MysticRemakeHKMPController", Remake);
                Assert.True(EngineLoop.Find(Remake + "BtnReroll").GetComponent<UIButton>().isEnabled);
                // The server's refusal is shown. it_16401 stays, item_hongtinhthach stays at 5,
                // and no it_16801 appears.
                Assert.Contains("Trang bị Hoàng Kim Môn Phái không đủ điều kiện chế tạo lại", h.Run("call MysticRemakeHKMPController.OnClickBtnRemake", "wait 3"));
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16401"));
                Assert.Equal(5, GameManager.playerUser.GetItemByParentId("item_hongtinhthach").quantity);
                Assert.Null(GameManager.playerUser.GetItemById("it_16801"));
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    /// <summary>
    /// Path prefix for the Huyền Tinh menu's objects.
    /// </summary>
    const string Gem = "HomeMenuController/HuyenTinhMenuObj/";

    /// <summary>A copy of the server data where the player has reached level 40 and tower 20, with
    /// five Huyền Tinh and the Hoàng Kim pieces of SmithData.</summary>
    static string HuyenTinhData()
    {
        string data = SmithData();
        string info = Path.Combine(data, "user", "info.json");
        // Raises the player from level 25 and tower 12 to level 40 and tower 20, and the Huyền
        // Tinh stack from 3 to 5. Both edits replace exact text in info.json.
        string text = File.ReadAllText(info).Replace("\"level\": 25, \"meta_power\": 1361, \"tower\": 12", "\"level\": 40, \"meta_power\": 1361, \"tower\": 20")
            .Replace("\"parent_id\": \"item_huyentinh\", \"quantity\": 3", "\"parent_id\": \"item_huyentinh\", \"quantity\": 5");
        File.WriteAllText(info, text);
        return data;
    }

    // Huyền Tinh: a level-80 yellow weapon is made Huyền Tinh equipment, a gem and a stone
    // are set in it, and three gems are upgraded.
    [Fact]
    public void HuyenTinh_CreatesCombinesAndUpgrades()
    {
        string data = HuyenTinhData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                // The creation tab names Huyền Tinh as its requirement. Its button stays disabled
                // until a piece is chosen.
                string open = h.Run("call HomeMenuController.TryEnableMenu HuyenTinh 0", "wait 1");
                Assert.Contains(Gem + "CheTaoRequire/Label: Huyền Tinh", open);
                Assert.False(EngineLoop.Find(Gem + "BtnCheTao").GetComponent<UIButton>().isEnabled);
                h.Run("call HuyenTinhMenuController.OnClickBtnSelectCheTaoItem", "wait 1");
                Assert.Equal("it_16401", EngineLoop.Find(Select).GetComponent<SelectItemRowObject>().itemScript.id);
                PickFirst(h);
                Assert.True(EngineLoop.Find(Gem + "BtnCheTao").GetComponent<UIButton>().isEnabled);
                // Creation replaces it_16401 with it_16601, whose IsRealFukingHuyenTinh is true,
                // and spends one Huyền Tinh (5 to 4).
                string made = h.Run("call HuyenTinhMenuController.OnClickBtnCheTaoItem", "wait 5");
                Assert.Contains("PopupMenuController/PopupEquipmentInfo/LblName: [ffff00]Phục Ma Hoàng Kim Trượng[-]", made);
                Assert.Null(GameManager.playerUser.GetItemById("it_16401"));
                Assert.True(GameManager.playerUser.GetItemById("it_16601").IsRealFukingHuyenTinh);
                Assert.Equal(4, GameManager.playerUser.GetItemByParentId("item_huyentinh").quantity);

                // The equipment popup is closed before switching to tab 1, which shows the setting
                // group and hides the creation group. Its requirement is two Đá Kim.
                string tab = h.Run("call PopupEquipmentInfoController.ClosePopup", "call HuyenTinhMenuController.OnClickTab " + Gem + "1", "wait 1");
                Assert.Contains(Gem + "KhamNamRequire/Label: Đá Kim x2", tab);
                Assert.True(EngineLoop.Find(Gem + "GroupKhamNam").activeSelf);
                Assert.False(EngineLoop.Find(Gem + "GroupCheTao").activeSelf);
                // Three picks in order: the equipment (it_16601), the gem, then the stone
                // (it_5008). Only after all three does the setting button enable.
                h.Run("call HuyenTinhMenuController.OnClickBtnSelectKhamNamItem", "wait 1");
                Assert.Equal("it_16601", EngineLoop.Find(Select).GetComponent<SelectItemRowObject>().itemScript.id);
                PickFirst(h);
                h.Run("call HuyenTinhMenuController.OnClickBtnSelectKhamNamHuyenTinh", "wait 1");
                PickFirst(h);
                h.Run("call HuyenTinhMenuController.OnClickBtnSelectKhamNamStone", "wait 1");
                Assert.Equal("it_5008", EngineLoop.Find(Select).GetComponent<SelectItemRowObject>().itemScript.id);
                PickFirst(h);
                Assert.True(EngineLoop.Find(Gem + "BtnKhamNam").GetComponent<UIButton>().isEnabled);
                // Setting replaces it_16601 with it_16602, which has one socket available. It
                // spends one Huyền Tinh (4 to 3), and the Đá Kim left reads 1.
                string set = h.Run("call HuyenTinhMenuController.OnClickBtnKhamNamItem", "wait 5");
                Assert.Contains("PopupMenuController/PopupEquipmentInfo/ScrollInfo/Child0: [ffffff]Sát thương vật lý: +165[-]\\n[00aeff]Sức mạnh: +30[-]\\n[00aeff]Tốc độ đánh: +8%[-]", set);
                Assert.Null(GameManager.playerUser.GetItemById("it_16601"));
                Assert.Equal(1, GameManager.playerUser.GetItemById("it_16602").socketAvailable);
                Assert.Equal(3, GameManager.playerUser.GetItemByParentId("item_huyentinh").quantity);
                Assert.Equal(1, GameManager.playerUser.GetItemByParentId("item_da_kim").quantity);

                h.Run("call PopupEquipmentInfoController.ClosePopup", "call HuyenTinhMenuController.OnClickTab " + Gem + "2", "wait 1");
                // On the upgrade tab the first row shows Huyền Tinh with 3 held of 3 needed.
                string chosen = h.Run("call HuyenTinhMenuController.OnClickItem " + Gem + "ItemScroll/Grid/000");
                Assert.Contains(Gem + "LblName: [ff00ff]Huyền Tinh[-]\\n3/3", chosen);
                // A successful upgrade raises it_16301 to level 2.
                Assert.Contains(Dialog + GameText.LBL_SUCCESS, h.Run("call HuyenTinhMenuController.OnClickBtnUpgradeMaterial", "wait 1"));
                Assert.Equal(2, GameManager.playerUser.GetItemById("it_16301").level);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Rules: a stone needs the equipment chosen first, a refused creation keeps the
    // equipment, and a failed upgrade loses one gem.
    [Fact]
    public void HuyenTinh_RefusesAndFailsAsTheServerSays()
    {
        string data = HuyenTinhData();
        try
        {
            // Failing responses replace both create.json and upgrade.json before the harness
            // starts.
            File.Copy(Path.Combine(data, "huyentinh", "create.fail.json"), Path.Combine(data, "huyentinh", "create.json"), true);
            File.Copy(Path.Combine(data, "huyentinh", "upgrade.fail.json"), Path.Combine(data, "huyentinh", "upgrade.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu HuyenTinh 0", "wait 1", "call HuyenTinhMenuController.OnClickBtnSelectCheTaoItem", "wait 1");
                PickFirst(h);
                // The refused creation keeps it_16401 and spends no Huyền Tinh, which stays at 5.
                Assert.Contains("Trang bị không thể chế tạo Huyền Tinh", h.Run("call HuyenTinhMenuController.OnClickBtnCheTaoItem", "wait 3"));
                Assert.NotNull(GameManager.playerUser.GetItemById("it_16401"));
                Assert.Equal(5, GameManager.playerUser.GetItemByParentId("item_huyentinh").quantity);

                // Asking for a stone with no equipment chosen shows MES_HT_SELECTITEMFIRST, and
                // the setting button stays disabled.
                string stone = h.Run("call HuyenTinhMenuController.OnClickTab " + Gem + "1", "wait 1", "call HuyenTinhMenuController.OnClickBtnSelectKhamNamStone");
                Assert.Contains(Dialog + GameText.MES_HT_SELECTITEMFIRST, stone);
                Assert.False(EngineLoop.Find(Gem + "BtnKhamNam").GetComponent<UIButton>().isEnabled);

                h.Run("wait 3", "call HuyenTinhMenuController.OnClickTab " + Gem + "2", "wait 1", "call HuyenTinhMenuController.OnClickItem " + Gem + "ItemScroll/Grid/000");
                // The failed upgrade shows LBL_FAILURE and costs one Huyền Tinh, leaving 4. No
                // item with id it_16301 remains.
                Assert.Contains(Dialog + GameText.LBL_FAILURE, h.Run("call HuyenTinhMenuController.OnClickBtnUpgradeMaterial", "wait 1"));
                Assert.Equal(4, GameManager.playerUser.GetItemByParentId("item_huyentinh").quantity);
                Assert.Null(GameManager.playerUser.GetItemById("it_16301"));
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // The codex's item tab shows the first item, its filter narrows the list to weapons and
    // a tapped row shows its item; the skill tab shows the class skills.
    [Fact]
    public void VoLamPho_FiltersItemsAndShowsTheTappedOne()
    {
        // Path prefix for the codex's objects.
        const string Codex = "HomeMenuController/VoLamPhoObj/";
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu VoLamPho 0", "wait 1");
            PopupVoLamPho codex = HomeMenuController.staticScript.VoLamPhoObj.GetComponent<PopupVoLamPho>();
            // Counts only the active rows of the item list. It is re-evaluated on each call, so it
            // follows the current filter.
            Func<int> rows = () => codex.tabItems.scrlItemsList.listItemInScroll.FindAll(r => r.activeSelf).Count;
            // The item tab opens on Thiền Trượng with seven rows shown.
            Assert.Equal("Thiền Trượng", codex.tabItems.lblItemName.text);
            Assert.Equal(7, rows());

            // The filter button opens the popup, and the first filter button applies its kind.
            string filter = h.Run("click " + Codex + "btnFilter", "click " + Codex + "popFilter/buttonsGroup/Child0(Clone)", "wait 1");
            Assert.Contains(Codex + "popFilter/buttonsGroup/Child0(Clone)/Child0: Thú cưỡi", filter);
            // After the pick the filter text reads Vũ khí, the popup is hidden and three rows
            // remain.
            Assert.Equal("Vũ khí", EngineLoop.Find(Codex + "popFilter/btnFilter/Text").GetComponent<UILabel>().text);
            Assert.False(codex.popFilter.gameObject.activeSelf);
            Assert.Equal(3, rows());
            // Tapping row 001 shows Phục Ma Hoàng Kim Trượng in the item name label.
            Assert.Contains(Codex + "tabItems.lblItemName: Phục Ma Hoàng Kim Trượng",
                h.Run("click " + Codex + "tabItems.scrlItemsList/Grid/001", "wait 1"));

            // Tab 2 shows the skills, starting with the first class skill in the game data.
            h.Run("call PopupVoLamPho.onBtnTabClick 2", "wait 1");
            Assert.True(codex.ctnTabs[2].gameObject.activeSelf);
            Assert.Equal(GameManager.gameData.skills.Find(x => x.IsClassSkill).name, codex.tabSkills.lblSkillName.text);
        }
    }

    // The codex's character tab, opened by its button, lists the characters that have a
    // thumbnail, focuses the first with its animated preview, and follows a tapped row; its filter
    // narrows the list by kind and "all" widens it again.
    [Fact]
    public void VoLamPho_CharacterTabListsThumbnailedCharactersAndPreviewsTheTappedOne()
    {
        const string Codex = "HomeMenuController/VoLamPhoObj/";
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu VoLamPho 0", "wait 1");
            PopupVoLamPho codex = HomeMenuController.staticScript.VoLamPhoObj.GetComponent<PopupVoLamPho>();
            // Counts the active rows of the character list, in the same way as the item tab.
            Func<int> rows = () => codex.tabChars.scrlCharList.listItemInScroll.FindAll(r => r.activeSelf).Count;
            // Tab 3 is opened by its button, not by onBtnTabClick, so the button's wiring is
            // covered too. Tab 0 is hidden.
            string chars = h.Run("click " + Codex + "btnTabs3", "wait 2");
            Assert.True(codex.ctnTabs[3].gameObject.activeSelf);
            Assert.False(codex.ctnTabs[0].gameObject.activeSelf);
            // The list holds four characters, focused first on Sói Xám. Row 001 shows the
            // thumb_sonac thumbnail.
            Assert.Contains(Codex + "tabChars.lblName: Sói Xám", chars);
            Assert.Equal(4, rows());
            Assert.Equal("thumb_sonac", EngineLoop.Find(Codex + "tabChars.scrlCharList/Grid/001").GetComponent<PopupVlpChar>().sprConcept.sprite2D.name);
            PopupVlpCharPreview preview = codex.tabChars.previewer;
            // The previewer shows soixam, with a sprite whose name starts 04_soixam_, and it is
            // visible.
            Assert.Equal("soixam", preview.codeDisplay);
            Assert.StartsWith("04_soixam_", preview.spriteRenderer.sprite.name);
            Assert.True(preview.Visible);

            // Tapping row 001 moves the name label and the preview to sonac.
            Assert.Contains(Codex + "tabChars.lblName: Sơn Tặc", h.Run("click " + Codex + "tabChars.scrlCharList/Grid/001", "wait 2"));
            Assert.Equal("sonac", preview.codeDisplay);
            Assert.StartsWith("04_sonac_", preview.spriteRenderer.sprite.name);

            // Opening the filter popup hides the preview, and choosing a filter shows it again.
            h.Run("click " + Codex + "btnFilter");
            Assert.True(codex.popFilter.gameObject.activeSelf);
            Assert.False(preview.Visible);
            h.Run("click " + Codex + "popFilter/buttonsGroup/Child0(Clone)", "wait 1");
            Assert.True(preview.Visible);
            // The first filter is the normal-mob kind. It leaves zero rows, and the default button
            // brings back all four.
            Assert.Equal(GameText.MENUPU_VLP_MOB_NORMAL, EngineLoop.Find(Codex + "popFilter/btnFilter/Text").GetComponent<UILabel>().text);
            Assert.Equal(0, rows());
            h.Run("click " + Codex + "btnFilter", "click " + Codex + "popFilter/btnDefault", "wait 2");
            Assert.Equal(4, rows());

            // Leaving for tab 2 and returning to tab 3 keeps four rows.
            h.Run("click " + Codex + "btnTabs2", "wait 1");
            Assert.True(codex.ctnTabs[2].gameObject.activeSelf);
            Assert.False(codex.ctnTabs[3].gameObject.activeSelf);
            h.Run("click " + Codex + "btnTabs3", "wait 2");
            Assert.Equal(4, rows());
            // The focus border's parent row carries the focused character's info. Its name and
            // code must match the name label and the preview after the return.
            PopupVlpCharInfo focused = codex.tabChars.focusBorder.parent.GetComponent<PopupVlpChar>().tempCharScript;
            Assert.Equal(focused.name, codex.tabChars.lblName.text);
            Assert.Equal(focused.code, preview.codeDisplay);
        }
    }

    // The codex opens on its item tab from the game's data and switches to its other tabs.
    [Fact]
    public void VoLamPho_OpensAndSwitchesTabs()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            // The codex title and the character tab's button label are both set when the menu
            // opens.
            string open = h.Run("call HomeMenuController.TryEnableMenu VoLamPho 0", "wait 1");
            Assert.Contains("HomeMenuController/VoLamPhoObj/lblTitle: Võ Lâm Phổ", open);
            Assert.Contains("HomeMenuController/VoLamPhoObj/btnTabs3/lbl_text: Nhân vật", open);
            PopupVoLamPho codex = HomeMenuController.staticScript.VoLamPhoObj.GetComponent<PopupVoLamPho>();
            // onBtnTabClick 3 shows tab 3 and hides tab 0.
            h.Run("call PopupVoLamPho.onBtnTabClick 3", "wait 1");
            Assert.True(codex.ctnTabs[3].gameObject.activeSelf);
            Assert.False(codex.ctnTabs[0].gameObject.activeSelf);
        }
    }

}

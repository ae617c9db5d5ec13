// Followers (J24), the blacksmith (J25), Huyền Tinh (J27) and the Võ Lâm Phổ codex (J28), through
// the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FollowerSmithTests
{
    const string Login = "SdkControls/obLogin(Clone)/";
    const string Follower = "HomeMenuController/FollowerMenuObj/";
    const string Smith = "HomeMenuController/BlacksmithMenuObj/";
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";

    static void EnterHome(Harness h)
    {
        h.Run("wait 3", "type " + Login + "lblId tieudao", "type " + Login + "lblPass matkhau9",
            "call LoginControls.regAcount", "wait 1", "call TaiKhoanControls.vaogame", "wait 3");
    }

    /// <summary>Opens the follower menu and recruits a follower with silver.</summary>
    static string Recruit(Harness h)
    {
        return h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1",
            "call FollowerMenuController.OnClickBtnRecruitment", "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
    }

    static CharacterScript Recruited { get { return GameManager.playerUser.GetCharacterById("c_300001"); } }

    // J24: recruit, deploy, cultivate and keep the new stats, train with Thần Nông Đơn, then disband.
    [Fact]
    public void Followers_RecruitDeployCultivateTrainAndDisband()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string recruit = Recruit(h);
            Assert.Contains(Follower + "LblName: [ffff00]Tĩnh Huyền [Nga My][-]", recruit);
            Assert.Contains("HudController/LblSilver: 105,400", recruit);
            Assert.Equal(1, GameManager.playerUser.totalFollowerRecruitingSilver);

            Assert.Contains(Follower + "BtnXuatChien/Label: Nghỉ ngơi", h.Run("call FollowerMenuController.OnClickBtnUsingFollower", "wait 1"));
            Assert.True(Recruited.follower);

            string cultivate = h.Run("call FollowerMenuController.OnClickBtnUpgradeNormal", "call PopupUpgradeFollowerController.OnClickBtnUpgrade", "wait 1");
            Assert.Contains("PopupMenuController/PopupUpgradeFollower/LblNewValue: [00ff00]43(+3)[-]\\n[ff0000]54(-1)[-]\\n[00ff00]64(+4)[-]\\n[00ff00]47(+2)[-]", cultivate);
            Assert.Contains("HudController/LblSilver: 82,900", cultivate);
            Assert.Contains("PopupMenuController/PopupUpgradeFollower/LblOldValue: 43\\n54\\n64\\n47",
                h.Run("call PopupUpgradeFollowerController.OnClickBtnSave", "wait 1"));
            Assert.Equal(43, Recruited.strength);

            string train = h.Run("call PopupUpgradeFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnUpgradeSuper",
                "call PopupUpgradeFollowerController.OnClickBtnUpgrade1", "wait 1");
            Assert.Contains(Dialog + "[00ff00]Đồng hành lên bậc 3[-]", train);
            Assert.Contains("PopupMenuController/PopupUpgradeFollower/ExpBar/Label: 20/800", train);
            Assert.Equal(50, GameManager.playerUser.GetItemByParentId("item_thannongdon").quantity);
            Assert.Contains("s_8004", Recruited.bonus_frame);

            h.Run("call PopupUpgradeFollowerController.ClosePopup", "call FollowerMenuController.OnclickBtnDisband");
            h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Null(Recruited);
            Assert.Null(GameManager.playerUser.GetSkillById("s_8001"));
            Assert.Equal(string.Empty, EngineLoop.Find(Follower + "LblName").GetComponent<UILabel>().text);
        }
    }

    // J24: the follower's skills, the red promotion, the red skills' training and refresh, and Thần
    // Nông Đơn made into its higher grade.
    [Fact]
    public void RedFollower_PromotesTrainsAndRefreshesSkills()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            Recruit(h);
            h.Run("call FollowerMenuController.OnClickBtnSkillFollower", "call PopupSkillFollowerController.OnClickBtnRefresh", "wait 1");
            Assert.Equal(new[] { "s_8001", "s_8011", "", "" }, Recruited.left_frame);
            Assert.Equal("s_8012", Recruited.right_frame[0]);

            string red = h.Run("call PopupSkillFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnUpgradeRedFollower");
            Assert.Contains("PopupMenuController/PopupUpgradeFollowerRed/lblMaterial: [ff0000]Hồng Tinh Thạch[-]\\n5/5", red);
            h.Run("call PopupUpgradeFollowerRedController.OnClickBtnUpgrade", "wait 1");
            Assert.Equal(5, Recruited.qualityNum);
            Assert.Equal("s_8101", Recruited.bonus_frame[0]);

            const string Skills = "PopupMenuController/PopupSkillFollower/";
            string slot = h.Run("call FollowerMenuController.OnClickBtnSkillFollower",
                "call PopupSkillFollowerController.OnClickBtnSkillRedSlot " + Skills + "listSkillRedSlot0");
            Assert.Contains(Skills + "lblUpgradeSkillRed: Lượt truyền công còn lại: 3/3", slot);
            Assert.Contains(Dialog + "Bắt đầu truyền công cho kỹ năng \"Từ Hàng Phổ Độ\"", h.Run("call PopupSkillFollowerController.OnClickUpgradeSkillRed", "wait 1"));
            Assert.Equal(1, GameManager.playerUser.skill_train.turn);
            string reward = h.Run("call PopupSkillFollowerController.OnClickBtnSkillRedSlot " + Skills + "listSkillRedSlot0",
                "call PopupSkillFollowerController.OnClickUpgradeSkillRed", "wait 1");
            Assert.Contains(Dialog + "Đã nhận được 150 điểm thuần thục", reward);
            Assert.False(GameManager.playerUser.skill_train.IsOnTraining);

            h.Run("call PopupSkillFollowerController.OnClickBtnRefreshRed", "wait 1");
            Assert.Equal(new[] { "s_8201", "s_8202", "s_8203" }, Recruited.bonus_frame);
            Assert.Equal(2, GameManager.playerUser.GetItemByParentId("item_tamphapquyet").quantity);

            string tnd = h.Run("call PopupSkillFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnUpgradeSuper",
                "call PopupUpgradeFollowerController.OnClickBtnUpgradeTND");
            Assert.Contains("PopupMenuController/PopupUpgradeTND/10/LblItemRequire: [00ff00]60[-] / 50", tnd);
            Assert.Contains("PopupMenuController/PopupUpgradeTND/50/LblItemRequire: [ff0000]60[-] / 250", tnd);
            string made = h.Run("call PopupUpgradeThanNongDonController.OnClickBtnUpgrade PopupMenuController/PopupUpgradeTND/10", "wait 1");
            Assert.Contains(Dialog + "Nhận được [ff0000]Thần Nông Đơn Cao Cấp[-] x10", made);
            Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thannongdon").quantity);
            Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thannongdon_cc").quantity);
        }
    }

    // J24 rules: the recruit's level gate, too little coin, a server refusal, and training without
    // enough Thần Nông Đơn.
    [Fact]
    public void Followers_RefuseBelowTheLevelShortOfCoinAndOnServerError()
    {
        string data = Harness.CopyData();
        try
        {
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1");
                GameManager.playerUser.mainChar.level = 14;
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Cần đạt cấp 15 để mở tính năng này", h.Run("call FollowerMenuController.OnClickBtnRecruitment"));
                GameManager.playerUser.mainChar.level = 25;

                GameManager.playerUser.player.coin = 20;
                string coin = h.Run("call FollowerMenuController.OnClickBtnRecruitment", "call PopupRecruitmentController.OnClickCoinRecruit", "wait 1");
                Assert.Contains("Không đủ KNB, cần [ffff00]50 KNB[-]", coin);
                Assert.Single(GameManager.playerUser.characters);

                h.Run("call PopupRecruitmentController.ClosePopup", "call FollowerMenuController.OnClickBtnRecruitment",
                    "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
                GameManager.playerUser.RemoveItem(GameManager.playerUser.GetItemByParentId("item_thannongdon"));
                string none = h.Run("call FollowerMenuController.OnClickBtnUpgradeSuper", "call PopupUpgradeFollowerController.OnClickBtnUpgrade50", "wait 1");
                Assert.Contains(Dialog + GameText.MENUPU_NOTENOUGH_TND, none);
                Assert.Equal(2, Recruited.level_individual);

                File.Copy(Path.Combine(data, "follower", "recruit.fail.json"), Path.Combine(data, "follower", "recruit.json"), true);
                GameManager.playerUser.mainChar.level = 40;
                string refused = h.Run("call PopupUpgradeFollowerController.ClosePopup", "call FollowerMenuController.OnClickBtnRecruitment",
                    "call PopupRecruitmentController.OnClickNormalRecruit", "wait 1");
                Assert.Contains("Đệ tử đã đủ số lượng", refused);
                Assert.Equal(2, GameManager.playerUser.characters.Count);
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // J25: the blacksmith breaks equipment down into material, forges with it, and its tabs switch.
    [Fact]
    public void Blacksmith_BreaksDownAndForges()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "call ThoRenController.OnBtnTuDongClick");
            Assert.True(EngineLoop.Find(Smith + "BtnDungLuyen").GetComponent<UIButton>().isEnabled);
            Assert.Contains(Dialog + "Đã nhận x10 [ffffff]Thiết Khoáng[-]", h.Run("call ThoRenController.OnBtnDungLuyenClick", "wait 5"));
            Assert.Null(GameManager.playerUser.GetItemById("it_5006"));
            Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thietkhoang").quantity);

            string tab = h.Run("click " + Smith + "BtnRenTrangBi", "wait 1");
            Assert.Contains(Smith + "groupGreen/LblQuantity: [00ff00]10[-][00ff00]/10", tab);
            Assert.Contains(Smith + "groupBlue/LblQuantity: [00ADFF][ff0000]0[-][00ADFF]/10", tab);
            Assert.True(EngineLoop.Find(Smith + "groupGreen/BtnRen").GetComponent<UIButton>().isEnabled);
            Assert.False(EngineLoop.Find(Smith + "groupBlue/BtnRen").GetComponent<UIButton>().isEnabled);

            string forge = h.Run("call ThoRenController.OnBtnGroupGreenClick", "wait 5");
            Assert.Contains("PopupMenuController/PopupEquipmentInfo/LblName: [00ff00]Tăng Mạo[-]", forge);
            Assert.NotNull(GameManager.playerUser.GetItemById("it_16202"));
            Assert.Null(GameManager.playerUser.GetItemByParentId("item_thietkhoang"));
            Assert.True(EngineLoop.Find(Smith + "listMenuObj1").activeSelf);
            Assert.False(EngineLoop.Find(Smith + "listMenuObj0").activeSelf);
        }
    }

    // J25 rules: a failed forge still spends its material, and a full bag stops the forge.
    [Fact]
    public void Blacksmith_FailedForgeSpendsMaterialAndFullBagRefuses()
    {
        string data = Harness.CopyData();
        try
        {
            File.Copy(Path.Combine(data, "thoren", "item.fail.json"), Path.Combine(data, "thoren", "item.json"), true);
            using (var h = new Harness(data))
            {
                EnterHome(h);
                h.Run("call HomeMenuController.TryEnableMenu BlacksmithMenu 0", "wait 1", "call ThoRenController.OnBtnTuDongClick",
                    "call ThoRenController.OnBtnDungLuyenClick", "wait 3", "click " + Smith + "BtnRenTrangBi", "wait 1");
                int size = GameManager.playerUser.inventory.size;
                GameManager.playerUser.inventory.size = GameManager.playerUser.getNumberItemInventory;
                Assert.Contains(Dialog + GameText.LOG_BATTLE_FULLINVENTORY, h.Run("call ThoRenController.OnBtnGroupGreenClick", "wait 1"));
                Assert.Equal(10, GameManager.playerUser.GetItemByParentId("item_thietkhoang").quantity);

                GameManager.playerUser.inventory.size = size;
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

    // J28: the codex opens on its item tab from the game's data and switches to its other tabs.
    [Fact]
    public void VoLamPho_OpensAndSwitchesTabs()
    {
        using (var h = new Harness())
        {
            EnterHome(h);
            string open = h.Run("call HomeMenuController.TryEnableMenu VoLamPho 0", "wait 1");
            Assert.Contains("HomeMenuController/VoLamPhoObj/lblTitle: Võ Lâm Phổ", open);
            Assert.Contains("HomeMenuController/VoLamPhoObj/btnTabs3/lbl_text: Nhân vật", open);
            PopupVoLamPho codex = HomeMenuController.staticScript.VoLamPhoObj.GetComponent<PopupVoLamPho>();
            h.Run("call PopupVoLamPho.onBtnTabClick 3", "wait 1");
            Assert.True(codex.ctnTabs[3].gameObject.activeSelf);
            Assert.False(codex.ctnTabs[0].gameObject.activeSelf);
        }
    }

}

// The clan screen (J62) through the player's commands from the start: the clan list of a player
// without a clan, the search, and creating a clan with its checks and the server's answer.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ClanTests
{
    const string Clan = "HomeMenuController/ClanObj/";
    const string List = Clan + "panelClansView.";
    const string Create = Clan + "panelCreateClan.";
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";

    /// <summary>Signs in and opens the clan screen. The emblem tables come from the sprites of the
    /// scene's emblem atlas, which the placeholder atlas does not hold, so they are given here.</summary>
    static string Open(Harness h)
    {
        h.EnterHome();
        PopupClanAvatarData.avatarIcon = new[] { "icon_guild_2_01", "icon_guild_2_02", "icon_guild_2_03" };
        PopupClanAvatarData.avatarBorder = new[] { "icon_guild_0_01", "icon_guild_0_02", "icon_guild_0_03" };
        PopupClanAvatarData.avatarBackground = new[] { "icon_guild_1_01", "icon_guild_1_02", "icon_guild_1_03" };
        return h.Run("call HomeMenuController.TryEnableMenu Clan 0", "wait 1");
    }

    // ---- J62: clan list, search, create ----

    [Fact]
    public void ClanEntry_ListsTheClansSearchesAndCreatesAClan()
    {
        using (var h = new Harness())
        {
            string view = Open(h);
            Assert.Contains(Clan + "labelTitle: Danh sách bang", view);
            Assert.Contains(List + "scrollViewAll/Grid/000/labelName: Thiên Long Bang", view);
            Assert.Contains(List + "scrollViewAll/Grid/000/labelMaster: Bang chủ: Kiếm Khách", view);
            Assert.Contains(List + "scrollViewAll/Grid/001/labelName: Hắc Phong Trại", view);
            Assert.Contains(List + "scrollViewAll/Grid/001/labelMembers: Thành viên: 18/50", view);
            Assert.True(Harness.Shown(List + "buttonCreate"));
            Assert.False(Harness.Shown(List + "buttonHome"));

            string found = h.Run("type " + List + "inputSearch Hắc", "click " + List + "buttonSearch", "wait 1");
            Assert.Contains(List + "scrollViewFilted/Grid/000/labelName: Hắc Phong Trại", found);
            Assert.Contains(List + "scrollViewFilted/Grid/001/labelName: Hắc Y Môn", found);
            Assert.Contains(List + "scrollViewFilted/Grid/001/labelMaster: Bang chủ: Hắc Y Nhân", found);

            string side = h.Run("click " + List + "buttonCreate");
            Assert.Contains(Clan + "labelTitle: Chọn phe", side);
            string form = h.Run("click " + Create + "buttonSelectA");
            Assert.Contains(Clan + "labelTitle: Lập bang", form);
            string created = h.Run("type " + Create + "tabGenerator.inputName Tiêu Dao Môn", "type " + Create + "tabGenerator.inputSlogan Tiêu dao tự tại",
                "click " + Create + "tabGenerator.buttonDone", "wait 1");
            Assert.Contains(Dialog + "Bạn đã trở thành Bang chủ của bang Tiêu Dao Môn", created);
            Assert.Equal(150, GameManager.playerUser.player.coin);
        }
    }
    [Fact]
    public void CreateClan_ChecksLevelNameSloganAndCoinInTurn_AndAServerFailureClosesTheScreenSilently()
    {
        string data = Harness.CopyData();
        try
        {
            File.WriteAllText(Path.Combine(data, "clan", "create.json"), "{\"error\": {\"code\": \"error.7\", \"message\": \"Tên bang đã tồn tại\"}}");
            using (var h = new Harness(data))
            {
                Open(h);
                GameManager.playerUser.mainChar.level = 19;
                Assert.Contains(Dialog + "Cần đạt cấp độ tối thiểu 20", h.Run("click " + List + "buttonCreate"));
                GameManager.playerUser.mainChar.level = 25;
                h.Run("click " + List + "buttonCreate", "click " + Create + "buttonSelectB");
                Assert.Equal(ClanType.TAPHAI, PopupClanController_().panelCreateClan.selectedClanType);

                string done = "click " + Create + "tabGenerator.buttonDone";
                Assert.Contains(Dialog + "Tên bang không được để trống", h.Run(done, "wait 1"));
                Assert.Contains(Dialog + "Tên bang phải dài từ 8 đến 24 ký tự", h.Run("type " + Create + "tabGenerator.inputName Tiêu", done, "wait 1"));
                Assert.Contains(Dialog + "Khẩu hiệu không được để trống", h.Run("type " + Create + "tabGenerator.inputName Tiêu Dao Môn", "type " + Create + "tabGenerator.inputSlogan   ", done, "wait 1"));
                GameManager.playerUser.player.coin = 199;
                Assert.Contains(Dialog + "Không đủ KNB để lập bang", h.Run("type " + Create + "tabGenerator.inputSlogan Tiêu dao tự tại", done, "wait 1"));
                GameManager.playerUser.player.coin = 350;

                string failed = h.Run(done, "wait 1");
                Assert.DoesNotContain("Bạn đã trở thành Bang chủ", failed);
                Assert.False(Harness.Shown("HomeMenuController/ClanObj"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- J63: clan details (a foreign clan: info and members tabs only) ----

    const string Info = Clan + "panelClanDetails.tabClanInfo.";

    [Fact]
    public void ClanDetails_OfAnotherClanShowsItsInfoOnTwoTabs_AndJoinsAFreeClan()
    {
        using (var h = new Harness())
        {
            Open(h);
            string info = h.Run("click " + List + "scrollViewAll/Grid/001/buttonView");
            Assert.Contains(Clan + "labelTitle: Hắc Phong Trại", info);
            Assert.Contains(Info + "labelName: [ff00ff]Hắc Phong Trại[-]", info);
            Assert.Contains(Info + "labelClanType: Tà phái", info);
            Assert.Contains(Info + "labelMaster: Tiểu Long Nữ", info);
            Assert.Contains(Info + "labelJointype: Tự do", info);
            Assert.Contains(Info + "labelExp: 5400/8000", info);
            var tabs = PopupClanController_().panelClanDetails.tabButtons;
            Assert.True(tabs[0].gameObject.activeSelf && tabs[1].gameObject.activeSelf);
            Assert.False(tabs[2].gameObject.activeSelf);
            Assert.True(Harness.Shown(Info + "buttonJoin") && Harness.Shown(Info + "buttonBack"));

            string joined = h.Run("click " + Info + "buttonJoin", "wait 1");
            Assert.Contains(Dialog + "Bạn đã trở thành thành viên của bang Hắc Phong Trại", joined);
        }
    }

    [Fact]
    public void JoinClan_WithApprovalOnlySendsTheRequest_AndBackReturnsToTheList()
    {
        using (var h = new Harness())
        {
            Open(h);
            h.Run("click " + List + "scrollViewAll/Grid/000/buttonView");
            string sent = h.Run("click " + Info + "buttonJoin", "wait 1");
            Assert.Contains(Dialog + "Đã gửi yêu cầu gia nhập bang Thiên Long Bang thành công, hãy chờ phê duyệt.", sent);
            Assert.False(Harness.Shown(Info + "buttonJoin"));
            Assert.Contains("clan_01", PopupClanController_().clanData.clans_id);

            string back = h.Run("click " + Info + "buttonBack", "wait 1");
            Assert.Contains(Clan + "labelTitle: Danh sách bang", back);
            Assert.False(Harness.Shown(Clan + "panelClanDetails.rootContainer"));
            Assert.True(Harness.Shown(Clan + "panelClansView.rootContainer"));
        }
    }

    static PopupClanController PopupClanController_() { return HomeMenuController.staticScript.ClanObj.GetComponent<PopupClanController>(); }
}

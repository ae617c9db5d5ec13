// The clan screen through the player's commands from the start: the clan list of a player
// without a clan, the search, creating, editing and disbanding a clan; the detail tabs of one's own
// clan (members, messages, worship, shop, donate, ranking), mining, the clan boss and tower, and
// the clan war with its fight over the war socket, its end and its result.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ClanTests
{
    /// <summary>
    /// Prefix of every clan-screen path in the view text that Harness.Run returns. Each shown label
    /// appears there as "path: text", so the asserts join a prefix, a child path and the expected
    /// text into one substring.
    /// </summary>
    const string Clan = "HomeMenuController/ClanObj/";
    /// <summary>
    /// A dot separates a panel from its children in these paths, as with the other panel prefixes
    /// below, while Grid rows use slashes. So List + "scrollViewAll/Grid/000/labelName" names the
    /// first row's name label of the all-clans list.
    /// </summary>
    const string List = Clan + "panelClansView.";
    const string Create = Clan + "panelCreateClan.";
    /// <summary>
    /// Emblem picker panel, reached from the create or edit form's buttonAvatar. Its linearList0..2
    /// children are the three emblem part lists, each with buttonNext and buttonPrev.
    /// </summary>
    const string Avatar = Clan + "panelChangeAvatar.";
    /// <summary>
    /// Label of a cloned system dialog. Results and refusals such as level, name, coin and fund
    /// checks are asserted as its text, so a message appears in the view only while that dialog is
    /// shown.
    /// </summary>
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";

    /// <summary>Signs in and opens the clan screen.</summary>
    static string Open(Harness h)
    {
        // EnterHome signs in and reaches the home menu first. TryEnableMenu would find no home
        // menu controller to open the clan menu from without it.
        h.EnterHome();
        // The trailing "wait 1" lets the clan list or view request answer before the view is read.
        // Without it, the returned text would show the panel before the server data is filled in.
        return h.Run("call HomeMenuController.TryEnableMenu Clan 0", "wait 1");
    }

    // ---- Clan list, search, create ----

    [Fact]
    public void ClanEntry_ListsTheClansSearchesAndCreatesAClan()
    {
        // The using block disposes the harness even when an assert throws, so the next test starts
        // without this one's engine and server.
        using (var h = new Harness())
        {
            // On the shipped data the player has no clan, so the clan screen opens on the list of
            // clans rather than on a clan's own tabs.
            string view = Open(h);
            Assert.Contains(Clan + "labelTitle: Danh sách bang", view);
            Assert.Contains(List + "scrollViewAll/Grid/000/labelName: Thiên Long Bang", view);
            Assert.Contains(List + "scrollViewAll/Grid/000/labelMaster: Bang chủ: Kiếm Khách", view);
            Assert.Contains(List + "scrollViewAll/Grid/001/labelName: Hắc Phong Trại", view);
            Assert.Contains(List + "scrollViewAll/Grid/001/labelMembers: Thành viên: 18/50", view);
            // A player without a clan gets the create button; the home button stays hidden on this
            // list.
            Assert.True(Harness.Shown(List + "buttonCreate"));
            Assert.False(Harness.Shown(List + "buttonHome"));

            // The search text goes into inputSearch before buttonSearch is pressed. The matches
            // are drawn into the separate scrollViewFilted grid, not into scrollViewAll, so the
            // rows below number from 000 again.
            string found = h.Run("type " + List + "inputSearch Hắc", "click " + List + "buttonSearch", "wait 1");
            Assert.Contains(List + "scrollViewFilted/Grid/000/labelName: Hắc Phong Trại", found);
            Assert.Contains(List + "scrollViewFilted/Grid/001/labelName: Hắc Y Môn", found);
            Assert.Contains(List + "scrollViewFilted/Grid/001/labelMaster: Bang chủ: Hắc Y Nhân", found);

            // Creating starts by picking a side; buttonSelectA then leads to the naming form,
            // titled apart from the side picker.
            string side = h.Run("click " + List + "buttonCreate");
            Assert.Contains(Clan + "labelTitle: Chọn phe", side);
            string form = h.Run("click " + Create + "buttonSelectA");
            Assert.Contains(Clan + "labelTitle: Lập bang", form);
            // The emblem picked with the lists' arrows goes with the request.
            h.Run("click " + Create + "buttonAvatar", "click " + Avatar + "linearList0/buttonNext", "click " + Avatar + "linearList1/buttonPrev", "click " + Avatar + "buttonDone");
            // ServerLog returns the server's log of the commands, checked here for the avatar
            // field of the create request. The view text is handed out through the out parameter.
            string created;
            Assert.Contains("\"avatar\":[1,2,0]", h.ServerLog(out created, "type " + Create + "tabGenerator.inputName Tiêu Dao Môn",
                "type " + Create + "tabGenerator.inputSlogan Tiêu dao tự tại", "click " + Create + "tabGenerator.buttonDone", "wait 1"));
            // A successful create names the new clan in the dialog and makes the player its
            // master.
            Assert.Contains(Dialog + "Bạn đã trở thành Bang chủ của bang Tiêu Dao Môn", created);
            // The shipped account holds 350 coins, as the mining test's drop to 320 after a
            // 30-coin spend shows. Creating costs 200, which fits the refusal at 199 in the next
            // test, leaving 150.
            Assert.Equal(150, GameManager.playerUser.player.coin);

            // The server keeps the clan made: the screen reopens on it, until it is disbanded.
            Assert.Contains(Info + "labelName: [ff00ff]Tiêu Dao Môn[-]", created);
            // Disbanding goes through the edit form and a confirm dialog. It puts the shared
            // server data back, so the next TryEnableMenu opens on the clan list again.
            h.Run("click " + Info + "buttonModifier", "click " + Modifier + "buttonBreak", "call ConfirmMessageController.OnClickOk", "wait 1");
            // Reopening the menu reads the clan state from the server again, so the list title
            // shows the disband was kept.
            Assert.Contains(Clan + "labelTitle: Danh sách bang", h.Run("call HomeMenuController.TryEnableMenu Clan 0", "wait 1"));
        }
    }
    [Fact]
    public void CreateClan_ChecksLevelNameSloganAndCoinInTurn_AndAServerFailureClosesTheScreenSilently()
    {
        // CopyData gives this test its own copy of the server data to edit. The finally block
        // below deletes it even when an assert fails.
        string data = Harness.CopyData();
        try
        {
            // The create answer is swapped for an error body. Every client-side check can then be
            // walked through, and the final request fails at the server.
            File.WriteAllText(Path.Combine(data, "clan", "create.json"), "{\"error\": {\"code\": \"error.7\", \"message\": \"Tên bang đã tồn tại\"}}");
            using (var h = new Harness(data))
            {
                Open(h);
                // Level is set just under the 20 that the refusal message names. The check runs on
                // pressing create, before the side picker opens.
                GameManager.playerUser.mainChar.level = 19;
                Assert.Contains(Dialog + "Cần đạt cấp độ tối thiểu 20", h.Run("click " + List + "buttonCreate"));
                // At level 25 the side picker opens. buttonSelectB stores the TAPHAI clan type on
                // the form, as the next assert reads back.
                GameManager.playerUser.mainChar.level = 25;
                h.Run("click " + List + "buttonCreate", "click " + Create + "buttonSelectB");
                Assert.Equal(ClanType.TAPHAI, PopupClanController_().panelCreateClan.selectedClanType);

                // The checks below run in a fixed order, each one only once the ones before it
                // pass. They go empty name, name length, empty slogan, then coin, and each
                // asserted dialog shows which check stopped the request.
                string done = "click " + Create + "tabGenerator.buttonDone";
                Assert.Contains(Dialog + "Tên bang không được để trống", h.Run(done, "wait 1"));
                // "Tiêu" is 4 characters, under the 8 to 24 range the message names; "Tiêu Dao
                // Môn" on the next line is 12 and passes.
                Assert.Contains(Dialog + "Tên bang phải dài từ 8 đến 24 ký tự", h.Run("type " + Create + "tabGenerator.inputName Tiêu", done, "wait 1"));
                // The slogan typed is only blanks, and it is refused like an empty one.
                Assert.Contains(Dialog + "Khẩu hiệu không được để trống", h.Run("type " + Create + "tabGenerator.inputName Tiêu Dao Môn", "type " + Create + "tabGenerator.inputSlogan   ", done, "wait 1"));
                // 199 coins is one short of the 200 a clan costs, so the coin check refuses before
                // any request is sent.
                GameManager.playerUser.player.coin = 199;
                Assert.Contains(Dialog + "Không đủ KNB để lập bang", h.Run("type " + Create + "tabGenerator.inputSlogan Tiêu dao tự tại", done, "wait 1"));
                // With 350 coins every client check passes, so the next press reaches the server
                // and meets the error written above.
                GameManager.playerUser.player.coin = 350;

                // The server's error shows no success dialog and closes the whole clan menu,
                // without the success message seen when the create goes through.
                string failed = h.Run(done, "wait 1");
                Assert.DoesNotContain("Bạn đã trở thành Bang chủ", failed);
                Assert.False(Harness.Shown("HomeMenuController/ClanObj"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Clan details (a foreign clan: info and members tabs only) ----

    const string Info = Clan + "panelClanDetails.tabClanInfo.";

    /// <summary>
    /// Another clan's detail view shows two tabs and lets a player without a clan join a clan whose
    /// join type is free.
    /// </summary>
    [Fact]
    public void ClanDetails_OfAnotherClanShowsItsInfoOnTwoTabs_AndJoinsAFreeClan()
    {
        using (var h = new Harness())
        {
            Open(h);
            // Row 001 is the clan that takes members at once; buttonView opens its detail panel on
            // the info tab.
            string info = h.Run("click " + List + "scrollViewAll/Grid/001/buttonView");
            Assert.Contains(Clan + "labelTitle: Hắc Phong Trại", info);
            Assert.Contains(Info + "labelName: [ff00ff]Hắc Phong Trại[-]", info);
            Assert.Contains(Info + "labelClanType: Tà phái", info);
            Assert.Contains(Info + "labelMaster: Tiểu Long Nữ", info);
            // The join type label reads "Tự do" for a clan without approval; the approval case
            // reads "Cần phê duyệt", as the own-clan test shows.
            Assert.Contains(Info + "labelJointype: Tự do", info);
            Assert.Contains(Info + "labelExp: 95000/100000", info);
            // tabButtons holds the detail tab toggles by index. Only info (0) and members (1) are
            // turned on for a clan the player is not in.
            var tabs = PopupClanController_().panelClanDetails.tabButtons;
            // For a clan the player is not in, tabs 0 and 1 are shown and tab 2 (messages) is
            // hidden; the tabs from 2 on belong to one's own clan.
            Assert.True(tabs[0].gameObject.activeSelf && tabs[1].gameObject.activeSelf);
            Assert.False(tabs[2].gameObject.activeSelf);
            // Join and back are both offered on a foreign clan's info tab.
            Assert.True(Harness.Shown(Info + "buttonJoin") && Harness.Shown(Info + "buttonBack"));

            // Joining restarts the chat for the clan's room.
            string joined;
            // The server log shows the chat socket closed on joining, so the chat is started again
            // for the clan's room.
            Assert.Contains("WS closed /chat/", h.ServerLog(out joined, "click " + Info + "buttonJoin", "wait 1"));
            Assert.Contains(Dialog + "Bạn đã trở thành thành viên của bang Hắc Phong Trại", joined);
            // The server keeps the membership: the screen reopens on the clan's own tabs, until the player leaves.
            Assert.Contains(Clan + "labelTitle: Bang hội", joined);
            // Tab 9, the clan tower, becomes active only once the player is a member, as the
            // details switch to one's own clan.
            Assert.True(PopupClanController_().panelClanDetails.tabButtons[9].gameObject.activeSelf);
            // Leaving needs a confirm; once the server drops the membership, the screen goes back
            // to the clan list.
            Assert.Contains(Clan + "labelTitle: Danh sách bang", h.Run("click " + Info + "buttonLeave", "call ConfirmMessageController.OnClickOk", "wait 1"));
        }
    }

    /// <summary>
    /// A clan that needs approval only records a pending request, and back leaves the details for
    /// the list.
    /// </summary>
    [Fact]
    public void JoinClan_WithApprovalOnlySendsTheRequest_AndBackReturnsToTheList()
    {
        using (var h = new Harness())
        {
            Open(h);
            // Row 000 is the clan that needs approval.
            h.Run("click " + List + "scrollViewAll/Grid/000/buttonView");
            string sent = h.Run("click " + Info + "buttonJoin", "wait 1");
            Assert.Contains(Dialog + "Đã gửi yêu cầu gia nhập bang Thiên Long Bang thành công, hãy chờ phê duyệt.", sent);
            // After the request the join button is hidden, so the same request cannot be sent
            // twice from this view.
            Assert.False(Harness.Shown(Info + "buttonJoin"));
            // The pending request is kept in clanData.clans_id under the clan's id.
            Assert.Contains("clan_01", PopupClanController_().clanData.clans_id);

            // Back hides the details' rootContainer and shows the list's again, as the next
            // asserts check.
            string back = h.Run("click " + Info + "buttonBack", "wait 1");
            Assert.Contains(Clan + "labelTitle: Danh sách bang", back);
            Assert.False(Harness.Shown(Clan + "panelClanDetails.rootContainer"));
            Assert.True(Harness.Shown(Clan + "panelClansView.rootContainer"));
        }
    }

    /// <summary>
    /// The clan ranking popup lists clans in the server's order.
    /// </summary>
    [Fact]
    public void ClanRanking_ListsTheTopClans()
    {
        using (var h = new Harness())
        {
            Open(h);
            // buttonRank on the list opens popupClanRanking and fills its rows from the server's
            // answer.
            string rank = h.Run("click " + List + "buttonRank", "wait 1");
            const string Row = Clan + "popupClanRanking/scrollView/Sample Item(Clone)/";
            Assert.Contains(Clan + "popupClanRanking/titleBar/Text: Xếp hạng bang", rank);
            // The rows share one clone name, so their order is checked by where each clan's name
            // first appears in the view text.
            int first = rank.IndexOf(Row + "clanName: Hắc Phong Trại"), second = rank.IndexOf(Row + "clanName: Thiên Long Bang"), third = rank.IndexOf(Row + "clanName: Hắc Y Môn");
            // first >= 0 makes sure the first clan is listed at all, since IndexOf returns -1 for
            // a missing one.
            Assert.True(first >= 0 && first < second && second < third);
            Assert.Contains(Row + "clanLevel: Cấp bang: 30", rank);
        }
    }

    // A clan list that the server sends without the player's pending requests still takes a request.
    [Fact]
    public void JoinClan_WithApprovalFromAListWithoutPendingRequests_RecordsTheRequest()
    {
        // WithData hands the lambda a fresh data copy and presumably removes it afterwards, like
        // the try/finally blocks of the other tests.
        Harness.WithData(data =>
        {
            // Removing the clans_id field leaves the list answer without any record of pending
            // requests, so the client's list of them starts unset rather than empty.
            Harness.Replace(data, "clan/list.json", "\"clans_id\": [],", "");
            using (var h = new Harness(data))
            {
                Open(h);
                // The detail view is opened, left and opened again before the request. Whatever
                // opening and closing do with the missing list must still leave the join working.
                h.Run("click " + List + "scrollViewAll/Grid/000/buttonView", "click " + Info + "buttonBack", "wait 1",
                    "click " + List + "scrollViewAll/Grid/000/buttonView");
                // The request must still send and report success even though the server never sent
                // the pending list.
                string sent = h.Run("click " + Info + "buttonJoin", "wait 1");
                Assert.Contains(Dialog + "Đã gửi yêu cầu gia nhập bang Thiên Long Bang thành công, hãy chờ phê duyệt.", sent);
                // The new request is recorded even though the list started without the field.
                Assert.Contains("clan_01", PopupClanController_().clanData.clans_id);
            }
        });
    }

    // ---- Edit and disband one's own clan ----

    const string Modifier = Create + "tabModifier.";

    /// <summary>A copy of the server data in which the player (p_100231) is the master of the
    /// first clan, Thiên Long Bang; <paramref name="members"/> sets how many it counts.</summary>
    static string OwnClanData(int members = 32)
    {
        // Each edit below is a plain text replacement in clan/view.json of the copy, so the
        // shipped files must hold these exact substrings for the edits to apply.
        string data = Harness.CopyData();
        // join_clan true makes the view answer say the player is in this clan, so the screen opens
        // on the clan's own tabs instead of the list.
        Harness.Replace(data, "clan/view.json", "\"join_clan\": false", "\"join_clan\": true");
        // p_100231 is the signed-in player, so moving master_id to it makes the player the master.
        Harness.Replace(data, "clan/view.json", "\"master_id\": \"p_200001\"", "\"master_id\": \"p_100231\"");
        // The member count matters for disbanding, which is refused while anyone but the master
        // remains; OwnClanData(1) gives a lone master.
        Harness.Replace(data, "clan/view.json", "\"members\": 32", "\"members\": " + members);
        return data;
    }

    /// <summary>
    /// The master edits the slogan and switches the clan from approval to free joining.
    /// </summary>
    [Fact]
    public void OwnClan_MasterEditsTheSloganAndJoinType()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                string view = Open(h);
                Assert.Contains(Clan + "labelTitle: Bang hội", view);
                Assert.Contains(Info + "labelName: [ff00ff]Thiên Long Bang[-]", view);
                Assert.Contains(Info + "labelJointype: Cần phê duyệt", view);
                // clan_regency is BANGCHU for the master, THANHVIEN for a member and TRUONGLAO for
                // an elder, as this and the later tests read it.
                Assert.Equal("BANGCHU", GameManager.playerUser.player.clan_regency);
                // The master gets the edit button instead of leave on the info tab.
                Assert.True(Harness.Shown(Info + "buttonModifier") && !Harness.Shown(Info + "buttonLeave"));

                string edit = h.Run("click " + Info + "buttonModifier");
                Assert.Contains(Clan + "labelTitle: Chỉnh sửa", edit);
                Assert.Contains(Modifier + "labelClanName: Thiên Long Bang", edit);
                // For the master the edit form's notice is the disband rule and buttonBreak is
                // shown. For an elder the same form shows leave instead, as the elder case below
                // checks.
                Assert.Contains(Modifier + "textNotice: Chỉ có thể giải tán bang khi bang không còn thành viên nào khác.", edit);
                Assert.True(Harness.Shown(Modifier + "buttonBreak") && !Harness.Shown(Modifier + "buttonLeave"));
                // The slogan field starts from the clan's current slogan, read straight from the
                // UIInput component.
                Assert.Equal("Đồng tâm hiệp lực", EngineLoop.Find(Modifier + "inputSlogan").GetComponent<UIInput>().value);

                h.Run("type " + Modifier + "inputSlogan Tiêu dao tự tại");
                // joinStyle's next button turns approval off; saving sends the edit and returns to
                // the info tab.
                string saved = h.Run("click " + Modifier + "joinStyle/buttonNext", "click " + Modifier + "buttonSave", "wait 1");
                Assert.Contains(Clan + "labelTitle: Bang hội", saved);
                Assert.Contains(Info + "labelSlogan: \"Tiêu dao tự tại\"", saved);
                Assert.Contains(Info + "labelJointype: Tự do", saved);
                // The saved answer is stored in selectedClan, so approval becoming false there is
                // what the info tab's free join type shows.
                Assert.False(PopupClanController_().selectedClan.approval);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// The master picks a new emblem from the scene's three part lists, and the pick is shown and
    /// saved.
    /// </summary>
    [Fact]
    public void OwnClan_MasterPicksANewEmblemFromTheSceneEmblemLists()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                h.Run("click " + Info + "buttonModifier");
                string lists = h.Run("click " + Create + "buttonAvatar");
                Assert.Contains(Clan + "labelTitle: Chọn biểu tượng bang", lists);
                Assert.Contains(Avatar + "linearList2/labelTitle: Viền", lists);
                // Next on list 0 goes from 1/3 to 2/3, and Prev on list 2 wraps from 1/3 to 3/3,
                // as the labels below show.
                string picked = h.Run("click " + Avatar + "linearList0/buttonNext", "click " + Avatar + "linearList2/buttonPrev");
                Assert.Contains(Avatar + "linearList0/labelCurrent: 2/3", picked);
                Assert.Contains(Avatar + "linearList2/labelCurrent: 3/3", picked);

                string form = h.Run("click " + Avatar + "buttonDone");
                Assert.Contains(Clan + "labelTitle: Chỉnh sửa", form);
                // The form's preview takes the first child's sprite from the picked parts, so the
                // new emblem shows before it is saved.
                Assert.Equal("icon_guild_2_02", PopupClanController_().panelCreateClan.avatarPreview.GetChild(0).GetComponent<UISprite>().spriteName);
                h.Run("click " + Modifier + "buttonSave", "wait 1");
                // The saved emblem is the list indexes [1,0,2]: list 0 moved to index 1, list 1
                // untouched at 0, and list 2 wrapped to index 2.
                Assert.Equal(new[] { 1, 0, 2 }, PopupClanController_().selectedClan.avatar);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// Disbanding is refused while the clan has other members, and the lone master is asked to
    /// confirm before it goes through.
    /// </summary>
    [Fact]
    public void DisbandClan_RefusedWhileOthersRemain_ThenAskedAndDoneForTheLoneMaster()
    {
        // The data says one member, but the refusal below is driven by the count set locally on
        // selectedClan.
        string data = OwnClanData(1);
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                h.Run("click " + Info + "buttonModifier");
                // Only the in-memory count is raised to 2, so the refusal comes from
                // selectedClan.members, which the client checks before asking.
                PopupClanController_().selectedClan.members = 2;
                Assert.Contains(Dialog + "Bang còn thành viên, không thể giải tán", h.Run("click " + Modifier + "buttonBreak", "wait 1"));

                // At 1 member, the master alone, the break button asks for a confirm instead of
                // refusing.
                PopupClanController_().selectedClan.members = 1;
                string ask = h.Run("click " + Modifier + "buttonBreak");
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Bang Thiên Long Bang sẽ bị giải tán. Bạn có chắc chắn?", ask);
                string done = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Dialog + "Giải tán bang thành công", done);
                // Disbanding clears the player's clan and closes the clan menu.
                Assert.Null(GameManager.playerUser.player.clan);
                Assert.False(Harness.Shown("HomeMenuController/ClanObj"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// A plain member leaves from the info tab, and an elder gets the edit form with leave in place
    /// of disband.
    /// </summary>
    [Fact]
    public void OwnClan_AMemberLeavesFromTheInfoTab_AndAnElderEditsButCannotDisband()
    {
        // DataWith makes a copy with one edit: the player is in the clan but its master is
        // unchanged, so the player is a plain member.
        string data = Harness.DataWith("clan/view.json", "\"join_clan\": false", "\"join_clan\": true");
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                Assert.Equal("THANHVIEN", GameManager.playerUser.player.clan_regency);
                // A member has leave but not edit on the info tab.
                Assert.True(Harness.Shown(Info + "buttonLeave") && !Harness.Shown(Info + "buttonModifier"));
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Bạn có chắc chắn muốn rời bang?", h.Run("click " + Info + "buttonLeave"));
                string left = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Dialog + "Bạn đã rời khỏi bang Thiên Long Bang", left);

                // An elder: the edit form, with leaving in place of disbanding.
                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");
                // The data copy is edited while the harness runs. The next view request reads
                // p_100231 as an elder, so the reopened screen shows that role.
                Harness.Replace(data, "clan/view.json", "\"elders\": [\"p_200002\"]", "\"elders\": [\"p_100231\"]");
                // Reopening the menu asks for the clan view again and picks up the edited elders
                // list.
                h.Run("call HomeMenuController.TryEnableMenu Clan 0", "wait 1");
                Assert.Equal("TRUONGLAO", GameManager.playerUser.player.clan_regency);
                string edit = h.Run("click " + Info + "buttonModifier");
                Assert.Contains(Modifier + "textNotice: Hãy suy nghĩ kỹ trước khi rời bang.", edit);
                // An elder's edit form shows leave and hides break, the reverse of the master's.
                Assert.True(Harness.Shown(Modifier + "buttonLeave") && !Harness.Shown(Modifier + "buttonBreak"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The detail tabs of one's own clan ----

    const string Details = Clan + "panelClanDetails.";
    /// <summary>
    /// Grid of the quick action menu that a tap on a member or message row opens. Its children are
    /// numbered buttons whose meaning depends on the row and on the player's role.
    /// </summary>
    const string Quick = "PopupMenuController/PopupQuick/GridButton/";
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    /// <summary>
    /// Rows of the members tab; 000 is the first member in the server's order.
    /// </summary>
    const string Members = Details + "tabClanMembers.scrollView/Grid/";

    /// <summary>Taps one tab of the clan details (the scene's tab toggles are one group).</summary>
    static string Tab(Harness h, int index)
    {
        // Tab buttons are named tabButtons0..9 in the scene. The wait lets the tab's own request
        // answer before the view is read.
        return h.Run("click " + Details + "tabButtons" + index, "wait 1");
    }

    /// <summary>
    /// The master promotes a member to elder and kicks another, and the member list follows each
    /// change.
    /// </summary>
    [Fact]
    public void Members_TheMasterPromotesAndKicks()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                string list = Tab(h, 1);
                Assert.Contains(Clan + "labelTitle: Thành viên", list);
                Assert.Contains(Members + "000/labelName: Tiêu Dao Khách", list);
                Assert.Contains(Members + "000/labelPosition: Bang chủ", list);
                Assert.Contains(Members + "001/labelPosition: Trưởng lão", list);
                Assert.Contains(Members + "002/labelName: Lệnh Hồ Xung", list);
                Assert.Contains(Members + "002/labelDonate: 300", list);

                // Tapping a member row opens the quick menu. For the master, button 3 is promote,
                // 2 is kick and 4 is hand over the lead, as the asserts here and in the next test
                // show.
                string menu = h.Run("click " + Members + "002");
                Assert.Contains(Quick + "3/Label: Thăng chức", menu);
                // Actions from the quick menu go through a confirm naming the member before any
                // request is sent.
                Assert.Contains(Confirm + "Bạn có chắc chắn muốn thăng [ffff00]Lệnh Hồ Xung[-] lên Trưởng lão?", h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "3"));
                Assert.Contains(Members + "002/labelPosition: Trưởng lão", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));
                // After the promotion the member's id joins selectedClan.elders, and row 002 now
                // shows the elder label.
                Assert.Contains("p_200004", PopupClanController_().selectedClan.elders);

                h.Run("click " + Members + "001");
                Assert.Contains(Confirm + "Bạn có chắc chắn muốn trục xuất [ffff00]Độc Cô Cầu Bại[-] khỏi bang?", h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "2"));
                string kicked = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                // The kicked member's row is removed, so the next member moves up to row 001.
                Assert.Contains(Members + "001/labelName: Lệnh Hồ Xung", kicked);
                // The count comes from the kick's answer, not from the 32 written by OwnClanData.
                Assert.Equal(2, PopupClanController_().selectedClan.members);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// Handing over the lead swaps the two positions, and the former master loses the leader
    /// actions in the quick menu.
    /// </summary>
    [Fact]
    public void Members_HandingOverTheLeadMakesTheMasterAMemberWithoutLeaderActions()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                Tab(h, 1);
                // The player's own row opens no quick menu at all, so no quick grid path appears
                // in the view.
                Assert.DoesNotContain(Quick, h.Run("click " + Members + "000")); // oneself: no menu
                h.Run("click " + Members + "002");
                Assert.Contains(Confirm + "Bạn có muốn chuyển quyền bang chủ cho Lệnh Hồ Xung không?", h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "4"));
                string handed = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Members + "000/labelPosition: Thành viên", handed);
                Assert.Contains(Members + "002/labelPosition: Bang chủ", handed);
                // The role change is applied to the player straight away, not only to the member
                // rows.
                Assert.Equal("THANHVIEN", GameManager.playerUser.player.clan_regency);

                string menu = h.Run("click " + Members + "001");
                // For a plain member, button 1 offers friendship rather than a leader action.
                Assert.Contains(Quick + "1/Label: Kết bạn", menu);
                // Only two quick buttons remain for a member, against the promote, kick and
                // hand-over buttons the master had.
                Assert.Equal(2, PopupMenuController.staticScript.PopupQuick.GridButton.transform.childCount);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    const string Messages = Details + "tabClanMessages.";

    /// <summary>
    /// The master reads the clan messages, writes one and approves a join request that arrives as a
    /// message.
    /// </summary>
    [Fact]
    public void Messages_TheMasterReadsWritesAndApprovesAJoinRequest()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                string list = Tab(h, 2);
                Assert.Contains(Clan + "labelTitle: Tin nhắn", list);
                Assert.Contains(Messages + "scrollView/Grid/000/LblTitle: Họp bang", list);
                Assert.Contains(Messages + "scrollView/Grid/001/LblContent: [988575]Dương Quá xin gia nhập bang[-]", list);
                // A join request row is drawn in a distinct colour markup, unlike the plain
                // meeting message in row 000.
                Assert.Contains(Messages + "scrollView/Grid/001/LblTime: [988575]Vừa xong[-]", list);

                string send = "click " + Messages + "btnSendMsg";
                // Sending with nothing typed is refused on the title first; the write panel
                // ctnMessage stays open after a refusal.
                Assert.Contains(Dialog + "Tiêu đề không được để trống", h.Run("click " + Messages + "btnWriteMsg", send, "wait 1"));
                Assert.True(Harness.Shown(Messages + "ctnMessage"));
                // With a title but no content, the content check refuses next.
                Assert.Contains(Dialog + "Nội dung tin nhắn không được để trống", h.Run("type " + Messages + "infMsgTitle Họp bang", send, "wait 1"));
                h.Run("type " + Messages + "infMsgContent Mai đánh boss", send, "wait 1");
                // A send with both fields filled goes through and closes the write panel.
                Assert.False(Harness.Shown(Messages + "ctnMessage"));

                // A join request row offers approval as quick button 1.
                Assert.Contains(Quick + "1/Label: Đồng ý", h.Run("click " + Messages + "scrollView/Grid/001"));
                h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "1", "wait 1");
                // Approving removes the request row, leaving a single message in listClanMessage.
                Assert.False(Harness.Shown(Messages + "scrollView/Grid/001"));
                Assert.Single(PopupClanController_().panelClanDetails.tabClanMessages.listClanMessage);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    const string Worship = Details + "tabClanWorship.";
    const string Shop = Details + "tabClanWorker.";

    /// <summary>
    /// Worship spends silver for clan points, which are then spent in the clan shop and on renewing
    /// it.
    /// </summary>
    [Fact]
    public void WorshipAndShop_TheMasterDedicatesSilverAndSpendsThePointsInTheClanShop()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                string worship = Tab(h, 3);
                Assert.Contains(Clan + "labelTitle: Bái tế", worship);
                Assert.Contains(Worship + "labelClanFund: 800", worship);
                Assert.Contains(Worship + "buttonDedicate0/Cost: 10000", worship);
                Assert.Contains(Worship + "buttonDedicate2/Cost: 50", worship);
                // Worship button 3 is disabled in this data, while 0 and 2 show their costs and
                // can be used.
                Assert.False(PopupClanController_().panelClanDetails.tabClanWorship.buttonDedicate[3].isEnabled);
                string given = h.Run("click " + Worship + "buttonDedicate0", "wait 1");
                Assert.Contains(Dialog + "Bái tế thành công, đã dùng 10000 Bạc", given);
                // This worship pushes the clan's experience over its level mark, so a level-up
                // dialog follows the worship one.
                Assert.Contains(Dialog + "Chúc mừng bang đã lên cấp 6", given);
                // The worship gives the player 40 personal points, which the shop tab then shows
                // as its balance.
                Assert.Contains(Worship + "labelDedicate: 40", given);
                // Silver drops by the 10000 this worship costs; the HUD shows the new total with a
                // thousands separator.
                Assert.Contains("HudController/LblSilver: 115,400", given);
                // Each worship kind is used once: after use, its button is disabled.
                Assert.False(PopupClanController_().panelClanDetails.tabClanWorship.buttonDedicate[0].isEnabled);

                string shop = Tab(h, 6);
                Assert.Contains(Shop + "lblDonate: 40[*chb]", shop);
                Assert.Contains(Shop + "scrollView/Grid/000/lblTitle: Thần Nông Đơn", shop);
                // A sold-out product shows a red out-of-stock label instead of a price.
                Assert.Contains(Shop + "scrollView/Grid/001/lblPrice: [ff0000]Hết hàng[-]", shop);
                // Buying opens the use-item popup, whose confirm sends the purchase.
                string buy = h.Run("click " + Shop + "scrollView/Grid/000/btnBuy", "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
                Assert.Contains(Dialog + "Đã mua: [ff00ff]Thần Nông Đơn[-] x1", buy);
                Assert.Contains(Shop + "scrollView/Grid/000/lblPrice: Còn lại: 4", buy);
                // The 40 points less the product's price leave 10 personal points.
                Assert.Equal(10, GameManager.playerUser.player.dedicate);

                // Renewal costs 20 points and always asks for confirmation first.
                Assert.Contains(Confirm + "Làm mới cửa hàng bang tốn 20 điểm cống hiến.", h.Run("click " + Shop + "btnRenew"));
                string renewed = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Shop + "scrollView/Grid/000/lblTitle: Chìa Khóa Bạc", renewed);
                // The renewal is paid from the clan's fund, which the answer sets to 790.
                Assert.Equal(790, PopupClanController_().selectedClan.dedicate);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // The shop's list starts unset (its rows' class is not serialized): the first open asks for it.
    [Fact]
    public void Shop_TheFirstOpenListsTheItems()
    {
        // The first visit to the shop tab must ask the server for the items and draw them, with no
        // earlier visit.
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                Assert.Contains(Shop + "scrollView/Grid/000/lblTitle: Thần Nông Đơn", Tab(h, 6));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    const string Donate = Details + "tabClanDonate.";

    [Fact]
    public void DonateAndRanking_GivesSiegeOrdersAndTowerKeys_AndShowsTheTopDonors()
    {
        string data = OwnClanData();
        try
        {
            // Two items go into the inventory just before it_5005: 8 siege orders and 6 tower
            // keys. The donate tab then has something to give.
            Harness.Replace(data, "user/info.json", "{\"id\": \"it_5005\",", "{\"id\": \"it_9101\", \"parent_id\": \"item_congthanhlenh\", \"quantity\": 8, \"level\": 1}, {\"id\": \"it_9102\", \"parent_id\": \"item_chiakhoa_thap\", \"quantity\": 6, \"level\": 1},\n    {\"id\": \"it_5005\",");
            using (var h = new Harness(data))
            {
                Open(h);
                string donate = Tab(h, 4);
                // Line breaks in labels appear in the view text as a backslash and n, hence the
                // doubled backslash in these C# strings.
                Assert.Contains(Donate + "LblKclAvailable: Bang còn: [ffff00]10[-]\\nCó thể góp: [ffff00]8[-]", donate);
                Assert.Contains(Donate + "LblTowerKey: [ffffff]Chìa Khóa Tháp[-] toàn bang: [ffff00]4[-]\\n[ffffff]Chìa Khóa Tháp[-] hiện có: [ffff00]6[-]", donate);
                string quantity = "type PopupMenuController/PopupUsingItem/InputQuantity 5";
                // Giving 5 siege orders moves them from the player to the clan: the clan goes from
                // 10 to 15, and the player from 8 to 3.
                string given = h.Run("click " + Donate + "BtnDonate", quantity, "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
                Assert.Contains(Donate + "LblKclAvailable: Bang còn: [ffff00]15[-]\\nCó thể góp: [ffff00]3[-]", given);
                // The same 5 for tower keys: the clan goes from 4 to 9, and the player from 6 to
                // 1.
                given = h.Run("click " + Donate + "BtnDonateKey", quantity, "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
                Assert.Contains(Donate + "LblTowerKey: [ffffff]Chìa Khóa Tháp[-] toàn bang: [ffff00]9[-]\\n[ffffff]Chìa Khóa Tháp[-] hiện có: [ffff00]1[-]", given);

                // The member ranking button sits on the info tab, so tab 0 is opened first.
                Tab(h, 0);
                string rank = h.Run("click " + Info + "buttonRanking", "wait 1");
                const string Row = Clan + "popupClanRanking/scrollView/Sample Item(Clone)/";
                Assert.Contains(Clan + "popupClanRanking/titleBar/Text: Xếp hạng thành viên", rank);
                // Members are ordered by their points, highest first, so the three names must
                // appear in this order in the view.
                int first = rank.IndexOf(Row + "clanName: [FFFFCC]Độc Cô Cầu Bại[-]"), second = rank.IndexOf(Row + "clanName: [FFFFCC]Lệnh Hồ Xung[-]"), third = rank.IndexOf(Row + "clanName: [FFFFCC]Tiêu Dao Khách[-]");
                Assert.True(first >= 0 && first < second && second < third);
                Assert.Contains(Row + "clanMembers: [FFFFCC]Cống hiến: 950[-]", rank);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// Each clan tab refuses an action the player or the clan cannot pay for, before any request is
    /// sent.
    /// </summary>
    [Fact]
    public void ClanTabs_RefuseWhatThePlayerCannotPay()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                Tab(h, 3);
                // 40 coins is under the 50 that worship button 2 costs.
                GameManager.playerUser.player.coin = 40;
                Assert.Contains(" cần 50KNB", h.Run("click " + Worship + "buttonDedicate2", "wait 1")); // the button's first label, then the price

                Tab(h, 6);
                // 19 clan points is one short of the 20 a renewal costs, so the confirm dialog
                // carries the refusal instead of the renewal question.
                PopupClanController_().selectedClan.dedicate = 19;
                Assert.Contains(Confirm + "Quỹ bang không đủ, cần 20 điểm cống hiến.", h.Run("click " + Shop + "btnRenew"));
                h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                // Pressing OK on the refusal must not renew: no product cs_03 shows up in the
                // shop's items.
                Assert.False(PopupClanController_().panelClanDetails.tabClanWorker.itemsData.Exists(x => x.product_id == "cs_03"));

                Tab(h, 4);
                // The shipped inventory holds no siege orders and no tower keys, so both donations
                // are refused.
                Assert.Contains(Dialog + "Bạn không có vật phẩm để góp", h.Run("click " + Donate + "BtnDonate", "wait 1"));
                Assert.Contains(Dialog + "Không đủ [ffffff]Chìa Khóa Tháp[-]", h.Run("click " + Donate + "BtnDonateKey", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Clan mining ----

    const string Mining = Details + "tabClanMining.";

    /// <summary>
    /// The master starts mining, finishes it at once for coins, claims the reward, protects the
    /// mine and upgrades it.
    /// </summary>
    [Fact]
    public void Mining_TheMasterMinesFinishesAtOnceClaimsProtectsAndUpgrades()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                string view = Tab(h, 7);
                Assert.Contains(Clan + "labelTitle: Khai mỏ", view);
                Assert.Contains(Mining + "LblQuyBang: Quỹ bang: [ffff00]800[-]", view);
                Assert.Contains(Mining + "LblMineLevel: [00ff00]Mỏ cấp 2[-]", view);
                Assert.Contains(Mining + "LblMessage: Mỏ của bang đang hoạt động, hãy khai thác để nhận thưởng.", view);
                // The steal button shows turns left out of 5; with turn_steal 1 in the data, that
                // is 5 - 1 = 4.
                Assert.Contains(Mining + "BtnFunc3/Child0: Cướp mỏ [00ff00]4/5[-]", view);
                Assert.Contains(Mining + "BtnFunc2/Child0: Khai thác [00ff00]2/3", view);

                // Starting mining turns BtnFunc2 into a finish-now button with its coin price
                // while the timer runs.
                string started = h.Run("click " + Mining + "BtnFunc2", "wait 1");
                Assert.Contains(Mining + "DesTimeMining: Thời gian khai thác còn lại", started);
                Assert.Contains(Mining + "BtnFunc2/Child0: 30[*knb] Hoàn thành ngay", started);
                Assert.Contains(Confirm + "Dùng [ffff00]30 KNB[-] để hoàn thành khai thác ngay?", h.Run("click " + Mining + "BtnFunc2"));
                // Confirming spends 30 coins, 350 to 320, and gives the mining reward at once.
                string fast = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("HudController/LblCoin: 320", fast);
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ff00ff]Thần Nông Đơn[-]", fast);
                // The mining turns drop from 2/3 to 1/3 once the mining is done.
                Assert.Contains(Mining + "BtnFunc2/Child0: Khai thác [00ff00]1/3", fast);

                // Protection asks for confirmation naming its price. The fund then goes from 800
                // to 780, so the 20 is taken from the clan fund.
                Assert.Contains(Confirm + "Dùng [ffff00]20 KNB[-] để bảo vệ mỏ?", h.Run("click " + Mining + "BtnProtect"));
                string guarded = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Mining + "LblQuyBang: Quỹ bang: [ffff00]780[-]", guarded);
                Assert.Contains(Mining + "LblProtectTime: Bảo vệ còn: [00ff00]", guarded);
                // Once protected, the mine hides its protect button and shows the time left
                // instead.
                Assert.False(Harness.Shown(Mining + "BtnProtect"));

                // The upgrade raises the mine from level 2 to 3 and lowers the fund from 780 to
                // 600.
                string upgraded = h.Run("click " + Mining + "BtnFunc1", "wait 1");
                Assert.Contains(Mining + "LblQuyBang: Quỹ bang: [ffff00]600[-]", upgraded);
                Assert.Contains(Mining + "LblMineLevel: [00aeff]Mỏ cấp 3[-]", upgraded);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>Signs in on the shipped data, joins Hắc Phong Trại (which takes members at once)
    /// and opens one tab of its screen.</summary>
    static string JoinedTab(Harness h, int index)
    {
        // On the shipped data the player joins the clan at row 001, which takes members at once,
        // so the tab opened next belongs to a clan the player is in.
        Open(h);
        h.Run("click " + List + "scrollViewAll/Grid/001/buttonView", "click " + Info + "buttonJoin", "wait 1");
        return Tab(h, index);
    }

    /// <summary>
    /// Stealing uses the account's one steal item and fights the owner of the other mine. A second
    /// try is refused for want of the item.
    /// </summary>
    [Fact]
    public void MiningSteal_TakesTheAccountsDayTruyenLinhAndFightsAnotherClansMine_ThenIsRefused()
    {
        using (var h = new Harness())
        {
            JoinedTab(h, 7);
            // BtnFunc3 opens the list of mines to raid, named in the scene after their codes. Back
            // replaces the steal button while it is open.
            string list = h.Run("click " + Mining + "BtnFunc3", "wait 1");
            Assert.Contains(Clan + "mine_21/Child0: [00aeff]Mỏ Hắc Phong Trại[-]", list);
            Assert.Contains(Clan + "mine_22/Child0: [ffffff]Mỏ Hắc Y Môn[-]", list);
            Assert.True(Harness.Shown(Mining + "BtnBack") && !Harness.Shown(Mining + "BtnFunc3"));

            // Picking mine_21 starts a fight against the mine's defender.
            string fight = h.Run("click " + Clan + "mine_21", "wait 1");
            Assert.Contains("BattleManager/textDetail: Trận tiếp theo: [ffff00]Tiểu Long Nữ[-]", fight);
            // The item is spent when the raid starts, not when it ends.
            Assert.Null(GameManager.playerUser.GetItemByParentId("item_daytruyenlinh")); // the account's one is spent
            // WaitFor keeps the engine running until the text shows up, for at most the seconds
            // given; 30 leaves time for the whole fight.
            string battle = h.WaitFor("PopupPvp/Player2Finish/LblName", 30);
            Assert.Contains("BattleManager/textDetail: Trận tiếp theo: [ffff00]Hắc Phong Trại[-]", battle);
            Assert.Contains("PopupMenuController/PopupPvp/Player2Finish/LblName: Tiểu Long Nữ", battle);
            // the won raid's reward, shown as the fight ends
            string reward = battle + h.WaitFor("PopupReward/listReward0/LblDescription", 5);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ffff00]Bạc[-]", reward);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 1500", reward);

            // Reopening the menu and the mining tab reloads the mine list, so the second raid sees
            // the spent item.
            h.Run("call HomeMenuController.TryEnableMenu Clan 0", "wait 1");
            Tab(h, 7);
            h.Run("click " + Mining + "BtnFunc3", "wait 1");
            // With the item gone, the raid is refused before any fight begins.
            Assert.Contains(Dialog + "Không đủ [ffffff]Dây Truyền Linh[-]", h.Run("click " + Clan + "mine_21", "wait 1"));
        }
    }

    /// <summary>
    /// The mining tab branches on the mine's status, on the remaining steal turns and on whether
    /// the clan owns a castle.
    /// </summary>
    [Fact]
    public void Mining_BranchesOnTheMineState_AndTheStealTurns()
    {
        string data = OwnClanData();
        try
        {
            // A WAITING mine has finished mining and waits for its reward to be claimed.
            Harness.Replace(data, "clanmine/view.json", "\"status\": \"END\"", "\"status\": \"WAITING\"");
            // turn_steal 5 uses up the daily limit, so the button shows 5 - 5 = 0, in red.
            Harness.Replace(data, "clanmine/view.json", "\"turn_steal\": 1", "\"turn_steal\": 5");
            using (var h = new Harness(data))
            {
                Open(h);
                string waiting = Tab(h, 7);
                Assert.Contains(Mining + "DesTimeMining: Khai thác đã hoàn thành", waiting);
                Assert.Contains(Mining + "BtnFunc3/Child0: Cướp mỏ [ff0000]0/5[-]", waiting);
                // Claiming gives the reward and brings the mining turns back to 2/3 on this data.
                string claimed = h.Run("click " + Mining + "BtnFunc2", "wait 1");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ff00ff]Thần Nông Đơn[-]", claimed);
                Assert.Contains(Mining + "BtnFunc2/Child0: Khai thác [00ff00]2/3", claimed);

                h.Run("click " + Mining + "BtnFunc3", "wait 1");
                // With no steal turns left, picking a mine is refused.
                Assert.Contains(Dialog + "Đã hết lượt cướp mỏ trong ngày", h.Run("click " + Clan + "mine_21", "wait 1"));

                // is_owner false marks a clan without a castle. Switching to tab 0 and back to 7
                // asks for the mine view again with the edit in place.
                Harness.Replace(data, "clanmine/view.json", "\"is_owner\": true", "\"is_owner\": false");
                Tab(h, 0);
                string noCastle = Tab(h, 7);
                Assert.Contains(Mining + "LblMessage: Bang cần chiếm được thành để sở hữu mỏ.", noCastle);
                // A clan without a castle sees the castle message with neither upgrade nor mining
                // offered.
                Assert.False(Harness.Shown(Mining + "BtnFunc1") || Harness.Shown(Mining + "BtnFunc2"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Clan boss and clan tower ----

    const string Boss = Details + "tabClanBoss.";

    /// <summary>
    /// The master picks a boss with the clan fund and fights it.
    /// </summary>
    [Fact]
    public void ClanBoss_TheMasterPicksABossAndFightsIt()
    {
        string data = OwnClanData();
        try
        {
            // The boss tab needs clan level 30, so the level is raised from 5.
            Harness.Replace(data, "clan/view.json", "\"level\": 5,", "\"level\": 30,");
            // Harness.Use points clanboss/view.json at its view.waiting.json variant, where no
            // boss is chosen yet, so the choose step is offered.
            Harness.Use(data, "clanboss", "view.json", "view.waiting.json");
            using (var h = new Harness(data))
            {
                Open(h);
                string view = Tab(h, 5);
                Assert.Contains(Clan + "labelTitle: Boss Bang", view);
                Assert.Contains(Boss + "LblPrice: Quỹ bang: [ffff00]800 điểm", view);
                Assert.Contains(Boss + "LblBossName: Trại Chủ Hắc Phong - Lv15", view);
                Assert.Contains(Boss + "LblPointChoose: [ffff00]200 điểm", view);
                Assert.Contains(Boss + "LblTurnRemain: Lượt còn lại: 1", view);
                // Next moves to another boss in the list; Prev on the next line returns to the
                // first before choosing it.
                Assert.Contains(Boss + "LblBossName: Hoàng Kim Đại Vương - Lv50", h.Run("click " + Boss + "btnNextBoss"));

                // Choosing the boss takes its 200 points from the fund, 800 to 600. The price
                // label then switches to each fighter's own points.
                string chosen = h.Run("click " + Boss + "btnPrevBoss", "click " + Boss + "btnChoose", "wait 1");
                Assert.Contains(Boss + "LblPrice: Điểm cống hiến: [ffff00]20 điểm", chosen);
                Assert.Equal(600, PopupClanController_().selectedClan.dedicate);
                // groupButtonActive, with fight and ranking, is shown once a boss is chosen.
                Assert.True(Harness.Shown(Boss + "groupButtonActive"));

                // The hit label appears only once the fight is under way, so it is waited for
                // after the request.
                string fight = h.Run("click " + Boss + "btnFight", "wait 1") + h.WaitFor("LblHit", 10);
                Assert.Contains("BattleManager/textDetail: Trận tiếp theo: [ffff00]BOSS Trại Chủ Hắc Phong[-]", fight);
                Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Trại Chủ Hắc Phong[-]", fight);
                Assert.Contains("BattleManager/CharacterMain/LblHit(Clone): [ff0000]-2236[-]", fight);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // Hắc Phong Trại's master has chosen its boss: a member fights it on the shipped data.
    [Fact]
    public void ClanBoss_AMemberOfHacPhongTraiFightsTheChosenBoss_AndReadsTheDamageRanking()
    {
        using (var h = new Harness())
        {
            JoinedTab(h, 3);
            // Worship first, so that the clan's level, which the boss tab checks, is the one the
            // worship answer sends.
            h.Run("click " + Worship + "buttonDedicate0", "wait 1"); // the worship answers the clan's own level
            string view = Tab(h, 5);
            Assert.Contains(Boss + "LblBossName: Trại Chủ Hắc Phong - Lv15", view);
            // Each fight against the chosen boss costs 30 of the player's own points here.
            Assert.Contains(Boss + "LblPrice: Điểm cống hiến: [ffff00]30 điểm", view);
            Assert.True(Harness.Shown(Boss + "groupButtonActive"));

            // btnViewRank opens the damage ranking, listed from the highest damage down.
            string rank = h.Run("click " + Boss + "btnViewRank", "wait 1");
            Assert.Contains("PopupMenuController/PopupTopDamage/listTopDamageObj0/LblName: Tiểu Long Nữ - Lv.35\\nSát thương: 600", rank);
            Assert.Contains("PopupMenuController/PopupTopDamage/listTopDamageObj1/LblName: Âu Dương Phong - Lv.32\\nSát thương: 300", rank);

            // The ranking popup is closed before the fight; the wait is for the boss's hit label,
            // allowing up to 30 seconds.
            string fight = h.Run("call PopupTopDamageController.ClosePopup", "click " + Boss + "btnFight", "wait 1") + h.WaitFor("LblHit(Clone): [ff0000]-2236", 30);
            Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Trại Chủ Hắc Phong[-]", fight);
            Assert.Contains("BattleManager/CharacterMain/LblHit(Clone): [ff0000]-2236[-]", fight);
        }
    }

    // Each fight takes the boss from the game data: its maximum HP stays the one that the tab shows.
    [Fact]
    public void ClanBoss_KeepsItsMaximumHpOverTwoFights()
    {
        using (var h = new Harness())
        {
            // Each pass fights, waits for the fight to end, reopens the clan menu and the boss
            // tab, then reads the HP label.
            JoinedTab(h, 5);
            for (int fight = 0; fight < 2; fight++)
            {
                Assert.Contains("GET /clanboss/fight", h.ServerLog(out _, "click " + Boss + "btnFight", "wait 40", "call HomeMenuController.TryEnableMenu Clan 0", "wait 1"));
                Tab(h, 5);
                // The label must read the same 4000/4900 after both fights. A second fight must
                // not change the maximum it shows.
                Assert.Equal("4000/4900", EngineLoop.Find(Boss + "ProgressBarHp/LblHp").GetComponent<UILabel>().text);
            }
        }
    }

    /// <summary>
    /// The boss tab checks clan level, clan fund and the player's points, each with its own
    /// refusal.
    /// </summary>
    [Fact]
    public void ClanBoss_NeedsTheClanLevelAndEnoughFundsAndPoints()
    {
        string data = OwnClanData();
        try
        {
            Harness.Use(data, "clanboss", "view.json", "view.waiting.json");
            using (var h = new Harness(data))
            {
                Open(h);
                // At the data's clan level 5 the tab is refused and stays hidden.
                Assert.Contains(Dialog + "Bang cần đạt cấp 30 để mở khóa tính năng này", Tab(h, 5));
                Assert.False(PopupClanController_().panelClanDetails.tabClanBoss.isVisible);

                // The level is raised only locally; leaving and reopening the tab runs the level
                // check again.
                PopupClanController_().selectedClan.level = 30;
                Tab(h, 0);
                Tab(h, 5);
                // 49 is one short of the 50 a refresh costs.
                PopupClanController_().selectedClan.dedicate = 49;
                Assert.Contains(Dialog + "Quỹ bang không đủ", h.Run("click " + Boss + "btnRefreshReady", "wait 1"));
                PopupClanController_().selectedClan.dedicate = 250;
                // A refresh from 250 costs 50, leaving 200, and draws another boss.
                string refreshed = h.Run("click " + Boss + "btnRefreshReady", "wait 1");
                Assert.Contains(Boss + "LblBossName: Hoàng Kim Đại Vương - Lv50", refreshed);
                Assert.Equal(200, PopupClanController_().selectedClan.dedicate);
                // The boss drawn by the refresh costs more than the 200 left, so choosing it is
                // refused.
                Assert.Contains(Dialog + "Quỹ bang không đủ", h.Run("click " + Boss + "btnChoose", "wait 1"));

                // The next boss is chosen with the 200 left; the player's own points are then cut
                // to 9 to reach the fight check.
                h.Run("click " + Boss + "btnNextBoss", "click " + Boss + "btnChoose", "wait 1");
                GameManager.playerUser.player.dedicate = 9;
                // 9 points is short of what a fight costs, so btnFight is refused.
                Assert.Contains(Dialog + "Không đủ điểm cống hiến", h.Run("click " + Boss + "btnFight", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    const string Tower = Details + "tabClanTower.";

    /// <summary>
    /// The master unlocks a tower floor with the clan's keys and fights the floor's boss.
    /// </summary>
    [Fact]
    public void ClanTower_TheMasterUnlocksAFloorAndFightsItsBoss()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                string view = Tab(h, 9);
                Assert.Contains(Clan + "labelTitle: Tháp bang", view);
                Assert.Contains(Tower + "LblTowerName: [ff0000]Tháp Sức Mạnh - Tầng 1/3", view);
                Assert.Contains(Tower + "LblBonus: [ff0000]+10 điểm Sức Mạnh[-]", view);
                Assert.Contains(Tower + "LblBossName: Trại Chủ Hắc Phong", view);
                // The material label counts the clan's keys against what unlocking needs, here 4
                // of 5.
                Assert.Contains(Tower + "LblMaterial: 4/5", view);
                Assert.True(Harness.Shown(Tower + "BtnUnlockTower") && !Harness.Shown(Tower + "BtnFight"));
                string next = h.Run("click " + Tower + "BtnNext");
                Assert.Contains(Tower + "LblTowerName: [ff7f00]Tháp Sinh Lực - Tầng 2/3", next);
                // A completed floor shows neither unlock nor fight.
                Assert.False(Harness.Shown(Tower + "BtnUnlockTower") || Harness.Shown(Tower + "BtnFight")); // completed

                // Unlocking floor 1 opens its fight turns at 2/2 and shows the fight button.
                string unlocked = h.Run("click " + Tower + "BtnPrev", "click " + Tower + "BtnUnlockTower", "wait 1");
                Assert.Contains(Tower + "LblTurnRemain: Lượt còn lại: 2/2", unlocked);
                Assert.True(Harness.Shown(Tower + "BtnFight"));
                // The unlock leaves the clan with no keys.
                Assert.Equal(0, PopupClanController_().selectedClan.tower_key);

                string fight = h.Run("click " + Tower + "BtnFight", "wait 1") + h.WaitFor("LblHit", 10);
                Assert.Contains("BattleManager/textDetail: Trận tiếp theo: [ffff00]BOSS Trại Chủ Hắc Phong[-]", fight);
                Assert.Contains("BattleManager/CharacterMain/LblHit(Clone): [ff0000]-2236[-]", fight);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // The server's view may list fewer towers than the config: next and previous wrap over the
    // towers it sent.
    [Fact]
    public void ClanTower_NextAndPreviousWrapOverTheTowersTheServerSent()
    {
        string data = OwnClanData();
        try
        {
            // tower_02 is cut from the server's tower list, so only towers 1 and 3 remain to move
            // between.
            Harness.Replace(data, "clantower/view.json", ",\n  {\"id\": \"tower_02\", \"level\": 2, \"status\": \"COMPLETED\", \"boss_hp\": 0, \"end_time\": 0}", "");
            using (var h = new Harness(data))
            {
                Open(h);
                Tab(h, 9);
                h.Run("click " + Tower + "BtnNext", "click " + Tower + "BtnPrev");
                // Next then Prev must land on tower 1 again, walking the towers the server sent
                // rather than the config's list.
                Assert.Equal("[ff0000]Tháp Sức Mạnh - Tầng 1/3", EngineLoop.Find(Tower + "LblTowerName").GetComponent<UILabel>().text);
                Assert.True(Harness.Shown(Tower + "BtnUnlockTower"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // A tower fight's reward is added once, when the fight ends, not again when its battle closes.
    [Fact]
    public void ClanTower_TheBossFightsRewardIsAddedOnlyOnce()
    {
        string data = OwnClanData();
        try
        {
            // The battle answer gets a reward of 7 tk_point, so the test can check how often it is
            // added.
            Harness.Replace(data, "clantower/battle.json", "\"count\": 3", "\"reward\": {\"tk_point\": 7}, \"count\": 3");
            using (var h = new Harness(data))
            {
                Open(h);
                Tab(h, 9);
                // Unlocking first shows the fight button that the test presses next.
                h.Run("click " + Tower + "BtnUnlockTower", "wait 1");
                int before = GameManager.playerUser.player.tk_point;
                h.Run("click " + Tower + "BtnFight", "wait 1");
                // The boss fight is lost; then its battle is closed and the field battle comes back.
                h.WaitFor("Kết quả: [ff0000]Thua", 30);
                // The extra wait covers closing the battle, the second place where the reward
                // could be added again.
                h.Run("wait 2");
                // Only the one addition of 7 is allowed.
                Assert.Equal(before + 7, GameManager.playerUser.player.tk_point);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Clan war ----

    const string War = Details + "tabClanWar.";

    /// <summary>Opens the war tab, whose seven castle buttons the scene names after the castles' codes.</summary>
    static string OpenWar(Harness h)
    {
        // Tab 8 is the war tab.
        return Tab(h, 8);
    }

    /// <summary>
    /// The master views the castles, bids on one and cancels the bid.
    /// </summary>
    [Fact]
    public void ClanWar_TheMasterViewsTheCastlesBidsAndCancelsTheBid()
    {
        string data = OwnClanData();
        try
        {
            using (var h = new Harness(data))
            {
                Open(h);
                string view = OpenWar(h);
                Assert.Contains(Clan + "labelTitle: Công thành", view);
                Assert.Contains(Clan + "castle_1/Child0: - Hắc Phong Trại -", view);
                Assert.Contains(Clan + "castle_2/Child0: - Thiên Long Bang -", view);
                // Child1 of a castle button is the bidding mark, shown on castle_1 and hidden on
                // castle_2.
                Assert.True(Harness.Shown(Clan + "castle_1/Child1") && !Harness.Shown(Clan + "castle_2/Child1")); // the bidding mark

                // Opening a castle during bidding shows the time left, the clan's spendable siege
                // orders and the top bids.
                string castle = h.Run("click " + Clan + "castle_1", "wait 1");
                Assert.Contains(Clan + "labelTitle: Thành Biện Kinh", castle);
                Assert.Contains(War + "DesTimeRemain: Thời gian đấu thầu còn lại", castle);
                Assert.Contains(War + "LblKclRemain: Bang còn: [ffff00]10[-]", castle);
                Assert.Contains(War + "LblTopBid: 1. Hắc Y Môn\\n2. Cái Bang\\n", castle);
                Assert.Contains(War + "GroupRight/LblInfo: [ffff00]S2. Hắc Phong Trại[-]\\nBang chủ: Tiểu Long Nữ\\nThành viên: 18/50\\n", castle);
                Assert.True(Harness.Shown(War + "BtnBid") && !Harness.Shown(War + "BtnCancelBid"));
                // While a castle is open, the tab bar GroupTabNavigate is hidden; the cancel at
                // the end shows it again.
                Assert.False(PopupClanController_().panelClanDetails.GroupTabNavigate.activeSelf);

                // A bid of 5 from the clan's 10 siege orders leaves 5. The clan enters the top
                // bids at rank 2.
                string bid = h.Run("click " + War + "BtnBid", "type PopupMenuController/PopupUsingItem/InputQuantity 5", "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
                Assert.Contains(War + "LblRank: Hạng đấu thầu: [ffff00]2[-]", bid);
                Assert.Contains(War + "LblBiddingKcl: Bang đã đấu thầu: [ffff00]5[-]", bid);
                Assert.Contains(War + "LblKclRemain: Bang còn: [ffff00]5[-]", bid);
                Assert.Contains(War + "LblTopBid: 1. Hắc Y Môn\\n2. Thiên Long Bang\\n", bid);
                Assert.True(Harness.Shown(War + "BtnCancelBid"));

                Assert.Contains(Confirm + "Bạn có chắc chắn muốn hủy đấu thầu?", h.Run("click " + War + "BtnCancelBid"));
                string cancelled = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains(Clan + "labelTitle: Công thành", cancelled);
                // After the cancel the screen returns to the castle list with the tab bar shown.
                Assert.True(PopupClanController_().panelClanDetails.GroupTabNavigate.activeSelf);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// A member of the clan at row 001 joins a lane of the war on castle_2 and fights over the war
    /// socket.
    /// </summary>
    [Fact]
    public void ClanWarFight_JoinsALaneAndFightsOverTheWarSocket()
    {
        using (var h = new Harness())
        {
            JoinedTab(h, 8);
            string castle = h.Run("click " + Clan + "castle_2", "wait 1");
            Assert.Contains(War + "DesTimeRemain: Công thành kết thúc sau", castle);
            Assert.Contains(War + "GroupLeft/LblInfo: [ffff00]S2. Hắc Phong Trại[-]\\nBang chủ: Tiểu Long Nữ\\nThành viên: 18/50\\n", castle);
            // The war fight button's sprite is read to check which look the castle in war gives
            // it.
            Assert.Equal("congthanhchien_bt_congthanh_none", PopupClanController_().panelClanDetails.tabClanWar.BtnWarFight.GetComponent<UIButton>().normalSprite);

            // The fight button first opens a lane picker.
            h.Run("click " + War + "BtnWarFight");
            Assert.True(Harness.Shown(War + "PopupSelectLane"));
            string fight;
            // The fake attackers around the boss are drawn from the static characters.
            Assert.DoesNotContain("Exception", h.ServerLog(out fight, "click " + War + "BtnSelectLane0", "wait 5"));
            // The socket's result message sets the player's damage, 6700, so the wait is for that
            // text.
            fight += h.WaitFor("LblPlayerDamage: 6700", 30);
            const string Popup = "PopupMenuController/PopupClanWarFighting/";
            // The clan menu is closed while the war fight popup is shown.
            Assert.False(Harness.Shown("HomeMenuController/ClanObj"));
            Assert.Contains(Popup + "LblTitle: Thủ Thành Tướng Quân", fight);
            // the socket's live update: lane 0 of each clan
            Assert.Contains(Popup + "LblInfo1: [ffff00]S2. Hắc Phong Trại[-]\\nThành viên: [00ff00]5/50[-]", fight);
            Assert.Contains(Popup + "LblDamage1: 98K", fight);
            Assert.Contains(Popup + "LblDamage2: 125K", fight);
            // the fight posted on the first message, and its result
            Assert.Contains(Popup + "LblPlayerCount: Tiêu Dao Khách đã đánh Boss [00ff00]3[-] lần", fight);
            Assert.Contains(Popup + "LblPlayerDamage: 6700", fight);
            // When the fight ends the war map is shown, and its name is waited for.
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Công Thành Chiến", fight + h.WaitFor("LblMapName", 10));
        }
    }

    /// <summary>
    /// A clan may bid on only one castle, and a war without an attacker does not happen.
    /// </summary>
    [Fact]
    public void ClanWar_OneBidPerClan_AndNoWarWithoutAnAttacker()
    {
        string data = OwnClanData();
        try
        {
            // can_bid false stands for a clan that has already bid on a castle, which hides the
            // bid button and rank.
            Harness.Replace(data, "clanwar/bidview.json", "\"can_bid\": true", "\"can_bid\": false");
            using (var h = new Harness(data))
            {
                Open(h);
                OpenWar(h);
                string bidding = h.Run("click " + Clan + "castle_1", "wait 1");
                Assert.Contains(Clan + "labelTitle: Thành Biện Kinh", bidding);
                Assert.Contains(War + "LblMessage: Mỗi bang chỉ được đấu thầu một thành.", bidding);
                Assert.False(Harness.Shown(War + "BtnBid") || Harness.Shown(War + "LblRank"));

                // With both times edited to 0, the bidding is over and the war has started, but no
                // attacker is recorded.
                Harness.Replace(data, "clanwar/bidview.json", "\"time_end_bidding\": 4102444800000, \"time_start_war\": 4102444900000", "\"time_end_bidding\": 0, \"time_start_war\": 0");
                // Back reloads the castle list, so the next castle view reads the edited times.
                Assert.Contains(Clan + "labelTitle: Công thành", h.Run("click " + War + "BtnBack"));
                string war = h.Run("click " + Clan + "castle_1", "wait 1");
                Assert.Contains(War + "LblMessage: Không đủ bang tham gia, công thành không diễn ra.", war);
                Assert.Contains(War + "GroupLeft/LblInfo: Chưa có chủ", war);
                // No attacker means no fight button and no owner shown on the left.
                Assert.False(Harness.Shown(War + "BtnWarFight"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>
    /// The socket's endgame message stops a war fight at once, and an ended war shows who won.
    /// </summary>
    [Fact]
    public void ClanWarEnd_TheSocketsEndgameStopsTheFight_AndTheEndedWarShowsItsResult()
    {
        Harness.WithData(data =>
        {
            // The war socket's opening message is replaced by endgame.json, so the fight is ended
            // as soon as it is joined.
            Harness.Use(data, "ws/clan/war/socket", "open.json", "endgame.json");
            using (var h = new Harness(data))
            {
                JoinedTab(h, 8);
                h.Run("click " + Clan + "castle_2", "wait 1", "click " + War + "BtnWarFight");
                // The wait is for the field battle's next encounter, which comes back once the war
                // fight stops.
                string ended = h.Run("click " + War + "BtnSelectLane0", "wait 1") + h.WaitFor("Gặp [ffff00]Sơn Tặc", 15);
                // the endgame message stops the fight at once: no war map, the field battle comes back
                Assert.DoesNotContain("LblMapName: Công Thành Chiến", ended);
                Assert.DoesNotContain("LblPlayerDamage", ended);
                // The battle log group is back in the view, so the field battle has resumed.
                Assert.Contains("HudController/BattleLogGroup/LblBattleLog: ", ended);

                // the third castle's war is over: Thiên Long Bang took it
                h.Run("call HomeMenuController.TryEnableMenu Clan 0", "wait 1");
                OpenWar(h);
                // castle_3 is a war already over, with results on both sides.
                h.Run("click " + Clan + "castle_3", "wait 1");
                // The left side is the attacker and wears the win sprite; the right side wears the
                // loss one.
                Assert.Equal("pvp_win", EngineLoop.Find(War + "GroupLeft/Result").GetComponent<UISprite>().spriteName);
                Assert.Equal("pvp_lose", EngineLoop.Find(War + "GroupRight/Result").GetComponent<UISprite>().spriteName);
                Assert.False(Harness.Shown(War + "BtnWarFight"));

                // BtnResult opens the detailed result popup with each tower's damage for both
                // sides.
                string result = h.Run("click " + War + "BtnResult", "wait 1");
                const string Result = "PopupMenuController/PopupClanWarResult/";
                Assert.Contains(Result + "LblClanDef: S2. Hắc Phong Trại", result);
                Assert.Contains(Result + "LblClanAtk: S2. Thiên Long Bang", result);
                Assert.Contains(Result + "LblTower0: Thủ Thành Tướng Quân", result);
                Assert.Contains(Result + "LblTower2: Thủ Thành Giáo Úy", result);
                // Damage totals are shown with thousands separators.
                Assert.Contains(Result + "LblAtk0: 125,000", result);
                Assert.Contains(Result + "LblDef0: 05", result);
                Assert.Contains(Result + "LblDef2: 12,345", result);
                // the attacker won: the left side wears the win mark
                Assert.Equal("pvp_win", EngineLoop.Find(Result + "GroupLeft/Scale/Result").GetComponent<UISprite>().spriteName);
                Assert.Equal("pvp_lose", EngineLoop.Find(Result + "GroupRight/Scale/Result").GetComponent<UISprite>().spriteName);
            }
        });
    }

    /// <summary>
    /// Finds the clan popup controller on the home menu's ClanObj at each call, so every assert
    /// reads the live state, such as selectedClan, clanData and the tab panels.
    /// </summary>
    static PopupClanController PopupClanController_() { return HomeMenuController.staticScript.ClanObj.GetComponent<PopupClanController>(); }
}

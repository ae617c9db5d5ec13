// Chat over the /chat/ socket, friends and foes, mail and private messages, the
// friendship code: opened from the home screen as the player opens them.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its own Harness in a using block. Tests that change what the server answers
/// first take their own copy of the data folder, and delete it in finally whether or not the
/// assertions pass.
/// </summary>
public class SocialTests
{
    /// <summary>
    /// This is the chat log label's prefix as it appears in harness output. Asserts append a room
    /// header and lines to it, so one match pins both the label and the room on show.
    /// </summary>
    const string Chat = "HudController/ChatLogObject: ";

    /// <summary>Another player on the chat socket: sends one frame, as a second client would.</summary>
    static void OtherClientSays(Harness h, string frame)
    {
        // The second client is its own ClientWebSocket, disposed when the using block ends. The
        // game's own chat connection is left as it is.
        using (var socket = new ClientWebSocket())
        {
            // The last path segment names this client. The chat test later expects that name as
            // the speaker, since the frame itself carries no user field.
            socket.ConnectAsync(new Uri(h.Server.WsUrl + "/chat/khach_la"), CancellationToken.None).Wait();
            // Sends one whole text message in a single frame (endOfMessage is true). The text goes
            // as UTF-8 bytes so the accented text arrives intact.
            socket.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            // The pause gives the server time to take and relay the frame before leaving the using
            // block closes the socket.
            Thread.Sleep(300);
        }
    }

    // ---- Chat ----

    [Fact]
    public void Chat_HistorySendAndAnotherPlayersMessage()
    {
        using (var h = new Harness())
        {
            // EnterHome returns the output of reaching the home screen. That output already holds
            // the chat history pushed when the socket opened, so the history checks read it from
            // there.
            string open = h.EnterHome();
            // The HUD's chat tab opens the chat on the HUD's object, on the socket opened at login.
            Assert.DoesNotContain("WS open /chat/", h.ServerLog(out _, "call HudController.OnClickBtnChatGroup", "wait 1"));
            // The world room header comes first. Each line wraps the speaker's name in a
            // [url=playerId|...] link, and that id is what ActionOnClickPlayer receives below.
            Assert.Contains(Chat + "[ffff00]Kênh Thế giới: [-] \\n[url=playerId|p_200118][u]Kiếm Khách:[/u][/url]", open);
            Assert.Contains("Chúc mọi người một ngày vui vẻ![-]\\n", open);
            // A tap on a name opens that player's profile.
            string profile = h.Run("call ChatManager.ActionOnClickPlayer p_200118", "wait 1");
            Assert.Contains("PopupMenuController/PopupOtherPlayerInfo/LblName: Kiếm Khách", profile);
            // The description joins clan, power, title and school with literal \n separators and
            // colour tags. Matching the whole string pins both their order and their colours.
            Assert.Contains("PopupOtherPlayerInfo/LblDescription: Bang hội: [ff00ff]Thiên Long[-]\\nLực chiến: [ffff00]2140[-]\\nDanh hiệu: [00ff00]Hiệp Khách Giang Hồ[-]\\nMôn phái: Thiếu Lâm", profile);

            // Switches to the Local room, types into the HUD input and sends. The result holds the
            // local room's history line and possibly the echo of the sent text.
            string local = h.Run("call ChatManager.OnClickBtnLocal", "wait 1",
                "type HudController/InputChatBox Xin chào các bạn :)", "call ChatManager.OnClickBtnSend");
            Assert.Contains("Ai đi Hắc Phong Trại cùng không?", local);
            // The echo may come in the same output as the send or only later from the socket. The
            // Run output is therefore joined with whatever WaitFor collects within 5 seconds.
            string mine = local + h.WaitFor("Xin chào các bạn", 5);
            // The echoed line carries the logged-in player's id p_100231 and name in the same link
            // form as other speakers.
            Assert.Contains("[url=playerId|p_100231][u]Tiêu Dao Khách:[/u][/url]", mine);
            Assert.Contains("[FFCC9E]Xin chào các bạn :)[-]\\n", mine);
            // A sent message clears the input box. The rules test checks the opposite: a refused
            // message keeps its text.
            Assert.Equal("", EngineLoop.Find("HudController/InputChatBox").GetComponent<UIInput>().value);

            h.Run("call ChatManager.OnClickBtnPublic", "wait 1");
            // The frame addresses the PUBLIC room through toRoom. The game was switched to the
            // public tab first, so the line lands in the visible log.
            OtherClientSays(h, "{\"text\": \"Có ai bán Huyền Tinh không?\", \"toRoom\": \"PUBLIC\"}");
            string heard = h.WaitFor("Có ai bán Huyền Tinh", 5);
            Assert.Contains("[u]khach_la:[/u]", heard);
            // Only what WaitFor collected after the other client spoke is checked. The player's
            // earlier Local message must not appear in the public room.
            Assert.DoesNotContain("Xin chào các bạn", heard);
        }
    }

    [Fact]
    public void ChatRules_TooLongQuotesSystemTabAndNoClan()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            // The chat menu is enabled before typing; the later tab clicks in this test act on it.
            h.Run("call ChatManager.OnClickEnableMenu", "wait 1");
            // Worked: 69 letters are refused with a toast, while 68 are accepted below. So the
            // length check lets through at most 68 characters.
            string tooLong = h.Run("type HudController/InputChatBox " + new string('a', 69), "call ChatManager.OnClickBtnSend", "wait 1");
            Assert.Contains("LblMessage(Clone): Tin nhắn quá dài", tooLong);
            // The refused text stays in the input, unlike a sent message, which clears it.
            Assert.Equal(new string('a', 69), EngineLoop.Find("HudController/InputChatBox").GetComponent<UIInput>().value);

            // Quotes and backslashes are dropped before the limit: 68 letters and a quote go out.
            string sent = h.Run("type HudController/InputChatBox \"" + new string('b', 68) + "\\", "call ChatManager.OnClickBtnSend");
            // Worked: the typed text is a quote, 68 letters and a backslash, 70 characters in all.
            // With the two dropped it is 68, inside the limit, and the logged line shows exactly
            // the 68 letters between the colour tags.
            Assert.Contains("[FFCC9E]" + new string('b', 68) + "[-]", sent + h.WaitFor(new string('b', 68), 5));

            // A blank message sends nothing; the System tab hides the input; without a clan the
            // Clan tab is disabled.
            Assert.DoesNotContain(Chat, h.Run("type HudController/InputChatBox    ", "call ChatManager.OnClickBtnSend", "wait 2"));
            // Clicking System rewrites the chat log under the system room header.
            Assert.Contains(Chat + "[ffff00]Kênh Hệ thống: [-] \\n", h.Run("call ChatManager.OnClickBtnSystem"));
            Assert.False(Harness.Shown("HudController/GroupChatInput"));
            // The default player's clan fields in user/info.json are empty. The clan test replaces
            // them to get the opposite result.
            Assert.False(EngineLoop.Find("HudController/BtnClan").GetComponent<UIButton>().isEnabled);
        }
    }

    [Fact]
    public void ChatWarning_PvpLogSetsItsBadge()
    {
        // CopyData gives this test its own data folder, so rewriting open.json here touches no
        // other test. The finally block removes the folder even when an assert fails.
        string data = Harness.CopyData();
        try
        {
            // A warning with action LOG_FIGHTING and number 2 sets the PVP badge label to that
            // number while entering home, before any menu is opened.
            File.WriteAllText(Path.Combine(data, "ws", "chat", "open.json"),
                "{\"kind\": \"warning\", \"action\": \"LOG_FIGHTING\", \"number\": 2, \"message\": \"Bạn bị khiêu chiến\", \"time\": 1}");
            using (var h = new Harness(data))
            {
                Assert.Contains("NotificationController/BadgePVP/label: 2", h.EnterHome());
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void ChatKinds_ShareItemExchangeAssassinAndPopupFromTheServer()
    {
        string data = Harness.CopyData();
        string open = Path.Combine(data, "ws", "chat", "open.json");
        // Only these pushes: the shipped notices after them (another assassin's stage) are dropped.
        Harness.NoFollowUps(data, Path.Combine("ws", "chat"), "open.json");
        try
        {
            // Each block below rewrites the same open.json and then starts a new Harness. Every
            // kind is therefore pushed alone on a fresh connection.
            File.WriteAllText(open, "{\"kind\": \"share_item\", \"user\": \"Kiếm Khách\", \"pid\": \"p_200118\", \"time\": ${NOW}, \"toRoom\": \"PUBLIC\", " +
                "\"message\": \"Ai mua không?\", \"itemId\": \"item_thientruong\", \"itemName\": \"Thiền Trượng\", \"quality\": \"PURPLE\"}");
            using (var h = Harness.AtHome(data))
            {
                string shared = h.Run("call ChatManager.OnClickEnableMenu", "call ChatManager.OnClickBtnPublic", "wait 1");
                // A shared item becomes an item link carrying the item id, followed by the
                // bracketed item name and the message. The quality field is sent, but no colour
                // for it is asserted.
                Assert.Contains("[url=item|item_thientruong]", shared);
                Assert.Contains("[Thiền Trượng][-] Ai mua không?", shared);
            }

            File.WriteAllText(open, "{\"kind\": \"warning\", \"action\": \"EXCHANGE_SERVICE\", \"message\": \"Đổi bạc thành công\", \"time\": 1}");
            using (var h = new Harness(data))
            {
                // An EXCHANGE_SERVICE warning shows its message as a toast rather than setting a
                // badge.
                Assert.Contains("LblMessage(Clone): Đổi bạc thành công", h.EnterHome());
            }

            File.WriteAllText(open, "{\"kind\": \"warning\", \"action\": \"BOSS_ASSASSIN\", \"message\": \"Sát thủ xuất hiện tại Hắc Phong Trại\", \"map_id\": \"map_biankinh_02\", \"time\": 1}");
            using (var h = new Harness(data))
            {
                // The output only proves the news label was written. The full text is then read
                // from the label component, and the message need only appear within it.
                Assert.Contains("SystemManager/NewsMessage/LblNews: ", h.EnterHome());
                Assert.Contains("Sát thủ xuất hiện tại Hắc Phong Trại", EngineLoop.Find("SystemManager/NewsMessage/LblNews").GetComponent<UILabel>().text);
                // The notice's map_id is kept in GameManager.AssassinMapId. It is read directly
                // because it appears in no output.
                Assert.Equal("map_biankinh_02", GameManager.AssassinMapId);
            }

            File.WriteAllText(open, "{\"kind\": \"popup\", \"message\": \"Máy chủ sẽ bảo trì lúc 23 giờ\", \"time\": 1}");
            using (var h = new Harness(data))
            {
                // A popup kind shows its message in a label. Only ": " plus the message is
                // matched, whichever label path holds it.
                Assert.Contains(": Máy chủ sẽ bảo trì lúc 23 giờ", h.EnterHome());
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void ChatNotifyGoesToTheSystemRoomAndTheClanRoomOfAClanMember()
    {
        // DataWith copies the data with user/info.json's empty clan fields replaced, giving the
        // player clan_01 and a clan name. The copy is deleted in finally.
        string data = Harness.DataWith("user/info.json", "\"clan\": \"\", \"clan_name\": \"\"", "\"clan\": \"clan_01\", \"clan_name\": \"Thiên Long Bang\"");
        try
        {
            // A notify with an action is a line of the System room, not a badge (a warning sets those).
            File.WriteAllText(Path.Combine(data, "ws", "chat", "open.json"),
                "{\"kind\": \"notify\", \"action\": \"QUEST\", \"number\": 3, \"pid\": \"system\", \"message\": \"Nhiệm vụ mới đã mở\", \"time\": ${NOW}}");
            using (var h = new Harness(data))
            {
                // The notify carries number 3, yet no badge takes it; only a warning's number sets
                // a badge.
                Assert.DoesNotContain("NotificationController/BadgeQUEST/label: 3", h.EnterHome());
                string system = h.Run("call ChatManager.OnClickEnableMenu", "call ChatManager.OnClickBtnSystem", "wait 1");
                // Lines from pid system get a fixed yellow system name instead of a player name,
                // still wrapped in a playerId link.
                Assert.Contains("[url=playerId|system][u][ffff00] Hệ thống[-]:[/u][/url]", system);
                Assert.Contains("[FFCC9E]Nhiệm vụ mới đã mở[-]\\n", system);
                // The badge is also checked on its component, so a value set outside the captured
                // output would be caught too.
                Assert.NotEqual("3", EngineLoop.Find("NotificationController/BadgeQUEST/label").GetComponent<UILabel>().text);

                // A clan member's Clan tab is enabled; what is sent there comes back to the clan room only.
                Assert.True(EngineLoop.Find("HudController/BtnClan").GetComponent<UIButton>().isEnabled);
                string clan = h.Run("call ChatManager.OnClickBtnClan", "wait 1");
                // The clan header carries the clan_name from user/info.json in magenta. The notify
                // line must not show here because it went to the system room.
                Assert.Contains(Chat + "[ffff00]Kênh Bang - [ff00ff] Thiên Long Bang[-]: [-] \\n", clan);
                Assert.DoesNotContain("Nhiệm vụ mới", clan);
                string mine = h.Run("type HudController/InputChatBox Tối nay đánh boss bang", "call ChatManager.OnClickBtnSend", "wait 1");
                // The clan echo may arrive after the Run output ends; only then does the test wait
                // up to 5 seconds for it.
                if (!mine.Contains("Tối nay đánh boss bang"))
                {
                    mine = h.WaitFor("Tối nay đánh boss bang", 5);
                }
                Assert.Contains(Chat + "[ffff00]Kênh Bang - [ff00ff] Thiên Long Bang[-]: [-] \\n[url=playerId|p_100231][u]Tiêu Dao Khách:[/u][/url]", mine);
                Assert.Contains("[FFCC9E]Tối nay đánh boss bang[-]\\n", mine);
                // Switching to Public rebuilds the log without the clan message, so clan lines
                // stay in their own room.
                Assert.DoesNotContain("Tối nay đánh boss bang", h.Run("call ChatManager.OnClickBtnPublic", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Friends and foes ----

    const string Rows = "HomeMenuController/FriendMenuObj/FriendScroll/Grid/";
    /// <summary>
    /// The child index under this path picks the action. The label at each index depends on the row
    /// type: request, friend, foe, kill log or stranger.
    /// </summary>
    const string Quick = "PopupMenuController/PopupQuick/GridButton/";

    [Fact]
    public void Friends_ListByPowerThenAcceptARequest()
    {
        using (var h = new Harness())
        {
            // One pending friend request in the default data sets the friend badge to 1 on
            // entering home.
            Assert.Contains("NotificationController/BadgeFRIEND/label: 1", h.EnterHome());
            // TryEnableMenu FriendMenu 0 opens the friends tab. EnableMenu then takes a tab index,
            // used below as 1 for foes, 2 for search and 3 for history.
            string list = h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2");
            // The row 001 check runs only on the text after the last row 000 match. That makes it
            // a check on order: the 1520-power friend leads and the 980-power friend follows.
            int top = list.LastIndexOf(Rows + "000/LblName: Lãnh Nguyệt\\n[fc02fc][-]\\nLực chiến: [D7801A]1520[-]");
            Assert.True(top >= 0, list);
            Assert.Contains(Rows + "001/LblName: Bạch Vân\\n[fc02fc]Thiên Long[-]\\nLực chiến: [D7801A]980[-]", list.Substring(top));

            string history = h.Run("call FriendMenuController.EnableMenu 3", "wait 2");
            // Request rows carry an extra line saying a request was sent. Selecting one offers
            // accept at button 1 and reject at button 2.
            Assert.Contains(Rows + "000/LblName: Tiểu Long Nữ\\n[fc02fc][-]\\nLực chiến: [D7801A]760[-]\\nĐã gửi lời mời kết bạn", history);
            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "000", "wait 1");
            Assert.Contains(Quick + "1/Label: Đồng ý", quick);
            Assert.Contains(Quick + "2/Label: Từ chối", quick);
            // The history lists the requests, then the TI_THI fight logs; a PVP log is left out.
            Assert.Contains(Rows + "001/LblName: Bạch Vân\\n[fc02fc]Thiên Long[-]\\nLực chiến: [D7801A]980[-]\\nĐã tỷ thí với bạn lúc", history);
            // The player of the PVP log never shows in the history; only TI_THI and CUU_SAT logs
            // are listed.
            Assert.DoesNotContain("Vô Danh", history);
            // Worked: before accepting, the history rows were the request (000), the TI_THI log
            // (001) and the CUU_SAT log (002). After accepting, the request goes and the two logs
            // move up to 000 and 001.
            string accepted = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "1", "wait 2");
            Assert.Contains(Rows + "000/LblName: Bạch Vân", accepted);
            Assert.Contains(Rows + "001/LblName: Hắc Sát", accepted);

            // Closing the menu sets the friend badge to the requests left: none.
            h.Run("call FriendMenuController.DisableMenu", "wait 1");
            // With zero requests left the badge is hidden rather than labelled 0.
            Assert.False(Harness.Shown("NotificationController/BadgeFRIEND"));
        }
    }

    [Fact]
    public void Friends_RemoveAFriendOffersTheFriendsActions()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2");
            // Row 001 is the second friend by power. Its quick menu holds message at 1, challenge
            // at 2 and remove at 3.
            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "001", "wait 1");
            Assert.Contains(Quick + "1/Label: Nhắn tin", quick);
            Assert.Contains(Quick + "3/Label: Xóa bạn", quick);
            // After removal, row 001 is no longer shown and the remaining friend stays at 000.
            h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "3", "wait 2");
            Assert.False(Harness.Shown(Rows + "001"));
            Assert.True(Harness.Shown(Rows + "000"));
        }
    }

    /// <summary>Makes a path of a copy of the server data answer a failure with this message.</summary>
    static void Fails(string data, string file, string message)
    {
        // Overwrites one response file with an error object holding code error.400 and the given
        // message. The tests then expect that message in the toast label LblMessage(Clone).
        File.WriteAllText(Path.Combine(data, file), "{\"error\": {\"code\": \"error.400\", \"message\": \"" + message + "\"}}");
    }

    [Fact]
    public void Friends_SearchANameThenAddAStranger()
    {
        using (var h = Harness.AtHome())
        {
            // Tab 2 is search, and its input field is shown only on that tab.
            h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.EnableMenu 2", "wait 1");
            Assert.True(Harness.Shown("HomeMenuController/FriendMenuObj/InputField"));
            // Searching by the start of a name returns each match with clan and power lines, in
            // the same layout as friend rows.
            string found = h.Run("type HomeMenuController/FriendMenuObj/InputField Lãnh", "call FriendMenuController.OnClickSearchFriend", "wait 2");
            Assert.Contains(Rows + "000/LblName: Lãnh Hàn Băng\\n[fc02fc]Băng Cung[-]\\nLực chiến: [D7801A]1250[-]", found);
            Assert.Contains(Rows + "001/LblName: Lãnh Tâm\\n[fc02fc][-]\\nLực chiến: [D7801A]640[-]", found);

            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "000", "wait 1");
            Assert.Contains(Quick + "1/Label: Kết bạn", quick);
            string added = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "1", "wait 2");
            // Adding a stranger only sends a request; the toast names the player in yellow.
            Assert.Contains("LblMessage(Clone): Đã gửi lời mời kết bạn tới [ffff00]Lãnh Hàn Băng[-]", added);
        }
    }

    [Fact]
    public void Friends_RejectARequestAndChallengeAFriend()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.EnableMenu 3", "wait 2",
                "call FriendMenuController.OnClickFriendObject " + Rows + "000", "wait 1");
            // Rejecting at button 2 removes the request just as accepting does, so the TI_THI row
            // moves up to 000.
            string rejected = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "2", "wait 2");
            Assert.Contains(Rows + "000/LblName: Bạch Vân", rejected);
            h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");
            // With its only request answered, closing through HomeMenuController also hides the
            // badge, as DisableMenu does in the accept test.
            Assert.False(Harness.Shown("NotificationController/BadgeFRIEND"));

            h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.OnClickFriendObject " + Rows + "001", "wait 1");
            // Challenge is quick button 2 on a friend row. The battle can take a while to load,
            // hence up to 30 seconds of waiting for the second player's name.
            h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "2");
            string battle = h.WaitFor("PopupPvp/Player2Start/InfoHero/LblName", 30);
            Assert.Contains("Đang tỷ thí với [ffff00]Bạch Vân[-]", battle);
            Assert.Contains("PopupMenuController/PopupPvp/Player2Start/InfoHero/LblName: Bạch Vân", battle);
            // Starting the fight hides the friend menu. A refused challenge keeps it open, as the
            // server failures test checks.
            Assert.False(Harness.Shown("HomeMenuController/FriendMenuObj"));
        }
    }

    [Fact]
    public void Foes_TheBlacklistOffersRevenge()
    {
        using (var h = Harness.AtHome())
        {
            // Tab 1 lists foes in the same row layout as friends.
            string foes = h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.EnableMenu 1", "wait 2");
            Assert.Contains(Rows + "000/LblName: Hắc Sát\\n[fc02fc]Huyết Ảnh[-]\\nLực chiến: [D7801A]1400[-]", foes);
            Assert.Contains(Rows + "001/LblName: Độc Cô Hành", foes);
            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "000", "wait 1");
            // On a foe row, button 1 is revenge and button 2 adds a friend. The failure test below
            // uses that button 2 for its add.
            Assert.Contains(Quick + "1/Label: Báo thù", quick);
            Assert.Contains(Quick + "2/Label: Kết bạn", quick);
            h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "1");
            string battle = h.WaitFor("PopupPvp/Player2Start/InfoHero/LblName", 30);
            Assert.Contains("Đang tỷ thí với [ffff00]Hắc Sát[-]", battle);
            // Player1 is the logged-in character and Player2 the foe.
            Assert.Contains("PopupMenuController/PopupPvp/Player1Start/InfoHero/LblName: Tiêu Dao Khách", battle);
        }
    }

    [Fact]
    public void Foes_AKillLogNamesTheMapAndOpensTheKillersInfo()
    {
        using (var h = Harness.AtHome())
        {
            // The CUU_SAT log comes after the requests and the TI_THI log, with the map's name.
            string history = h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.EnableMenu 3", "wait 2");
            // The kill row is third, at 002, after the request and the TI_THI row.
            int row = history.IndexOf(Rows + "002/LblName: Hắc Sát\\n[fc02fc]Huyết Ảnh[-]\\nLực chiến: [D7801A]1400[-]\\nĐã hạ gục bạn lúc ");
            Assert.True(row >= 0, history);
            // Worked: IndexOf finds the word trước and its space at or after the kill row. Adding
            // 6 skips those six characters, and the rest must begin with the map's phrase and a
            // \n.
            Assert.StartsWith("tại Hắc Phong Trại\\n", history.Substring(history.IndexOf("trước ", row) + 6));

            // Its row offers only the killer's info, which opens read-only with an add-friend button.
            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "002", "wait 1");
            // Kill rows put their single action, info, at index 0, where other rows start their
            // actions at 1.
            Assert.Contains(Quick + "0/Label: Thông tin", quick);
            string info = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "0", "wait 2");
            // The killer's character menu opens with an add-friend label on its detail button.
            Assert.Contains("HomeMenuController/CharacterMenuObj/BtnDetail/Child0: Kết bạn", info);
        }
    }

    const string Filter = "PopupMenuController/PopupFilterItemTrade/";

    [Fact]
    public void Friends_FilterByClassThenBackToAll()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2");
            // OnClicBtnFilter opens the filter popup, which shows a title and one grid button per
            // class.
            string popup = h.Run("call FriendMenuController.OnClicBtnFilter", "wait 1");
            Assert.Contains(Filter + "LbTitle: Lọc", popup);
            Assert.Contains(Filter + "GridButton/03/Child0: Nga My", popup);
            Assert.Contains(Filter + "GridButton/08/Child0: Thúy Yên", popup);

            // Nga My keeps Bạch Vân only; the Thiếu Lâm friend is left out.
            string ngaMy = h.Run("call PopupFilterItem.OnBtnItemClick " + Filter + "GridButton/03", "wait 1");
            // Picking a class writes its name on the filter button and closes the popup.
            Assert.Contains("HomeMenuController/FriendMenuObj/BtnFilter/Child0: Nga My", ngaMy);
            Assert.Contains(Rows + "000/LblName: Bạch Vân", ngaMy);
            Assert.False(Harness.Shown(Rows + "001"));
            Assert.False(Harness.Shown(Filter));

            // Button 00 sits directly under the popup path, not under GridButton. It writes the
            // all label on the filter button and brings every row back.
            string all = h.Run("call FriendMenuController.OnClicBtnFilter", "wait 1", "call PopupFilterItem.OnBtnItemClick " + Filter + "00", "wait 1");
            Assert.Contains("HomeMenuController/FriendMenuObj/BtnFilter/Child0: Tất cả", all);
            Assert.Contains(Rows + "000/LblName: Lãnh Nguyệt", all);
            Assert.True(Harness.Shown(Rows + "001"));
            // The full list returns in power order. Row 001's name text must now begin with the
            // friend that the filter had shown at 000.
            Assert.StartsWith("Bạch Vân", EngineLoop.Find(Rows + "001/LblName").GetComponent<UILabel>().text);
        }
    }

    [Fact]
    public void Friends_ServerFailuresShowTheirMessage()
    {
        string data = Harness.CopyData();
        try
        {
            // Three endpoints are made to fail; the challenge, search and add actions below reach
            // them in that order.
            Fails(data, "friend/search.json", "Không tìm thấy người chơi");
            Fails(data, "friend/challenge.json", "Bạn đã hết lượt tỷ thí hôm nay");
            Fails(data, "friend/add.json", "Danh sách bạn bè đã đầy");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.OnClickFriendObject " + Rows + "001", "wait 1");
                // The three-second wait leaves time for the refused challenge to answer. The toast
                // shows the server message and no battle opens.
                string challenge = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "2", "wait 3");
                Assert.Contains("LblMessage(Clone): Bạn đã hết lượt tỷ thí hôm nay", challenge);
                Assert.True(Harness.Shown("HomeMenuController/FriendMenuObj"));

                string search = h.Run("call FriendMenuController.EnableMenu 2", "wait 1", "type HomeMenuController/FriendMenuObj/InputField Ai",
                    "call FriendMenuController.OnClickSearchFriend", "wait 2");
                Assert.Contains("LblMessage(Clone): Không tìm thấy người chơi", search);
                // A failed search leaves no result rows shown.
                Assert.False(Harness.Shown(Rows + "000"));

                // The add runs from the foes tab, on button 2 of a foe row. Its failure must show
                // the server message and no request-sent toast.
                string add = h.Run("call FriendMenuController.EnableMenu 1", "wait 2", "call FriendMenuController.OnClickFriendObject " + Rows + "000", "wait 1",
                    "call PopupQuickButtonController.OnClickButton " + Quick + "2", "wait 2");
                Assert.Contains("LblMessage(Clone): Danh sách bạn bè đã đầy", add);
                Assert.DoesNotContain("Đã gửi lời mời kết bạn", add);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Mail ----

    const string Mails = "HomeMenuController/MailMenuObj/MailScroll/Grid/";

    [Fact]
    public void Mail_ListNewestFirstThenClaimAReward()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string list = h.Run("call HomeMenuController.TryEnableMenu MailMenu 0", "wait 2");
            // Mail titles are wrapped in white colour tags; the opening tab lists two plain mails
            // at rows 000 and 001.
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Chào mừng[-]", list);
            Assert.Contains(Mails + "001/LblTitle: [ffffff]Bảo trì máy chủ[-]", list);

            // OnClickChangeTab takes the path of the tab button, and the chosen tab relists the
            // grid from 000.
            string reward = h.Run("call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnReward", "wait 1");
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Quà đăng nhập[-]", reward);
            Assert.Contains(Mails + "000/BtnReward/Label: Nhận", reward);
            // OnClickBtnReward is the row button on every tab: claim here, detail on the private
            // tab and join on the party tab.
            string claimed = h.Run("call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2");
            // Worked: claiming shows silver 125,500 with a thousands separator and a reward of
            // 100. The friendship claim of 2000 shows 127,400, which fits the same starting
            // balance.
            Assert.Contains("HudController/LblSilver: 125,500", claimed);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 100", claimed);
            Assert.True(Harness.Shown("PopupMenuController/PopupReward"));
        }
    }

    const string Letter = "PopupMenuController/PopupPrivateMessage/";
    const string NewPM = "PopupMenuController/PopupNewPM/";

    [Fact]
    public void Mail_PrivateMessageDetailReplyThenDelete()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu MailMenu 0", "wait 2");
            // Private rows are titled by conversation partner, and their button reads detail.
            string tab = h.Run("call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnPrivate", "wait 1");
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Thư từ Bạch Vân[-]", tab);
            Assert.Contains(Mails + "001/LblTitle: [ffffff]Thư từ Lãnh Nguyệt[-]", tab);
            Assert.Contains(Mails + "000/BtnReward/Label: Chi tiết", tab);

            // The conversation, newest first: mine on the right, the partner's on the left.
            string detail = h.Run("call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2");
            Assert.Contains(Letter + "LblMenuTitle: Bạch Vân", detail);
            Assert.Contains(Letter + "scrollMessage/Grid/000/lblContent: Được, hẹn giờ Tuất.", detail);
            Assert.Contains(Letter + "scrollMessage/Grid/001/lblContent: Tối nay đi Hắc Phong Trại nhé?", detail);
            // The time label marks who wrote each message: row 000 shows lblTimeMine and row 001
            // shows lblTimeFriend.
            Assert.True(Harness.Shown(Letter + "scrollMessage/Grid/000/lblTimeMine"));
            Assert.True(Harness.Shown(Letter + "scrollMessage/Grid/001/lblTimeFriend"));

            // A reply with nothing typed is refused; a typed one closes both popups.
            string reply = h.Run("call PopupPrivateMessageController.OnClickBtnReply", "wait 1");
            Assert.Contains(NewPM + "LblMenuTitle: Trả lời", reply);
            Assert.Contains(NewPM + "lblInfo: Người nhận: [ffff00]Bạch Vân[-]", reply);
            // Sending with an empty input shows a toast and leaves the reply popup open.
            Assert.Contains("LblMessage(Clone): Hãy nhập nội dung", h.Run("call PopupNewPMController.OnClickBtnSend", "wait 1"));
            Assert.True(Harness.Shown(NewPM));
            // A typed reply closes both popups. The mail failure test shows that both stay open
            // when the server refuses.
            h.Run("type " + NewPM + "input Hẹn gặp ở Hắc Phong Trại", "call PopupNewPMController.OnClickBtnSend", "wait 2");
            Assert.False(Harness.Shown(NewPM));
            Assert.False(Harness.Shown(Letter));

            // Deleting the conversation, once confirmed, takes it off the list.
            h.Run("call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2");
            // Delete first asks through the shared confirm message, which names the partner;
            // nothing is removed until OnClickOk.
            string ask = h.Run("call PopupPrivateMessageController.OnClickBtnDelete", "wait 1");
            Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Bạn có muốn xóa cuộc trò chuyện với [00ff00]Bạch Vân[-]?", ask);
            string deleted = h.Run("call ConfirmMessageController.OnClickOk", "wait 2");
            Assert.False(Harness.Shown(Letter));
            // After the delete, the other conversation moves up to 000 and row 001 is hidden.
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Thư từ Lãnh Nguyệt[-]", deleted);
            Assert.False(Harness.Shown(Mails + "001"));
        }
    }

    [Fact]
    public void Mail_SendAFriendAMessageAndJoinAParty()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2", "call FriendMenuController.OnClickFriendObject " + Rows + "001", "wait 1");
            // Button 1 on a friend row opens the new-message popup addressed to that friend. It is
            // the same popup as a reply, with a different title.
            string pm = h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "1", "wait 1");
            Assert.Contains(NewPM + "LblMenuTitle: Nhắn tin", pm);
            Assert.Contains(NewPM + "lblInfo: Người nhận: [ffff00]Bạch Vân[-]", pm);
            h.Run("type " + NewPM + "input Chào Bạch Vân", "call PopupNewPMController.OnClickBtnSend", "wait 2");
            Assert.False(Harness.Shown(NewPM));

            h.Run("call HomeMenuController.TryEnableMenu MailMenu 0", "wait 2");
            // The party tab holds invites; the row button reads join, and a success toast follows
            // it.
            string party = h.Run("call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnParty", "wait 1");
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Mời vào tổ đội[-]", party);
            Assert.Contains(Mails + "000/BtnReward/Label: Tham gia", party);
            Assert.Contains("LblMessage(Clone): Tham gia tổ đội thành công", h.Run("call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2"));
        }
    }

    [Fact]
    public void Mail_ServerFailuresShowTheirMessage()
    {
        string data = Harness.CopyData();
        try
        {
            Fails(data, "party/join.json", "Tổ đội đã đủ người");
            Fails(data, "mail/reply.json", "Người chơi đã chặn tin nhắn");
            Fails(data, "mail/reward.json", "Thư đã hết hạn");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu MailMenu 0", "wait 2", "call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnParty", "wait 1");
                // A refused join shows the server's message in the toast.
                Assert.Contains("LblMessage(Clone): Tổ đội đã đủ người", h.Run("call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2"));
                // One more wait confirms that no success toast follows the refusal.
                Assert.DoesNotContain("Tham gia tổ đội thành công", h.Run("wait 1"));

                h.Run("call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnPrivate", "wait 1",
                    "call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2", "call PopupPrivateMessageController.OnClickBtnReply", "wait 1");
                // A refused reply keeps both popups open. They are closed by hand before moving to
                // the reward tab.
                string reply = h.Run("type " + NewPM + "input Có ở đó không?", "call PopupNewPMController.OnClickBtnSend", "wait 2");
                Assert.Contains("LblMessage(Clone): Người chơi đã chặn tin nhắn", reply);
                Assert.True(Harness.Shown(NewPM));
                Assert.True(Harness.Shown(Letter));
                h.Run("call PopupNewPMController.ClosePopup", "call PopupPrivateMessageController.ClosePopup", "wait 1");

                string reward = h.Run("call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnReward", "wait 1",
                    "call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2");
                Assert.Contains("LblMessage(Clone): Thư đã hết hạn", reward);
                // A refused claim leaves silver unchanged and the claim button still shown.
                Assert.DoesNotContain("HudController/LblSilver: 125,500", reward);
                Assert.True(Harness.Shown(Mails + "000/BtnReward"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Friendship code ----

    const string Invite = "HomeMenuController/FriendshipObj/";

    [Fact]
    public void Friendship_ClaimAMilestoneCopyTheCodeAndEnterOne()
    {
        using (var h = Harness.AtHome())
        {
            // Tab 0 of the friendship screen shows the player's own code and the milestone
            // rewards.
            string view = h.Run("call HomeMenuController.TryEnableMenu Friendship 0", "wait 2");
            Assert.Contains(Invite + "LblMyCode: TDK2026", view);
            // Each milestone compares invited members with the number needed: 2 against 1 shows
            // green, 2 against 3 shows red. Rows 002 and 003 are VIP milestones.
            Assert.Contains(Invite + "RewardMenu/Grid/000/LblCountMember: [00ff00]2/1", view);
            Assert.Contains(Invite + "RewardMenu/Grid/001/LblCountMember: [ff0000]2/3", view);
            Assert.Contains(Invite + "RewardMenu/Grid/002/LblVip: [ffff00]VIP1", view);
            Assert.Contains(Invite + "RewardMenu/Grid/003/LblVip: [ffff00]VIP2", view);

            // Row 000 is the milestone already reached, so its claim pays out.
            string claimed = h.Run("call FriendshipManager.OnBtnAcceptRewardClick " + Invite + "RewardMenu/Grid/000", "wait 2");
            Assert.Contains("HudController/LblSilver: 127,400", claimed);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 2000", claimed);

            string members = h.Run("call FriendshipManager.OnBtnFriendshipClick", "wait 1");
            // Member details list the name, then the clan when there is one, then the VIP level.
            // The second member has no clan line.
            Assert.Contains(Invite + "FriendshipMenu/Grid/000/LblDetail: Tiểu Yến\\n[fc02fc]Băng Cung[-]\\n[ffff00]VIP1[-]\\n", members);
            Assert.Contains(Invite + "FriendshipMenu/Grid/001/LblDetail: Mộ Dung Phục\\n[ffff00]VIP0[-]\\n", members);

            // The player's own code is copied, pasted into the field and sent.
            h.Run("call FriendshipManager.OnBtnCodeClick", "call FriendshipManager.OnBtnCopyClick", "call FriendshipManager.OnBtnInputCodeClick", "wait 1",
                "call FriendshipManager.OnBtnPasteClick");
            // Copy must run before paste, and the input field is opened between them so paste has
            // a field to fill.
            Assert.Equal("TDK2026", EngineLoop.Find(Invite + "InputCode").GetComponent<UIInput>().value);
            string entered = h.Run("call FriendshipManager.OnBtnOkInputCodeClick", "wait 2");
            // An accepted code pays coin, shows the success label and hides the send button.
            Assert.Contains("HudController/LblCoin: 370", entered);
            Assert.True(Harness.Shown(Invite + "LblInputCodeSuccess"));
            Assert.False(Harness.Shown(Invite + "BtnSendCode"));

            // Every milestone left is short of members: closing leaves no badge.
            h.Run("call FriendshipManager.OnBtnCloseClick", "wait 1");
            Assert.False(Harness.Shown("NotificationController/BadgeCODE_FRIEND"));
        }
    }

    [Fact]
    public void FriendshipRules_LevelTooHighBlankCodeAndTheBadge()
    {
        // Worked: min_level is lowered from 30 to 20, and the label then names level 21, one above
        // the config value. With the default 30 the same player's input is shown, so the player's
        // level lies between the two.
        using (var h = Harness.AtHome(Harness.DataWith("static/config.json", "\"min_level\": 30", "\"min_level\": 20")))
        {
            // Tab 2 is the code-entry view.
            h.Run("call HomeMenuController.TryEnableMenu Friendship 2", "wait 2");
            Assert.Equal("Chỉ nhân vật dưới cấp 21 mới được nhập mã mời", EngineLoop.Find(Invite + "LblLevelRequired").GetComponent<UILabel>().text);
            Assert.True(Harness.Shown(Invite + "LblLevelRequired"));
            Assert.False(Harness.Shown(Invite + "InputCode"));
            Assert.False(Harness.Shown(Invite + "BtnSendCode"));

            // An unclaimed milestone that has its members counts on the badge when the screen closes.
            h.Run("call FriendshipManager.OnBtnCloseClick", "wait 1");
            // The reached but unclaimed milestone at row 000 counts on the badge here. The first
            // friendship test claims it before closing and gets no badge.
            Assert.True(Harness.Shown("NotificationController/BadgeCODE_FRIEND"));
        }
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu Friendship 2", "wait 2");
            Assert.True(Harness.Shown(Invite + "InputCode"));
            // A code of only spaces brings no silver and no reward popup.
            string blank = h.Run("type " + Invite + "InputCode    ", "call FriendshipManager.OnBtnOkInputCodeClick", "wait 2");
            Assert.DoesNotContain("LblSilver", blank);
            Assert.DoesNotContain("PopupReward", blank);
        }
    }

    [Fact]
    public void Friendship_ServerFailuresShowTheirMessage()
    {
        string data = Harness.CopyData();
        try
        {
            Fails(data, "friendship/code.json", "Mã mời không tồn tại");
            Fails(data, "friendship/reward.json", "Chưa đủ số người được mời");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu Friendship 0", "wait 2");
                // The same reached milestone is now refused by the server, and silver stays as it
                // was.
                string reward = h.Run("call FriendshipManager.OnBtnAcceptRewardClick " + Invite + "RewardMenu/Grid/000", "wait 2");
                Assert.Contains("LblMessage(Clone): Chưa đủ số người được mời", reward);
                Assert.DoesNotContain("LblSilver", reward);

                string code = h.Run("call FriendshipManager.OnBtnInputCodeClick", "wait 1", "type " + Invite + "InputCode SAIMA01",
                    "call FriendshipManager.OnBtnOkInputCodeClick", "wait 2");
                Assert.Contains("LblMessage(Clone): Mã mời không tồn tại", code);
                Assert.False(Harness.Shown(Invite + "LblInputCodeSuccess"));
                // A refused code keeps the send button and shows no success label, the opposite of
                // the accepted case.
                Assert.True(Harness.Shown(Invite + "BtnSendCode"));
            }
        }
        finally { Directory.Delete(data, true); }
    }
}

// J57 chat over the /chat/ socket, J58 friends and foes, J59 mail and private messages, J60 the
// friendship code: opened from the home screen as the player opens them.
using System;
using System.IO;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class SocialTests
{
    const string Chat = "ChatManager/ChatLogObject: ";

    /// <summary>Another player on the chat socket: sends one frame, as a second client would.</summary>
    static void OtherClientSays(Harness h, string frame)
    {
        using (var socket = new ClientWebSocket())
        {
            socket.ConnectAsync(new Uri(h.Server.WsUrl + "/chat/khach_la"), CancellationToken.None).Wait();
            socket.SendAsync(Encoding.UTF8.GetBytes(frame), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            Thread.Sleep(300);
        }
    }

    // ---- J57 chat ----

    [Fact]
    public void Chat_HistorySendAndAnotherPlayersMessage()
    {
        using (var h = new Harness())
        {
            string open = h.EnterHome();
            h.Run("call ChatManager.OnClickEnableMenu", "wait 1");
            Assert.Contains(Chat + "[ffff00]Kênh Thế giới: [-] \\n[url=playerId|p_200118][u]Kiếm Khách:[/u][/url]", open);
            Assert.Contains("Chúc mọi người một ngày vui vẻ![-]\\n", open);

            string local = h.Run("call ChatManager.OnClickBtnLocal", "wait 1",
                "type ChatManager/InputChatBox Xin chào các bạn :)", "call ChatManager.OnClickBtnSend");
            Assert.Contains("Ai đi Hắc Phong Trại cùng không?", local);
            string mine = h.WaitFor("Xin chào các bạn", 5);
            Assert.Contains("[url=playerId|100001][u]tieudao:[/u][/url]", mine);
            Assert.Contains("[FFCC9E]Xin chào các bạn :)[-]\\n", mine);
            Assert.Equal("", EngineLoop.Find("ChatManager/InputChatBox").GetComponent<UIInput>().value);

            h.Run("call ChatManager.OnClickBtnPublic", "wait 1");
            OtherClientSays(h, "{\"text\": \"Có ai bán Huyền Tinh không?\", \"toRoom\": \"PUBLIC\"}");
            string heard = h.WaitFor("Có ai bán Huyền Tinh", 5);
            Assert.Contains("[u]khach_la:[/u]", heard);
            Assert.DoesNotContain("Xin chào các bạn", heard);
        }
    }

    [Fact]
    public void ChatRules_TooLongQuotesSystemTabAndNoClan()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            h.Run("call ChatManager.OnClickEnableMenu", "wait 1");
            string tooLong = h.Run("type ChatManager/InputChatBox " + new string('a', 69), "call ChatManager.OnClickBtnSend", "wait 1");
            Assert.Contains("LblMessage(Clone): Tin nhắn quá dài", tooLong);
            Assert.Equal(new string('a', 69), EngineLoop.Find("ChatManager/InputChatBox").GetComponent<UIInput>().value);

            // Quotes and backslashes are dropped before the limit: 68 letters and a quote go out.
            h.Run("type ChatManager/InputChatBox \"" + new string('b', 68) + "\\", "call ChatManager.OnClickBtnSend");
            Assert.Contains("[FFCC9E]" + new string('b', 68) + "[-]", h.WaitFor(new string('b', 68), 5));

            // A blank message sends nothing; the System tab hides the input; without a clan the
            // Clan tab is disabled.
            Assert.DoesNotContain(Chat, h.Run("type ChatManager/InputChatBox    ", "call ChatManager.OnClickBtnSend", "wait 2"));
            Assert.Contains(Chat + "[ffff00]Kênh Hệ thống: [-] \\n", h.Run("call ChatManager.OnClickBtnSystem"));
            Assert.False(Harness.Shown("ChatManager/GroupChatInput"));
            Assert.False(EngineLoop.Find("ChatManager/BtnClan").GetComponent<UIButton>().isEnabled);
        }
    }

    [Fact]
    public void ChatWarning_PvpLogSetsItsBadge()
    {
        string data = Harness.CopyData();
        try
        {
            File.WriteAllText(Path.Combine(data, "ws", "chat", "open.json"),
                "{\"kind\": \"warning\", \"action\": \"LOG_FIGHTING\", \"number\": 2, \"message\": \"Bạn bị khiêu chiến\", \"time\": 1}");
            using (var h = new Harness(data))
            {
                Assert.Contains("NotificationController/BadgePVP/label: 2", h.EnterHome());
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- J58 friends and foes ----

    const string Rows = "HomeMenuController/FriendMenuObj/FriendScroll/Grid/";
    const string Quick = "PopupMenuController/PopupQuick/GridButton/";

    [Fact]
    public void Friends_ListByPowerThenAcceptARequest()
    {
        using (var h = new Harness())
        {
            Assert.Contains("NotificationController/BadgeFRIEND/label: 1", h.EnterHome());
            string list = h.Run("call HomeMenuController.TryEnableMenu FriendMenu 0", "wait 2");
            int top = list.LastIndexOf(Rows + "000/LblName: Lãnh Nguyệt\\n[fc02fc][-]\\nLực chiến: [D7801A]1520[-]");
            Assert.True(top >= 0, list);
            Assert.Contains(Rows + "001/LblName: Bạch Vân\\n[fc02fc]Thiên Long[-]\\nLực chiến: [D7801A]980[-]", list.Substring(top));

            string history = h.Run("call FriendMenuController.EnableMenu 3", "wait 2");
            Assert.Contains(Rows + "000/LblName: Tiểu Long Nữ\\n[fc02fc][-]\\nLực chiến: [D7801A]760[-]\\nĐã gửi lời mời kết bạn", history);
            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "000", "wait 1");
            Assert.Contains(Quick + "1/Label: Đồng ý", quick);
            Assert.Contains(Quick + "2/Label: Từ chối", quick);
            h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "1", "wait 2");
            Assert.False(Harness.Shown(Rows + "000"));

            // Closing the menu sets the friend badge to the requests left: none.
            h.Run("call FriendMenuController.DisableMenu", "wait 1");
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
            string quick = h.Run("call FriendMenuController.OnClickFriendObject " + Rows + "001", "wait 1");
            Assert.Contains(Quick + "1/Label: Nhắn tin", quick);
            Assert.Contains(Quick + "3/Label: Xóa bạn", quick);
            h.Run("call PopupQuickButtonController.OnClickButton " + Quick + "3", "wait 2");
            Assert.False(Harness.Shown(Rows + "001"));
            Assert.True(Harness.Shown(Rows + "000"));
        }
    }

    // ---- J59 mail ----

    const string Mails = "HomeMenuController/MailMenuObj/MailScroll/Grid/";

    [Fact]
    public void Mail_ListNewestFirstThenClaimAReward()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string list = h.Run("call HomeMenuController.TryEnableMenu MailMenu 0", "wait 2");
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Chào mừng[-]", list);
            Assert.Contains(Mails + "001/LblTitle: [ffffff]Bảo trì máy chủ[-]", list);

            string reward = h.Run("call MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnReward", "wait 1");
            Assert.Contains(Mails + "000/LblTitle: [ffffff]Quà đăng nhập[-]", reward);
            Assert.Contains(Mails + "000/BtnReward/Label: Nhận", reward);
            string claimed = h.Run("call MailMenuController.OnClickBtnReward " + Mails + "000", "wait 2");
            Assert.Contains("HudController/LblSilver: 125,500", claimed);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 100", claimed);
            Assert.True(Harness.Shown("PopupMenuController/PopupReward"));
        }
    }
}

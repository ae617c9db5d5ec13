// The world boss Boss Hoàng Kim (J36) through the player's commands from the start: the boss view
// and last fight's top damage, joining over the /boss/ socket, the fights over HTTP with revival
// and x-damage, the live update, stealing, and the socket's other messages.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BossTests
{
    const string Menu = "HomeMenuController/BossHoangKimMenuObj/";
    const string Fight = "PopupMenuController/PopupBossFighting/";
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Log = "HudController/BattleLogGroup/LblBattleLog: ";

    /// <summary>The harness after sign-in at the home screen; the socket's own answers still on
    /// their way when a test ends are delivered before the next test starts.</summary>
    sealed class Home : IDisposable
    {
        readonly Harness h;
        public Home(string dataDir = null) { h = Start(dataDir); }
        public static implicit operator Harness(Home home) { return home.h; }
        public string Run(params string[] commands) { return h.Run(commands); }
        public string WaitFor(string text, int seconds) { return h.WaitFor(text, seconds); }
        public void Dispose()
        {
            if (PopupMenuController.staticScript != null && PopupMenuController.staticScript.PopupBossFighting.onFightingBoss)
            {
                PopupMenuController.staticScript.PopupBossFighting.EndBossFight();
                System.Threading.Thread.Sleep(300);
                h.Run("wait 1");
            }
            h.Dispose();
        }
    }

    static Harness Start(string dataDir)
    {
        var h = new Harness(dataDir);
        h.EnterHome();
        return h;
    }

    /// <summary>Opens the boss menu and joins the fight until the text is shown; returns what that printed.</summary>
    static string Join(Harness h, string until = "Đang chiến đấu")
    {
        string joined = h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1",
            "call BossMenuController.OnClickJoinBossFight", "call ConfirmMessageController.OnClickOk");
        return joined + h.WaitFor(until, 5);
    }

    /// <summary>The shipped data with the socket's first message replaced by data/ws/boss/<cmd>.json.</summary>
    static string DataWithSocketMessage(string cmd)
    {
        string data = Harness.CopyData();
        string folder = Path.Combine(data, "ws", "boss");
        File.Copy(Path.Combine(folder, cmd + ".json"), Path.Combine(folder, "open.json"), true);
        return data;
    }

    static void Replace(string data, string file, string from, string to)
    {
        string path = Path.Combine(data, file);
        string text = File.ReadAllText(path);
        Assert.Contains(from, text);
        File.WriteAllText(path, text.Replace(from, to));
    }

    // ---- J36: Boss Hoàng Kim ----

    [Fact]
    public void BossHoangKim_ShowsLastFightJoinsWithTheLiveTopDamageAndFightsTurnAfterTurn()
    {
        using (var h = new Home())
        {
            string view = h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1");
            Assert.Contains(Menu + "LblStatus: Boss Hoàng Kim đã xuất hiện!", view);
            Assert.True(Harness.Shown(Menu + "FightGroup"));
            Assert.False(Harness.Shown(Menu + "WaitingGroup"));

            string last = h.Run("call BossMenuController.OnClickBtnLastFight");
            Assert.Contains("PopupMenuController/PopupTopDamage/LblTitle: Xếp hạng trận trước", last);
            Assert.Contains("listTopDamageObj0/LblName: Kiếm Khách - Lv.32\\nSát thương: 158000", last);
            Assert.Contains("listTopDamageObj2/LblName: Tiêu Dao Khách - Lv.25\\nSát thương: 64200", last);
            h.Run("call PopupTopDamageController.ClosePopup");

            string ask = h.Run("call BossMenuController.OnClickJoinBossFight");
            Assert.Contains("SystemManager/ConfirmMessage/LblMessage: [ffff00]Boss Hoàng Kim[-] đang diễn ra. Bạn có muốn tham gia ngay?", ask);
            string joined = h.Run("call ConfirmMessageController.OnClickOk") + h.WaitFor("LblTop10Name", 5);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Boss Hoàng Kim", joined);
            Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Hoàng Kim Đại Vương[-]", joined);
            // The socket's update: the top ten and the boss's health; the first fight goes out at once.
            Assert.Contains(Fight + "LblTop10Name: [ffff00]1. Kiếm Khách - Lv.32\\n[-][ff00ff]2. Tiểu Long Nữ - Lv.30\\n[-][00aeff]3. Tiêu Dao Khách - Lv.25\\n[-]4. \\n", joined);
            Assert.Contains(Fight + "LblTop10Damage: [ffff00]42000[-]\\n[ff00ff]31000[-]\\n[00aeff]8400[-]\\n[-]", joined);
            Assert.Equal(0.84f, EngineLoop.Find(Fight + "HpBar").GetComponent<UISlider>().value, 3);
            Assert.Contains(Fight + "LblPlayerCountFight: Tiêu Dao Khách đã đánh Boss [00ff00]3[-] lần", joined);
            Assert.Contains(Fight + "LblPlayerDamage: 12600", joined);
            Assert.Contains(Fight + "LblCostLeft: 20", joined);
            Assert.Contains(Fight + "LblCostRight: 30", joined);
            Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ff0000]Đang chiến đấu[-]", joined);

            // The fight is played, lost; the player heals for the combat time plus two seconds, then fights again.
            string fought = joined + h.WaitFor("Đang hồi phục", 20);
            Assert.Contains("Khiêu chiến Boss [ff0000]Hoàng Kim Đại Vương[-]", fought);
            Assert.Contains("Gặp [ffff00]Hoàng Kim Đại Vương[-]\\nKết quả: [ff0000]Thua[-]", fought);
            Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ffff00]Đang hồi phục[-]", fought);
            Assert.Contains(Fight + "BtnOnFighting/LblTime: 5", fought + h.WaitFor("BtnOnFighting/LblTime: 5", 3));
            string again = h.WaitFor("Đang chiến đấu", 10);
            Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ff0000]Đang chiến đấu[-]", again);
            Assert.True(PopupMenuController.staticScript.PopupBossFighting.onFightingBoss);
        }
    }

    [Fact]
    public void BossView_BeforeTheBossAppearsCountsDown_AndAServerFailureShowsItsMessage()
    {
        string data = Harness.CopyData();
        try
        {
            Replace(data, "boss/view.json", "\"countdown\": 0", "\"countdown\": 3725000");
            using (var h = new Home(data))
            {
                string view = h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1");
                Assert.Contains(Menu + "LblStatus: Boss Hoàng Kim xuất hiện lúc 12:00 và 20:00 mỗi ngày.", view);
                Assert.True(Harness.Shown(Menu + "WaitingGroup"));
                Assert.False(Harness.Shown(Menu + "FightGroup"));
                Assert.Contains(Menu + "WaitingGroup/LblTime: ", view);
                string before = EngineLoop.Find(Menu + "WaitingGroup/LblTime").GetComponent<UILabel>().text;
                h.Run("wait 2");
                Assert.NotEqual(before, EngineLoop.Find(Menu + "WaitingGroup/LblTime").GetComponent<UILabel>().text);
            }

            File.WriteAllText(Path.Combine(data, "boss", "view.json"),
                "{\"error\": {\"code\": \"error.100120\", \"message\": \"Chưa đến giờ Boss Hoàng Kim\"}}");
            using (var h = new Home(data))
            {
                Assert.Contains(Dialog + "Chưa đến giờ Boss Hoàng Kim", h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void RevivalAndXDamage_FightAgainForCoinWhileHealing_AndTooLittleCoinIsRefused()
    {
        string data = Harness.CopyData();
        try
        {
            using (var h = new Home(data))
            {
                Join(h);
                h.WaitFor("Đang hồi phục", 20);
                // The server takes the revival's 20 coin.
                Replace(data, "boss/fight.json", "\"coin_change\": {\"change\": 0, \"remain\": -1}", "\"coin_change\": {\"change\": -20, \"remain\": 330}");
                // Revival: the paid fight goes out before the healing time is over.
                string revived = h.Run("click " + Fight + "listBtnFightMode0", "wait 1");
                Assert.Contains("HudController/LblCoin: 330", revived);
                Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ff0000]Đang chiến đấu[-]", revived);

                // X-damage costs 30: with 10 coin it is refused and the player keeps healing.
                h.WaitFor("Đang hồi phục", 20);
                GameManager.playerUser.player.coin = 10;
                Assert.Contains(Dialog + "Không đủ KNB", h.Run("click " + Fight + "listBtnFightMode1", "wait 1"));
                Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ffff00]Đang hồi phục[-]", h.Run("wait 1") + h.Run("show " + Fight + "BtnOnFighting"));
                // The auto modes are locked while healing; during the next fight the auto revival
                // (20 coin) is refused with 10 coin and ticked with enough.
                Assert.Equal("checkbox_lock", EngineLoop.Find(Fight + "listToggleAuto0").GetComponent<UIButton>().normalSprite);
                h.WaitFor("Đang chiến đấu", 10);
                GameManager.playerUser.player.coin = 10;
                h.Run("click " + Fight + "listToggleAuto0", "wait 1");
                Assert.Equal("checkbox_none", EngineLoop.Find(Fight + "listToggleAuto0").GetComponent<UIButton>().normalSprite);
                GameManager.playerUser.player.coin = 330;
                h.Run("click " + Fight + "listToggleAuto0");
                Assert.Equal("checkbox_active", EngineLoop.Find(Fight + "listToggleAuto0").GetComponent<UIButton>().normalSprite);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void Steal_RefusedWhileFighting_ListsTheOthersWhileHealing_AndRobsOne()
    {
        using (var h = new Home())
        {
            Join(h);
            Assert.Contains(Dialog + "Không thể cướp lúc này", h.Run("call PopupBossFightingController.OnClickBtnSteal", "wait 1"));

            h.WaitFor("Đang hồi phục", 20);
            EngineLoop.Find(Fight + "StealTab").GetComponent<UIToggle>().value = true;
            string list = h.Run("call PopupBossFightingController.OnClickBtnSteal", "wait 1");
            Assert.Contains(Fight + "LblStealStatus: Đang cập nhật...", list);
            Assert.Contains("LblName: Kiếm Khách - Lv.32\\nThiên Long", list);
            Assert.Contains("LblName: Tiểu Long Nữ - Lv.30\\nCổ Mộ", list);
            Assert.Contains("LblScore: 31000", list);

            GameObject row = FindRow(Fight + "StealScroll", "Tiểu Long Nữ");
            string robbed = h.Run("call PopupBossFightingController.OnClickSteal " + PathOf(row), "wait 1");
            Assert.Contains(Dialog + "Cướp thành công 1500 điểm", robbed);
            Assert.True(EngineLoop.Find(Fight + "ScoreTab").GetComponent<UIToggle>().value);
            // While the robbery is played no other is allowed.
            Assert.Contains("Không thể cướp lúc này", h.Run("call PopupBossFightingController.OnClickSteal " + PathOf(row), "wait 1"));
            Assert.Contains("Tỷ thí với [ffff00]Tiểu Long Nữ[-]", robbed + h.WaitFor("Tiểu Long Nữ", 10));
        }
    }

    /// <summary>The active row of a scrolled list whose name label starts with the name.</summary>
    static GameObject FindRow(string scroll, string name)
    {
        foreach (BossStealPlayerObject row in EngineLoop.Find(scroll).GetComponentsInChildren<BossStealPlayerObject>())
            if (row.gameObject.activeInHierarchy && row.stealPlayer != null && row.stealPlayer.name == name) return row.gameObject;
        throw new InvalidOperationException("no row " + name);
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    [Fact]
    public void SocketMessages_JoinLostPointAndTheServersError_AreShown()
    {
        Check("join", data =>
        {
            File.WriteAllText(Path.Combine(data, "boss", "fight.json"),
                "{\"error\": {\"code\": \"error.100121\", \"message\": \"Boss đã bị tiêu diệt\"}}");
        }, h =>
        {
            // The join message gives the player's own count and damage; the fight it starts is refused.
            string joined = Join(h, "Boss đã bị tiêu diệt");
            Assert.Contains(Fight + "LblPlayerCountFight: Tiêu Dao Khách đã đánh Boss [00ff00]2[-] lần", joined);
            Assert.Contains(Fight + "LblPlayerDamage: 8400", joined);
            Assert.Contains(Dialog + "Boss đã bị tiêu diệt", joined);
            Assert.DoesNotContain("Khiêu chiến Boss", joined + h.Run("wait 3"));
        });
        Check("lost_point", null, h =>
        {
            Assert.Contains(Dialog + "Bạn bị Lãnh Nguyệt cướp mất 1200 điểm", Join(h, "cướp mất"));
        });
        Check("error", null, h =>
        {
            // The server's error code travels in "message": MISSING_COIN is shown as such.
            Assert.Contains(Dialog + "Không đủ KNB", Join(h, "Không đủ KNB"));
        });
    }

    [Fact]
    public void SocketEndgame_EndsTheFightAndTheFieldBattleComesBack()
    {
        string data = DataWithSocketMessage("endgame");
        try
        {
            using (var h = new Home(data))
            {
                string ended = Join(h, "LblMapName: Boss Hoàng Kim") + h.WaitFor("no such text", 3);
                Assert.False(PopupMenuController.staticScript.PopupBossFighting.onFightingBoss);
                Assert.False(Harness.Shown(Fight.TrimEnd('/')));
                Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", ended + h.WaitFor("LblMapName: Hắc Phong Trại", 15));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    static void Check(string cmd, Action<string> change, Action<Harness> check)
    {
        string data = DataWithSocketMessage(cmd);
        try
        {
            if (change != null) change(data);
            using (var home = new Home(data)) check(home);
        }
        finally { Directory.Delete(data, true); }
    }
}

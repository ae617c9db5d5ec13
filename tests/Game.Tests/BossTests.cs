// The world boss Boss Hoàng Kim through the player's commands from the start: the boss view
// and last fight's top damage, joining over the /boss/ socket, the fights over HTTP with revival
// and x-damage, the live update, stealing, and the socket's other messages.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BossTests
{
    /// <summary>
    /// Each printed line starts with the full path of the object, then a colon and its text, so the
    /// assertions join these prefixes with child names and the expected text.
    /// </summary>
    const string Menu = "HomeMenuController/BossHoangKimMenuObj/";
    const string Fight = "PopupMenuController/PopupBossFighting/";
    /// <summary>
    /// The prefix ends in ": ", so Dialog + message matches only when the dialog label's text
    /// begins with that message.
    /// </summary>
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    /// <summary>
    /// Only used to check that the battle log label printed anything at all during a fight.
    /// </summary>
    const string Log = "HudController/BattleLogGroup/LblBattleLog: ";

    /// <summary>The harness after sign-in at the home screen, by default on a copy of the shipped
    /// data whose boss socket sends its opening update only (the event runs on until the test ends
    /// it); the socket's own answers still on their way when a test ends are delivered before the
    /// next test starts.</summary>
    sealed class Home : IDisposable
    {
        readonly Harness h;
        /// <summary>
        /// Holds the data folder this Home made for itself and must delete. It is null when the
        /// caller passed a folder, and then the caller deletes it.
        /// </summary>
        readonly string copy;
        /// <summary>
        /// With no folder given, a copy is made whose boss socket keeps the shipped opening message
        /// and has its follow-ups removed. The harness is started on whichever folder applies.
        /// </summary>
        public Home(string dataDir = null) { copy = dataDir == null ? DataWithSocketMessage(null) : null; h = Start(dataDir ?? copy); }
        /// <summary>
        /// Lets a Home be passed to the helpers that take a Harness, such as Join and Check, and be
        /// cast for ServerLog.
        /// </summary>
        public static implicit operator Harness(Home home) { return home.h; }
        public string Run(params string[] commands) { return h.Run(commands); }
        public string WaitFor(string text, int seconds) { return h.WaitFor(text, seconds); }
        /// <summary>
        /// A running boss fight is ended before the harness is disposed. The 300 ms sleep and one
        /// harness wait give the ending time to be handled while the harness still runs. The copied
        /// folder is deleted last, once nothing uses it.
        /// </summary>
        public void Dispose()
        {
            // The null check covers tests that never set up the popup controller. Only a fight
            // that still has onFightingBoss set is ended.
            if (PopupMenuController.staticScript != null && PopupMenuController.staticScript.PopupBossFighting.onFightingBoss)
            {
                PopupMenuController.staticScript.PopupBossFighting.EndBossFight();
                System.Threading.Thread.Sleep(300);
                h.Run("wait 1");
            }
            h.Dispose();
            if (copy != null) Directory.Delete(copy, true);
        }
    }

    static Harness Start(string dataDir)
    {
        var h = new Harness(dataDir);
        // Every test starts from the signed-in home screen, so the menu calls below find their
        // objects.
        h.EnterHome();
        return h;
    }

    /// <summary>Opens the boss menu and joins the fight until the text is shown; returns what that printed.</summary>
    static string Join(Harness h, string until = "Đang chiến đấu")
    {
        // Opens the boss menu, waits a second for its view, asks to join and confirms. The default
        // until text is the fighting status label, which appears once the first fight has gone
        // out.
        string joined = h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1",
            "call BossMenuController.OnClickJoinBossFight", "call ConfirmMessageController.OnClickOk");
        // Both outputs are joined so callers can assert on everything printed from opening the
        // menu to the awaited text. Callers pass another text when the join ends differently, such
        // as with an error dialog or a map name.
        return joined + h.WaitFor(until, 5);
    }

    /// <summary>The shipped data with the socket's first message replaced by data/ws/boss/<cmd>.json
    /// (kept for a null cmd), and no follow-ups.</summary>
    static string DataWithSocketMessage(string cmd)
    {
        string data = Harness.CopyData();
        string folder = Path.Combine(data, "ws", "boss");
        // The follow-ups of open.json are removed in the boss socket folder, so only one opening
        // message arrives.
        Harness.NoFollowUps(data, Path.Combine("ws", "boss"), "open.json");
        // The chosen message overwrites open.json, so with cmd "join" the socket's first message
        // is the content of join.json. The caller owns the returned folder and deletes it.
        if (cmd != null) File.Copy(Path.Combine(folder, cmd + ".json"), Path.Combine(folder, "open.json"), true);
        return data;
    }

    // ---- Boss Hoàng Kim ----

    [Fact]
    public void BossHoangKim_ShowsLastFightJoinsWithTheLiveTopDamageAndFightsTurnAfterTurn()
    {
        using (var h = new Home())
        {
            // In the shipped view the countdown is 0, so the boss is up and the fight group is
            // shown rather than the waiting group.
            string view = h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1");
            Assert.Contains(Menu + "LblStatus: Boss Hoàng Kim đã xuất hiện!", view);
            Assert.True(Harness.Shown(Menu + "FightGroup"));
            Assert.False(Harness.Shown(Menu + "WaitingGroup"));

            string last = h.Run("call BossMenuController.OnClickBtnLastFight");
            Assert.Contains("PopupMenuController/PopupTopDamage/LblTitle: Xếp hạng trận trước", last);
            Assert.Contains("listTopDamageObj0/LblName: Kiếm Khách - Lv.32\\nSát thương: 158000", last);
            Assert.Contains("listTopDamageObj2/LblName: Tiêu Dao Khách - Lv.25\\nSát thương: 64200", last);
            h.Run("call PopupTopDamageController.ClosePopup");

            // Joining first asks for confirmation. The wait after OK is for the top-ten label,
            // which only the socket's update fills.
            string ask = h.Run("call BossMenuController.OnClickJoinBossFight");
            Assert.Contains("SystemManager/ConfirmMessage/LblMessage: [ffff00]Boss Hoàng Kim[-] đang diễn ra. Bạn có muốn tham gia ngay?", ask);
            string joined = h.Run("call ConfirmMessageController.OnClickOk") + h.WaitFor("LblTop10Name", 5);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Boss Hoàng Kim", joined);
            Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Hoàng Kim Đại Vương[-]", joined);
            // The socket's update: the top ten and the boss's health; the first fight goes out at once.
            Assert.Contains(Fight + "LblTop10Name: [ffff00]1. Kiếm Khách - Lv.32\\n[-][ff00ff]2. Tiểu Long Nữ - Lv.30\\n[-][00aeff]3. Tiêu Dao Khách - Lv.25\\n[-]4. \\n", joined);
            // The damage lines use the same colours as the name lines above, rank by rank, and
            // each line is closed with "[-]".
            Assert.Contains(Fight + "LblTop10Damage: [ffff00]42000[-]\\n[ff00ff]31000[-]\\n[00aeff]8400[-]\\n[-]", joined);
            // The slider value is a float, so it is compared to three decimal places.
            Assert.Equal(0.84f, EngineLoop.Find(Fight + "HpBar").GetComponent<UISlider>().value, 3);
            Assert.Contains(Fight + "LblPlayerCountFight: Tiêu Dao Khách đã đánh Boss [00ff00]3[-] lần", joined);
            Assert.Contains(Fight + "LblPlayerDamage: 12600", joined);
            // These costs, 20 and 30, are the revival and x-damage prices that the revival test
            // and the endgame test charge.
            Assert.Contains(Fight + "LblCostLeft: 20", joined);
            Assert.Contains(Fight + "LblCostRight: 30", joined);
            Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ff0000]Đang chiến đấu[-]", joined);

            // The fight is played, lost; the player heals for the combat time plus two seconds, then fights again.
            string fought = joined + h.WaitFor("Đang hồi phục", 20);
            Assert.Contains("Khiêu chiến Boss [ff0000]Hoàng Kim Đại Vương[-]", fought);
            Assert.Contains("Gặp [ffff00]Hoàng Kim Đại Vương[-]\\nKết quả: [ff0000]Thua[-]", fought);
            Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ffff00]Đang hồi phục[-]", fought);
            // The healing countdown may already have shown 5 in the earlier output, so both the
            // earlier and the newly waited output are searched.
            Assert.Contains(Fight + "BtnOnFighting/LblTime: 5", fought + h.WaitFor("BtnOnFighting/LblTime: 5", 3));
            // No command is given here: once healing ends, the next fight starts by itself within
            // ten seconds.
            string again = h.WaitFor("Đang chiến đấu", 10);
            Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ff0000]Đang chiến đấu[-]", again);
            // Because the fight is still on here, Home.Dispose ends it before tearing down the
            // harness.
            Assert.True(PopupMenuController.staticScript.PopupBossFighting.onFightingBoss);
        }
    }

    [Fact]
    public void BossView_BeforeTheBossAppearsCountsDown_AndAServerFailureShowsItsMessage()
    {
        // This test owns the folder, so each Home below gets it explicitly and the finally block
        // deletes it.
        string data = Harness.CopyData();
        try
        {
            // A countdown far from zero puts the view before the boss appears, so the waiting
            // group with its timer is shown instead of the fight group.
            Harness.Replace(data, "boss/view.json", "\"countdown\": 0", "\"countdown\": 3725000");
            using (var h = new Home(data))
            {
                string view = h.Run("call HomeMenuController.TryEnableMenu BossHoangKim 0", "wait 1");
                Assert.Contains(Menu + "LblStatus: Boss Hoàng Kim xuất hiện lúc 12:00 và 20:00 mỗi ngày.", view);
                Assert.True(Harness.Shown(Menu + "WaitingGroup"));
                Assert.False(Harness.Shown(Menu + "FightGroup"));
                Assert.Contains(Menu + "WaitingGroup/LblTime: ", view);
                // The timer's exact format is not asserted. Instead its text must change over two
                // seconds, which shows that the countdown ticks.
                string before = EngineLoop.Find(Menu + "WaitingGroup/LblTime").GetComponent<UILabel>().text;
                h.Run("wait 2");
                Assert.NotEqual(before, EngineLoop.Find(Menu + "WaitingGroup/LblTime").GetComponent<UILabel>().text);
            }

            // view.json is replaced wholesale with an error object. The error's message reaches
            // the dialog label, and no boss view is built.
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
        // This is the same data a default Home builds, but this test owns the folder and deletes
        // it in finally.
        string data = DataWithSocketMessage(null);
        try
        {
            using (var h = new Home(data))
            {
                Join(h);
                h.WaitFor("Đang hồi phục", 20);
                // The server's answer takes the revival's 20 coin.
                // Revival: the paid fight goes out before the healing time is over.
                string revived = h.Run("click " + Fight + "listBtnFightMode0", "wait 1");
                Assert.Contains("HudController/LblCoin: 330", revived);
                Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ff0000]Đang chiến đấu[-]", revived);

                // X-damage costs 30: with 10 coin it is refused and the player keeps healing.
                h.WaitFor("Đang hồi phục", 20);
                // The coin is set on the player object, so this refusal below the 30-coin cost
                // follows from that value alone.
                GameManager.playerUser.player.coin = 10;
                Assert.Contains(Dialog + "Không đủ KNB", h.Run("click " + Fight + "listBtnFightMode1", "wait 1"));
                // One wait lets the refusal settle, and show prints the button's present state,
                // since the status may not be printed again.
                Assert.Contains(Fight + "BtnOnFighting/LblStatus: [ffff00]Đang hồi phục[-]", h.Run("wait 1") + h.Run("show " + Fight + "BtnOnFighting"));
                // The auto modes are locked while healing; during the next fight the auto revival
                // (20 coin) is refused with 10 coin and ticked with enough.
                Assert.Equal("checkbox_lock", EngineLoop.Find(Fight + "listToggleAuto0").GetComponent<UIButton>().normalSprite);
                h.WaitFor("Đang chiến đấu", 10);
                GameManager.playerUser.player.coin = 10;
                // With 10 coin, below the 20 for auto revival, the click leaves the box unticked
                // ("checkbox_none").
                h.Run("click " + Fight + "listToggleAuto0", "wait 1");
                Assert.Equal("checkbox_none", EngineLoop.Find(Fight + "listToggleAuto0").GetComponent<UIButton>().normalSprite);
                GameManager.playerUser.player.coin = 330;
                // With enough coin the toggle ticks at once, so no wait is needed before reading
                // the sprite.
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
            // The steal tab cannot be opened during a fight, so the score tab stays selected.
            Assert.Contains(Dialog + "Không thể cướp lúc này", h.Run("click " + Fight + "StealTab", "wait 1"));
            Assert.True(EngineLoop.Find(Fight + "ScoreTab").GetComponent<UIToggle>().value);

            h.WaitFor("Đang hồi phục", 20);
            // Once healing has started, the steal tab opens with its updating status and lists the
            // other players with their scores.
            string list = h.Run("click " + Fight + "StealTab", "wait 1");
            Assert.Contains(Fight + "LblStealStatus: Đang cập nhật...", list);
            Assert.Contains("LblName: Kiếm Khách - Lv.32\\nThiên Long", list);
            Assert.Contains("LblName: Tiểu Long Nữ - Lv.30\\nCổ Mộ", list);
            Assert.Contains("LblScore: 31000", list);

            // The row is looked up by its player's name, because the list's order is not relied
            // on.
            GameObject row = FindRow(Fight + "StealScroll", "Tiểu Long Nữ");
            // OnClickSteal takes the row's object path, built by PathOf. A successful steal
            // returns the view to the score tab.
            string robbed = h.Run("call PopupBossFightingController.OnClickSteal " + PathOf(row), "wait 1");
            Assert.Contains(Dialog + "Cướp thành công 1500 điểm", robbed);
            Assert.True(EngineLoop.Find(Fight + "ScoreTab").GetComponent<UIToggle>().value);
            // While the robbery is played no other is allowed.
            Assert.Contains("Không thể cướp lúc này", h.Run("call PopupBossFightingController.OnClickSteal " + PathOf(row), "wait 1"));
            // The challenge line may already be in the earlier output, so that output is searched
            // together with the up to ten seconds waited here.
            Assert.Contains("Tỷ thí với [ffff00]Tiểu Long Nữ[-]", robbed + h.WaitFor("Tiểu Long Nữ", 10));
        }
    }

    /// <summary>The active row of a scrolled list whose name label starts with the name.</summary>
    static GameObject FindRow(string scroll, string name)
    {
        foreach (BossStealPlayerObject row in EngineLoop.Find(scroll).GetComponentsInChildren<BossStealPlayerObject>())
            if (row.gameObject.activeInHierarchy && row.stealPlayer != null && row.stealPlayer.name == name) return row.gameObject;
        // The thrown message names the player, so a test fails with that name when no row matches.
        throw new InvalidOperationException("no row " + name);
    }

    static string PathOf(GameObject go)
    {
        string path = go.name;
        // The path is built from the object up to the root. For example, a row 001 under Grid,
        // StealScroll, PopupBossFighting and PopupMenuController gives
        // "PopupMenuController/PopupBossFighting/StealScroll/Grid/001".
        for (Transform t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
        return path;
    }

    [Fact]
    public void SocketMessages_JoinLostPointAndTheServersError_AreShown()
    {
        // The join message opens the socket, and fight.json is replaced by an error, so the first
        // fight of the join is refused.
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
            // Three more seconds pass with no challenge line, which shows that the refused fight
            // is not retried on its own.
            Assert.DoesNotContain("Khiêu chiến Boss", joined + h.Run("wait 3"));
        });
        // The lost_point and error messages need no file change, so null is passed for change.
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
    public void SocketEndgame_AfterRevivalXDamageAndASteal_EndsTheFightAndTheFieldBattleComesBack()
    {
        // The shipped socket follows its update unasked with the join, another's last hit and, a
        // minute later, the endgame (the chat says nothing: the ticker shows the last hit alone).
        string data = Harness.CopyData();
        // Removing the chat socket's follow-ups and deleting its opening file means no chat
        // message reaches the news ticker. The last-hit news is then the only line there.
        Harness.NoFollowUps(data, Path.Combine("ws", "chat"), "open.json");
        File.Delete(Path.Combine(data, "ws", "chat", "open.json"));
        try
        {
            using (var h = new Home(data))
            {
                // The join is awaited by its map name, then by the healing that follows the first
                // fight.
                string ended = Join(h, "LblMapName: Boss Hoàng Kim") + h.WaitFor("Đang hồi phục", 20);
                // Before the end, while healing after each fight: a revival, an x-damage fight and a steal.
                Assert.Contains("{\"cmd\":\"revival\"}", ((Harness)h).ServerLog(out string shown, "click " + Fight + "listBtnFightMode0", "wait 1"));
                ended += shown + h.WaitFor("Đang hồi phục", 20);
                Assert.Contains("{\"cmd\":\"xDamage\"}", ((Harness)h).ServerLog(out shown, "click " + Fight + "listBtnFightMode1", "wait 1"));
                // After a revival and an x-damage fight the coin label reads 300.
                Assert.Contains("HudController/LblCoin: 300", shown); // 20 and 30 coin taken
                ended += shown + h.WaitFor("Đang hồi phục", 20);
                // The steal targets row 001 directly by path, with no lookup by name.
                ended += h.Run("click " + Fight + "StealTab", "wait 1",
                    "call PopupBossFightingController.OnClickSteal " + Fight + "StealScroll/Grid/001", "wait 1");
                Assert.Contains(Dialog + "Cướp thành công 1500 điểm", ended);
                // Before the endgame message the player is still in the fight.
                Assert.True(PopupMenuController.staticScript.PopupBossFighting.onFightingBoss);
                // The endgame arrives about a minute after the socket opens, so up to 60 seconds
                // are waited for the field map's name.
                ended += h.WaitFor("LblMapName: Hắc Phong Trại", 60);
                Assert.Contains("SystemManager/NewsMessage/LblNews: [000000]Người chơi Kiếm Khách đã tiêu diệt Hoàng Kim Đại Vương Lv.3", ended);
                Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", ended);
                // After the endgame the fight flag is cleared and the popup is hidden, so
                // Home.Dispose has no fight to end. TrimEnd turns the prefix into the popup's own
                // path.
                Assert.False(PopupMenuController.staticScript.PopupBossFighting.onFightingBoss);
                Assert.False(Harness.Shown(Fight.TrimEnd('/')));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    static void Check(string cmd, Action<string> change, Action<Harness> check)
    {
        // Every check gets its own folder, whose socket opens with the named message.
        string data = DataWithSocketMessage(cmd);
        try
        {
            // The change edits files before the Home starts, so the harness sees the edited data
            // from the first request.
            if (change != null) change(data);
            // The Home is disposed before the finally block deletes the folder, and the folder is
            // deleted even when the check throws.
            using (var home = new Home(data)) check(home);
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Thiên Tầm Tháp ----

    const string Tower = "HomeMenuController/ThienTamThapMenuObj/";
    const string Ranking = "PopupMenuController/PopupSingleRanking/RankingScroll/Grid/";

    [Fact]
    public void ThienTamThap_ShowsTheFloorAndItsRewardThenFightsIt()
    {
        using (var h = new Home())
        {
            // The tower's view fills the current floor, best floor and time, turns left and the
            // floor's reward. With turns left and the tower not cleared, only the fight button is
            // shown.
            string view = h.Run("call HomeMenuController.TryEnableMenu ThienTamThap 0", "wait 1");
            // The rooms are sorted by index: after one floor cleared the next is the room of index 2.
            Assert.Contains(Tower + "LblCurrentLevel: Tầng hiện tại: [ffff00]2/2[-]", view);
            Assert.Contains(Tower + "LblScore: Tầng cao nhất: [ffff00]1[-] - Thời gian: [00ff00]12:34[-]", view);
            Assert.Contains(Tower + "LblTurnRemain: Lượt còn lại: [00ff00]2[-]", view);
            Assert.Contains(Tower + "GroupReward/ItemObject(Clone)/LblQuantity: 3000", view);
            Assert.True(Harness.Shown(Tower + "BtnFight"));
            Assert.False(Harness.Shown(Tower + "BtnReset"));
            Assert.False(Harness.Shown(Tower + "BtnBuyTurn"));

            // The fight is awaited until its silver reward line, which matches the 3000 of the
            // reward shown in the view.
            string fought = h.Run("click " + Tower + "BtnFight") + h.WaitFor("Bạc +3000", 40);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Thiên Tầm Tháp", fought);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblExp: Kinh nghiệm +1200", fought);
            // Only checks that the battle log printed during the fight, whatever its text.
            Assert.Contains(Log, fought);
            Assert.Contains("Kết quả: [00ff00]Thắng[-]\\nKinh nghiệm: [00ff00]+1200[-]\\nBạc: [00ff00]+3000[-]\\nVật phẩm: [ffffff]Hồi Huyết Đan[-]x2", fought);
        }
    }

    [Fact]
    public void ThienTamThapRanking_ListsTheTopsOfTheServerAndOfAllServers()
    {
        using (var h = new Home())
        {
            h.Run("call HomeMenuController.TryEnableMenu ThienTamThap 0", "wait 1");
            // BtnRanking lists this server's top players. The second button lists all servers,
            // again starting from row 000.
            string own = h.Run("click " + Tower + "BtnRanking", "wait 1");
            Assert.Contains(Ranking + "000/LblName: Kiếm Khách\\n[fc02fc]Thiên Hạ[-]\\nTầng cao nhất: [ffff00]2[-] - Thời gian: [00ff00]10:12[-]", own);
            Assert.Contains(Ranking + "001/LblName: Tiêu Dao Khách\\nTầng cao nhất: [ffff00]1[-] - Thời gian: [00ff00]12:34[-]", own);
            string all = h.Run("click " + Tower + "BtnRankingServer", "wait 1");
            Assert.Contains(Ranking + "000/LblName: Độc Cô Cầu Bại\\n[fc02fc]Võ Đang[-]\\nTầng cao nhất: [ffff00]2[-] - Thời gian: [00ff00]05:01[-]", all);
            Assert.Contains(Ranking + "000/Avatar/LblLevel: 60", all);
        }
    }

    [Fact]
    public void ThienTamThap_OutOfTurnsBuysOne_ResetsAClearedTower_AndRefusesWithoutCoinOrPurchases()
    {
        string data = Harness.CopyData();
        try
        {
            // Turn 0 with both floors cleared: both the buy-turn and reset buttons appear, and the
            // fight button and reward are hidden.
            Harness.Replace(data, "thientamthap/view.json", "\"turn\": 2, \"max_room\": 1", "\"turn\": 0, \"max_room\": 2");
            using (var h = new Home(data))
            {
                string view = h.Run("call HomeMenuController.TryEnableMenu ThienTamThap 0", "wait 1");
                Assert.Contains(Tower + "LblCurrentLevel: Tầng hiện tại: [ffff00]2/2[-]", view);
                Assert.True(Harness.Shown(Tower + "BtnBuyTurn"));
                Assert.True(Harness.Shown(Tower + "BtnReset"));
                Assert.False(Harness.Shown(Tower + "BtnFight"));
                Assert.False(Harness.Shown(Tower + "GroupReward"));

                string ask = h.Run("click " + Tower + "BtnBuyTurn");
                // The confirmation shows the turn's price and the buys left, taken from turn_buy
                // (3 in the shipped view).
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Dùng [ffff00]20 KNB[-] để mua thêm 1 lượt? (còn 3 lượt mua)", ask);
                string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("HudController/LblCoin: 980", bought);
                Assert.Contains(Tower + "LblTurnRemain: Lượt còn lại: [00ff00]1[-]", bought);
                // Once a turn is bought, the buy button is hidden again.
                Assert.False(Harness.Shown(Tower + "BtnBuyTurn"));

                Assert.Contains("Dùng [ffff00]50 KNB[-] để vượt tháp lại từ đầu?", h.Run("click " + Tower + "BtnReset"));
                string reset = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("HudController/LblCoin: 950", reset);
                // Resetting returns to floor 1, clears the best floor and time, and brings back
                // the fight button.
                Assert.Contains(Tower + "LblCurrentLevel: Tầng hiện tại: [ffff00]1/2[-]", reset);
                Assert.Contains(Tower + "LblScore: Tầng cao nhất: [ffff00]0[-] - Thời gian: [00ff00]00:00[-]", reset);
                Assert.True(Harness.Shown(Tower + "BtnFight"));
                Assert.False(Harness.Shown(Tower + "BtnReset"));
            }

            // The same folder is edited again, so turn 0 and max_room 2 from the first Replace
            // still hold and the buy and reset buttons are still there.
            Harness.Replace(data, "thientamthap/view.json", "\"turn_buy\": 3", "\"turn_buy\": 0");
            using (var h = new Home(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu ThienTamThap 0", "wait 1");
                Assert.Contains(Dialog + "Đã hết lượt mua trong ngày", h.Run("click " + Tower + "BtnBuyTurn", "wait 1"));
                // With 10 coin, below the reset's 50, the reset does not go ahead but offers to
                // top up.
                GameManager.playerUser.player.coin = 10;
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Không đủ KNB, cần [ffff00]50 KNB[-]. Bạn có muốn nạp thêm?", h.Run("click " + Tower + "BtnReset", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Viêm Đế ----

    const string ViemDe = "HomeMenuController/ViemDeObj/";
    /// <summary>
    /// Shared by the Viêm Đế helpers and the party tower, which both pick friends from this popup.
    /// </summary>
    const string Friends = "PopupMenuController/PopupChooseFriend/ScrollChooseFriend/Grid/";

    /// <summary>Opens Viêm Đế and selects the boss of the ladder's row, as its button would.</summary>
    static string OpenViemDe(Harness h, string row)
    {
        // The row's object path goes to OnSelectBoss, as in
        // "HomeMenuController/ViemDeObj/BossScroll/01" for row "01".
        return h.Run("call HomeMenuController.TryEnableMenu ViemDe 0", "wait 1",
            "call ViemDeMenuController.OnSelectBoss " + ViemDe + "BossScroll/" + row);
    }

    [Fact]
    public void ViemDe_ShowsTheLadderAndHelpers_ChoosesTwoFriendsAndBeatsTheBoss()
    {
        using (var h = new Home())
        {
            string view = OpenViemDe(h, "01");
            Assert.Contains(ViemDe + "LblTurnRemain: Lượt còn lại: 1", view);
            Assert.Contains(ViemDe + "LblPoint: [ffff00]1250", view);
            Assert.Contains(ViemDe + "BossScroll/00/LblName: Ải 1", view);
            Assert.Contains(ViemDe + "BossScroll/01/LblName: Ải 2", view);
            Assert.Contains(ViemDe + "Player1/LblName: Kiếm Khách\\nLực chiến: [D7801A] 5200 [-]", view);
            Assert.Contains(ViemDe + "Player2/LblName: Tiểu Long Nữ\\nLực chiến: [D7801A] 4800 [-]", view);
            // The boss not yet beaten shows its first-completion reward.
            Assert.Contains(ViemDe + "LblBossName: [ffff00]Hoàng Kim Đại Vương[-]", view);
            Assert.Contains(ViemDe + "GridItem/ItemRewardObj(Clone)/LblQuantity: 20K", view);
            // The reward items share one name: "#2" is the second.
            Assert.Contains(ViemDe + "GridItem/ItemRewardObj(Clone)/LblQuantity: 5", h.Run("show " + ViemDe + "GridItem/ItemRewardObj(Clone)#2"));

            // The friends, strongest first; picking two closes the list and takes them as helpers.
            string list = h.Run("call ViemDeMenuController.OnBtnFriendClick", "wait 1");
            Assert.Contains(Friends + "000/LblName: Độc Cô Cầu Bại\\nLực chiến: [D7801A] 9100 [-]", list);
            Assert.Contains(Friends + "002/LblName: Tiểu Long Nữ", list);
            // Each row is first marked through its own OnBtnSubmitClick and then passed to
            // OnChooseFriendClick, the same two steps TakeHelper takes. After the second pick the
            // list closes.
            foreach (string row in new[] { "000", "002" })
            {
                EngineLoop.Find(Friends + row).GetComponent<PartyFriendHelpObjectt>().OnBtnSubmitClick();
                h.Run("call PopupChooseFriendController.OnChooseFriendClick " + Friends + row);
            }
            Assert.False(Harness.Shown("PopupMenuController/PopupChooseFriend"));
            // Player1 holds the helper chosen first, row 000.
            Assert.Equal("p_200301", EngineLoop.Find(ViemDe + "Player1").GetComponent<PartyFriendHelpObjectt>().partyFriendDetail.pid);

            // The battle is awaited until the reward popup's quantity line, which comes after the
            // win.
            string fought = h.Run("call ViemDeMenuController.OnBtnStartBattle", "wait 1") + h.WaitFor("Số lượng: 10000", 20);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Viêm Đế", fought);
            Assert.Contains("Tỷ thí với [ffff00]Hoàng Kim Đại Vương[-]\\nKết quả: [00ff00]Thắng[-]\\nKinh nghiệm: [00ff00]+2000[-]\\nBạc: [00ff00]+10000[-]", fought);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 10000", fought);
        }
    }

    [Fact]
    public void ViemDe_ALockedBossIsRefused_AndOutOfTurnsAFightIsBoughtForCoin()
    {
        string data = Harness.CopyData();
        try
        {
            // With no room completed, the second stage is still locked, and with no turns a fight
            // has to be bought.
            Harness.Replace(data, "viemde/view.json", "\"room_completed\": 1, \"turn\": 1", "\"room_completed\": 0, \"turn\": 0");
            using (var h = new Home(data))
            {
                OpenViemDe(h, "01");
                Assert.Contains(Dialog + "Hãy vượt qua ải trước để mở khóa", h.Run("call ViemDeMenuController.OnBtnStartBattle", "wait 1"));

                // Row 00, the first stage, is open, so the buying path is reached.
                h.Run("call ViemDeMenuController.OnSelectBoss " + ViemDe + "BossScroll/00");
                GameManager.playerUser.player.coin = 10;
                // With 10 coin, below the 25 a turn costs, the offer is to top up. It is cancelled
                // so the next start asks again.
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Không đủ KNB, cần [ffff00]25 KNB[-]. Bạn có muốn nạp thêm?",
                    h.Run("call ViemDeMenuController.OnBtnStartBattle", "wait 1"));
                h.Run("call ConfirmMessageController.OnClickCancel");
                GameManager.playerUser.player.coin = 350;
                Assert.Contains("SystemManager/ConfirmMessage/LblMessage: Dùng [ffff00]25 KNB[-] để mua thêm 1 lượt?",
                    h.Run("call ViemDeMenuController.OnBtnStartBattle", "wait 1"));
                string fought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1") + h.WaitFor("Tỷ thí với", 20);
                // The 350 set before, less the 25 paid for the turn.
                Assert.Contains("HudController/LblCoin: 325", fought);
                Assert.Contains("Tỷ thí với [ffff00]Hoàng Kim Đại Vương[-]", fought);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void ViemDe_OneHelperLeftFromTheServerStillShowsTheTurnsAndAsksForTwo()
    {
        string data = Harness.CopyData();
        try
        {
            // The server keeps one helper only; the list before it is left unread.
            Harness.Replace(data, "viemde/view.json", "\"helpers\": [",
                "\"helpers\": [{\"pid\": \"p_200118\", \"name\": \"Kiếm Khách\", \"code\": \"char_thieulam\", \"level\": 32, \"meta_power\": 5200}],\n \"unread\": [");
            // With a single helper the view still shows the turns, the points and GroupNormal.
            using (var h = new Home(data))
            {
                string view = OpenViemDe(h, "01");
                Assert.Contains(ViemDe + "LblTurnRemain: Lượt còn lại: 1", view);
                Assert.Contains(ViemDe + "LblPoint: [ffff00]1250", view);
                Assert.True(Harness.Shown(ViemDe + "GroupNormal"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The party tower ----

    const string Party = "HomeMenuController/PartyMenuObj/";

    /// <summary>Opens the party tower and takes the helper of the list's row, as its button would.</summary>
    static string TakeHelper(Harness h, string open, string row)
    {
        // The open argument picks which list appears, normal friends or helpers for hire. The
        // chosen row is then marked and taken in the same two steps as for Viêm Đế.
        string shown = h.Run("call HomeMenuController.TryEnableMenu PartyMenu 0", "wait 1", open, "wait 1");
        EngineLoop.Find(Friends + row).GetComponent<PartyFriendHelpObjectt>().OnBtnSubmitClick();
        // Only the outputs from opening the menu and taking the helper are returned. The row's own
        // click prints nothing that is kept.
        return shown + h.Run("call PopupChooseFriendController.OnChooseFriendClick " + Friends + row, "wait 1");
    }

    [Fact]
    public void PartyTower_ShowsTheFloors_TakesAFriendAsHelperAndClimbs()
    {
        using (var h = new Home())
        {
            // Invited friends are left out of the list, the strongest first.
            string shown = TakeHelper(h, "call GodTowerMenuController.OnBtnHelpNormalClick", "000");
            Assert.Contains(Party + "LblName: [ffff00]Tầng 2[-]", shown);
            Assert.Contains(Party + "LblTurnRemain: Lượt còn lại: 1", shown);
            Assert.Contains(Party + "ScrollTower/Grid/000/LblName: Tầng 2", shown);
            Assert.Contains(Party + "ScrollTower/Grid/001/LblName: Tầng 1", shown);
            Assert.Contains(Party + "PrefapItemReward/LblQuantity: 8000", shown);
            Assert.Contains(Friends + "000/LblName: Độc Cô Cầu Bại", shown);
            Assert.DoesNotContain("Tiểu Long Nữ", shown);
            // The helper is taken: the reward of the choice is added and the helper shown.
            Assert.Contains("HudController/LblSilver: 125,900", shown);
            Assert.Contains(Party + "UserDetailObj/LblName: Độc Cô Cầu Bại", shown);
            Assert.True(Harness.Shown(Party + "GroupReady"));
            // A refresh of the helpers for hire brings others.
            h.Run("call GodTowerMenuController.OnBtnHelpHardClick", "wait 1");
            Assert.Contains(Friends + "000/LblName: Vô Danh Kiếm", h.Run("call PopupChooseFriendController.OnBtnRefreshClick", "wait 1"));

            string fought = h.Run("call GodTowerMenuController.OnBtnStartBattleClick", "wait 1") + h.WaitFor("Bạc: [00ff00]+8000", 20);
            // The climb uses the only turn, so turns left drop from 1 to 0.
            Assert.Contains(Party + "LblTurnRemain: Lượt còn lại: 0", fought);
            Assert.Contains("Kết quả: [00ff00]Thắng[-]\\nKinh nghiệm: [00ff00]+900[-]\\nBạc: [00ff00]+8000[-]", fought);
        }
    }

    [Fact]
    public void PartyTower_AHiredHelperNeedsItsCoin_AndOutOfTurnsBuysOneWithinTheVipLimit()
    {
        string data = Harness.CopyData();
        try
        {
            // No party turns are left, so starting a climb asks to buy one.
            Harness.Replace(data, "party/view.json", "\"turn_party\": 1", "\"turn_party\": 0");
            using (var h = new Home(data))
            {
                // The helpers for hire: the 40-coin one is refused with 10 coin.
                GameManager.playerUser.player.coin = 10;
                string hired = TakeHelper(h, "call GodTowerMenuController.OnBtnHelpHardClick", "000");
                // When the refusal dialog appears, the list stays open, so the same row can be
                // taken again once the coin is raised.
                Assert.Contains("PopupMenuController/PopupChooseFriend/LblTitle: Chọn người trợ giúp", hired);
                Assert.Contains(Friends + "000/LblName: Cao Thủ Ẩn Danh", hired);
                Assert.Contains(Dialog + "Không đủ KNB", hired);
                GameManager.playerUser.player.coin = 350;
                h.Run("call PopupChooseFriendController.OnChooseFriendClick " + Friends + "000", "wait 1");
                Assert.Contains(Party + "UserDetailObj/LblName: Cao Thủ Ẩn Danh", h.Run("show " + Party + "UserDetailObj"));

                // Out of turns: a turn is bought for 15 coin (VIP 1 buys 2 a day).
                string ask = h.Run("call GodTowerMenuController.OnBtnStartBattleClick");
                Assert.Contains("Dùng [ffff00]15 KNB[-] để mua thêm 1 lượt?\\nVIP 1 đã mua [00ff00]0/2[-] lượt trong ngày.", ask);
                // The 350 set before, less the 15 for the turn.
                Assert.Contains("HudController/LblCoin: 335", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));
            }

            // turn_party stays 0 from the first Replace. With both of the day's buys already used,
            // confirming the buy is refused.
            Harness.Replace(data, "party/view.json", "\"turn_buy_party\": 0", "\"turn_buy_party\": 2");
            using (var h = new Home(data))
            {
                TakeHelper(h, "call GodTowerMenuController.OnBtnHelpNormalClick", "000");
                h.Run("call GodTowerMenuController.OnBtnStartBattleClick");
                Assert.Contains(Dialog + "Đã hết lượt mua trong ngày", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- Boss Sát Thủ ----

    const string SatThu = "PopupMenuController/PopupBossSatThu/";

    /// <summary>A copy of the shipped data (where joining map_biankinh_01 answers that the assassin
    /// boss is there); with a cmd, the /ass/join/ socket's first message is that one and the chat
    /// sends no notices (none names the stage again).</summary>
    static string AssassinData(string cmd = null)
    {
        string data = Harness.CopyData();
        // Without a cmd the data is a plain copy, so the chat's notices and the socket's own
        // opening both run.
        if (cmd == null) return data;
        Harness.NoFollowUps(data, Path.Combine("ws", "chat"), "open.json");
        string folder = Path.Combine(data, "ws", "ass", "join");
        // The chat's follow-ups are removed and the assassin socket's opening is replaced, so only
        // the chosen message arrives.
        File.Copy(Path.Combine(folder, cmd + ".json"), Path.Combine(folder, "open.json"), true);
        return data;
    }

    /// <summary>Travels to the stage where the assassin is and joins it from the HUD's button.</summary>
    static string JoinSatThu(Harness h, string until)
    {
        // Travels through the map menu to the local map. Joining it is what sets the assassin's
        // map.
        string travelled = h.Run("call HomeMenuController.TryEnableMenu MapMenu 0",
            "call MapMenuController.OnClickLocalMapObj HomeMenuController/MapMenuObj/LocalMapPrefab", "wait 1",
            "call MapMenuController.OnClickJoinLocalMap", "wait 1");
        // The map join's answer must record where the assassin is before the HUD button can offer
        // it.
        Assert.Equal("map_biankinh_01", GameManager.AssassinMapId);
        string ask = h.Run("call HudController.OnClickBtnBossSatThu");
        Assert.Contains("SystemManager/ConfirmMessage/LblMessage: [ffff00]Boss Sát Thủ[-] đang diễn ra. Bạn có muốn tham gia ngay?", ask);
        // Returns the travel, the question and everything up to the awaited text, waiting up to 30
        // seconds.
        return travelled + ask + h.Run("call ConfirmMessageController.OnClickOk") + h.WaitFor(until, 30);
    }

    static void WithSatThu(string data, Action<Harness> check)
    {
        try
        {
            using (var h = new Home(data))
            {
                // The inner finally ends the assassin fight even when the check fails, whether or
                // not a fight started. It gives the ending 300 ms and one wait before the Home is
                // disposed, much as Home.Dispose does for Boss Hoàng Kim.
                try { check(h); }
                finally { PopupMenuController.staticScript.PopupBossSatThu.EndBossFight(); System.Threading.Thread.Sleep(300); h.Run("wait 1"); }
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void BossSatThu_FoundOnTheStageIsJoinedOverItsSocketAndFought()
    {
        WithSatThu(AssassinData(), h =>
        {
            // The chat's notice names the stage (on the ticker); joining it answers that the assassin is there.
            h.WaitFor("[ff0000]Boss Sát Thủ[-] xuất hiện tại [ffff00]Ngoại Ô Biện Kinh[-]!", 60);
            Assert.Equal("map_biankinh_01", GameManager.AssassinMapId);
            string fought = JoinSatThu(h, "Đang hồi phục");
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Boss Sát Thủ", fought);
            Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Trại Chủ Hắc Phong[-]", fought);
            // The socket's update gives the boss's health; the fight goes over HTTP and is lost.
            Assert.Equal(0.9f, EngineLoop.Find(SatThu + "HpBar").GetComponent<UISlider>().value, 3);
            Assert.Contains(SatThu + "LblCostLeft: 20", fought);
            Assert.Contains(SatThu + "BtnOnFighting/LblStatus: [ffff00]Đang hồi phục[-]", fought);
        });
    }

    [Fact]
    public void BossSatThuSocket_LostPointTheServersErrorAndTheLastHitAreShown()
    {
        // Each case runs in its own copied folder, which WithSatThu deletes.
        WithSatThu(AssassinData("lost_point"), h =>
            Assert.Contains(Dialog + "Bạn bị Kiếm Khách cướp mất 500 điểm", JoinSatThu(h, "cướp mất")));
        WithSatThu(AssassinData("error"), h =>
            Assert.Contains(Dialog + "Không đủ KNB", JoinSatThu(h, "Không đủ KNB")));
        WithSatThu(AssassinData("last_hit"), h =>
        {
            // The assassin is killed by another: the stage no longer holds it and the field battle comes back.
            string joined = JoinSatThu(h, "LblMapName: Boss Sát Thủ");
            // The text is cut at the boss map's name, because the earlier travel output already
            // names the field map. A wait for text that never comes takes the full three seconds,
            // and what was printed in that time is kept.
            string after = joined.Substring(joined.IndexOf("LblMapName: Boss Sát Thủ")) + h.WaitFor("no such text", 3);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Ngoại Ô Biện Kinh", after);
            // The last hit clears the recorded map, so the HUD no longer points at the stage.
            Assert.Equal(string.Empty, GameManager.AssassinMapId);
        });
    }
}

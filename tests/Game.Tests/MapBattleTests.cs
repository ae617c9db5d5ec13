// The world and local maps with travel, boss turns and map statistics, the field auto-battle
// that starts when home loads, and the PvP replay with its VS and result popups and the
// boast, through the player's commands from the start.
using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test starts a harness at home, drives the game through command strings and asserts on the
/// label paths and texts that come back. Tests that need a different server reply work on a data
/// folder from Harness.CopyData, and the finally block deletes that folder even when an assertion
/// fails.
/// </summary>
public class MapBattleTests
{
    /// <summary>
    /// Label paths are built by appending to this prefix. TrimEnd('/') turns it back into the menu
    /// object's own path, which is the form Harness.Shown takes.
    /// </summary>
    const string Map = "HomeMenuController/MapMenuObj/";
    const string Detail = Map + "DetailMapMenu/";
    /// <summary>
    /// Each prefix ends with the label name and a colon, so an assertion matches the label's text
    /// from its start.
    /// </summary>
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    const string Log = "HudController/BattleLogGroup/LblBattleLog: ";
    const string Pvp = "PopupMenuController/PopupPvp/";

    // ---- World and local maps ----

    [Fact]
    public void MapMenu_ShowsAStageWithItsTopBossKillersAndTravelsThere()
    {
        using (var h = Harness.AtHome())
        {
            string local = h.Run("call HomeMenuController.TryEnableMenu MapMenu 0");
            Assert.Contains(Map + "LblTitle: Biện Kinh", local);
            Assert.Contains(Map + "LocalMapPrefab/LblName: Ngoại Ô Biện Kinh", local);
            Assert.Contains(Map + "LocalMapGroup/LocalMapPrefab(Clone)/LblName: Hắc Phong Trại", local);

            // The "wait 1" lets the stage detail reply load before its labels are read.
            string detail = h.Run("call MapMenuController.OnClickLocalMapObj " + Map + "LocalMapPrefab", "wait 1");
            Assert.Contains(Detail + "LblName: Ngoại Ô Biện Kinh", detail);
            Assert.Contains(Detail + "LblMapLevel: Cấp quái: 1-10", detail);
            // This stage starts with 3 boss turns left; the purchase test raises that to 4.
            Assert.Contains(Detail + "LblCountBoss: Lượt đánh Boss còn lại: [00ff00]3[-]", detail);
            // The top three boss killers, their times in whole seconds.
            Assert.Contains(Detail + "LblTopName: 1. Kiếm Khách\\n2. Tiểu Long Nữ\\n3. Độc Cô Cầu Bại\\n", detail);
            Assert.Contains(Detail + "LblTopValue: 12 giây\\n15 giây\\n21 giây\\n", detail);

            // Joining sets current_map_id to the first stage and closes the menu. The field HUD
            // only shows the new stage once the fight under way ends, which is why the check below
            // waits up to 20 seconds.
            string joined = h.Run("call MapMenuController.OnClickJoinLocalMap", "wait 1");
            Assert.DoesNotContain("error", joined);
            Assert.False(Harness.Shown(Map.TrimEnd('/')));
            Assert.Equal("map_biankinh_01", GameManager.playerUser.userMapInfo.current_map_id);

            // The field battle moves to the new stage once the fight under way ends.
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Ngoại Ô Biện Kinh", h.WaitFor("LblMapName: Ngoại Ô", 20));
        }
    }

    [Fact]
    public void BossTurns_BoughtWithinTheDailyLimitAndForCoin_AndTheWorldMapLeadsBack()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu MapMenu 0", "call MapMenuController.OnClickLocalMapObj " + Map + "LocalMapPrefab", "wait 1");
            // The first purchase costs 10 KNB, and VIP1 has used 0 of its 3 daily purchases.
            string ask = h.Run("call MapMenuController.OnClickBtnBuyTurnBoss");
            Assert.Contains(Confirm + "Dùng [ffff00]10 KNB[-] để mua thêm 1 lượt đánh Boss?\\n[ffff00]VIP1[-] có thể mua [00ff00]0/3[-] lượt trong ngày.", ask);
            string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // Confirming takes coin from 350 to 340, turn_boss from 3 to 4 and turnBuyBossMap from
            // 0 to 1.
            Assert.Contains("HudController/LblCoin: 340", bought);
            Assert.Contains("KNB: [ff0000]-10", bought);
            Assert.Contains(Detail + "LblCountBoss: Lượt đánh Boss còn lại: [00ff00]4[-]", bought);
            Assert.Equal(1, GameManager.playerUser.turnBuyBossMap);

            // The second turn costs more than the coin left; the VIP limit stops a fourth.
            GameManager.playerUser.player.coin = 15;
            // With 15 coin, the second purchase at 20 KNB is refused with the not-enough-KNB
            // message, and nothing is bought.
            Assert.Contains("Không đủ KNB, cần [ffff00]20 KNB[-]", h.Run("call MapMenuController.OnClickBtnBuyTurnBoss", "wait 1"));
            // Forcing three purchases reaches the VIP1 cap, so the next attempt shows the
            // daily-limit message instead of a price. turn_boss is still 4 because neither later
            // attempt bought a turn.
            GameManager.playerUser.turnBuyBossMap = 3;
            h.Run("call ConfirmMessageController.OnClickCancel");
            Assert.Contains(Confirm + "Đã đạt số lần tối đa trong ngày", h.Run("call MapMenuController.OnClickBtnBuyTurnBoss"));
            Assert.Equal(4, GameManager.playerUser.player.turn_boss);

            // The world map lists the regions, unnamed slots as "???"; a region opens its stages.
            h.Run("call ConfirmMessageController.OnClickCancel", "call DetailMapMenuObject.ClosePopup");
            string world = h.Run("call MapMenuController.OnClickBackToWorldMap");
            Assert.Contains(Map + "LblTitle: Thế giới", world);
            Assert.Contains(Map + "listWorldMapObj0/LblName: Biện Kinh", world);
            Assert.Contains(Map + "listWorldMapObj1/LblName: Tương Dương", world);
            Assert.Contains(Map + "listWorldMapObj2/LblName: ???", world);
            Assert.Contains(Map + "LblTitle: Biện Kinh", h.Run("call MapMenuController.OnClickWorldMapObj " + Map + "listWorldMapObj0"));
            Assert.True(Harness.Shown(Map + "LocalMapGroup"));
        }
    }

    [Fact]
    public void BossFight_SpendsATurnAndFightsTheStagesBoss_AndWithoutTurnsIsRefused()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu MapMenu 0", "call MapMenuController.OnClickLocalMapObj " + Map + "LocalMapPrefab", "wait 1");
            // With zero turns the fight is refused before any confirm dialog appears.
            GameManager.playerUser.player.turn_boss = 0;
            Assert.Contains("Đã hết lượt đánh Boss", h.Run("call MapMenuController.OnClickFightBoss", "wait 1"));

            GameManager.playerUser.player.turn_boss = 3;
            Assert.Contains(Confirm + "Bạn có muốn khiêu chiến Boss tại [ffff00]Ngoại Ô Biện Kinh[-]?", h.Run("call MapMenuController.OnClickFightBoss"));
            // Confirming spends one turn (3 to 2) and closes the map menu before the boss fight
            // starts.
            h.Run("call ConfirmMessageController.OnClickOk");
            Assert.Equal(2, GameManager.playerUser.player.turn_boss);
            Assert.False(Harness.Shown(Map.TrimEnd('/')));

            // The boss shows in the first character slot with its name in red.
            string boss = h.WaitFor("Trại Chủ Hắc Phong", 20);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Ngoại Ô Biện Kinh", boss);
            Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Trại Chủ Hắc Phong[-]", boss);
            // Won, on a stage before the player's own: the field battle goes back to it.
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", h.WaitFor("LblMapName: Hắc Phong Trại", 25));
            // After the win, current_map_id is map_biankinh_02 again, the stage the player was on
            // before.
            Assert.Equal("map_biankinh_02", GameManager.playerUser.userMapInfo.current_map_id);
        }
    }

    [Fact]
    public void JoinMap_ServerFailureShowsItsMessageAndTheFieldStays()
    {
        string data = Harness.CopyData();
        try
        {
            // The join reply for map_biankinh_01 becomes an error object, and the game shows its
            // message.
            File.WriteAllText(Path.Combine(data, "map", "join.map_biankinh_01.json"),
                "{\"error\": {\"code\": \"error.10110\", \"message\": \"Bản đồ chưa được mở\"}}");
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu MapMenu 0", "call MapMenuController.OnClickLocalMapObj " + Map + "LocalMapPrefab");
                string refused = h.Run("call MapMenuController.OnClickJoinLocalMap", "wait 1");
                Assert.Contains("Bản đồ chưa được mở", refused);
                // After the refusal the menu stays open, the battle keeps map_biankinh_02, and no
                // next-fight text appears.
                Assert.DoesNotContain("Trận tiếp theo", refused);
                Assert.True(Harness.Shown(Map.TrimEnd('/')));
                Assert.Equal("map_biankinh_02", BattleManager.StaticScript.GetCurrentMap.id);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The field auto-battle ----

    [Fact]
    public void FieldBattle_StartsAtHomeAndPlaysTheFightWithItsLogLootAndExp()
    {
        using (var h = Harness.AtHome())
        {
            // Exp is read before the fight so the gain can be checked as a difference.
            long exp = GameManager.playerUser.mainChar.exp;
            // Concatenating the click output with the wait for "Kết quả" captures one whole fight.
            string fight = h.Run("call HudController.OnClickBtnBattleHome") + h.WaitFor("Kết quả", 20);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Hắc Phong Trại", h.Run("show BattleMapManager/HudCurrentMap"));
            Assert.Contains(Log + "Gặp [ffff00]Sơn Tặc", fight);
            // The loot falls as cubes and is collected; the log, the map HUD and the purse show the reward.
            Assert.Contains("BattleMapManager/CubePrefab(Clone)/LblName: [00ff00]Tăng Mạo", fight);
            Assert.Contains("Kết quả: [00ff00]Thắng[-]\\nKinh nghiệm: [00ff00]+1200[-]\\nBạc: [00ff00]+300[-]\\nVật phẩm: [00ff00]Tăng Mạo[-] (đã tự bán)", fight);
            Assert.Contains("BattleMapManager/HudCurrentMap/LblExp: Kinh nghiệm +1200", fight);
            // Silver goes from 125,400 to 125,700 after the 300 reward.
            Assert.Contains("HudController/LblSilver: 125,700", fight);
            Assert.Equal(exp + 1200, GameManager.playerUser.mainChar.exp);

            // The loop goes on to the next fight.
            Assert.Contains("Đang tìm quái...\\nGặp [ffff00]Sơn Tặc", h.WaitFor("Đang tìm quái...\\nGặp", 10));
        }
    }

    [Fact]
    public void FieldBattle_ExpPastTheThresholdLevelsUp()
    {
        using (var h = Harness.AtHome())
        {
            // Level 26 needs 129,700 exp; the fight gives 1,200.
            GameManager.playerUser.mainChar.exp = 129000;
            // The field battle starts on its own once home loads, so the test only waits for the
            // new level.
            string fight = h.WaitFor("LblLevel: 26", 20);
            Assert.Contains("HudController/HudAvatar/LblLevel: 26", fight);
            Assert.Equal(26, GameManager.playerUser.player.level);
            // 129,000 + 1,200 = 130,200; taking away the 129,700 needed for level 26 leaves 500.
            Assert.Equal(500, GameManager.playerUser.mainChar.exp);
            Assert.Equal(15, GameManager.playerUser.mainChar.stat_point);
        }
    }

    [Fact]
    public void FieldBattle_AServerFailureShowsItsMessageAndNoFightIsPlayed()
    {
        string data = Harness.CopyData();
        try
        {
            // The field battle reply becomes an error object, so its message is shown and no fight
            // is played.
            File.WriteAllText(Path.Combine(data, "battle", "map.json"),
                "{\"error\": {\"code\": \"error.10091\", \"message\": \"Hành trang đã đầy\"}}");
            using (var h = Harness.AtHome(data))
            {
                string failed = h.WaitFor("Hành trang đã đầy", 15);
                Assert.Contains("Hành trang đã đầy", failed);
                // Five more seconds give the loop time to play a fight. The log label, read
                // directly, must still lack "Kết quả", and silver stays at 125,400.
                h.Run("wait 5");
                Assert.DoesNotContain("Kết quả", EngineLoop.Find("HudController/BattleLogGroup/LblBattleLog").GetComponent<UILabel>().text);
                Assert.Equal(125400L, GameManager.playerUser.player.silver);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The PvP replay ----

    /// <summary>A field fight after which a player on the map attacks and beats you.</summary>
    static void AddDuel(string data)
    {
        // The appended object is named battle_pk. In it Lãnh Nguyệt (p_100533) beats the player
        // (p_100231): one ATTACK takes the defender from 2236 hp to 0.
        string file = Path.Combine(data, "battle", "map.json");
        string duel = ",\"battle_pk\": {\"battle_id\": \"bt_pk_7\", \"winner\": \"p_100533\", \"loser\": \"p_100231\", \"time_combat\": 1500," +
            "\"players\": [{\"id\": \"p_100231\", \"name\": \"Tiêu Dao Khách\", \"meta_power\": 1361, \"characters\": [{\"id\": \"c_100231\", \"parent_id\": \"char_thieulam\", \"name\": \"Huyền Trừng\", \"level\": 25}]}," +
            "{\"id\": \"p_100533\", \"name\": \"Lãnh Nguyệt\", \"meta_power\": 1520, \"characters\": [{\"id\": \"c_100533\", \"parent_id\": \"char_ngamy\", \"name\": \"Lãnh Nguyệt\", \"level\": 30}]}]," +
            "\"action\": [{\"action\": \"SLEEP\", \"sequence_id\": 1, \"time_sleep\": 300}," +
            "{\"action\": \"ATTACK\", \"sequence_id\": 2, \"type\": \"PHYSICAL\", \"attacker\": {\"id\": \"c_100533\", \"hp\": 2400, \"maxHp\": 2400}," +
            "\"defenders\": [{\"id\": \"c_100231\", \"hp\": 0, \"maxHp\": 2236, \"die\": true, \"display\": {\"damage\": -2236}}]}]}}";
        // This relies on map.json ending with the '}' that closes its root object. That brace is
        // cut off, and the duel text begins with a comma and ends with two braces: one closes
        // battle_pk and the other closes the root again.
        string json = File.ReadAllText(file).TrimEnd();
        File.WriteAllText(file, json.Substring(0, json.Length - 1) + duel);
    }

    [Fact]
    public void PvpReplay_ShowsTheVsPopupTheFightAndTheResult_AndBoastsIt()
    {
        string data = Harness.CopyData();
        try
        {
            AddDuel(data);
            using (var h = Harness.AtHome(data))
            {
                // Player1Start shows the player and Player2Start shows the attacker with
                // meta_power 1520.
                string vs = h.Run("call HudController.OnClickBtnBattleHome") + h.WaitFor(Pvp + "Player2Start", 25);
                Assert.Contains("BattleManager/textDetail: Trận tiếp theo: [ffff00]Lãnh Nguyệt[-]", vs);
                Assert.Contains(Pvp + "Player1Start/InfoHero/LblName: Tiêu Dao Khách", vs);
                Assert.Contains(Pvp + "Player2Start/InfoHero/LblName: Lãnh Nguyệt", vs);
                Assert.Contains(Pvp + "Player2Start/InfoHero/LblForge: Lực chiến: [ffff00]1520", vs);

                // Appending to vs keeps the VS output in the text that the result assertions
                // search.
                string result = vs + h.WaitFor(Pvp + "Player2Finish/LblName", 15);
                Assert.Contains(Log, result);
                Assert.Contains("Tỷ thí với [ffff00]Lãnh Nguyệt[-]", result);
                Assert.Contains("Tỷ thí với [ffff00]Lãnh Nguyệt[-]\\nKết quả: [ff0000]Thua[-]", result);
                Assert.Contains(Pvp + "Player1Finish/LblName: Tiêu Dao Khách", result);
                Assert.Contains(Pvp + "Player2Finish/Avatar/LblLevel: 30", result);
                Assert.True(Harness.Shown(Pvp + "BtnKhoe"));

                // The boast opens a text input titled "Chia sẻ". The typed text includes quotes,
                // and accepting it closes both the input and the PvP popup.
                string boast = h.Run("call PopupPvpController.OnBtnKhoeClick");
                Assert.Contains("PopupMenuController/PopInputString/LblTitle: Chia sẻ", boast);
                h.Run("type PopupMenuController/PopInputString/LblDetail Lãnh Nguyệt quá \"mạnh\"!", "call PopupInputString.OnBtnAcceptClick", "wait 1");
                Assert.False(Harness.Shown(Pvp.TrimEnd('/')));
                Assert.False(Harness.Shown("PopupMenuController/PopInputString"));
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void PvpReplay_ALostDuelSendsThePlayerBackThreeStagesToTheFirst()
    {
        string data = Harness.CopyData();
        try
        {
            AddDuel(data);
            using (var h = Harness.AtHome(data))
            {
                // Losing the duel moves current_map_id back before the HUD changes, so the id is
                // checked first and the stage name is waited for afterwards.
                string back = h.WaitFor("Trận tiếp theo: [ffff00]Lãnh Nguyệt", 25);
                Assert.Contains("Trận tiếp theo", back);
                // Hắc Phong Trại is the second stage: three back is clamped at the first.
                Assert.Equal("map_biankinh_01", GameManager.playerUser.userMapInfo.current_map_id);
                Assert.Contains("BattleMapManager/HudCurrentMap/LblMapName: Ngoại Ô Biện Kinh", h.WaitFor("LblMapName: Ngoại Ô", 20));
            }
        }
        finally { Directory.Delete(data, true); }
    }

}

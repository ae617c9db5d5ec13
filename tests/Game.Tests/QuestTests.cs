// Dã Tẩu quests, daily quests, achievements, Mật Đồ, the tutorials
// and the user guide, through the player's commands from the start.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the game's home menus through text commands and checks the scene's labels, the player's
/// coin and items, and the saved tutorial check point after each step. Each test builds a Harness
/// either on the default data or, inside Harness.WithData, on a data directory that it edits first,
/// so the game reads those edits when it starts. The tutorial tests that resume also edit the data
/// later and then restart. Commands go through Run, whose returned text lists scene paths with
/// their label text, and the asserts match those lines with Contains. The row helpers turn an id,
/// node number or name into the scene path that commands take, and Pointer advances the tutorial.
/// </summary>
public class QuestTests
{
    /// <summary>
    /// Scene path prefix of the quest menu. The asserts append a child name and, for labels, ": "
    /// and the text, which matches the "path: text" lines that Run returns.
    /// </summary>
    const string Quest = "HomeMenuController/QuestMenuObj/";
    /// <summary>
    /// Prefix of the confirmation dialog's message line. It ends in ": " so that one Contains check
    /// pins both the label and the start of its text. The tests read the asked price here before
    /// they press OK or Cancel.
    /// </summary>
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";

    /// <summary>Signs in and opens a home menu.</summary>
    static string Open(Harness h, string menu, int sub = 0)
    {
        // Home is entered on every call. A test that is already home and needs another menu
        // therefore calls TryEnableMenu through Run directly, as the later achievement and daily
        // quest tests do.
        h.EnterHome();
        // The menu name and sub index are joined with spaces into one call command. The "wait 1"
        // runs in the same Run, so the returned text is what the scene shows after that wait, with
        // the opened menu's labels.
        return h.Run("call HomeMenuController.TryEnableMenu " + menu + " " + sub, "wait 1");
    }

    static int Coin
    {
        // Read from GameManager on each access. An assert placed after a command therefore sees
        // the coin that the command left, and the test keeps no copy of it.
        get { return GameManager.playerUser.player.coin; }
    }

    // The quest is shown, changed for coin, quickly completed, and its reward claimed.
    [Fact]
    public void DaTau_ViewChangeQuickCompleteAndReward()
    {
        using (var h = new Harness())
        {
            string view = Open(h, "QuestMenu");
            // The verbatim string keeps the backslash and the n as two plain characters. The
            // label's text must contain that escaped newline, not a real line break, for this to
            // match. The colour tags are part of the text.
            Assert.Contains(Quest + @"LblQuest: Nhiệm vụ thứ [00ff00] 4[-]\n\nDiệt sơn tặc", view);
            Assert.Contains(Quest + "LblProgress: Tiến độ: [ff0000]2[-]/5", view);
            // The completed count is red while it is below the goal. After the reward is claimed
            // at the end of this test, the same label shows both numbers green.
            Assert.Contains(Quest + "LblCompletedQuest: [ff0000]3[-]/[00ff00]10[-]", view);

            // Pressing Change only asks. No coin is taken until the dialog's OK, which is why the
            // coin is checked only after OnClickOk.
            string ask = h.Run("call DaTauQuestMenuController.OnClickBtnChange");
            Assert.Contains(Confirm + "Dùng [ffff00]10 KNB[-] để đổi nhiệm vụ khác?", ask);
            string changed = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // The new quest starts at 0 of 1, which shows that OK replaced the quest.
            Assert.Contains(Quest + "LblProgress: Tiến độ: [ff0000]0[-]/1", changed);
            // The 10 KNB named in the confirmation is the change price; 340 is the coin this data
            // leaves after paying it.
            Assert.Equal(340, Coin);

            string quick = h.Run("call DaTauQuestMenuController.OnClickBtnQuickComplete");
            // The quick-completion price of 20 KNB is read from the confirmation before it is
            // accepted.
            Assert.Contains(Confirm + "Dùng [ffff00]20 KNB[-] để hoàn thành nhiệm vụ ngay?", quick);
            string done = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // A finished quest shows its whole progress in green instead of a red count.
            Assert.Contains(Quest + "LblProgress: Tiến độ: [00ff00]1/1[-]", done);
            Assert.Equal(330, Coin);
            // Once the quest is done, the reward button is shown and the cancel button is hidden.
            Assert.True(Harness.Shown(Quest + "BtnReward"));
            Assert.False(Harness.Shown(Quest + "BtnCancel"));

            // OnClickBtnReward opens the reward choice. OnClickSelectReward then takes the scene
            // path of the chosen slot, here slot 0, whose reward popup shows a quantity of 5000.
            h.Run("call DaTauQuestMenuController.OnClickBtnReward");
            string claimed = h.Run("call DaTauQuestMenuController.OnClickSelectReward " + Quest + "0", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 5000", claimed);
            Assert.Contains(Quest + "LblCompletedQuest: [00ff00]10[-]/[00ff00]10[-]", claimed);
            // Claiming closes the choice panel.
            Assert.False(Harness.Shown(Quest + "SelectReward"));
        }
    }

    // With ten quests done the milestone reward opens, is claimed, and the quest is reloaded;
    // its "go" leads to the quest's stage.
    [Fact]
    public void DaTau_MilestoneRewardAfterTenQuests()
    {
        using (var h = new Harness())
        {
            Open(h, "QuestMenu");
            // With fewer than ten completions, the series button is present but disabled.
            Assert.False(EngineLoop.Find(Quest + "BtnRewardSeries").GetComponent<UIButton>().isEnabled);
            // Opening the choice and claiming slot 1 run in one Run. That claim brings the
            // completions to ten, which enables the series button.
            h.Run("call DaTauQuestMenuController.OnClickBtnReward", "call DaTauQuestMenuController.OnClickSelectReward " + Quest + "1", "wait 1");
            Assert.True(EngineLoop.Find(Quest + "BtnRewardSeries").GetComponent<UIButton>().isEnabled);
            // The series reward opens a reward popup and reloads the quest menu. The quantity of 3
            // in the popup is checked against the inventory entry q_3 below.
            string series = h.Run("call DaTauQuestMenuController.OnClikBtnRewardSeries", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 3", series);
            Assert.Equal(3, GameManager.playerUser.GetItemById("q_3").quantity);
            Assert.Contains(Quest + @"LblQuest: Nhiệm vụ thứ [00ff00] 4[-]\n\nDiệt sơn tặc", series);
            // For this quest, Doing opens the map's stage detail, named after the quest's stage.
            Assert.Contains("HomeMenuController/MapMenuObj/DetailMapMenu/LblName: Hắc Phong Trại", h.Run("call DaTauQuestMenuController.OnClickBtnDoing", "wait 1"));
        }
    }

    // A quest that asks for equipment offers the unequipped helmets; the server's refusal is
    // shown and the item kept, its acceptance takes the item away.
    [Fact]
    public void DaTau_SubmitEquipmentAndItsRefusal()
    {
        Harness.WithData(data =>
        {
            // The swap is applied before the Harness is built on the data. The quest that the menu
            // then shows is the one that asks for an item, so Doing opens the picker below rather
            // than the map.
            Harness.Use(data, "quest", "view.json", "change.json");
            using (var h = new Harness(data))
            {
                Open(h, "QuestMenu");
                // For this quest, Doing opens the item picker instead of the map.
                string offered = h.Run("call DaTauQuestMenuController.OnClickBtnDoing", "wait 1");
                Assert.Contains("PopupMenuController/PopupSelectItem", offered);
                // The first row of the picker's grid. Both submissions pick it.
                const string Row = "PopupMenuController/PopupSelectItem/ItemScroll/Grid/000";
                // This swap comes after the picker is open and before the submission, so it
                // changes only the submission's reply.
                Harness.Use(data, "quest", "submit.json", "submit.fail.json");
                // Selecting the row and pressing Select run in one Run, so the wait comes after
                // both.
                string refused = h.Run("call PopupSelectItemController.OnClickItemInventory " + Row, "call PopupSelectItemController.OnClickBtnSelect", "wait 1");
                Assert.Contains("SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): Vật phẩm không đúng yêu cầu nhiệm vụ", refused);
                // The refused helmet is still found in the inventory by its id.
                Assert.NotNull(GameManager.playerUser.GetItemById("it_5003"));

                // An empty JSON object written over submit.json is the reply to the second
                // submission. After it, the helmet must no longer be in the inventory.
                File.WriteAllText(Path.Combine(data, "quest", "submit.json"), "{}");
                // Doing is pressed again to reopen the picker, because the refusal left the quest
                // as it was.
                h.Run("call DaTauQuestMenuController.OnClickBtnDoing", "wait 1");
                h.Run("call PopupSelectItemController.OnClickItemInventory " + Row, "call PopupSelectItemController.OnClickBtnSelect", "wait 1");
                Assert.Null(GameManager.playerUser.GetItemById("it_5003"));
            }
        });
    }

    // Too little coin stops a quick completion before it is asked; cancelling gives a new quest.
    [Fact]
    public void DaTau_TooLittleCoinAndCancel()
    {
        using (var h = new Harness())
        {
            Open(h, "QuestMenu");
            // 19 is one KNB below the 20 KNB quick price, the closest amount that must still be
            // refused.
            GameManager.playerUser.player.coin = 19;
            // The coin is checked before anything is asked. Instead of the completion question,
            // the dialog names the price and offers a top-up.
            string poor = h.Run("call DaTauQuestMenuController.OnClickBtnQuickComplete", "wait 1");
            Assert.Contains(Confirm + "Không đủ KNB, cần [ffff00]20 KNB[-]. Bạn có muốn nạp thêm?", poor);
            // Cancelling the top-up leaves the coin at 19, so nothing was charged.
            h.Run("call ConfirmMessageController.OnClickCancel");
            Assert.Equal(19, Coin);

            // Cancelling the quest asks for confirmation first; only OK replaces the quest.
            string ask = h.Run("call DaTauQuestMenuController.OnClickBtnCancel");
            Assert.Contains(Confirm + "Bạn có chắc chắn muốn hủy nhiệm vụ này?", ask);
            string cancelled = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // The replacement keeps the quest number 4 but has a different task.
            Assert.Contains(Quest + @"LblQuest: Nhiệm vụ thứ [00ff00] 4[-]\n\nLuyện công", cancelled);
            // Doing on the new quest closes the quest menu.
            h.Run("call DaTauQuestMenuController.OnClickBtnDoing", "wait 1");
            Assert.False(Harness.Shown("HomeMenuController/QuestMenuObj"));
        }
    }

    // The server's refusal of a quick completion is shown as its message; the coin and the
    // quest's progress stay as they were.
    [Fact]
    public void DaTau_QuickCompleteRefused()
    {
        Harness.WithData(data =>
        {
            // Only the quick-completion reply is swapped, so the quest menu still opens normally.
            Harness.Use(data, "quest", "quick.json", "quick.fail.json");
            using (var h = new Harness(data))
            {
                Open(h, "QuestMenu");
                // The coin is captured after the menu opens, so the comparison does not depend on
                // how much coin the data gives.
                int coin = Coin;
                h.Run("call DaTauQuestMenuController.OnClickBtnQuickComplete");
                string refused = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): Nhiệm vụ đã hoàn thành, không thể hoàn thành nhanh", refused);
                // No progress label appears in the output, so the quest menu was not redrawn after
                // the refusal.
                Assert.DoesNotContain(Quest + "LblProgress", refused);
                Assert.Equal(coin, Coin);
                // The quest is still unfinished, so the reward button stays hidden.
                Assert.False(Harness.Shown(Quest + "BtnReward"));
            }
        });
    }

    /// <summary>
    /// Scene path prefix of the achievement menu.
    /// </summary>
    const string Achievement = "HomeMenuController/AchievementObj/";

    /// <summary>The scene path of the achievement row that shows the achievement.</summary>
    static string AchievementRow(string id)
    {
        // The scroll keeps a list of row objects, some inactive. Rows that are inactive or have no
        // process are skipped before achievement_id is read, so the null check guards that read.
        // First throws if no shown row has the id.
        GameObject row = EngineLoop.Find(Achievement + "scrollViewAchievements").GetComponent<InfiniteScroll>().listItemInScroll
            .First(r => r.activeSelf && r.GetComponent<AchievementObject>().process != null && r.GetComponent<AchievementObject>().process.achievement_id == id);
        // PathOf gives the scene path that the click and call commands accept.
        return EngineLoop.PathOf(row.transform);
    }

    // The achievements are listed, passed ones first and shown; the reward of a passed one is
    // received once.
    [Fact]
    public void Achievement_ListAndReceiveReward()
    {
        using (var h = new Harness())
        {
            string list = Open(h, "Achievement");
            // Row 000 is the level 20 achievement. Its detail, shown at the top, reads 25 of 20: a
            // count at or over the goal is green and offers the receive button.
            Assert.Contains(Achievement + "scrollViewAchievements/Grid/000/LblName: Đạt cấp 20", list);
            // Row 001 is below its goal at 12 of 50 and is shown red.
            Assert.Contains(Achievement + "scrollViewAchievements/Grid/001/LblDescription: [ff0000]Hoàn thành: 12/50[-]", list);
            Assert.Contains(Achievement + "lblCompleteStatus: [00ff00]Hoàn thành: 25/20[-]", list);
            Assert.Contains(Achievement + "btnReceive/Child0: Nhận thưởng", list);
            // A reward slot, named by its index, shows its item.
            Assert.Contains("PopupMenuController/PopupItemInfo/LblName: [ffffff]Hồi Huyết Đan[-]", h.Run("click " + Achievement + "1"));

            // Receiving opens the reward popup with the item at listReward1 and switches the
            // button to its received text.
            string received = h.Run("call AchievementMenuController.onBtnReceiveClick", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/listReward1/LblName: [ffffff]Hồi Huyết Đan[-]", received);
            Assert.Contains(Achievement + "btnReceive/Child0: Đã nhận", received);
            // The coin reward is applied to the player at once; 380 is what this data leaves.
            Assert.Equal(380, Coin);
            // The button is disabled after receiving, so the reward is received once.
            Assert.False(EngineLoop.Find(Achievement + "btnReceive").GetComponent<UIButton>().isEnabled);
        }
    }

    // An achievement not yet passed shows its progress with its reward locked; a server
    // failure on the list closes the menu without a detail.
    [Fact]
    public void Achievement_UnpassedLockedAndFailureCloses()
    {
        Harness.WithData(data =>
        {
            // No file is swapped yet, so the first opening of the list succeeds.
            using (var h = new Harness(data))
            {
                Open(h, "Achievement");
                // Clicking the PvP achievement's row makes it the detail shown above the list.
                string pvp = h.Run("click " + AchievementRow("ach_pvp"));
                Assert.Contains(Achievement + "lblCompleteStatus: [ff0000]Hoàn thành: 12/50[-]", pvp);
                Assert.Contains(Achievement + "lblAhievement: Võ lâm cao thủ", pvp);
                // Not passed, so the receive button is disabled and reward slot 1 is hidden.
                Assert.False(EngineLoop.Find(Achievement + "btnReceive").GetComponent<UIButton>().isEnabled);
                Assert.False(Harness.Shown(Achievement + "1"));
                // The menu is closed before it is reopened with the failing list reply.
                h.Run("call HomeMenuController.OnClickCloseMenu", "wait 1");

                // From here on, the achievement list request gets the fail reply.
                Harness.Use(data, "achievement", "view.json", "view.fail.json");
                // TryEnableMenu is called directly because home is already entered.
                string failed = h.Run("call HomeMenuController.TryEnableMenu Achievement 0", "wait 1");
                Assert.DoesNotContain(Achievement + "lblCompleteStatus", failed);
                // On a failed list, the menu object is hidden and no detail label is drawn.
                Assert.False(Harness.Shown("HomeMenuController/AchievementObj"));
            }
        });
    }

    /// <summary>
    /// Scene path prefix of the Mật Đồ menu.
    /// </summary>
    const string MatDo = "HomeMenuController/MatDoObj/";

    /// <summary>
    /// Finds an exchange node by its itemNode number. The true argument takes inactive children
    /// too, so a node that is not shown is still found. First throws if no node has that number.
    /// </summary>
    static GameObject Node(int node)
    {
        return EngineLoop.Find(MatDo + "EventScroll/Grid").GetComponentsInChildren<MatDoExchangeObject>(true).First(n => n.itemNode == node).gameObject;
    }

    // The Mật Đồ tree is shown with the points; the root is exchanged, which opens its branches.
    [Fact]
    public void MatDo_TreeAndExchange()
    {
        using (var h = new Harness())
        {
            string tree = Open(h, "MatDo");
            // 25 points are held before the exchange.
            Assert.Contains(MatDo + "LblDiamond: Mật đồ hiện có: [00ff00]25[-]", tree);
            Assert.Contains(MatDo + "EventScroll/Grid/ItemPrefab(Clone)/LblPoint: 30", tree);
            // At first only the root, node 1, can be claimed; node 2 waits for it.
            Assert.True(Node(1).GetComponent<MatDoExchangeObject>().canClaim);
            Assert.False(Node(2).GetComponent<MatDoExchangeObject>().canClaim);

            // Node 1's own path is passed, so the confirmation names node 1's price of 10.
            string ask = h.Run("call MatDoMenuController.OnClickExchangeItem " + EngineLoop.PathOf(Node(1).transform));
            Assert.Contains(Confirm + "Dùng [ffff00]10[-] mật đồ để đổi vật phẩm này?", ask);
            string done = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // 25 points minus the 10 paid leaves 15.
            Assert.Contains(MatDo + "LblDiamond: Mật đồ hiện có: [00ff00]15[-]", done);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 3", done);
            // The claimed root shows its claimed mark and its button is disabled, so it can't be
            // exchanged twice.
            Assert.True(Node(1).GetComponent<MatDoExchangeObject>().LblClaimed.activeSelf);
            Assert.False(Node(1).GetComponent<UIButton>().isEnabled);
            // The exchange opens the root's branches, nodes 2 and 3. Node 4 stays locked.
            Assert.True(Node(2).GetComponent<MatDoExchangeObject>().canClaim);
            Assert.True(Node(3).GetComponent<MatDoExchangeObject>().canClaim);
            Assert.False(Node(4).GetComponent<MatDoExchangeObject>().canClaim);
        }
    }

    // A node that costs more points than the player has asks nothing and sends nothing. The
    // nodes share one name: "#4" is the fourth.
    [Fact]
    public void MatDo_TooFewPoints()
    {
        using (var h = new Harness())
        {
            Open(h, "MatDo");
            // Every node has the same name, so the command ends in "#" and each call appends the
            // number of the node it wants.
            const string exchange = "call MatDoMenuController.OnClickExchangeItem " + MatDo + "EventScroll/Grid/ItemPrefab(Clone)#";
            // Node 4 costs more than the 25 points held, so no confirmation appears at all.
            Assert.DoesNotContain("ConfirmMessage", h.Run(exchange + "4", "wait 1"));
            // Node 3's price of 20 is within the 25 points held, so its confirmation is shown.
            Assert.Contains(Confirm + "Dùng [ffff00]20[-] mật đồ để đổi vật phẩm này?", h.Run(exchange + "3"));
        }
    }

    // The server's refusal of an exchange is shown as its message; the points and the node
    // stay as they were.
    [Fact]
    public void MatDo_ExchangeRefused()
    {
        Harness.WithData(data =>
        {
            // The exchange reply is replaced by an error object with a code and a message. The
            // dialog must show that message text.
            File.WriteAllText(Path.Combine(data, "matdo", "exchange.json"),
                "{\"error\": {\"code\": \"error.10701\", \"message\": \"Sự kiện Mật Đồ đã kết thúc\"}}");
            using (var h = new Harness(data))
            {
                Open(h, "MatDo");
                // The confirmation is accepted in a separate Run, so the output checked below
                // holds only the refusal.
                h.Run("call MatDoMenuController.OnClickExchangeItem " + EngineLoop.PathOf(Node(1).transform));
                string refused = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("Sự kiện Mật Đồ đã kết thúc", refused);
                // The refusal opens no reward popup and does not redraw the points label.
                Assert.DoesNotContain("PopupReward", refused);
                Assert.DoesNotContain(MatDo + "LblDiamond", refused);
                // Node 1 is still claimable and node 2 still locked, so the tree did not change.
                Assert.True(Node(1).GetComponent<MatDoExchangeObject>().canClaim);
                Assert.False(Node(2).GetComponent<MatDoExchangeObject>().canClaim);
            }
        });
    }

    /// <summary>
    /// Scene path prefix of the daily quest menu.
    /// </summary>
    const string Daily = "HomeMenuController/DailyQuestObj/";

    /// <summary>
    /// Finds the shown row whose quest item has the given id. Every active row is expected to hold
    /// an item, since _item is read without a check. First throws if no such row exists.
    /// </summary>
    static string DailyRow(string id)
    {
        GameObject row = EngineLoop.Find(Daily + "ScrollQuest").GetComponent<InfiniteScroll>().listItemInScroll
            .First(r => r.activeSelf && r.GetComponent<DailyQuestItemDetail>()._item.id == id);
        return EngineLoop.PathOf(row.transform);
    }

    // The daily quests are listed with their progress; a reached one is claimed for its
    // reward and its active points.
    [Fact]
    public void DailyQuest_ListAndClaim()
    {
        using (var h = new Harness())
        {
            string list = Open(h, "DailyQuest");
            // The player starts with 20 active points.
            Assert.Contains(Daily + "LblActivePoint: 20", list);
            // Row 000 is at 3 of 3, reached, so it is green and its button reads the receive text.
            Assert.Contains(Daily + "ScrollQuest/Grid/000/LblProgess: [00ff00]Tiến độ: 3/3[-]", list);
            Assert.Contains(Daily + "ScrollQuest/Grid/002/LblName: Luận võ Hoa Sơn 5 trận", list);
            Assert.Contains(Daily + "ScrollQuest/Grid/000/BtnNhan/Label: Nhận", list);

            // The claim is made through a click on the row's BtnNhan child, as a player would
            // press it.
            string claimed = h.Run("click " + DailyRow("dq_datau") + "/BtnNhan", "wait 1");
            // The claim adds the quest's 10 active points: from 20 to 30.
            Assert.Contains(Daily + "LblActivePoint: 30", claimed);
            Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ffffff]Hồi Huyết Đan[-]", claimed);
            Assert.Contains(Daily + "ScrollQuest/Grid/000/BtnNhan/Label: Đã nhận", claimed);
            // The reward adds 2 of dq_it_1, matching the x2 shown in this reward's item popup in a
            // later test.
            Assert.Equal(2, GameManager.playerUser.GetItemById("dq_it_1").quantity);
        }
    }

    // A quest the game data does not know is dropped; a quest not reached claims nothing; the
    // server's refusal of a claim is shown and adds no point.
    [Fact]
    public void DailyQuest_UnknownDroppedAndRefusedClaim()
    {
        Harness.WithData(data =>
        {
            Harness.Use(data, "dailyquest", "reward.json", "reward.fail.json");
            using (var h = new Harness(data))
            {
                Open(h, "DailyQuest");
                // Only three rows are shown, because the quest that the game data lacks gets no
                // row.
                Assert.Equal(3, EngineLoop.Find(Daily + "ScrollQuest").GetComponent<InfiniteScroll>().listItemInScroll.Count(r => r.activeSelf));
                // The handler is called directly on the unreached Hoa Sơn row. It opens no reward
                // popup.
                string notReached = h.Run("call DailyQuestManager.OnBtnNhanClick " + DailyRow("dq_hoason"), "wait 1");
                Assert.DoesNotContain("PopupReward", notReached);

                string refused = h.Run("click " + DailyRow("dq_datau") + "/BtnNhan", "wait 1");
                Assert.Contains("Bạn đã nhận phần thưởng nhiệm vụ này", refused);
                // After the refusal the active points stay below 30, and the row's item is not
                // marked as rewarded.
                Assert.DoesNotContain(Daily + "LblActivePoint: 30", refused);
                Assert.False(EngineLoop.Find(DailyRow("dq_datau")).GetComponent<DailyQuestItemDetail>()._item.is_rewarded);
            }
        });
    }

    // "Làm" sends the player where the quest is done (the silver shop, the PvP menu); the
    // reward's item is shown in its popup.
    [Fact]
    public void DailyQuest_DoItAndRewardItem()
    {
        using (var h = new Harness())
        {
            Open(h, "DailyQuest");
            // Clicking the reward's ItemObject opens its popup with the item's name and its
            // quantity of x2.
            string item = h.Run("click " + DailyRow("dq_datau") + "/ItemObject");
            Assert.Contains("PopupMenuController/PopupDailyQuestItem/LblName: Hồi Huyết Đan", item);
            Assert.Contains("PopupMenuController/PopupDailyQuestItem/LblQuantity: x2", item);
            h.Run("call PopupDailyQuestItem.OnBtnCloseClick");
            Assert.False(Harness.Shown("PopupMenuController/PopupDailyQuestItem"));

            // Làm on the silver quest closes the daily menu and opens the silver purchase popup.
            h.Run("click " + DailyRow("dq_muabac") + "/BtnLam", "wait 1");
            Assert.False(Harness.Shown("HomeMenuController/DailyQuestObj"));
            Assert.True(Harness.Shown("PopupMenuController/PopupBuySilver"));

            // The menu is reopened directly, because the previous jump closed it.
            h.Run("call HomeMenuController.TryEnableMenu DailyQuest 0", "wait 1");
            // Làm on the PvP quest opens the PvP menu instead.
            h.Run("click " + DailyRow("dq_hoason") + "/BtnLam", "wait 1");
            Assert.True(Harness.Shown("HomeMenuController/PvpMenuObj"));
        }
    }

    /// <summary>
    /// Scene path prefix of the user guide menu.
    /// </summary>
    const string Guide = "HomeMenuController/UserGuideObj/";

    /// <summary>The scene path of the guide's row that shows the name.</summary>
    static string GuideRow(string name)
    {
        UserGuideItemDetail row = EngineLoop.Find(Guide).GetComponentsInChildren<UserGuideItemDetail>()
            .First(r => r.LblName.GetComponent<UILabel>().text == name);
        return EngineLoop.PathOf(row.transform);
    }

    // The user guide lists the ways to level up, its tabs list the others, and a row opens
    // the menu it names.
    [Fact]
    public void UserGuide_TabsAndJump()
    {
        using (var h = new Harness())
        {
            string levels = Open(h, "UserGuide");
            // The level tab is the one shown on opening, with its rows numbered from 01.
            Assert.Contains(Guide + "LblDetail: Các cách giúp nhân vật lên cấp nhanh", levels);
            Assert.Contains(Guide + "GridEvent/01/LblName: Dã Tẩu", levels);
            Assert.Contains(Guide + "GridEvent/05/LblName: Nhiệm Vụ 7 Ngày", levels);

            // The power tab replaces the detail text and refills the same rows.
            string power = h.Run("call UserGuideManager.OnBtnUpPowerClick");
            Assert.Contains(Guide + "LblDetail: Các cách giúp tăng sức mạnh nhân vật", power);
            Assert.Contains(Guide + "GridEvent/04/LblName: Kỹ Năng", power);

            // The Kỹ Năng row's path is passed to OnBtnEventClick, which closes the guide and
            // opens the skill menu.
            h.Run("call UserGuideManager.OnBtnEventClick " + GuideRow("Kỹ Năng"), "wait 1");
            Assert.False(Harness.Shown("HomeMenuController/UserGuideObj"));
            Assert.True(Harness.Shown("HomeMenuController/SkillMenuObj"));
        }
    }

    // A longer tab adds rows that a shorter one hides again; the rows that open a popup
    // open it (buying silver).
    [Fact]
    public void UserGuide_RowsHiddenAndPopupJump()
    {
        using (var h = new Harness())
        {
            Open(h, "UserGuide");
            // The Midas tab fills rows up to 06.
            string midas = h.Run("call UserGuideManager.OnBtnHandsOfMidasClick");
            Assert.Contains(Guide + "GridEvent/06/LblName: Bảo Rương", midas);
            // The fight tab has fewer rows, so 05 and 06 are hidden again. Its detail text is
            // empty, so only the label prefix is matched.
            string fight = h.Run("call UserGuideManager.OnBtnFightClick");
            Assert.Contains(Guide + "LblDetail: ", fight);
            Assert.Contains(Guide + "GridEvent/04/LblName: Báo Thù", fight);
            Assert.False(Harness.Shown(Guide + "GridEvent/05"));
            Assert.False(Harness.Shown(Guide + "GridEvent/06"));

            // Midas is chosen again so that the silver row is shown before GuideRow looks for it.
            h.Run("call UserGuideManager.OnBtnHandsOfMidasClick");
            // This row opens the silver purchase popup rather than a menu, and the guide closes.
            h.Run("call UserGuideManager.OnBtnEventClick " + GuideRow("Mua Bạc"), "wait 1");
            Assert.True(Harness.Shown("PopupMenuController/PopupBuySilver"));
            Assert.False(Harness.Shown("HomeMenuController/UserGuideObj"));
        }
    }

    /// <summary>
    /// Scene path prefix of the tutorial overlay.
    /// </summary>
    const string Tutorial = "TutorialManager/";

    /// <summary>A data copy whose player is a newcomer (level 12 unless given) at the check point.</summary>
    static void Newcomer(string data, string checkPoint, int level = 12)
    {
        string info = Path.Combine(data, "user", "info.json");
        File.WriteAllText(info, File.ReadAllText(info).Replace("\"level\": 25", "\"level\": " + level)
            .Replace("\"check_point\": \"EndTutorial\"", "\"check_point\": \"" + checkPoint + "\""));
    }

    // A new player's tutorial starts on the home screen and goes on at each click.
    [Fact]
    public void Tutorial_NewPlayerSteps()
    {
        Harness.WithData(data =>
        {
            // NewUser is the first check point. Entering home starts the tutorial and saves Intro.
            Newcomer(data, "NewUser");
            using (var h = new Harness(data))
            {
                string home = h.EnterHome();
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Ngươi tỉnh rồi sao? Ngươi bị thương rất nặng, may mà được ta cứu về.", home);
                Assert.True(TutorialManager.staticScript.onRunning);
                Assert.Equal("Intro", GameManager.playerUser.tutorial.check_point);

                // Each click on BtnClickMe moves the tutorial one message on.
                string next = h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Kẻ thù vẫn còn quanh đây, ngươi hãy cẩn thận.", next);
                h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
                // After the second click the message closes. BlockClick stays shown while the
                // tutorial waits for the player's action.
                Assert.False(Harness.Shown(Tutorial + "MessageLeft"));
                Assert.True(Harness.Shown(Tutorial + "BlockClick"));
            }
        });
    }

    // A player back at a saved check point resumes there; the tutorial's reward is asked of
    // the server and the new check points are saved.
    [Fact]
    public void Tutorial_ResumeRewardAndCheckPoints()
    {
        Harness.WithData(data =>
        {
            Newcomer(data, "CompleteFirstQuest");
            // A new player has no weapon yet: the weapon slot opens the list to choose one.
            Harness.Replace(data, "user/info.json", "\"frame\": [\"it_5001\",", "\"frame\": [\"\",");
            // Both edits need this exact text in info.json. Blanking the frame's first entry and
            // unequipping that item leaves the character with no weapon.
            Harness.Replace(data, "user/info.json", "\"meta_power\": 260, \"equipped\": true", "\"meta_power\": 260, \"equipped\": false");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                // The tutorial resumes at the check point read from the data.
                Assert.Equal("CompleteFirstQuest", GameManager.playerUser.tutorial.check_point);
                string steps = string.Empty;
                // Three pointer clicks bring the tutorial to ClaimRewardQuest. Their output is
                // collected in steps for the checks below.
                for (int i = 0; i < 3; i++) steps += h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
                Assert.Equal("ClaimRewardQuest", GameManager.playerUser.tutorial.check_point);
                // Four more clicks reach ClaimSword. Along the way they show the sword message and
                // the reward popup with the item.
                for (int i = 0; i < 4; i++) steps += h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
                Assert.Contains(Tutorial + "MessageRight/LblMessage: Ta có một thanh kiếm, tặng cho ngươi phòng thân.", steps);
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [00aeff]Thiền Trượng[-]", steps);
                Assert.Equal("ClaimSword", GameManager.playerUser.tutorial.check_point);
                // The tutorial's reward is in the inventory under tut_it_1.
                Assert.NotNull(GameManager.playerUser.GetItemById("tut_it_1"));

                // The sword is equipped through the character menu's weapon slot.
                Assert.Contains(Tutorial + "MessageRight/LblMessage: ", Pointer(h, "PopupRewardController.ClosePopup"));
                // The character menu opens. The next pointer click, on the empty weapon slot,
                // opens the item picker.
                Pointer(h, "HomeMenuController.TryEnableMenu CharacterInfo 0");
                string weapons = Pointer(h);
                Assert.Contains("PopupMenuController/PopupSelectItem", weapons);
                // Finds the picker row whose item is it_5006 among active rows. First throws if it
                // is not listed.
                GameObject sword = EngineLoop.Find("PopupMenuController/PopupSelectItem/ItemScroll").GetComponent<InfiniteScroll>().listItemInScroll
                    .First(r => r.activeSelf && r.GetComponent<SelectItemRowObject>().itemScript.id == "it_5006");
                Assert.Contains("PopupMenuController/PopupSelectItem/SelectedItem/LblName: [00aeff]Thiền Trượng[-] [ffff00]+2[-]",
                    Pointer(h, "PopupSelectItemController.OnClickItemInventory " + EngineLoop.PathOf(sword.transform)));
                Pointer(h, "PopupSelectItemController.OnClickBtnSelect");
                // Select equips it_5006, closes the character menu and saves EquipedItem.
                Assert.True(GameManager.playerUser.GetItemById("it_5006").equipped);
                Assert.False(Harness.Shown("HomeMenuController/CharacterMenuObj"));
                Assert.Equal("EquipedItem", GameManager.playerUser.tutorial.check_point);
            }
        });
    }

    // The menu tutorials start when their menu opens: PvP each time, the skills only for a
    // player at its check point with no skill equipped.
    [Fact]
    public void Tutorial_MenuTutorials()
    {
        Harness.WithData(data =>
        {
            // Uses the ThoRen check point with level 15 instead of the default 12.
            Newcomer(data, "ThoRen", 15);
            using (var h = new Harness(data))
            {
                h.EnterHome();
                // The PvP tutorial starts on opening the menu even at this check point.
                string pvp = h.Run("call HomeMenuController.TryEnableMenu PvpMenu 0", "wait 1");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Khiêu chiến với người chơi khác để thể hiện sức mạnh của mình, đánh cho chúng nó nể!", pvp);
                Assert.True(TutorialManager.staticScript.onRunning);
                // One click ends it: the tutorial stops running and BlockClick is hidden.
                h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
                Assert.False(TutorialManager.staticScript.onRunning);
                Assert.False(Harness.Shown(Tutorial + "BlockClick"));

                // The skill tutorial starts because the check point is ThoRen and no skill is
                // equipped. Its second message saves SkillSelect.
                string skill = h.Run("call HomeMenuController.TryEnableMenu SkillMenu 0", "wait 1");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Xem ra thương thế của ngươi đã hoàn toàn bình phục", skill);
                string slot = h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Chọn ô kỹ năng", slot);
                Assert.Equal("SkillSelect", GameManager.playerUser.tutorial.check_point);
            }
        });
    }

    // Past its check point the skill tutorial does not start, and a player above level 20
    // never gets the newbie tutorial.
    [Fact]
    public void Tutorial_NotStartedPastCheckPointOrLevel()
    {
        Harness.WithData(data =>
        {
            // Intro is a newbie check point, but level 21 is above 20, so neither the home screen
            // nor the skill menu starts a tutorial.
            Newcomer(data, "Intro", 21);
            using (var h = new Harness(data))
            {
                string home = h.EnterHome();
                Assert.DoesNotContain(Tutorial + "MessageLeft", home);
                Assert.False(TutorialManager.staticScript.onRunning);
                string skill = h.Run("call HomeMenuController.TryEnableMenu SkillMenu 0", "wait 1");
                Assert.DoesNotContain(Tutorial + "MessageLeft", skill);
                Assert.False(TutorialManager.staticScript.onRunning);
            }
        });
    }

    /// <summary>Runs what the button that the tutorial points at is bound to in the scene, as the
    /// pointer replays it, then clicks the pointer, which goes on to the next step.</summary>
    static string Pointer(Harness h, string binding = null)
    {
        if (binding == null) return h.Run("click " + Tutorial + "BtnClickMe", "wait 1");
        return h.Run(binding.StartsWith("click ") ? binding : "call " + binding, "click " + Tutorial + "BtnClickMe", "wait 1");
    }

    // The follower tutorial starts when the follower menu opens for a player with no
    // follower, leads through a recruitment to its effect, saves its check point, and ends.
    [Fact]
    public void Tutorial_FollowerMenuRecruits()
    {
        using (var h = new Harness())
        {
            // The default data is used; the follower tutorial starts on the follower menu's first
            // opening.
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1");
            Assert.Contains(Tutorial + "MessageLeft/LblMessage: Ta thật bất tài, không thể điều tra ra được chân tướng kẻ thù.", open);
            Assert.True(TutorialManager.staticScript.onRunning);
            // Two pointer steps reach the right-hand message, and the left-hand one is closed.
            Pointer(h);
            string recruit = Pointer(h);
            Assert.Contains(Tutorial + "MessageRight/LblMessage: Hãy tiến hành chiêu mộ bạn đồng hành", recruit);
            Assert.False(Harness.Shown(Tutorial + "MessageLeft"));

            Pointer(h, "FollowerMenuController.OnClickBtnRecruitment");
            Assert.True(Harness.Shown("PopupMenuController/PopupRecruitment"));
            // A normal recruitment saves ChieuMoDeTu and gives the player a second character.
            string recruited = Pointer(h, "PopupRecruitmentController.OnClickNormalRecruit");
            Assert.Contains(Tutorial + "MessageLeft/LblMessage: Nhấn Xuất chiến", recruited);
            Assert.Equal("ChieuMoDeTu", GameManager.playerUser.tutorial.check_point);
            Assert.Equal(2, GameManager.playerUser.characters.Count);

            // Deploying marks the recruited character, c_300001, as the follower.
            string deployed = Pointer(h, "FollowerMenuController.OnClickBtnUsingFollower");
            Assert.Contains(Tutorial + "MessageLeft/LblMessage: Có phúc cùng hưởng có họa cùng chịu", deployed);
            Assert.True(GameManager.playerUser.GetCharacterById("c_300001").follower);
            // The last click ends the tutorial and hides BlockClick.
            Pointer(h);
            Assert.False(TutorialManager.staticScript.onRunning);
            Assert.False(Harness.Shown(Tutorial + "BlockClick"));

            // Closing and reopening run in one Run. The reopened menu runs no tutorial.
            h.Run("call HomeMenuController.OnClickCloseMenu", "call HomeMenuController.TryEnableMenu FollowerMenu 0", "wait 1");
            Assert.False(TutorialManager.staticScript.onRunning);
        }
    }

    // The newbie tutorial leads a new player through the real menus: the Dã Tẩu quest, "Do
    // it" to the map, the boss fight that it waits for, then the quest's reward from the
    // completion popup, saving its check points on the way.
    [Fact]
    public void Tutorial_NewbieQuestBossFightAndReward()
    {
        Harness.WithData(data =>
        {
            Newcomer(data, "NewUser");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                // Two pointer steps on the home screen come before the quest menu step.
                Pointer(h);
                Pointer(h);
                string quest = Pointer(h, "HomeMenuController.TryEnableMenu QuestMenu 0");
                Assert.Contains(Tutorial + "MessageRight/LblMessage: Hãy nhận nhiệm vụ Dã Tẩu và đi tiêu diệt Boss.", quest);
                Assert.Contains(Quest + "LblProgress: Tiến độ: [ff0000]2[-]/5", quest);
                // Doing moves to the map, titled with the region.
                Assert.Contains("HomeMenuController/MapMenuObj/LblTitle: Biện Kinh", Pointer(h, "DaTauQuestMenuController.OnClickBtnDoing"));
                Assert.Contains(Confirm + "Bạn có muốn khiêu chiến Boss tại [ffff00]Hắc Phong Trại[-]?", Pointer(h, "HudController.OnClickQuickBoss"));
                // The check point is still Intro when the fight starts; it changes only once the
                // quest is completed.
                string fight = Pointer(h, "ConfirmMessageController.OnClickOk");
                Assert.Equal("Intro", GameManager.playerUser.tutorial.check_point);
                // WaitFor is given the completion popup's label and 40, and its returned text is
                // appended to the fight output. The boss and the completion are both checked in
                // that output.
                fight += h.WaitFor("PopupNotificationComplete/LblName", 40);
                Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Trại Chủ Hắc Phong[-]", fight);
                Assert.Contains("PopupMenuController/PopupNotificationComplete/LblName: [ffff00]Hoàn thành nhiệm vụ Dã Tẩu[-]", fight);
                Assert.Equal("CompleteFirstQuest", GameManager.playerUser.tutorial.check_point);
                Assert.True(TutorialManager.staticScript.onRunning);

                // The binding starts with "click ", so the popup's OK button is clicked as given
                // before the pointer step.
                Pointer(h, "click PopupMenuController/PopupNotificationComplete/BtnOk");
                Assert.True(Harness.Shown("HomeMenuController/QuestMenuObj"));
                Pointer(h, "DaTauQuestMenuController.OnClickBtnReward");
                string reward = Pointer(h, "DaTauQuestMenuController.OnClickSelectReward " + Quest + "0");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 5000", reward);
                // Claiming the reward saves ClaimRewardQuest.
                Assert.Equal("ClaimRewardQuest", GameManager.playerUser.tutorial.check_point);
                // Closing the reward popup moves the tutorial on and closes the quest menu.
                string next = Pointer(h, "PopupRewardController.ClosePopup");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Làm tốt lắm! Nhưng với sức lực hiện giờ", next);
                Assert.False(Harness.Shown("HomeMenuController/QuestMenuObj"));
            }
        });
    }

    // Past the sword the newbie tutorial leads to the second boss, the weapon's upgrade, the
    // fast fight, the smith, the daily quests and on to the skills, saving its check points.
    [Fact]
    public void Tutorial_NewbieBoss2UpgradeFastFightSmithAndDailyQuest()
    {
        Harness.WithData(data =>
        {
            // EquipedItem is the check point where the sword test ends, so this test continues
            // from there.
            Newcomer(data, "EquipedItem");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                Assert.Contains("HomeMenuController/MapMenuObj/LocalMapGroup/LocalMapPrefab(Clone)/LblName: Hắc Phong Trại",
                    Pointer(h, "HomeMenuController.TryEnableMenu MapMenu 0"));
                Pointer(h);
                Assert.Contains(Confirm + "Bạn có muốn khiêu chiến Boss tại [ffff00]Hắc Phong Trại[-]?", Pointer(h, "HudController.OnClickQuickBoss"));
                Pointer(h, "ConfirmMessageController.OnClickOk");
                // After the boss fight the smith's message appears. WaitFor is given that label
                // and 40, and once it returns the check point is FinishBoss2.
                string smith = h.WaitFor(Tutorial + "MessageLeft/LblMessage", 40);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Chào đại hiệp! Ta là thợ rèn ở đây.", smith);
                Assert.Equal("FinishBoss2", GameManager.playerUser.tutorial.check_point);

                // The weapon is upgraded through its slot in the character menu: the pointer on
                // the menu's weapon slot opens the equipped weapon.
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Trang bị tốt cần được cường hóa", Pointer(h));
                Pointer(h, "HomeMenuController.TryEnableMenu CharacterInfo 0");
                string slot = Pointer(h);
                // The weapon slot now holds the +3 weapon, so it opens the slot info rather than
                // the item picker.
                Assert.Contains("PopupMenuController/PopupCharacterSlotInfo/LblName: [00aeff]Thiền Trượng[-] [ffff00]+3[-]", slot);
                Assert.False(Harness.Shown("PopupMenuController/PopupSelectItem"));
                string upgrade = Pointer(h, "PopupCharacterSlotInfoController.OnClickBtnUpgrade");
                // 126,000 silver is held against a 5,000 upgrade cost; both are green because the
                // cost is covered.
                Assert.Contains("PopupMenuController/PopupItemUpgrade/LblEnhanceCost1: [00ff00]126,000[-] / [00ff00]5,000", upgrade);
                Assert.Equal("UpgradeItem", GameManager.playerUser.tutorial.check_point);
                string enhanced = Pointer(h, "PopupUpgradeItemController.OnClickBtnSubmit1");
                // 126,000 minus 5,000 leaves 121,000 in the HUD. The upgrade also closes the
                // character menu.
                Assert.Contains("HudController/LblSilver: 121,000", enhanced);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Cường hóa thành công! Muốn có thêm bạc và kinh nghiệm, hãy dùng Chiến đấu nhanh.", enhanced);
                Assert.False(Harness.Shown("HomeMenuController/CharacterMenuObj"));

                Pointer(h);
                // The fast fight asks 10 KNB for 2 hours of rewards.
                Assert.Contains(Confirm + "Chiến đấu nhanh để nhận ngay phần thưởng [00ff00]2[-] giờ, giá [ffff00]10 KNB[-]?",
                    Pointer(h, "HudController.OnClickBtnFastFight"));
                string report = Pointer(h, "ConfirmMessageController.OnClickOk");
                Assert.Contains("PopupMenuController/PopupDetailMessage/LblTitle: Báo cáo chiến đấu", report);
                // 340 is the coin left after paying the 10 KNB.
                Assert.Equal(340, Coin);
                Assert.Equal("FastFighting", GameManager.playerUser.tutorial.check_point);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Khi hành trang đầy, hãy đến chỗ ta.", Pointer(h));

                // Opening the smith's menu shows its first craftable item together with the
                // tutorial message.
                string forge = Pointer(h, "HomeMenuController.TryEnableMenu ThoRenThanBi 0");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Ta có thể rèn trang bị mới từ nguyên liệu của ngươi.", forge);
                Assert.Contains("HomeMenuController/MysticBlackSmithObj/ItemScroll/Grid/000/LblName: [ffff00]Vũ Khí Hoàng Kim[-]", forge);
                Pointer(h);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Rèn đồ càng nhiều, cơ hội nhận trang bị quý càng lớn.", Pointer(h));
                // Two more steps in the smith's menu save ThoRen.
                Assert.Equal("ThoRen", GameManager.playerUser.tutorial.check_point);

                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Mỗi ngày hãy hoàn thành nhiệm vụ hằng ngày để nhận thưởng.", Pointer(h));
                Pointer(h);
                // Opening the daily quests saves DailyQuest and lists the Dã Tẩu quest first.
                string daily = Pointer(h, "HomeMenuController.TryEnableMenu DailyQuest 0");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Nhiệm vụ hoàn thành sẽ nhận được điểm năng động và nhiều phần thưởng.", daily);
                Assert.Contains(Daily + "ScrollQuest/Grid/000/LblName: Hoàn thành 3 nhiệm vụ Dã Tẩu", daily);
                Assert.Equal("DailyQuest", GameManager.playerUser.tutorial.check_point);

                Pointer(h);
                // This step opens the skill menu and closes the daily quests.
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Đây là nơi học và nâng cấp kỹ năng.", Pointer(h));
                Assert.True(Harness.Shown("HomeMenuController/SkillMenuObj"));
                Assert.False(Harness.Shown("HomeMenuController/DailyQuestObj"));
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Hãy chọn ô kỹ năng đầu tiên.", Pointer(h));
            }
        });
    }

    // From the skill check point the newbie tutorial leads through the skill slot, skill
    // points and the passive skill to the follower; resumed after the recruitment, through the
    // third boss, its reward, quick equip, the 7-day event, the clan and activity to PvP; resumed
    // there, through the mail's reward to its end, saving its check points on the way. (Opening
    // the follower or the PvP menu also starts that menu's own tutorial, which takes the pointer
    // over, so the test resumes from the saved check point as a second start would.)
    [Fact]
    public void Tutorial_NewbieSkillsFollowerBoss3AndTourToEnd()
    {
        Harness.WithData(data =>
        {
            // Uses the SkillSelect check point at level 15. Entering home then opens the skill
            // menu straight away.
            Newcomer(data, "SkillSelect", 15);
            using (var h = new Harness(data))
            {
                // Scene path prefix of the skill menu.
                const string Skill = "HomeMenuController/SkillMenuObj/";
                h.EnterHome();
                Assert.True(Harness.Shown("HomeMenuController/SkillMenuObj"));
                // Equipping slot 1 moves on to the skill point message.
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Hãy dùng điểm kỹ năng để nâng cấp kỹ năng.",
                    Pointer(h, "SkillMenuController.OnClickActiveSkillEquip " + Skill + "SkillSlot1"));
                // The upgrade popup shows 2 skill points. Spending them takes the skill to level 9
                // and saves AddSkillPoint.
                Assert.Contains("PopupMenuController/PopupSkillUpgrade/LblSkillPoint: Điểm kỹ năng: [00ff00]2", Pointer(h, "SkillMenuController.OnClickUpgrade"));
                string added = Pointer(h, "PopupSkillUpgradeController.OnClickBtnUpgrade");
                Assert.Contains(Skill + "LblName: La Hán Trận - Cấp 9", added);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Tốt lắm! Kỹ năng càng cao, uy lực càng mạnh.", added);
                Assert.Equal("AddSkillPoint", GameManager.playerUser.tutorial.check_point);

                Pointer(h);
                Assert.False(Harness.Shown("PopupMenuController/PopupSkillUpgrade"));
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Kỹ năng bị động giúp tăng thuộc tính cho ngươi.",
                    Pointer(h, "SkillMenuController.OnClickChangeTab " + Skill + "BtnPassive"));
                // The passive slot is picked before the change list opens. Its first entry is then
                // chosen, which saves PassiveSelect.
                Pointer(h, "SkillMenuController.OnClickActiveSkillEquip " + Skill + "Passive");
                Assert.Contains(Skill + "SkillSelectScroll/Grid/000/LblName: Kim Chung Tráo", Pointer(h, "SkillMenuController.OnClickBtnChange"));
                Pointer(h, "SkillMenuController.OnClickSkillSelectObject " + Skill + "SkillSelectScroll/Grid/000");
                Assert.Equal("PassiveSelect", GameManager.playerUser.tutorial.check_point);
                // The chosen passive is at level 2, and one upgrade takes it to level 3, which
                // saves AddPassivePoint.
                Assert.Contains(Skill + "LblName: Kim Chung Tráo - Cấp 2", Pointer(h, "SkillMenuController.OnClickActiveSkillEquip " + Skill + "Passive"));
                Pointer(h, "SkillMenuController.OnClickUpgrade");
                string passive = Pointer(h, "PopupSkillUpgradeController.OnClickBtnUpgrade");
                Assert.Contains(Skill + "LblName: Kim Chung Tráo - Cấp 3", passive);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Xong rồi! Ngươi đã sẵn sàng cho những thử thách tiếp theo.", passive);
                Assert.Equal("AddPassivePoint", GameManager.playerUser.tutorial.check_point);
                Assert.Contains(Tutorial + "MessageRight/LblMessage: Một mình hành tẩu thật nguy hiểm, hãy chiêu mộ đồng hành.", Pointer(h));
                Assert.False(Harness.Shown("HomeMenuController/SkillMenuObj"));

                // Resumed after the recruitment: the third boss and the quest's reward.
                Harness.Replace(data, "user/info.json", "\"check_point\": \"SkillSelect\"", "\"check_point\": \"ChieuMoDeTu\"");
                h.Restart();
                // Restart is followed by a wait, the vaogame call and another wait. The resume at
                // PvP uses the same sequence.
                h.Run("wait 3", "call TaiKhoanControls.vaogame", "wait 3");
                Assert.Contains(Quest + "LblProgress: Tiến độ: [ff0000]2[-]/5", Pointer(h, "HomeMenuController.TryEnableMenu QuestMenu 0"));
                Pointer(h, "DaTauQuestMenuController.OnClickBtnDoing");
                Assert.Contains(Confirm + "Bạn có muốn khiêu chiến Boss tại [ffff00]Hắc Phong Trại[-]?", Pointer(h, "HudController.OnClickQuickBoss"));
                Pointer(h, "ConfirmMessageController.OnClickOk");
                string fight = h.WaitFor("PopupNotificationComplete/LblName", 40);
                Assert.Contains("BattleMapManager/listCharacter0/LblName: [ff0000]Trại Chủ Hắc Phong[-]", fight);
                Assert.Contains("PopupMenuController/PopupNotificationComplete/LblName: [ffff00]Hoàn thành nhiệm vụ Dã Tẩu[-]", fight);
                // Completing the quest now saves CompleteDaTau2 rather than CompleteFirstQuest.
                Assert.Equal("CompleteDaTau2", GameManager.playerUser.tutorial.check_point);
                Pointer(h, "click PopupMenuController/PopupNotificationComplete/BtnOk");
                Pointer(h, "DaTauQuestMenuController.OnClickBtnReward");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblDescription: Số lượng: 5000",
                    Pointer(h, "DaTauQuestMenuController.OnClickSelectReward " + Quest + "0"));
                Assert.Equal("ClaimRewardDaTau2", GameManager.playerUser.tutorial.check_point);

                // Quick equip, then the tour of the 7-day event, the clan and activity.
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Đại hiệp, ngươi vừa nhận được trang bị mới đó!", Pointer(h, "PopupRewardController.ClosePopup"));
                Pointer(h);
                Pointer(h, "HomeMenuController.TryEnableMenu CharacterInfo 0");
                // Opening the character menu at this step saves QuickEquipItem.
                Assert.Equal("QuickEquipItem", GameManager.playerUser.tutorial.check_point);
                string equipped = Pointer(h, "CharacterMenuController.OnClickBtnQuickEquip");
                // Quick equip puts a +10 helmet in the HELM slot.
                Assert.Contains("HomeMenuController/CharacterMenuObj/HELM/ItemObject/LblLevel: +10", equipped);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Trang bị nhanh giúp thay ngay những món tốt nhất.", equipped);
                Pointer(h);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Đăng nhập 7 ngày liên tiếp để nhận nhiều quà hấp dẫn.", Pointer(h, "HomeMenuController.TryEnableMenu Event7Day 0"));
                Assert.Equal("Event7Day", GameManager.playerUser.tutorial.check_point);
                Pointer(h);
                // The step after the 7-day message closes that menu again.
                Assert.False(Harness.Shown("HomeMenuController/Event7DayObj"));
                string clan = Pointer(h, "HomeMenuController.TryEnableMenu Clan 0");
                Assert.Contains("HomeMenuController/ClanObj/panelClansView.scrollViewAll/Grid/000/labelName: Thiên Long Bang", clan);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Gia nhập bang hội để cùng huynh đệ hành tẩu giang hồ.", clan);
                // The clan menu lists its clans, and the step saves Clan.
                Assert.Equal("Clan", GameManager.playerUser.tutorial.check_point);
                Pointer(h);
                string activity = Pointer(h, "HomeMenuController.TryEnableMenu ActivityMenu 0");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Tham gia các hoạt động mỗi ngày để nhận thêm phần thưởng.", activity);
                Assert.Equal("Activity", GameManager.playerUser.tutorial.check_point);
                Pointer(h);

                // The PvP menu's own tutorial starts and takes the pointer over.
                string pvp = Pointer(h, "HomeMenuController.TryEnableMenu PvpMenu 0");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Khiêu chiến với người chơi khác để thể hiện sức mạnh của mình", pvp);
                // The check point stays at Activity, because the PvP menu's own tutorial took the
                // pointer over. The test therefore resumes at PvP from the data.
                Assert.Equal("Activity", GameManager.playerUser.tutorial.check_point);

                // Resumed at PvP: the mail's reward and the end.
                Harness.Replace(data, "user/info.json", "\"check_point\": \"ChieuMoDeTu\"", "\"check_point\": \"PvP\"");
                h.Restart();
                h.Run("wait 3", "call TaiKhoanControls.vaogame", "wait 3");
                string mail = Pointer(h, "HomeMenuController.TryEnableMenu MailMenu 0");
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Có quà đang chờ đại hiệp trong hộp thư.", mail);
                Assert.Contains("HomeMenuController/MailMenuObj/MailScroll/Grid/000/BtnReward/Label: Nhận",
                    Pointer(h, "MailMenuController.OnClickChangeTab HomeMenuController/MailMenuObj/BtnReward"));
                // The first mail's reward is claimed through its row path; the popup shows silver.
                string claimed = Pointer(h, "MailMenuController.OnClickBtnReward HomeMenuController/MailMenuObj/MailScroll/Grid/000");
                Assert.Contains("PopupMenuController/PopupReward/listReward0/LblName: [ffff00]Bạc[-]", claimed);
                Assert.Contains(Tutorial + "MessageLeft/LblMessage: Hãy nhận quà trong thư. Chúc đại hiệp hành tẩu giang hồ thuận lợi!", claimed);
                // AcceptMail is saved, and the tutorial keeps running for its last message.
                Assert.Equal("AcceptMail", GameManager.playerUser.tutorial.check_point);
                Assert.True(TutorialManager.staticScript.onRunning);
                // The final click ends the tutorial and hides both BlockClick and the message.
                Pointer(h);
                Assert.False(TutorialManager.staticScript.onRunning);
                Assert.False(Harness.Shown(Tutorial + "BlockClick"));
                Assert.False(Harness.Shown(Tutorial + "MessageLeft"));
            }
        });
    }
}

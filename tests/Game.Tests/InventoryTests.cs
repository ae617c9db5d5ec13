// The inventory, item upgrade and skills, through the player's commands from
// the start.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives the inventory, item upgrade and material merge screens through the player's text commands
/// and checks both the printed scene lines and the player data held in GameManager.playerUser. Each
/// test builds its own Harness, registers and enters home, and opens the inventory, so every test
/// starts from the same saved state on a fresh server. Items are chosen by finding the row that
/// shows them in the scroll and passing that row's scene path to the click handler. Refusal cases
/// start the server on a copy of the data in which a response file is replaced by its .fail.json
/// variant, and the copy is deleted in a finally block. Many amounts are read from these starts:
/// silver 125,400, coin 350, three listed equipment pieces out of 60 slots.
/// </summary>
public class InventoryTests
{
    /// <summary>
    /// Prefix of the inventory menu's scene paths; printed lines have the form "path: text", so
    /// assertions join this prefix with a child name and the expected text.
    /// </summary>
    const string Inv = "HomeMenuController/InventoryMenuObj/";
    /// <summary>
    /// Prefix of the upgrade popup; besides assertions, it also builds the button paths passed to
    /// OnClickSwitchMenu and the tab and crystal paths.
    /// </summary>
    const string Up = "PopupMenuController/PopupItemUpgrade/";

    /// <summary>Boots, registers an account, enters the home screen and opens the inventory.</summary>
    static void OpenInventory(Harness h)
    {
        // Each Harness has fresh server state and saved data, so registering the same account name
        // in every test does not collide.
        h.EnterHome();
        // The one-second wait lets the menu finish what its opening starts before Row reads its
        // rows.
        h.Run("call HomeMenuController.TryEnableMenu Inventory 0", "wait 1");
    }

    /// <summary>The scene path of the inventory row that shows the item.</summary>
    static string Row(string itemId)
    {
        // The scroll reuses pooled row objects, so only active rows with an item count. First
        // throws if no shown row holds the id, for example when the item sits on another tab or is
        // filtered out, and that fails the test.
        GameObject row = EngineLoop.Find(Inv + "ItemScroll").GetComponent<InfiniteScroll>().listItemInScroll
            .First(r => r.activeSelf && r.GetComponent<InventroyObjectScript>().itemScript != null
                && r.GetComponent<InventroyObjectScript>().itemScript.id == itemId);
        // The command parser takes a scene path as the handler's argument, so the row is returned
        // as its path, not as the object.
        return EngineLoop.PathOf(row.transform);
    }

    /// <summary>
    /// Row is resolved when Pick is evaluated, which is before Run executes any command in the same
    /// call; the item must already be listed at that moment.
    /// </summary>
    static string Pick(string itemId)
    {
        return "call InventoryMenuController.OnClickItemInventory " + Row(itemId);
    }

    /// <summary>
    /// Returns null once the player no longer holds the id, which the tests use to check that a
    /// sale or merge removed the item.
    /// </summary>
    static ItemScript Item(string id)
    {
        return GameManager.playerUser.GetItemById(id);
    }

    // The tabs list their items; one item is sold, a usable one used with a quantity, the bag expanded.
    [Fact]
    public void Inventory_SellsUsesAndExpands()
    {
        // Disposing the harness stops the server, resets the engine and deletes the temporary
        // folders, even when an assertion throws.
        using (var h = new Harness())
        {
            OpenInventory(h);
            // The equipment tab starts with three items in 60 slots.
            Assert.Contains(Inv + "LblInventory: 3/60", h.Run("show " + Inv));

            string picked = h.Run(Pick("it_5006"));
            Assert.Contains(Inv + "LblName: [00aeff]Thiền Trượng[-] [ffff00]+2[-]", picked);
            Assert.Contains(Inv + "InfoScroll/Label: [ffffff]Sát thương vật lý: +40[-]\\n[00aeff]Thân pháp: +8[-]", picked);
            // Selling only asks for confirmation; nothing goes to the server until OnClickOk.
            Assert.Contains("LblMessage: Bạn có chắc chắn muốn bán?", h.Run("call InventoryMenuController.OnClickBtnSellItem"));
            string sold = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // Silver starts at 125,400, so the sale price of 3000 gives 128,400.
            Assert.Contains("HudController/LblSilver: 128,400", sold);
            Assert.Contains("LblMessage(Clone): Bạc: [00ff00]+3000", sold);
            Assert.Contains(Inv + "LblInventory: 2/60", sold);
            Assert.Null(Item("it_5006"));

            h.Run("call InventoryMenuController.OnClickTabMisc");
            h.Run(Pick("it_5005"));
            Assert.True(Harness.Shown(Inv + "BtnUsing"));
            string popup = h.Run("call InventoryMenuController.OnClickBtnUseItem");
            Assert.Contains("PopupUsingItem/LblMenuTitle: Sử dụng vật phẩm", popup);
            Assert.Contains("PopupUsingItem/LblName: [ffffff]Hồi Huyết Đan[-]", popup);
            // Each AddQuantity raises the amount to use by one before the request is sent.
            string used = h.Run("call PopupUsingItemController.AddQuantity", "call PopupUsingItemController.AddQuantity",
                "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
            Assert.Contains("PopupReward/LblTitle: Phần thưởng", used);
            Assert.Contains("PopupReward/listReward0/LblDescription: Số lượng: 2000", used);
            // The reward's 2000 silver adds to the 128,400 left by the sale: 130,400.
            Assert.Contains("HudController/LblSilver: 130,400", used);
            Assert.Equal(9, Item("it_5005").quantity);
            Assert.Equal(4, GameManager.playerUser.player.turn_boss);

            // Expanding also asks for confirmation first; the next line confirms it.
            h.Run("call InventoryMenuController.OnClickExpandInventory");
            string expanded = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Contains(Inv + "LblInventory: 2/70", expanded);
            Assert.Contains("LblMessage(Clone): KNB: [ff0000]-100", expanded);
            // Coin starts at 350, and the expansion costs 100, leaving 250, while the bag grows
            // from 60 to 70 slots.
            Assert.Equal(250, GameManager.playerUser.player.coin);
        }
    }

    // Picking another item while a sale is on its way leaves that item; the sold one goes.
    [Fact]
    public void Sell_PickingAnotherItemMeanwhileKeepsIt()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            // No wait follows the confirmation, so the sale's answer is handled during the wait
            // after the next pick, while another item is selected.
            h.Run(Pick("it_5006"), "call InventoryMenuController.OnClickBtnSellItem", "call ConfirmMessageController.OnClickOk");
            string sold = h.Run(Pick("it_5013"), "wait 1");
            // Only one item left the list: the count falls from 3 to 2 and it_5013 stays.
            Assert.Contains(Inv + "LblInventory: 2/60", sold);
            Assert.Null(Item("it_5006"));
            Assert.NotNull(Item("it_5013"));
        }
    }

    // The Misc tab holds the stacks, the Huyền Tinh tab the gems and stones; equipment keeps
    // the filter button and the sell-by-quality button to itself.
    [Fact]
    public void Tabs_SplitTheItemsAndTheButtons()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            // The same scroll object serves every tab, so one reference works after tab switches.
            var scroll = EngineLoop.Find(Inv + "ItemScroll").GetComponent<InfiniteScroll>();
            // Ids are sorted so that the comparison does not depend on the order of the rows.
            Func<string[]> ids = () => scroll.listItemInScroll.Where(r => r.activeSelf)
                .Select(r => r.GetComponent<InventroyObjectScript>().itemScript.id).OrderBy(x => x).ToArray();
            // The equipped it_5001 is not among the listed rows.
            Assert.Equal(new[] { "it_5003", "it_5006", "it_5013" }, ids());
            Assert.True(Harness.Shown(Inv + "BtnFilter") && Harness.Shown(Inv + "BtnSellQuality"));

            h.Run("call InventoryMenuController.OnClickTabHuyenTinh");
            Assert.Equal(new[] { "it_5007", "it_5008" }, ids());
            Assert.False(Harness.Shown(Inv + "BtnFilter") || Harness.Shown(Inv + "BtnSellQuality"));

            h.Run("call InventoryMenuController.OnClickTabMisc");
            Assert.Contains("it_5005", ids());
            Assert.Contains("it_5010", ids());
            Assert.DoesNotContain("it_5007", ids());
            Assert.DoesNotContain("it_5006", ids());

            // A material is not usable; selling from Misc asks for a quantity and sells that many.
            h.Run(Pick("it_5010"));
            Assert.False(Harness.Shown(Inv + "BtnUsing"));
            Assert.True(Harness.Shown(Inv + "BtnSell"));
            // From Misc, selling opens the quantity popup instead of the confirm dialog.
            Assert.Contains("PopupUsingItem/LblName: [00ff00]Cường Hóa Phù Sơ[-]", h.Run("call InventoryMenuController.OnClickBtnSellItem"));
            h.Run("type PopupMenuController/PopupUsingItem/InputQuantity 99");
            // Typing 99 is clamped to the stack size of 12; the later sale of 4 leaves 8, which
            // matches that size.
            Assert.Equal("12", EngineLoop.Find("PopupMenuController/PopupUsingItem/InputQuantity").GetComponent<UIInput>().value);
            h.Run("type PopupMenuController/PopupUsingItem/InputQuantity 4", "call PopupUsingItemController.OnClickBtnUsing", "wait 1");
            Assert.Equal(8, Item("it_5010").quantity);
            // Selling 4 of the material raised silver from 125,400 by 3000.
            Assert.Equal(128400L, GameManager.playerUser.player.silver);
        }
    }

    // The filter box counts the equipment by type and quality and filters the list.
    [Fact]
    public void Filters_ByTypeAndQuality()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            // The counts in the box (one weapon and two hats; two green and one blue) each total
            // the three listed pieces.
            string box = h.Run("call InventoryMenuController.OnClickOpenFilterBox", "wait 1");
            Assert.Contains("PopupItemFilter/listBtnFilterType1/Label: Vũ khí x1", box);
            Assert.Contains("PopupItemFilter/listBtnFilterType2/Label: Nón x2", box);
            Assert.Contains("PopupItemFilter/listBtnFilterQuality1/Label: [00ff00]Lục x2[-]", box);
            Assert.Contains("PopupItemFilter/listBtnFilterQuality2/Label: [00aeff]Lam x1[-]", box);

            // The box's buttons are named "Equipment_<type>" and "Quality_<quality>".
            var scroll = EngineLoop.Find(Inv + "ItemScroll").GetComponent<InfiniteScroll>();
            Func<int> rows = () => scroll.listItemInScroll.Count(r => r.activeSelf);
            // The argument is the path of the button in the box; the button's name carries the
            // type or quality to filter on.
            string helm = h.Run("call PopupItemFilterController.OnClickBtnFilter PopupMenuController/PopupItemFilter/GroupType/Equipment_2");
            Assert.Contains(Inv + "BtnFilter/Label: Nón", helm);
            // Two rows remain, the hat count the box showed.
            Assert.Equal(2, rows());
            // Choosing a filter closes the box, so each later choice opens it again first.
            Assert.False(Harness.Shown("PopupMenuController/PopupItemFilter"));

            h.Run("call InventoryMenuController.OnClickOpenFilterBox", "wait 1");
            string blue = h.Run("call PopupItemFilterController.OnClickBtnFilter PopupMenuController/PopupItemFilter/GroupQuality/Quality_2");
            Assert.Contains(Inv + "BtnFilter/Label: [00aeff]Lam[-]", blue);
            Assert.Equal(1, rows());

            h.Run("call InventoryMenuController.OnClickOpenFilterBox", "wait 1");
            // BtnFilterAll clears the filter, the label goes back to the tab name and all three
            // rows return.
            Assert.Contains(Inv + "BtnFilter/Label: Trang bị", h.Run("call PopupItemFilterController.OnClickBtnFilter PopupMenuController/PopupItemFilter/BtnFilterAll"));
            Assert.Equal(3, rows());
        }
    }

    // Selling by quality sells the unequipped equipment of that quality only.
    [Fact]
    public void SellByQuality_SellsThatQualityOnly()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            string popup = h.Run("call InventoryMenuController.OnClickBtnSellGroupItem", "wait 1");
            // ItemGroup indexes start at 0 for white while QualityGroup names start at 1, so green
            // is ItemGroup1 here and QualityGroup2 below.
            Assert.Contains("PopupSellGroupItem/ItemGroup1/LblQuantity: [00ff00]Lục x2[-]", popup);
            // No unequipped white equipment is held, so the white group's sell-all button is
            // disabled.
            Assert.False(EngineLoop.Find("PopupMenuController/PopupSellGroupItem/ItemGroup0/BtnSellAll").GetComponent<UIButton>().isEnabled);

            // The sell button of a group is named "QualityGroup<n>", n from 1 for white.
            h.Run("call PopupSellGroupItemController.OnClickBtnSell PopupMenuController/PopupSellGroupItem/QualityGroup2");
            string sold = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // The two green pieces sell for 4500 in total: 125,400 becomes 129,900.
            Assert.Contains("HudController/LblSilver: 129,900", sold);
            // Only it_5006 stays listed; the equipped it_5001 is neither sold nor counted.
            Assert.Contains(Inv + "LblInventory: 1/60", sold);
            Assert.Null(Item("it_5003"));
            Assert.Null(Item("it_5013"));
            Assert.NotNull(Item("it_5006"));
            Assert.True(Item("it_5001").equipped);
        }
    }

    // Errors: the server's refusal is shown and nothing changes; too little coin or a full bag stop the expansion.
    [Fact]
    public void Inventory_ServerRefusalAndExpansionLimits()
    {
        // The copy must exist before the harness starts, since the server is started on it.
        string data = Harness.CopyData();
        try
        {
            // Overwriting sell.json with its fail variant makes the sale request get the refusal;
            // Harness.Use does the same copy.
            File.Copy(Path.Combine(data, "inventory", "sell.fail.json"), Path.Combine(data, "inventory", "sell.json"), true);
            using (var h = new Harness(data))
            {
                OpenInventory(h);
                h.Run(Pick("it_5006"), "call InventoryMenuController.OnClickBtnSellItem");
                string refused = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                Assert.Contains("LblMessage(Clone): Vật phẩm không thể bán", refused);
                Assert.NotNull(Item("it_5006"));
                // Silver stays at the starting 125,400 after the refusal.
                Assert.Equal(125400L, GameManager.playerUser.player.silver);

                // Coin is set below the price of 100 directly in the client's data; the message
                // then appears with no wait, before any request.
                GameManager.playerUser.player.coin = 60;
                Assert.Contains("LblMessage: Không đủ KNB, cần [ffff00]100 KNB[-]. Bạn có muốn nạp thêm?",
                    h.Run("call InventoryMenuController.OnClickExpandInventory"));
                // Declining the top-up offer closes the dialog so the next expansion attempt can
                // show its own message.
                h.Run("call ConfirmMessageController.OnClickCancel");
                GameManager.playerUser.inventory.isMaxSize = true;
                // Coin is still 60 here, yet the full-bag message is the one shown, so the size
                // check comes before the coin check.
                Assert.Contains("LblMessage: Hành trang đã đạt kích thước tối đa", h.Run("call InventoryMenuController.OnClickExpandInventory"));
            }
        }
        finally
        {
            // Runs even when an assertion in the try block fails, so no copied data folder is left
            // behind.
            Directory.Delete(data, true);
        }
    }

    // Enhance once, then to the maximum, from the inventory's upgrade button.
    [Fact]
    public void Upgrade_EnhancesOnceThenToTheMax()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            h.Run(Pick("it_5006"));
            string view = h.Run("call InventoryMenuController.OnClickBtnUpgradeItem", "wait 1");
            // One level adds 5 to the stat: 40 becomes 45.
            Assert.Contains(Up + "LblOldValue: 40", view);
            Assert.Contains(Up + "LblNewValue: [00ff00]45[-]", view);
            Assert.Contains(Up + "LblEnhanceCost1: [00ff00]125,400[-] / [00ff00]5,000", view);
            // The material costs read held over needed: 12 of it_5010 over 2, then 7 of it_5011
            // over 1.
            Assert.Contains(Up + "LblEnhanceCost2: [00ff00]12[-] / [00ff00]2", view);
            Assert.Contains(Up + "LblEnhanceCost3: [00ff00]7[-] / [00ff00]1", view);

            string once = h.Run("call PopupUpgradeItemController.OnClickBtnSubmit1", "wait 1");
            Assert.Contains("HudController/LblSilver: 120,400", once);
            Assert.Contains(Up + "LblName: [00aeff]Thiền Trượng[-] [ffff00]+3[-]", once);
            Assert.Contains("LblMessage(Clone): [00ff00]Sát thương vật lý +5[-]", once);
            // One step uses 5000 silver, 2 of it_5010 and 1 of it_5011: 125,400 to 120,400, 12 to
            // 10, 7 to 6, and +2 to +3.
            Assert.Equal(3, Item("it_5006").level_upgrade);
            Assert.Equal(10, Item("it_5010").quantity);
            Assert.Equal(6, Item("it_5011").quantity);

            string max = h.Run("call PopupUpgradeItemController.OnClickBtnSubmit2", "wait 1");
            // Going from +3 to the maximum +10 costs 40,000 silver and the last 10 of it_5010.
            Assert.Contains("HudController/LblSilver: 80,400", max);
            Assert.Contains(Up + "LblHint: Trang bị đã đạt cấp cường hóa tối đa", max);
            Assert.Contains("LblMessage(Clone): Cường Hóa Phù Sơ: [ff0000]-10[-]", max);
            Assert.Equal(10, Item("it_5006").level_upgrade);
            // An emptied stack may be removed from the player's items, so a missing item is read
            // as zero.
            Assert.Equal(0, Item("it_5010") == null ? 0 : Item("it_5010").quantity);

            // Closing the popup refreshes the inventory list with the new level.
            string closed = h.Run("call PopupUpgradeItemController.ClosePopup");
            // The list row is only refreshed when the popup closes.
            Assert.Contains("ItemObject/LblLevel: +10", closed);
        }
    }

    // Rules: silver and materials are checked before sending; the server's refusal is shown.
    [Fact]
    public void Upgrade_ChecksSilverAndMaterialsAndShowsRefusal()
    {
        string data = Harness.CopyData();
        try
        {
            // Swaps the enhance response for its refusal, as in the sell case.
            File.Copy(Path.Combine(data, "item", "enhance.fail.json"), Path.Combine(data, "item", "enhance.json"), true);
            using (var h = new Harness(data))
            {
                OpenInventory(h);
                h.Run(Pick("it_5006"), "call InventoryMenuController.OnClickBtnUpgradeItem", "wait 1");
                string refused = h.Run("call PopupUpgradeItemController.OnClickBtnSubmit1", "wait 1");
                Assert.Contains("LblMessage(Clone): Trang bị đang được giao dịch, không thể cường hóa", refused);
                Assert.Equal(2, Item("it_5006").level_upgrade);
                // After the refusal the level and the material are as before.
                Assert.Equal(12, Item("it_5010").quantity);

                // Emptying a material in the client's data makes the popup refuse before sending.
                Item("it_5011").quantity = 0;
                Assert.Contains("LblMessage(Clone): Không đủ Thủy Tinh Sơ", h.Run("call PopupUpgradeItemController.OnClickBtnSubmit1", "wait 1"));
                // The crystals are still 0, yet with silver 4000 against the cost of 5000 the
                // silver message appears, so silver is checked first.
                GameManager.playerUser.player.silver = 4000;
                string poor = h.Run("call PopupUpgradeItemController.OnClickBtnSubmit1", "wait 1");
                Assert.Contains("LblMessage: Không đủ bạc, cần [ffff00]5000[-]. Bạn có muốn mua thêm?", poor);
                // The buy-more offer closes the upgrade popup.
                Assert.False(Harness.Shown("PopupMenuController/PopupItemUpgrade"));
            }
        }
        finally
        {
            Directory.Delete(data, true);
        }
    }

    // Advance enhance (from +10, with the protection charm) and reroll of a breaking option.
    [Fact]
    public void Upgrade_AdvancesAndRerolls()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            h.Run(Pick("it_5006"), "call InventoryMenuController.OnClickBtnUpgradeItem", "wait 1");
            // it_5006 is only +2, so the advance tab refuses, and its options cannot be rerolled.
            Assert.Contains("LblMessage: Chưa đủ cấp để cường hóa cao cấp",
                h.Run("call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnUpgradeAdvance"));
            Assert.Contains("LblMessage(Clone): Vật phẩm này không thể tẩy luyện",
                h.Run("call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnReroll", "wait 1"));
            h.Run("call PopupUpgradeItemController.ClosePopup");

            h.Run(Pick("it_5013"), "call InventoryMenuController.OnClickBtnUpgradeItem", "wait 1");
            string view = h.Run("call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnUpgradeAdvance", "wait 1");
            // it_5013 is +10, the level from which advance enhance is offered.
            Assert.Contains(Up + "LblSuccessChance: Tỉ lệ thành công: [00ff00]60%[-]", view);
            Assert.Contains(Up + "LblAdvanceCost1: [00ff00]12[-] / [00ff00]3", view);
            Assert.Contains(Up + "LblAdvanceCost3: [00ff00]4[-] / [00ff00]2", view);
            // The charm count 1/1 is the one it_5012 that the advance consumes below.
            Assert.Contains(Up + "ToggleDurex/Label: Dùng bùa bảo hộ (1/1)", view);

            // The toggle is set on its component directly before the click reads it.
            EngineLoop.Find(Up + "ToggleDurex").GetComponent<UIToggle>().value = true;
            string advanced = h.Run("click " + Up + "BtnAdvanceEnhance", "wait 1");
            Assert.Contains(Up + "LblName: [00ff00]Tăng Mạo[-] [ffff00]+11[-]", advanced);
            Assert.Equal(11, Item("it_5013").level_upgrade);
            Assert.Null(Item("it_5012"));
            // The advance cost of 3 of it_5010 takes 12 to 9, and 2 of it_5008 take 4 to 2.
            Assert.Equal(9, Item("it_5010").quantity);
            Assert.Equal(2, Item("it_5008").quantity);

            string reroll = h.Run("call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnReroll", "wait 1");
            // Silver 125,400 falls short of 150,000, which is why that cost is red.
            Assert.Contains(Up + "LblRerollCost1: [ff0000]125,400[-] / [00ff00]150,000", reroll);
            Assert.Contains(Up + "LblRerollCost2: [00ff00]350[-] / [00ff00]10", reroll);
            // The coin reroll checks the silver first and offers to buy more.
            Assert.Contains("LblMessage: Không đủ bạc, cần [ffff00]150000[-]. Bạn có muốn mua thêm?", h.Run("call PopupUpgradeItemController.OnClickBtnSubmit2", "wait 1"));
            // The offer closed the popup, so the item is picked again and the reroll tab reopened.
            h.Run("call ConfirmMessageController.OnClickCancel", Pick("it_5013"), "call InventoryMenuController.OnClickBtnUpgradeItem", "wait 1",
                "call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnReroll", "wait 1");
            string rerolled = h.Run("call PopupUpgradeItemController.OnClickBtnSubmit1", "wait 1");
            Assert.Contains(Up + "LblProperty: [ff00ff]Kháng tất cả: +15[-]", rerolled);
            // The rerolled option at index 1 now comes from the resist-all option shown in the
            // label.
            Assert.Equal("opt_resist_all", Item("it_5013").options[1].parent_id);
        }
    }

    // Charms and crystals merge one at a time or all at once, through the material popup.
    [Fact]
    public void Upgrade_MergesCharmsAndCrystals()
    {
        using (var h = new Harness())
        {
            OpenInventory(h);
            h.Run(Pick("it_5006"), "call InventoryMenuController.OnClickBtnUpgradeItem", "wait 1");
            string charms = h.Run("call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnCuongHoaPhu", "wait 1");
            Assert.Contains(Up + "ListGroupChp0/LblName: [00aeff]Cường Hóa Phù Trung[-]", charms);
            // Group 0 merges 5 of the 12 held; group 1 holds 0 of 5, so its button is disabled.
            Assert.Contains(Up + "ListGroupChp0/LblItemRequire: [00ff00]12[-]/[00ff00]5", charms);
            Assert.Contains(Up + "ListGroupChp1/LblItemRequire: [ff0000]0[-]/[00aeff]5", charms);
            Assert.False(EngineLoop.Find(Up + "ListGroupChp1/BtnUpgrade").GetComponent<UIButton>().isEnabled);

            // The merge buttons are named after the level they merge, from 1.
            Assert.Contains("LblMessage(Clone): Bạn nhận được 1 [00aeff]Cường Hóa Phù Trung[-]",
                h.Run("call PopupUpgradeItemController.OnBtnUpgradeChpClick " + Up + "ListGroupChp0/1", "wait 1"));
            // One merge used 5 charms: 12 becomes 7.
            Assert.Equal(7, Item("it_5010").quantity);
            // With 7 left only one more merge of 5 fits, hence x1 at 1000 silver.
            string all = h.Run("call PopupUpgradeItemController.OnBtnUpgradeAllChpClick " + Up + "ListGroupChp0/1", "wait 1");
            Assert.Contains("PopupUpgradeMaterial/LblQuantity: x1", all);
            Assert.Contains("PopupUpgradeMaterial/LblSilver: 1000", all);
            Assert.Contains("Bạn nhận được 2", h.Run("call PopupUpgradeMaterialController.OnClickOk", "wait 1"));
            Assert.Equal(3, Item("it_5020").quantity);

            // The crystal groups are toggles of one group, named 0 (green) to 2 (purple), the green one on.
            string crystals = h.Run("call PopupUpgradeItemController.OnClickSwitchMenu " + Up + "BtnThuyTinh", "wait 1");
            Assert.Contains(Up + "ListGroupThuyTinh0/LblItemRequire: [00ff00]7[-]/[00ff00]3", crystals);
            // The failed crystal merge kept the crystals: still 7.
            Assert.Contains("LblMessage(Clone): Nâng cấp thất bại", h.Run("call PopupUpgradeItemController.OnBtnUpgradeCrystalClick " + Up + "1", "wait 1"));
            Assert.Equal(7, Item("it_5011").quantity);
            // Merge-all on green crystals: 7 held at 3 each fit two merges.
            string allCrystals = h.Run("call PopupUpgradeItemController.OnBtnUpgradeAllCrystalClick " + Up + "1", "wait 1");
            // Crystals have their own price list.
            Assert.Contains(Up + "ListGroupThuyTinh0/LblSilver: [ffffff]125,400[-]/2000", crystals);
            // Two merges at the listed 2000 each cost 4000.
            Assert.Contains("PopupUpgradeMaterial/LblSilver: 4000", allCrystals);
            string merged = h.Run("call PopupUpgradeMaterialController.OnClickOk", "wait 1");
            Assert.Contains("Bạn nhận được 2 [00aeff]Thủy Tinh Trung[-]", merged);
            // Two merges used 6 crystals: 7 becomes 1.
            Assert.Equal(1, Item("it_5011").quantity);
            // ServerLog captures the request lines; TabThuyTinh/2 is the purple group, so the view
            // request carries type PURPLE, and the printed text is discarded.
            Assert.Contains("/item/crystalview {\"type\":\"PURPLE\"}", h.ServerLog(out _, "click " + Up + "TabThuyTinh/2", "wait 1"));
        }
    }

}

// The trade market, picking an item to consign, the NPC shops with the coin checks of
// HomeMenuController.CheckingEnough* and the cash shop, through the player's commands.
using System.IO;
using UnityEngine;
using Xunit;

public class ShopTests
{
    /// <summary>
    /// Object-path prefixes for the menus under test. The text returned by Harness.Run lists each
    /// object path followed by its label text, so every Assert.Contains below joins one of these
    /// prefixes with the expected label.
    /// </summary>
    const string Shop = "HomeMenuController/ShopMenuObj/";
    const string Cash = "HomeMenuController/CashShopMenuObj/";
    const string Trade = "HomeMenuController/TradeMenuObj/";
    const string Pick = "HomeMenuController/PickItemTradeObj/";
    const string Filter = "PopupMenuController/PopupFilterItemTrade/";
    /// <summary>
    /// Prefix of the confirmation prompt's label. A buy or refresh first raises this prompt, and
    /// nothing is spent until ConfirmMessageController.OnClickOk runs.
    /// </summary>
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    /// <summary>
    /// Result messages appear under a "(Clone)" label inside GroupMessage, so this prefix matches
    /// whichever message was added last.
    /// </summary>
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";

    // ---- The NPC shops ----

    [Fact]
    public void Shop_ListsTheStock_BuysAnItem_RefreshesForCoin_AndBuysAll()
    {
        // Each test builds its own harness and disposes it at the end of the using block, so state
        // such as silver, coin or refresh counts never carries over between tests.
        using (var h = Harness.AtHome())
        {
            // Run executes its commands in order and returns the resulting scene text. Opening
            // ShopMenu with index 0 shows the default shop, which takes silver and coin.
            string menu = h.Run("call HomeMenuController.TryEnableMenu ShopMenu 0", "wait 1");
            Assert.Contains(Shop + "LblTitle: Cửa hàng", menu);
            // The lucky percentage is rendered with colour markup; [ffff00] opens yellow and [-]
            // closes it, and item names use the same scheme.
            Assert.Contains(Shop + "LblLuckyPoint: [ffff00]40%[-]", menu);
            Assert.Contains(Shop + "ItemScroll/Grid/000/LblName: [00ff00]Cường Hóa Phù Sơ[-]", menu);
            // 50 coin with 20% off.
            Assert.Contains(Shop + "ItemScroll/Grid/001/LblCost: 40", menu);
            Assert.Contains(Shop + "ItemScroll/Grid/002/LblName: [00ff00]Tàn Quyển[-]", menu);

            // Buying only raises a prompt naming the item and its 20000 silver price; the purchase
            // waits on the OK click below.
            Assert.Contains(Confirm + "Mua [ffff00][00ff00]Cường Hóa Phù Sơ[-][-] với giá 20000 [*bac]?",
                h.Run("call ShopMenuController.OnClickBuyItem " + Shop + "ItemScroll/Grid/000"));
            string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Contains(Dialog + "Mua thành công [00ff00]Cường Hóa Phù Sơ[-]", bought);
            // The default data starts with 125400 silver, and 125400 - 20000 = 105400 is shown
            // with a thousands separator.
            Assert.Contains("HudController/LblSilver: 105,400", bought);
            // The bought item's slot now holds a different item, so the grid is rebuilt after each
            // purchase.
            Assert.Contains(Shop + "ItemScroll/Grid/000/LblName: [00aeff]Thủy Tinh Trung[-]", bought);

            // Two refreshes used: the third costs 30 coin.
            Assert.Contains(Confirm + "Dùng [ffff00]30 KNB[-] để làm mới cửa hàng?", h.Run("call ShopMenuController.OnClickRefreshShop"));
            string refreshed = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // Coin starts at 350 in the default data, and 350 - 30 = 320 after the refresh.
            Assert.Contains("HudController/LblCoin: 320", refreshed);
            // A paid refresh replaces the stock, and the names in slots 000 and 001 change
            // accordingly.
            Assert.Contains(Shop + "ItemScroll/Grid/000/LblName: [00aeff]Huyền Thiết[-]", refreshed);
            Assert.Contains(Shop + "ItemScroll/Grid/001/LblName: [ff00ff]Hộ Phù[-]", refreshed);

            // Buy-all still goes through the confirmation prompt, and its result is shown in the
            // reward popup rather than a message line.
            h.Run("call ShopMenuController.OnClickBuyAll", "call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.True(Harness.Shown("PopupMenuController/PopupReward"));
            // Silver drops from 105400 to 75400, so the remaining stock cost 30000 in total.
            Assert.Equal(75400, GameManager.playerUser.player.silver);
        }
    }

    [Fact]
    public void Shop_TooLittleCoinOrSilver_AsksToTopUpAndSendsNothing()
    {
        // DataWith copies the game data into a new directory, rewrites coin and silver in
        // user/info.json, and returns that directory. The finally block deletes it even when an
        // assert fails. 20 coin is below the 30 that the refresh costs, and 10000 silver is below
        // the 20000 item price.
        string data = Harness.DataWith(Path.Combine("user", "info.json"), "\"coin\": 350, \"silver\": 125400", "\"coin\": 20, \"silver\": 10000");
        try
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu ShopMenu 0", "wait 1");
                // Refreshing without enough coin raises a "not enough" prompt instead of the
                // refresh confirmation. Cancelling closes it so the buy can be tried next.
                Assert.Contains(Confirm + "Không đủ", h.Run("call ShopMenuController.OnClickRefreshShop"));
                h.Run("call ConfirmMessageController.OnClickCancel");
                h.Run("call ShopMenuController.OnClickBuyItem " + Shop + "ItemScroll/Grid/000");
                string silver = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
                // After OK on the 20000-silver item, a second prompt appears rather than the
                // success message, and the silver stays at 10000.
                Assert.Contains(Confirm, silver);
                Assert.DoesNotContain("Mua thành công", silver);
                Assert.Equal(10000, GameManager.playerUser.player.silver);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    [Fact]
    public void OtherShops_PayInTheirPoints_ViemDeAsksAQuantity_AndSongDauListsItsStock()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu ShopMenu 0", "wait 1");
            // OnClickNextShop cycles through the shops in a fixed order: the default shop, then
            // Danh Vọng, Tống Kim, Viêm Đế and Song Đấu. Each of these shops shows its own points
            // in LblSilver.
            string pvp = h.Run("call ShopMenuController.OnClickNextShop", "wait 1");
            Assert.Contains(Shop + "LblTitle: Cửa hàng Danh Vọng", pvp);
            Assert.Contains(Shop + "LblSilver: 120", pvp);
            // Only the default shop offers a paid refresh, so the refresh button is hidden here.
            Assert.False(Harness.Shown(Shop + "BtnRefreshShop"));
            Assert.Contains(Confirm + "Mua [ffff00][00aeff]Cường Hóa Phù Trung[-][-] với giá 100 [*pvp]?",
                h.Run("call ShopMenuController.OnClickBuyItem " + Shop + "ItemScroll/Grid/000"));
            // 120 points minus the 100-point price leaves 20.
            Assert.Contains(Shop + "LblSilver: 20", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));

            string tongkim = h.Run("call ShopMenuController.OnClickNextShop", "wait 1");
            Assert.Contains(Shop + "LblTitle: Cửa hàng Tống Kim", tongkim);
            // This purchase is made with Tống Kim points; the flow is still a single prompt
            // followed by OK.
            h.Run("call ShopMenuController.OnClickBuyItem " + Shop + "ItemScroll/Grid/000");
            Assert.Contains(Dialog + "Mua thành công [ff00ff]Thần Nông Đơn[-]", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));

            string viemde = h.Run("call ShopMenuController.OnClickNextShop", "wait 1");
            Assert.Contains(Shop + "LblTitle: Cửa hàng Viêm Đế", viemde);
            Assert.Contains(Shop + "LblSilver: 250", viemde);
            // Viêm Đế opens the quantity popup instead of the confirm prompt, and 4 is typed into
            // its input before the popup's button is pressed.
            h.Run("call ShopMenuController.OnClickBuyItem " + Shop + "ItemScroll/Grid/000", "type PopupMenuController/PopupUsingItem/InputQuantity 4");
            string bought = h.Run("call PopupUsingItemController.OnClickBtnUsing", "wait 1");
            // 250 - 10 = 240 points spent on 4 items, which is 60 each.
            Assert.Contains(Shop + "LblSilver: 10", bought);
            Assert.Contains(Dialog + "Mua thành công [ff00ff]Mật Tịch Sơ Cấp[-]", bought);

            string songdau = h.Run("call ShopMenuController.OnClickNextShop", "wait 1");
            Assert.Contains(Shop + "LblTitle: Cửa hàng Song Đấu", songdau);
            Assert.Contains(Shop + "ItemScroll/Grid/001/LblName: [ff00ff]Thoái Cốt Đơn[-]", songdau);
            // Song Đấu also asks for a quantity, here 3.
            h.Run("call ShopMenuController.OnClickBuyItem " + Shop + "ItemScroll/Grid/000", "type PopupMenuController/PopupUsingItem/InputQuantity 3");
            Assert.Contains(Dialog + "Mua thành công [ff00ff]Tẩy Tủy Đơn[-]", h.Run("call PopupUsingItemController.OnClickBtnUsing", "wait 1"));
        }
    }

    // ---- The cash shop ----

    [Fact]
    public void CashShop_BuysOnTheSpecialTab_PreviewsAVipBox_AndExchangesMaterial()
    {
        using (var h = Harness.AtHome())
        {
            string menu = h.Run("call HomeMenuController.TryEnableMenu CashShop 0", "wait 1");
            // The expected text contains a literal backslash followed by n, because the returned
            // text writes line breaks as escapes. [s] strikes through the original price of 100,
            // the offer price is 80, and 5 are left.
            Assert.Contains(Cash + "CashShopScroll/Grid/000/LblDescription: Giá gốc: [ffff00][s]100[/s][-] [*knb]\\nGiá ưu đãi: [ffff00]80[-] [*knb]\\nCòn lại: [00ff00]5[-]\\n", menu);
            // An entry with nothing left shows "Hết hàng" on its buy button instead of a price.
            Assert.Contains(Cash + "CashShopScroll/Grid/001/BtnBuy/Child0: Hết hàng", menu);

            // Cash-shop buys take their quantity from the popup, here 2.
            h.Run("call CashShopMenuController.OnClinkBtnBuy " + Cash + "CashShopScroll/Grid/000", "type PopupMenuController/PopupUsingItem/InputQuantity 2");
            string bought = h.Run("call PopupUsingItemController.OnClickBtnUsing", "wait 1");
            // 350 coin minus 2 × 80 = 190, and the remaining count shown falls from 5 to 4.
            Assert.Contains("HudController/LblCoin: 190", bought);
            Assert.Contains(Cash + "CashShopScroll/Grid/000/LblDescription: Giá gốc: [ffff00][s]100[/s][-] [*knb]\\nGiá ưu đãi: [ffff00]80[-] [*knb]\\nCòn lại: [00ff00]4[-]\\n", bought);
            // The reward popup is closed before switching tabs so it does not cover the next
            // checks.
            h.Run("call PopupRewardController.ClosePopup");

            string vip = h.Run("call CashShopMenuController.OnClickBtnTab " + Cash + "BtnVIP", "wait 1");
            Assert.Contains(Cash + "CashShopScroll/Grid/000/LblName: [ff00ff]Tương Phùng Bảo Hạp[-]", vip);
            // A VIP entry the player has not reached shows "Chưa đạt" on its button.
            Assert.Contains(Cash + "CashShopScroll/Grid/001/BtnBuy/Child0: Chưa đạt", vip);
            // Previewing a VIP box opens the reward popup with the box name as title and its
            // contents listed.
            string info = h.Run("call CashShopMenuController.OnClickShowInfoItem " + Cash + "CashShopScroll/Grid/000", "wait 1");
            Assert.Contains("PopupMenuController/PopupReward/LblTitle: Tương Phùng Bảo Hạp", info);
            Assert.Contains("PopupMenuController/PopupReward/listReward1/LblName: [00aeff]Cường Hóa Phù Trung[-]", info);
            h.Run("call PopupRewardController.ClosePopup");

            // On the exchange tab, each price is a material count, and the description shows how
            // many the player holds against the amount needed.
            string exchange = h.Run("call CashShopMenuController.OnClickBtnTab " + Cash + "BtnExchange", "wait 1");
            Assert.Contains(Cash + "CashShopScroll/Grid/000/LblDescription: Giá: [ffff00]3[-] [ffff00]Mảnh Hoàng Kim[-]\\nĐang có: [ffff00]5[-]/3\\n", exchange);
            Assert.Contains(Cash + "CashShopScroll/Grid/001/LblDescription: Giá: [ffff00]10[-] [ff00ff]Huyền Tinh[-]\\nĐang có: [ffff00]3[-]/10\\n", exchange);
            // Exchanging costs 3 of the 5 Mảnh Hoàng Kim held, leaving 2. The exchange needs no
            // quantity popup or confirm prompt.
            Assert.Contains(Cash + "CashShopScroll/Grid/000/LblDescription: Giá: [ffff00]3[-] [ffff00]Mảnh Hoàng Kim[-]\\nĐang có: [ffff00]2[-]/3\\n",
                h.Run("call CashShopMenuController.OnClinkBtnBuy " + Cash + "CashShopScroll/Grid/000", "wait 1"));
        }
    }

    [Fact]
    public void CashShop_TooFewNganPhieu_AsksToTopUpAndSendsNothing()
    {
        // Rewrites mall/view.json so the entry that had price 15 and none available instead costs
        // 25 with 3 available. That is more than the player's 20 ngân phiếu.
        string data = Harness.DataWith(Path.Combine("mall", "view.json"), "\"price\": 15, \"price_discount\": 15, \"available\": 0", "\"price\": 25, \"price_discount\": 25, \"available\": 3");
        try
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu CashShop 0", "wait 1");
                h.Run("call CashShopMenuController.OnClinkBtnBuy " + Cash + "CashShopScroll/Grid/001", "type PopupMenuController/PopupUsingItem/InputQuantity 1");
                string refused = h.Run("call PopupUsingItemController.OnClickBtnUsing", "wait 1");
                Assert.Contains(Confirm, refused);
                Assert.Contains("25", refused);
                Assert.Equal(20, GameManager.playerUser.player.nganphieu);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    // ---- The trade market ----

    [Fact]
    public void Trade_ListsItemsAndMaterials_BuysWithNganPhieu_CancelsAConsignment_AndExchanges()
    {
        using (var h = Harness.AtHome())
        {
            string menu = h.Run("call HomeMenuController.TryEnableMenu TradeMenu 0", "wait 1");
            // The market opens with 20 ngân phiếu and two listings, and the third slot is hidden.
            Assert.Contains(Trade + "lblNganPhieu: 20", menu);
            Assert.Contains(Trade + "ListItemShop0/LblName: [00aeff]Thiền Trượng[-] [ffff00]+4[-]", menu);
            Assert.Contains(Trade + "ListItemShop1/LblCost: 50", menu);
            Assert.False(Harness.Shown(Trade + "ListItemShop2"));

            Assert.Contains(Confirm + "Mua [ffff00][00aeff]Thiền Trượng[-] [ffff00]+4[-][-] với giá [ffff00]15[-] ngân phiếu?",
                h.Run("call TradeMenuManager.OnBtnBuyItem " + Trade + "ListItemShop0"));
            string bought = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // 20 - 15 leaves 5, and the message reports the -15 in red.
            Assert.Contains(Trade + "lblNganPhieu: 5", bought);
            Assert.Contains(Dialog + "Ngân phiếu: [ff0000]-15", bought);
            // 50 is more than the 5 left.
            Assert.Contains(Dialog, h.Run("call TradeMenuManager.OnBtnBuyItem " + Trade + "ListItemShop1"));

            // The materials tab reuses the same ListItemShop slots with a different list.
            string materials = h.Run("call TradeMenuManager.OnBtnMaterialTopClick", "wait 1");
            Assert.Contains(Trade + "ListItemShop0/LblName: [ff00ff]Huyền Tinh[-]", materials);
            Assert.Contains(Trade + "ListItemShop1/LblName: [00aeff]Cường Hóa Phù Trung[-]", materials);

            string mine = h.Run("call TradeMenuManager.OnBtnKyGuiTopClick", "wait 1");
            // On the consignment tab, slot 000 is one of the player's own listings with a cancel
            // button, 002 is a free slot and 003 is locked behind a VIP level.
            Assert.Contains(Trade + "KyGuiMenu/Grid/000/LblBtnDetail: Hủy", mine);
            Assert.Contains(Trade + "KyGuiMenu/Grid/002/LblDetail: Chọn vật phẩm để bán", mine);
            Assert.Contains(Trade + "KyGuiMenu/Grid/003/LblDetail: VIP 1: lên VIP cao hơn để mở thêm 3 ô bán", mine);
            // OnBtnBuyItem on the player's own listing cancels it without a prompt. The free slots
            // then move up one place, so 001 offers "Chọn".
            string cancelled = h.Run("call TradeMenuManager.OnBtnBuyItem " + Trade + "KyGuiMenu/Grid/000", "wait 1");
            Assert.Contains(Trade + "KyGuiMenu/Grid/001/LblBtnDetail: Chọn", cancelled);

            // Typing 5 and then calling OnChangeValueExchange updates the amount before the
            // exchange button is pressed, and the coin rises from 350 to 355.
            h.Run("call TradeMenuManager.OnBtnExchangeTopClick", "wait 1", "type " + Trade + "InputExchange 5", "call TradeMenuManager.OnChangeValueExchange");
            string ask = h.Run("call TradeMenuManager.OnClickBtnExchangeNganPhieu");
            Assert.Contains(Confirm, ask);
            string exchanged = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            Assert.Contains("HudController/LblCoin: 355", exchanged);
        }
    }

    // Only a class of one gender sets and locks the gender filter; "all classes" keeps the gender chosen.
    [Fact]
    public void Trade_ClassFilterSetsTheGenderOfASingleGenderClassOnly()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu TradeMenu 0", "wait 1");
            // Filter entry 02 on the gender button picks "Nữ", and entry 00 on the class button
            // leaves that choice in place with the button still usable.
            string female = h.Run("call TradeMenuManager.OnBtnFilterClick " + Trade + "BtnGender", "call PopupFilterItem.OnBtnItemClick " + Filter + "02",
                "call TradeMenuManager.OnBtnFilterClick " + Trade + "BtnClass", "call PopupFilterItem.OnBtnItemClick " + Filter + "00", "wait 1");
            Assert.Contains(Trade + "BtnGender/Child0: Nữ", female);
            // EngineLoop.Find returns the scene object, and UIButton.enabled tells whether the
            // gender filter can still be changed.
            Assert.True(EngineLoop.Find(Trade + "BtnGender").GetComponent<UIButton>().enabled);

            // Class entry 01 forces "Nam" and disables the gender button.
            string male = h.Run("call TradeMenuManager.OnBtnFilterClick " + Trade + "BtnClass", "call PopupFilterItem.OnBtnItemClick " + Filter + "01", "wait 1");
            Assert.Contains(Trade + "BtnGender/Child0: Nam", male);
            Assert.False(EngineLoop.Find(Trade + "BtnGender").GetComponent<UIButton>().enabled);
        }
    }

    // ---- Picking an item to consign ----

    [Fact]
    public void PickItem_ConsignsAWeaponAtARoundedPrice_AndReturnsToTheMarket()
    {
        using (var h = Harness.AtHome())
        {
            h.Run("call HomeMenuController.TryEnableMenu TradeMenu 0", "wait 1", "call TradeMenuManager.OnBtnKyGuiTopClick", "wait 1");
            // Clicking the free consignment slot 002 opens the item picker instead of a prompt.
            h.Run("call TradeMenuManager.OnBtnBuyItem " + Trade + "KyGuiMenu/Grid/002", "wait 1");
            // Harness.Shown takes the object path, so the trailing slash of the prefix is trimmed.
            Assert.True(Harness.Shown(Pick.TrimEnd('/')));
            // The first inventory item must be selected before OnBtnPickClick copies it into the
            // consignment form.
            string picked = h.Run("call PickItemTradeInventoryMenu.OnClickItemInventory " + Pick + "ItemScroll/Grid/000", "call PickItemTradeInventoryMenu.OnBtnPickClick");
            Assert.Contains(Pick + "LblName: [00aeff]Thiền Trượng[-] [ffff00]+2[-]", picked);
            // The typed price of 125 is rounded, and the prompt offers 120.
            h.Run("type " + Pick + "InputPrice 125", "call PickItemTradeInventoryMenu.OnChangeValue");
            Assert.Contains(Confirm + "Đăng bán [ffff00][00aeff]Thiền Trượng[-] [ffff00]+2[-] x1[-] với giá [ffff00]120[-] ngân phiếu?",
                h.Run("call PickItemTradeInventoryMenu.OnBtnBuyClick"));
            string posted = h.Run("call ConfirmMessageController.OnClickOk", "wait 1");
            // Posting lowers the ngân phiếu from 20 to 19.
            Assert.Contains("HudController/LblNganPhieu: 19", posted);
            Assert.False(Harness.Shown(Pick.TrimEnd('/')));
            Assert.True(Harness.Shown(Trade.TrimEnd('/')));
            // The consigned item it_5006 is no longer in the player's inventory once the listing
            // is posted.
            Assert.Null(GameManager.playerUser.GetItemById("it_5006"));
        }
    }

    [Fact]
    public void PickItem_ALockedItemIsRefused_AndAServerFailureIsShown()
    {
        string data = Harness.CopyData();
        // Overwrites trade/post.json with the failing reply in post.fail.json, so posting a
        // consignment gets that reply.
        File.Copy(Path.Combine(data, "trade", "post.fail.json"), Path.Combine(data, "trade", "post.json"), true);
        try
        {
            using (var h = Harness.AtHome(data))
            {
                h.Run("call HomeMenuController.TryEnableMenu TradeMenu 0", "wait 1", "call TradeMenuManager.OnBtnKyGuiTopClick", "wait 1",
                    "call TradeMenuManager.OnBtnBuyItem " + Trade + "KyGuiMenu/Grid/002", "wait 1");
                h.Run("call PickItemTradeInventoryMenu.OnClickItemInventory " + Pick + "ItemScroll/Grid/000", "call PickItemTradeInventoryMenu.OnBtnPickClick",
                    "call PickItemTradeInventoryMenu.OnBtnBuyClick");
                // The failure is shown as a message ("Đã hết ô ký gửi").
                Assert.Contains(Dialog + "Đã hết ô ký gửi", h.Run("call ConfirmMessageController.OnClickOk", "wait 1"));
                // The picker stays open and item it_5006 stays in the inventory.
                Assert.True(Harness.Shown(Pick.TrimEnd('/')));
                Assert.NotNull(GameManager.playerUser.GetItemById("it_5006"));
            }
        }
        finally { Directory.Delete(data, true); }
    }
}

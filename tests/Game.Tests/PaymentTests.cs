// Buying silver, top-up and VIP, first charge, the month card, daily
// check-in, the online-time reward and the 7-day event, through the player's
// commands from the start. The publisher's payment answers that nothing was paid: only a test's
// own call sets a paid answer, and each test puts it back.
using System;
using System.IO;
using com.gosu.gosuSDK;
using UnityEngine;
using Xunit;

public class PaymentTests
{
    const string Dialog = "SystemManager/DialogMessage/GroupMessage/LblMessage(Clone): ";
    const string Confirm = "SystemManager/ConfirmMessage/LblMessage: ";
    const string Silver = "PopupMenuController/PopupBuySilver/";
    const string Vip = "PopupMenuController/PopupVip/";
    const string Month = "HomeMenuController/MonthPaymentObj/";
    const string CheckIn = "HomeMenuController/DailyCheckInObj/";
    const string Online = "HomeMenuController/RewardOnlineObj/";
    const string Event7 = "HomeMenuController/Event7DayObj/";
    const string Reward = "PopupMenuController/PopupReward/listReward0/";
    const string Card = "PopupMenuController/PopupPaymentCardAppota/";

    /// <summary>Runs a test on its own copy of the server data, with the payment answers put back
    /// to unpaid afterwards.</summary>
    static void WithData(Action<string> test)
    {
        Harness.WithData(data =>
        {
            try { test(data); }
            finally
            {
                GosuSDK.TestPaymentAnswer = null;
                GosuSDK.TestBalance = 0;
                UM_InAppPurchaseManager.TestPurchaseSucceeds = false;
            }
        });
    }

    // The popup shows the next turn's silver and price from the config and the player's VIP
    // tier; buying a turn adds the silver, takes the coin and uses up the last turn; a milestone
    // is claimed.
    [Fact]
    public void BuySilver_BuysATurnAndClaimsAMilestone()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = h.Run("call HudController.OnClickBtnBuySilver", "wait 1");
            Assert.Contains(Silver + "LblDetail: VIP 1 được Chiêu Tài tối đa 2 lần mỗi ngày", open);
            Assert.Contains(Silver + "LblSilverBuy: 1,834", open);
            Assert.Contains(Silver + "LblKnbNeed: [ffff00]Giá: 10 KNB", open);
            Assert.Contains(Silver + "LblTurnBuy: Lượt còn lại: 1", open);
            Assert.Contains(Silver + "LblTotalPoint: 5", open);

            string bought = h.Run("call PopupBuySilverManager.OnBtnBuy1Click", "wait 1");
            Assert.Contains("HudController/LblSilver: 128,067", bought);
            Assert.Contains("HudController/LblCoin: 340", bought);
            Assert.Contains(Dialog + "Bạc: [00ff00]+2667", bought);
            Assert.Contains(Silver + "LblTurnBuy: Lượt còn lại: 0", bought);
            Assert.Contains(Silver + "LblTotalPoint: 10", bought);
            Assert.False(EngineLoop.Find(Silver + "BtnBuy1").GetComponent<UIButton>().isEnabled);

            // The milestones share one name: "#2" is the second.
            string bonus = h.Run("click " + Silver + "GridListItem/PrefapReward(Clone)#2", "wait 1");
            Assert.Contains(Reward + "LblName: [00ff00]Tinh Thiết[-]", bonus);
        }
    }

    // A refused purchase shows the server's message and leaves the turn unused; below level
    // 10 nothing is asked.
    [Fact]
    public void BuySilver_RefusedOrTooLowLevel_KeepsTheTurn()
    {
        WithData(data =>
        {
            Harness.Use(data, "silver", "buy.json", "buy.fail.json");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                h.Run("call HudController.OnClickBtnBuySilver", "wait 1");
                string refused = h.Run("call PopupBuySilverManager.OnBtnBuy1Click", "wait 1");
                Assert.Contains(Dialog + "Đã hết lượt chiêu tài hôm nay.", refused);
                Assert.Equal(1, GameManager.playerUser.player.turn_chieutai);

                GameManager.playerUser.mainChar.level = 9;
                string low = h.Run("call PopupBuySilverManager.OnBtnBuy1Click", "wait 1");
                Assert.Contains(Dialog + "Cần đạt cấp 10 để sử dụng tính năng này", low);
                Assert.DoesNotContain("HudController/LblSilver", low);
            }
        });
    }

    // With no top-up yet, the top-up button opens the first-charge rewards, whose button
    // opens the top-up popup.
    [Fact]
    public void FirstCharge_ShowsItsRewardsAndOpensTopUp()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string first = h.Run("call HudController.OnClickNapKnb", "wait 1");
            Assert.Contains("HomeMenuController/FirstChargeObj/00/LblQuantity: 10", first);
            Assert.Contains("HomeMenuController/FirstChargeObj/ScrollItemFirstReward/01/LblQuantity: 5", first);
            Assert.False(Harness.Shown("PopupMenuController/PopupVip"));

            string topUp = h.Run("call FirstChargeManager.OnBtnChargeClick", "wait 1");
            Assert.True(Harness.Shown("PopupMenuController/PopupVip"));
            Assert.False(Harness.Shown("HomeMenuController/FirstChargeObj"));
            Assert.Contains(Vip + "LblSale: Khuyến mãi nạp thẻ", topUp);
        }
    }

    // The packs come from the config; a pack goes to the publisher's payment panel, which
    // answers unpaid, so the player's data is not refreshed; the VIP tab pages the tiers.
    [Fact]
    public void TopUp_GosuPackEndsUnpaid()
    {
        WithData(data =>
        {
            using (var h = new Harness(data))
            {
                h.EnterHome();
                GosuSDK.TestBalance = 50000;
                string open = h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                Assert.Contains(Vip + "ScrollAppleNp/Grid/000/LblAmount: [ffff00]200[-]", open);
                Assert.Contains(Vip + "ScrollAppleNp/Grid/001/LblMoney: 50000", open);
                Assert.Contains(Vip + "LblGosuCoin: 50000", open);
                Assert.Contains(Vip + "listProgressVip0/Label: Nạp thêm [ffff00]350KNB[-] để lên [00ff00]VIP2[-]", open);

                string unpaid = h.Run("call PopupVipController.OnClickBtnExchange " + Vip + "ScrollAppleNp/Grid/000", "wait 2");
                Assert.Contains("SdkControls/obPayment(Clone)/lblGosu: 50000 Gosu", unpaid);
                Assert.DoesNotContain(Confirm, unpaid);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                string tiers = h.Run("call PopupVipController.OnClickBtnVip", "call PopupVipController.OnClickNext");
                Assert.Contains(Vip + "LblDescription: Thêm 1 lượt chiến nhanh và 1 lượt mua boss mỗi ngày.", tiers);
            }
        });
    }

    // Too small a balance asks to top up the publisher's coin; a paid answer (set by the
    // test) closes the panel with its message.
    [Fact]
    public void TopUp_TooLittleGosuOrPaidAnswer()
    {
        WithData(data =>
        {
            using (var h = new Harness(data))
            {
                h.EnterHome();
                h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                string poor = h.Run("call PopupVipController.OnClickBtnExchange " + Vip + "ScrollAppleNp/Grid/000", "wait 1");
                Assert.Contains(Confirm + "Không đủ số dư tài khoản. Bạn có muốn nạp thêm?", poor);
                Assert.DoesNotContain("obPayment", poor);

                GosuSDK.TestBalance = 50000;
                GosuSDK.TestPaymentAnswer = new CODE_ERROS { code = 1, message = "Giao dịch thành công." };
                h.Run("call ConfirmMessageController.OnClickCancel", "call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                string paid = h.Run("call PopupVipController.OnClickBtnExchange " + Vip + "ScrollAppleNp/Grid/001", "show HudController/LblCoin", "wait 0", "show HudController/LblCoin", "wait 0", "show HudController/LblCoin", "wait 0", "show HudController/LblCoin", "wait 0", "show HudController/LblCoin");
                Assert.Contains(Confirm + "Giao dịch thành công.", paid);
            }
        });
    }

    // The card's prices and daily coin come from the config; an unpaid or unfinished payment
    // posts no charge; a paid one charges the card and shows its days.
    [Fact]
    public void MonthCard_ChargedOnlyWhenPaid()
    {
        WithData(data =>
        {
            using (var h = new Harness(data))
            {
                h.EnterHome();
                GosuSDK.TestBalance = 50000;
                string open = h.Run("call HomeMenuController.TryEnableMenu MonthPayment 0", "wait 1");
                Assert.Contains(Month + "LblCoinAddDailyNormal: Nhận [ffff00]10 KNB[-] mỗi ngày", open);
                Assert.Contains(Month + "LblGosuGod: 120000", open);
                Assert.Contains(Month + "LblGosuCoin: 50000", open);
                Assert.True(Harness.Shown(Month + "GroupNone"));

                string unpaid = h.Run("call MonthPaymentManager.OnBtnNapNormalClick", "wait 2");
                Assert.Contains("SdkControls/obPayment(Clone)/lblGosu: 50000 Gosu", unpaid);
                Assert.DoesNotContain(Month + "LblDayRemain", unpaid);

                // An answer that is not a payment (the web view's page, not a paid order) charges nothing.
                GosuSDK.TestPaymentAnswer = new CODE_ERROS { code = 2, message = "Giao dịch đang chờ xử lý." };
                string pending = h.Run("call MonthPaymentManager.OnBtnNapNormalClick", "wait 2");
                Assert.Contains(Confirm + "Giao dịch đang chờ xử lý.", pending);
                Assert.DoesNotContain(Month + "LblDayRemain", pending);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                GosuSDK.TestPaymentAnswer = new CODE_ERROS { code = 1, message = "Giao dịch thành công." };
                string paid = h.Run("call MonthPaymentManager.OnBtnNapNormalClick", "wait 2");
                Assert.Contains(Month + "LblDayRemain: 30", paid);
                Assert.Contains("HudController/LblCoin: 650", paid);
                Assert.Contains(Month + "LblGosuCoin: 20000", paid);

                string god = h.Run("call MonthPaymentManager.OnBtnNapChiTonClick", "wait 1");
                Assert.Contains(Confirm + "Không đủ số dư tài khoản. Bạn có muốn nạp thêm?", god);
            }
        });
    }

    // The check-in list is the data loaded at boot; today's claim shows the reward and
    // closes the menu, and a second claim asks nothing.
    [Fact]
    public void DailyCheckIn_ClaimsTodayOnce()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu DailyCheckIn 0", "wait 1");
            Assert.Contains(CheckIn + "LblCountDay: Điểm danh thêm [ff0000]1[-] ngày để nhận [ffff00]KNB[-] x10", open);
            Assert.Contains(CheckIn + "ItemScroll/Grid/006/LblTitle: 7 Ngày", open);
            Assert.True(EngineLoop.Find(CheckIn + "ItemScroll/Grid/000/CheckMark").activeSelf);
            Assert.True(EngineLoop.Find(CheckIn + "ItemScroll/Grid/002/BtnClaim").GetComponent<UIButton>().isEnabled);

            string claimed = h.Run("call DailyCheckInMenuController.OnClickItemCheckIn", "wait 1");
            Assert.Contains("HudController/LblSilver: 135,400", claimed);
            Assert.Contains(Reward + "LblDescription: Số lượng: 10000", claimed);
            Assert.False(Harness.Shown(CheckIn));
            Assert.Equal(3, GameManager.playerUser.checkInCount);

            h.Run("call HomeMenuController.TryEnableMenu DailyCheckIn 0", "wait 1");
            Assert.DoesNotContain("PopupReward", h.Run("call DailyCheckInMenuController.OnClickItemCheckIn", "wait 1"));
        }
    }

    // A refused check-in shows the server's message and counts nothing.
    [Fact]
    public void DailyCheckIn_RefusedShowsTheMessage()
    {
        WithData(data =>
        {
            Harness.Use(data, "checkin", "reward.json", "reward.fail.json");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                string refused = h.Run("call HomeMenuController.TryEnableMenu DailyCheckIn 0", "wait 1",
                    "call DailyCheckInMenuController.OnClickItemCheckIn", "wait 1");
                Assert.Contains(Dialog + "Hôm nay bạn đã điểm danh rồi.", refused);
                Assert.Equal(2, GameManager.playerUser.checkInCount);
                Assert.True(Harness.Shown(CheckIn));
            }
        });
    }

    // Claiming the last day of the list closes the menu, and the hint then names no reward.
    [Fact]
    public void DailyCheckIn_ClaimsTheLastDay()
    {
        WithData(data =>
        {
            Harness.Replace(data, "user/info.json", "\"checkInCount\": 2", "\"checkInCount\": 6");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                h.Run("call HomeMenuController.TryEnableMenu DailyCheckIn 0", "wait 1",
                    "call DailyCheckInMenuController.OnClickItemCheckIn", "wait 1");
                Assert.Equal(7, GameManager.playerUser.checkInCount);
                Assert.False(Harness.Shown(CheckIn));
                Assert.Equal(string.Empty, EngineLoop.Find(CheckIn + "LblCountDay").GetComponent<UILabel>().text);
            }
        });
    }

    // The list shows each time's reward, only a ready one has its button, and claiming it
    // adds the reward and closes the menu.
    [Fact]
    public void RewardOnline_ClaimsTheReadyReward()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu RewardOnline 0", "wait 1");
            Assert.Contains(Online + "RewardScroll/Grid/000/LblTitle: 12h00", open);
            Assert.Contains(Online + "RewardScroll/Grid/003/BtnClaim/Child0: Nhận", open);

            string claimed = h.Run("click " + Online + "RewardScroll/Grid/003/BtnClaim", "wait 1");
            Assert.Contains("HudController/LblCoin: 360", claimed);
            Assert.Contains(Reward + "LblDescription: Số lượng: 10", claimed);
            Assert.False(Harness.Shown(Online));
        }
    }

    // The days and their quests come from the config and the player's progress from the
    // server; a reward is claimed and the discount item bought.
    [Fact]
    public void Event7Day_ClaimsARewardAndBuysTheDiscount()
    {
        using (var h = new Harness())
        {
            h.EnterHome();
            string open = h.Run("call HomeMenuController.TryEnableMenu Event7Day 0", "wait 1",
                "call Event7DayManager.OnBtnDayClick " + Event7 + "00", "call Event7DayManager.OnBtnQuestPhucLoiClick", "wait 1");
            Assert.Contains(Event7 + "ScrollBtnDay/01/Label: Ngày 2", open);
            Assert.Contains(Event7 + "ScrollBtnQuest/Child0/01/Label: Boss hành tẩu", open);
            Assert.Contains(Event7 + "LblUdDetailPrice: Giá gốc: [s]100[/s] KNB\\nGiá ưu đãi: [ffff00]50 KNB[-]", open.Replace("\n", "\\n"));
            Assert.Contains(Event7 + "TabOther/Grid/001/LblDetail: Phần thưởng tích lũy tiêu [ffff00]50 KNB[-] trong ngày", open);
            Assert.Contains(Event7 + "TabOther/Grid/002/BtnAccept/Label: Chưa", open);

            string claimed = h.Run("call Event7DayManager.OnBtnAcceptRewardClick " + Event7 + "TabOther/Grid/000", "wait 1");
            Assert.Contains("HudController/LblSilver: 130,400", claimed);
            Assert.Contains(Reward + "LblDescription: Số lượng: 5000", claimed);

            string quest = h.Run("call Event7DayManager.OnBtnQuestOtherClick " + Event7 + "ScrollBtnQuest/Child0/00", "wait 1");
            Assert.Contains(Event7 + "TabOther/Grid/000/LblDetail: Tiêu diệt [ffff00]10[-] quái vật trong ngày", quest);

            string bought = h.Run("call Event7DayManager.OnBtnQuestUuDaiClick", "call Event7DayManager.OnBtnBuyItemUuDaiClick", "wait 1");
            Assert.Contains("HudController/LblCoin: 300", bought);
            Assert.Contains(Dialog + "KNB: [ff0000]-50", bought);
            Assert.False(EngineLoop.Find(Event7 + "BtnUdBuy").GetComponent<UIButton>().isEnabled);
        }
    }

    // A refused purchase shows the server's message; another day's discount cannot be bought.
    [Fact]
    public void Event7Day_RefusedBuyAndOtherDay()
    {
        WithData(data =>
        {
            Harness.Use(data, "event7day", "buy.json", "buy.fail.json");
            using (var h = new Harness(data))
            {
                h.EnterHome();
                h.Run("call HomeMenuController.TryEnableMenu Event7Day 0", "wait 1", "call Event7DayManager.OnBtnDayClick " + Event7 + "00");
                string refused = h.Run("call Event7DayManager.OnBtnBuyItemUuDaiClick", "wait 1");
                Assert.Contains(Dialog + "Không đủ KNB.", refused);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                h.Run("call Event7DayManager.OnBtnDayClick " + Event7 + "ScrollBtnDay/01");
                Assert.False(EngineLoop.Find(Event7 + "BtnUdBuy").GetComponent<UIButton>().isEnabled);
            }
        });
    }

    // ---- In-app billing (Google market) and the Appota card: the market and the card vendor are
    // settings of the scene's ServerManager, set before the boot as a build of that market would.

    /// <summary>Signs in at home with the scene's ServerManager set to a market and vendor.</summary>
    static Harness AtHomeOn(string data, ServerManager.VLPaymentMarket market, ServerManager.VendorPayment vendor = ServerManager.VendorPayment.GOSUSDK)
    {
        var h = new Harness(data);
        ServerManager.staticScript.paymentMarket = market;
        ServerManager.staticScript.vendor = vendor;
        h.EnterHome();
        return h;
    }

    /// <summary>The receipt that the client posted to the in-app path, decoded.</summary>
    static string PostedReceipt(string log)
    {
        string line = Array.Find(log.Split('\n'), l => l.StartsWith("POST /payment/android "));
        Assert.NotNull(line);
        string data = line.Substring("POST /payment/android ".Length).Trim();
        string receipt = Newtonsoft.Json.Linq.JObject.Parse(data)["receipt_data"].ToString();
        return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(receipt));
    }

    // On the Google market the packs are the store's products; the store answers unpaid, so
    // no receipt is posted and nothing is added; a paid answer (set by the test) posts the
    // receipt and the server's coin reaches the HUD.
    [Fact]
    public void TopUp_InAppPackChargedOnlyWhenPaid()
    {
        WithData(data =>
        {
            using (var h = AtHomeOn(data, ServerManager.VLPaymentMarket.GOOGLE))
            {
                string open = h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                Assert.Contains(Vip + "ScrollAppleNp/Grid/000/LblAmount: [ffff00]200[-]", open);
                Assert.Contains(Vip + "ScrollAppleNp/Grid/001/LblMoney: 55,000 VND", open);
                Assert.False(Harness.Shown(Vip + "GroupGosuCoin"));

                string unpaid;
                string log = h.ServerLog(out unpaid, "call PopupVipController.OnClickBtnExchange " + Vip + "ScrollAppleNp/Grid/000", "wait 2");
                Assert.DoesNotContain("/payment/android", log);
                Assert.DoesNotContain("HudController/LblCoin", unpaid);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                UM_InAppPurchaseManager.TestPurchaseSucceeds = true;
                string paid;
                log = h.ServerLog(out paid, "call PopupVipController.OnClickBtnExchange " + Vip + "ScrollAppleNp/Grid/001", "wait 0", "wait 0", "wait 1");
                Assert.Contains("\"productId\":\"vl.gem.500\"", PostedReceipt(log));
                Assert.Contains("HudController/LblCoin: 370", paid);
                Assert.Contains("GET /user/info", log);

                string notes = h.Run("call PopupVipController.OnClickBtnNganPhieu");
                Assert.Contains(Vip + "ScrollAppleNp/Grid/001/LblAmount: [ffff00]250[-]", notes);
            }
        });
    }

    // On the Apple market the packs and the month card's prices come from the Apple
    // list of the config (inapp_products), in dollars; the store answers unpaid, so no receipt is
    // posted and nothing is added.
    [Fact]
    public void TopUp_AppleMarketUsesItsOwnListUnpaid()
    {
        WithData(data =>
        {
            using (var h = AtHomeOn(data, ServerManager.VLPaymentMarket.APPLE))
            {
                string open = h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                Assert.Contains(Vip + "ScrollAppleNp/Grid/001/LblAmount: [ffff00]500[-]", open);
                Assert.Contains(Vip + "ScrollAppleNp/Grid/001/LblMoney: 2.49 $", open);

                string unpaid;
                string log = h.ServerLog(out unpaid, "call PopupVipController.OnClickBtnExchange " + Vip + "ScrollAppleNp/Grid/001", "wait 2");
                Assert.DoesNotContain("/payment/android", log);
                Assert.DoesNotContain("HudController/LblCoin", unpaid);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                string month = h.Run("call PopupVipController.ClosePopup", "call HomeMenuController.TryEnableMenu MonthPayment 0", "wait 1");
                Assert.Contains(Month + "LblPriceAppleNormal: 2.99$", month);
                Assert.Contains(Month + "LblPriceAppleGod: 11.99$", month);
            }
        });
    }

    // On the Google market the card is the store's product and its price; an unpaid store
    // answer posts neither the receipt nor the charge; a receipt the server refuses shows its
    // message and charges nothing; a paid one posts the receipt, then the charge, and shows its days.
    [Fact]
    public void MonthCard_InAppChargedOnlyWhenPaid()
    {
        WithData(data =>
        {
            using (var h = AtHomeOn(data, ServerManager.VLPaymentMarket.GOOGLE))
            {
                string open = h.Run("call HomeMenuController.TryEnableMenu MonthPayment 0", "wait 1");
                Assert.Contains(Month + "LblPriceAppleNormal: 69,000 VND", open);
                Assert.Contains(Month + "LblPriceAppleGod: 279,000 VND", open);

                string unpaid;
                string log = h.ServerLog(out unpaid, "call MonthPaymentManager.OnBtnNapNormalClick", "wait 2");
                Assert.DoesNotContain("/payment/android", log);
                Assert.DoesNotContain("/monthcard/charge", log);
                Assert.DoesNotContain(Month + "LblDayRemain", unpaid);

                UM_InAppPurchaseManager.TestPurchaseSucceeds = true;
                string accepted = File.ReadAllText(Path.Combine(data, "payment", "android.json"));
                Harness.Use(data, "payment", "android.json", "android.fail.json");
                string refused;
                log = h.ServerLog(out refused, "call MonthPaymentManager.OnBtnNapChiTonClick", "wait 2");
                Assert.Contains("\"productId\":\"vl.thethang.chiton\"", PostedReceipt(log));
                Assert.Contains(Dialog + "Hóa đơn thanh toán không hợp lệ.", refused);
                Assert.DoesNotContain("/monthcard/charge", log);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                File.WriteAllText(Path.Combine(data, "payment", "android.json"), accepted);
                string paid;
                log = h.ServerLog(out paid, "call MonthPaymentManager.OnBtnNapNormalClick", "wait 2");
                Assert.Contains("POST /monthcard/charge {\"type\":\"NORMAL\"}", log);
                Assert.True(log.IndexOf("/payment/android") < log.IndexOf("/monthcard/charge"));
                Assert.Contains(Month + "LblDayRemain: 30", paid);
                Assert.Contains(Month + "LblDetailKnb: Nhận [ffff00]10 KNB[-] mỗi ngày", paid);
                Assert.Contains(Dialog + "KNB: [00ff00]+300", paid);
                Assert.DoesNotContain(Month + "LblGosuCoin: -", paid);
            }
        });
    }

    // With the Appota card vendor the popup shows the card values of the scene's list, and
    // its card button opens the card form; the card goes to the server with its network, and the
    // server's answer is shown: refused (the data it ships) or accepted.
    [Fact]
    public void TopUp_AppotaCardRefusedOrAccepted()
    {
        WithCardList(() =>
        {
            WithData(data =>
            {
                using (var h = AtHomeOn(data, ServerManager.VLPaymentMarket.GOOGLE, ServerManager.VendorPayment.APPOTA))
                {
                    string open = h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                    Assert.Contains(Vip + "500/LblCost: [ffff00]500", open);
                    Assert.Contains(Vip + "500/BtnExchange/LblMoney: 50.000 VNĐ", open);
                    Assert.True(Harness.Shown(Vip + "GroupCardPayment"));
                    Assert.False(Harness.Shown(Vip + "GroupVLPayment"));

                    h.Run("call PopupVipController.OnClickBtnCardPayment", "type " + Card + "InputSerial 10001234567", "type " + Card + "InputCode 912345678901");
                    EngineLoop.Find(Card + "Viettel").GetComponent<UIToggle>().value = true;
                    string refused;
                    string log = h.ServerLog(out refused, "call PopupPaymentCardAppotaController.OnClickSubmitCard", "wait 1");
                    Assert.Contains("POST /payment/appota {\"card_serial\":\"10001234567\",\"card_code\":\"912345678901\",\"vendor\":\"viettel\"}", log);
                    Assert.Contains(Confirm + "Thẻ không hợp lệ hoặc đã được sử dụng.", refused);
                    Assert.Equal(350, GameManager.playerUser.player.coin);

                    Harness.Use(data, "payment", "appota.json", "appota.fail.json");
                    string down = h.Run("call ConfirmMessageController.OnClickCancel", "call PopupPaymentCardAppotaController.OnClickSubmitCard", "wait 1");
                    Assert.Contains(Dialog + "Cổng nạp thẻ đang bảo trì, vui lòng thử lại sau.", down);

                    File.WriteAllText(Path.Combine(data, "payment", "appota.json"), "{\"code\": 0, \"msg\": \"\"}");
                    string accepted = h.Run("call ConfirmMessageController.OnClickCancel", "call PopupPaymentCardAppotaController.OnClickSubmitCard", "wait 1");
                    Assert.Contains(Confirm + "Nạp thành công", accepted);
                }
            });
        });
    }

    /// <summary>Runs a test with the card values the scene's list (cardPaymentData) holds, in its
    /// own resources folder.</summary>
    static void WithCardList(Action test)
    {
        string resources = Path.Combine(Path.GetTempPath(), "game-tests-res-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(resources);
        File.WriteAllText(Path.Combine(resources, "cardPaymentData.json"), "[{\"coin\": 200, \"cash\": \"20.000 VNĐ\"}, {\"coin\": 500, \"cash\": \"50.000 VNĐ\"}]");
        string before = Environment.GetEnvironmentVariable("UNITY_RESOURCES_DIR");
        Environment.SetEnvironmentVariable("UNITY_RESOURCES_DIR", resources);
        try { test(); }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_RESOURCES_DIR", before);
            Directory.Delete(resources, true);
        }
    }

    // With the publisher's card vendor the card form asks the server for an order, then the
    // publisher's card top-up with it: that answers unpaid, so its refusal is shown and nothing is
    // added; a paid answer (set by the test) shows the success; an order the server refuses shows
    // its message and reaches no top-up.
    [Fact]
    public void TopUp_GosuCardUnpaidOrPaid()
    {
        WithCardList(() => WithData(data =>
        {
            using (var h = AtHomeOn(data, ServerManager.VLPaymentMarket.GOSU, ServerManager.VendorPayment.GOSUCARD))
            {
                string open = h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                Assert.Contains(Vip + "200/BtnExchange/LblMoney: 20.000 VNĐ", open);
                Assert.True(Harness.Shown(Vip + "GroupCardPayment"));

                h.Run("call PopupVipController.OnClickBtnCardPayment", "type " + Card + "InputSerial 20001234567", "type " + Card + "InputCode 812345678901");
                EngineLoop.Find(Card + "Mobi").GetComponent<UIToggle>().value = true;
                string unpaid;
                string log = h.ServerLog(out unpaid, "call PopupPaymentCardAppotaController.OnClickSubmitCard", "wait 1");
                Assert.Contains("GET /payment/cardorder", log);
                Assert.Contains(Confirm + "Giao dịch không thành công: chưa thanh toán.", unpaid);
                Assert.DoesNotContain("HudController/LblCoin", unpaid);
                Assert.Equal(350, GameManager.playerUser.player.coin);

                GosuSDK.TestPaymentAnswer = new CODE_ERROS { code = 0, message = string.Empty };
                string paid = h.Run("call ConfirmMessageController.OnClickCancel", "call PopupPaymentCardAppotaController.OnClickSubmitCard", "wait 1");
                Assert.Contains(Confirm + "Nạp thành công", paid);

                Harness.Use(data, "payment", "cardorder.json", "cardorder.fail.json");
                string down = h.Run("call ConfirmMessageController.OnClickCancel", "call PopupPaymentCardAppotaController.OnClickSubmitCard", "wait 1");
                Assert.Contains(Dialog + "Không tạo được đơn nạp thẻ, vui lòng thử lại sau.", down);
                Assert.DoesNotContain(Confirm, down);
            }
        }));
    }

    // At the top VIP tier the progress bars say so and are full; the VIP tab pages up to the
    // last tier and no further.
    [Fact]
    public void TopUp_TopVipTier()
    {
        WithData(data =>
        {
            Harness.Replace(data, "user/info.json", "\"vip\": 1", "\"vip\": 2");
            using (var h = Harness.AtHome(data))
            {
                string open = h.Run("call HudController.OnClickNapKnb", "wait 1", "call FirstChargeManager.OnBtnChargeClick", "wait 1");
                Assert.Contains(Vip + "listProgressVip0/Label: Đã đạt VIP cao nhất", open);
                Assert.Equal(1f, EngineLoop.Find(Vip + "listProgressVip0").GetComponent<UISlider>().value);

                string tiers = h.Run("call PopupVipController.OnClickBtnVip", "call PopupVipController.OnClickNext", "call PopupVipController.OnClickNext");
                Assert.Contains(Vip + "LblDescription: Thêm 2 lượt chiến nhanh và 2 lượt mua boss mỗi ngày.", tiers);
                Assert.False(Harness.Shown(Vip + "BtnNext"));
                Assert.True(Harness.Shown(Vip + "BtnPrev"));
            }
        });
    }
}

/*
 * Runs a menu of five shops, chosen by an index from 0 to 4 that is cast to ShopMenu, each with
 * its own list endpoint and buy endpoint. EnableMenu clears the scroll and requests both the shop
 * list and the player record. Each list handler replaces listShopItem and redraws through
 * RefreshScroll. A purchase goes from a click, through a confirmation or quantity popup, to
 * BuyAnItem, then BuyAnItemSucceed and AddShopReward, which write the returned balances onto
 * GameManager.playerUser. The ViemDe and SongDau balances are also cached in vd_point and
 * sd_point, which RefreshCurrency displays.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ShopMenuController : MzMenuController
{
    #region PRIVATE MEMBERS

    /// <summary>
    /// The index of the current shop. The next and previous buttons wrap it through 0..numberShop.
    /// </summary>
    private int currentShopIndex;
    /// <summary>
    /// The item whose buy request is pending. BuyAnItemSucceed removes this exact instance from
    /// listShopItem in the cash shop, and both buy callbacks reset it to null.
    /// </summary>
    private ShopItemScript currentItem;
    /// <summary>
    /// The server's refresh counter. RequestRefreshShop derives the coin cost of the next refresh
    /// from it.
    /// </summary>
    private int countRefresh;
    /// <summary>
    /// Balances for the ViemDe and SongDau shops, taken from their shop and buy responses. They are
    /// written back onto the player record after GetPlayerInfoSucceed replaces it.
    /// </summary>
    private int vd_point, sd_point;

    private List<GameObject> listItemInScroll = new List<GameObject>();
    /// <summary>
    /// The highest valid index, not a count. Indices 0 through 4 are used, giving five shops.
    /// </summary>
    private int numberShop = 4;
    /// <summary>
    /// Shown as a percentage in the cash shop only. The point shops set it to 0.
    /// </summary>
    private int luckyPoint = 100;
    private List<ShopItemScript> listShopItem = new List<ShopItemScript>();

    #endregion

    #region PUBLIC MEMBERS

    public GameObject LblTitle;
    public GameObject ItemScroll;
    public GameObject ItemPrefab;

    public GameObject LblLuckyPoint;

    public GameObject LblSilver;
    public GameObject LblCoin;

    public GameObject BtnRefreshShop;
    public GameObject BtnBuyAll;

    #endregion	
    /// <summary>
    /// Cast directly from currentShopIndex, so the order of the indices must match the order of the
    /// ShopMenu values.
    /// </summary>
    public ShopMenu currentShopMenu
    {
        get { return (ShopMenu)currentShopIndex; }
    }

    private ShopItemScript RandomItem()
    {
        ShopItemScript item = new ShopItemScript();
        item.code = "weapon_07";
        item.is_coin = UnityEngine.Random.Range(0, 2) == 0;
        item.is_vip_item = UnityEngine.Random.Range(0, 2) == 0;
        item.qualityNum = UnityEngine.Random.Range(0, 5);
        // Unity's integer Random.Range excludes its upper bound, so VIP prices fall in 55..99 and
        // other prices, after the multiply, in 55000..99000.
        item.price = UnityEngine.Random.Range(55, 100);
        if (!item.is_vip_item)
            item.price *= 1000;
        item.discount = UnityEngine.Random.Range(0, 4);
        return item;
    }

    /// <summary>
    /// The list and player-record requests run as independent coroutines, so either callback may
    /// finish first.
    /// </summary>
    public override void EnableMenu(int subMenu = 0)
    {
        ClearScroll();
        // The base menu always gets 0; the requested shop is kept in currentShopIndex instead.
        base.EnableMenu(0);
        currentShopIndex = subMenu;
        // Shows the balances already known right away; the player request below updates them when
        // it returns.
        RefreshCurrency();
        GetShopInfo();
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPlayerInfo, GetPlayerInfoSucceed));
    }

    private void GetPlayerInfoSucceed(string result)
    {
        var response = new JSONObject(result);
        GameManager.playerUser.player = MzConverter.JsonToObject<PlayerScript>(response.GetField("player").ToString());
        // The parsed player replaces the old object, so the point balances cached from the shop
        // responses are copied onto it again. Without this, the ViemDe and SongDau totals would be
        // whatever the player endpoint returned.
        GameManager.playerUser.player.vd_point = vd_point;
        GameManager.playerUser.player.sd_point = sd_point;
        RefreshCurrency();
    }

    private void ClearScroll()
    {
        ItemScroll.GetComponent<InfiniteScroll>().ClearDataScroll();
    }

    private void RefreshScroll()
    {
        ItemScroll.SetActive(true);
        ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listShopItem, OnLoadItemInfiniteObject);
        // This label is hidden by RefreshCurrency in every shop except the cash shop.
        LblLuckyPoint.GetComponent<UILabel>().text = "[ffff00]" + luckyPoint.ToString() + "%[-]";
        RefreshCurrency();
        HudController.staticScript.RefreshHud();
    }

    private void OnLoadItemInfiniteObject(GameObject obj)
    {
        // NGUI's EventDelegate.Set replaces the handlers instead of adding one, so a row object
        // reused by the scroll ends up with a single handler bound to itself.
        EventDelegate.Set(obj.GetComponent<UIButton>().onClick, () => OnClickShopItem(obj));
    }

    /// <summary>
    /// Reuses LblSilver as the balance label for every shop and swaps the icon in its first child.
    /// LblCoin and the lucky-point label are shown only in the cash shop.
    /// </summary>
    private void RefreshCurrency()
    {
        switch (currentShopMenu)
        {
            case ShopMenu.CashShop:
                AtlasManager.LoadSprite(LblSilver.transform.GetChild(0).gameObject, "icon_bac");
                LblSilver.GetComponent<UILabel>().text = GameManager.playerUser.player.silver.ToString("#,0");
                LblCoin.GetComponent<UILabel>().text = GameManager.playerUser.player.coin.ToString("#,0");
                LblCoin.SetActive(true);
                LblLuckyPoint.SetActive(true);
                break;
            case ShopMenu.PvpShop:
                AtlasManager.LoadSprite(LblSilver.transform.GetChild(0).gameObject, "icon_diempvp");
                LblSilver.GetComponent<UILabel>().text = GameManager.playerUser.player.credit.ToString("#,0");
                LblCoin.SetActive(false);
                LblLuckyPoint.SetActive(false);
                break;
            case ShopMenu.TongKim:
                AtlasManager.LoadSprite(LblSilver.transform.GetChild(0).gameObject, "icon_diemtongkim");
                LblSilver.GetComponent<UILabel>().text = GameManager.playerUser.player.tk_point.ToString("#,0");
                LblCoin.SetActive(false);
                LblLuckyPoint.SetActive(false);
                break;
            case ShopMenu.ViemDe:
                AtlasManager.LoadSprite(LblSilver.transform.GetChild(0).gameObject, "icon_viemde");
                LblSilver.GetComponent<UILabel>().text = vd_point.ToString("#,0");
                LblCoin.SetActive(false);
                LblLuckyPoint.SetActive(false);
                break;
            case ShopMenu.SongDau:
                AtlasManager.LoadSprite(LblSilver.transform.GetChild(0).gameObject, "icon_diemsongdau");
                LblSilver.GetComponent<UILabel>().text = sd_point.ToString("#,0");
                LblCoin.SetActive(false);
                LblLuckyPoint.SetActive(false);
                break;
        }
        // Resizes the icon to match the sprite that was just swapped in.
        LblSilver.transform.GetChild(0).GetComponent<UISprite>().MakePixelPerfect();
    }

    /// <summary>
    /// Sets the title, the refresh and buy-all buttons, and the list request for the current shop.
    /// The point shops use their own handlers because their responses have a different shape.
    /// </summary>
    private void GetShopInfo()
    {
        switch (currentShopMenu)
        {
            case ShopMenu.CashShop:
                LblTitle.GetComponent<UILabel>().text = GameText.Title_Shop;
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetShopInfo, GetShopInfoSucceed));
                BtnRefreshShop.SetActive(true);
                BtnBuyAll.SetActive(true);
                break;
            case ShopMenu.PvpShop:
                LblTitle.GetComponent<UILabel>().text = GameText.Title_ShopPvp;
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlPvpShop, GetShopInfoSucceed));
                BtnRefreshShop.SetActive(false);
                BtnBuyAll.SetActive(false);
                break;
            case ShopMenu.TongKim:
                LblTitle.GetComponent<UILabel>().text = GameText.Title_ShopTongKim;
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlTongKimShop, GetShopInfoSucceed));
                BtnRefreshShop.SetActive(false);
                BtnBuyAll.SetActive(false);
                break;
            case ShopMenu.ViemDe:
                LblTitle.GetComponent<UILabel>().text = GameText.Title_ShopViemDe;
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlViemDeShopView, GetShopViemDeSuccess));
                BtnRefreshShop.SetActive(false);
                BtnBuyAll.SetActive(false);
                break;
            case ShopMenu.SongDau:
                LblTitle.GetComponent<UILabel>().text = GameText.Title_ShopSongDau;
                StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlSongDauShopView, GetShopSongDauSuccess));
                BtnRefreshShop.SetActive(false);
                BtnBuyAll.SetActive(false);
                break;
        }
    }


    private void GetShopInfoSucceed(string result)
    {
        var shopData = MzConverter.JsonToObject<ShopDataResponse>(result);
        listShopItem = shopData.shop;
        luckyPoint = shopData.lucky_point;
        // Feeds the next refresh cost in RequestRefreshShop.
        countRefresh = shopData.turn_refresh_shop;
        RefreshScroll();
    }

    private void GetShopSongDauSuccess(string result)
    {
        var shopData = MzConverter.JsonToObject<SongDauShopData>(result);
        listShopItem = shopData.products;
        GameManager.playerUser.player.sd_point = shopData.sd_point;
        sd_point = shopData.sd_point;
        // The point shops have no lucky point or refresh counter, so both are zeroed.
        luckyPoint = 0;
        countRefresh = 0;
        RefreshScroll();
    }

    /// <summary>
    /// Each ViemDe product wraps an item. The product id and price are copied from the wrapper onto
    /// the item. Discount is forced to 0 so priceAfterDiscount equals the price, and unit is set so
    /// the currency resolves to Currency.VD_POINT.
    /// </summary>
    private void GetShopViemDeSuccess(string result)
    {
        var shopData = MzConverter.JsonToObject<ViemDeShopData>(result);
        listShopItem = new List<ShopItemScript>();
        foreach (var productItem in shopData.products)
        {
            var item = productItem.item;
            item.product_id = productItem.product_id;
            item.price = productItem.price;
            item.discount = 0;
            item.unit = "VD_POINT";
            listShopItem.Add(item);
        }

        GameManager.playerUser.player.vd_point = shopData.vd_point;
        vd_point = shopData.vd_point;
        countRefresh = 0;
        luckyPoint = 0;
        RefreshScroll();
    }


    #region REFRESH SHOP
    private void RequestRefreshShop()
    {
        // The cost is ten coins per refresh already used, capped. For example, with countRefresh
        // at 2 it is (2+1)*10 = 30, unless MaxCostRefreshShop is lower.
        int coin = Mathf.Clamp((countRefresh + 1) * 10, 0, GameSetting.MaxCostRefreshShop);
        // The confirmation appears only when the coin check passes; the request is sent only after
        // the player confirms.
        if (HomeMenuController.staticScript.CheckingEnoughCoin(coin))
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.RefreshShopConfirm, coin)
                , () =>
                {
                    StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlRefreshShop, RequestRefreshShopSucceed));
                });
        }

    }

    private void RequestRefreshShopSucceed(string result)
    {
        var shopData = MzConverter.JsonToObject<ShopDataResponse>(result);
        listShopItem = shopData.shop;
        luckyPoint = shopData.lucky_point;
        countRefresh = shopData.turn_refresh_shop;
        // Applies the coin cost the server reports before the popup that shows it.
        GameManager.playerUser.SetCoinChange(shopData.coin_change);
        RefreshScroll();
        SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(shopData.coin_change);
    }
    #endregion

    #region BUY ITEM
    /// <summary>
    /// Quantity is sent only for the ViemDe and SongDau shops; the other shops always buy one item.
    /// </summary>
    private void BuyAnItem(ShopItemScript item, int quantity = 1)
    {
        // Only silver and coin are checked locally before sending. Other currencies are sent
        // without a local balance check.
        if (item.currency == Currency.SILVER)
        {
            if (!HomeMenuController.staticScript.CheckingEnoughSilver(item.priceAfterDiscount))
                return;
        }
        else if (item.currency == Currency.COIN)
        {
            if (!HomeMenuController.staticScript.CheckingEnoughCoin(item.priceAfterDiscount))
                return;
        }
        var itemFree = 0;
        // An equipment item asks availabelForItems for one free slot, and any other item asks for
        // zero. Nothing is sent unless it returns true.
        if (item.IsEquipment) itemFree = 1;
        if (GameManager.playerUser.availabelForItems(itemFree))
        {
            currentItem = item;
            var sData = new JSONObject();
            sData.AddField("product_id", item.product_id);
            var strData = sData.ToString();
            switch (currentShopMenu)
            {
                case ShopMenu.CashShop:
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBuyItemInShop, strData, BuyAnItemSucceed, BuyAnItemFail));
                    break;
                case ShopMenu.PvpShop:
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPvpShopBuy, strData, BuyAnItemSucceed, BuyAnItemFail));
                    break;
                case ShopMenu.TongKim:
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTongKimShopBuy, strData, BuyAnItemSucceed, BuyAnItemFail));
                    break;
                // The ViemDe endpoint takes the product under "id", not "product_id", so the body
                // is rebuilt.
                case ShopMenu.ViemDe:
                    sData = new JSONObject();
                    sData.AddField("id", item.product_id);
                    sData.AddField("quantity", quantity);
                    strData = sData.ToString();
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlViemDeShopBuy, strData, BuyAnItemSucceed, BuyAnItemFail));
                    break;
                case ShopMenu.SongDau:
                    sData = new JSONObject();
                    sData.AddField("product_id", item.product_id);
                    sData.AddField("quantity", quantity);
                    strData = sData.ToString();
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlSongDauShopBuy, strData, BuyAnItemSucceed, BuyAnItemFail));
                    break;
            }
        }
    }

    private void BuyAnItemSucceed(string result)
    {
        var shopReward = MzConverter.JsonToObject<ShopReward>(result);
        AddShopReward(shopReward);
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(GameText.BuyAnItem, shopReward.item.GetItemName));
        // Only the cash shop drops a bought item from the list. The other shops keep their list as
        // it is.
        if (currentShopMenu == ShopMenu.CashShop)
        {
            listShopItem.Remove(currentItem);
            RefreshScroll();
            // Once the cash shop is emptied, a fresh list is requested.
            if (listShopItem.Count <= 0)
            {
                GetShopInfo();
            }
        }
        currentItem = null;
    }

    private void BuyAnItemFail(RequestResult result)
    {
        currentItem = null;
    }

    /// <summary>
    /// A single item is added to the inventory silently. A list of items is added and also shown in
    /// a reward popup together with the coin and silver changes.
    /// </summary>
    private void AddShopReward(ShopReward reward)
    {
        if (reward.item != null)
        {
            GameManager.playerUser.AddItem(reward.item);
        }
        if (reward.items != null)
        {
            GameManager.playerUser.AddListItem(reward.items);
            var tempObj = new RewardScript();
            tempObj.items = reward.items;
            tempObj.coin_change = reward.coin_change;
            tempObj.silver_change = reward.silver_change;
            PopupMenuController.staticScript.PopupReward.ShowPopup(tempObj, string.Empty, string.Empty);
        }

        // Which reward field holds the new balance depends on the current shop. Silver and coin
        // are applied only when the server included them. For ViemDe and SongDau the cached field
        // is updated too, so RefreshCurrency shows the new value.
        switch (currentShopMenu)
        {
            case ShopMenu.CashShop:
                if (reward.silver_change != null)
                    GameManager.playerUser.player.silver = reward.silver_change.Remain;
                if (reward.coin_change != null)
                    GameManager.playerUser.player.coin = reward.coin_change.remain;
                luckyPoint = reward.lucky_point;
                SystemManager.staticScript.DialogMessage.ShowSilverChangeMessage(reward.silver_change);
                SystemManager.staticScript.DialogMessage.ShowCoinChangeMessage(reward.coin_change);
                break;
            case ShopMenu.PvpShop:
                GameManager.playerUser.player.credit = reward.credit;
                break;
            case ShopMenu.TongKim:
                GameManager.playerUser.player.tk_point = reward.tk_point;
                break;
            case ShopMenu.ViemDe:
                GameManager.playerUser.player.vd_point = reward.vd_point;
                vd_point = reward.vd_point;
                break;
            case ShopMenu.SongDau:
                GameManager.playerUser.player.sd_point = reward.sd_point;
                sd_point = reward.sd_point;
                break;
        }
        RefreshCurrency();
    }
    #endregion

    #region BUY ALL
    /// <summary>
    /// Totals the discounted prices per currency and counts the equipment items. For example,
    /// silver items priced 500 and 300 plus a coin item priced 20 give silver 800 and coin 20. Both
    /// totals must pass before anything is sent.
    /// </summary>
    private void BuyAllItem()
    {
        var itemFree = 0;
        var coin = 0;
        var silver = 0;
        var productIds = new List<string>();
        for (int i = 0; i < listShopItem.Count; i++)
        {
            if (listShopItem[i].currency == Currency.SILVER)
            {
                silver += listShopItem[i].priceAfterDiscount;
            }
            if (listShopItem[i].currency == Currency.COIN)
            {
                coin += listShopItem[i].priceAfterDiscount;
            }
            productIds.Add(listShopItem[i].product_id);
            if (listShopItem[i].IsEquipment) itemFree++;
        }
        if (!HomeMenuController.staticScript.CheckingEnoughSilver(silver)) return;
        if (!HomeMenuController.staticScript.CheckingEnoughCoin(coin)) return;
        // Wraps the serialized id list under "product_id" by hand instead of using JSONObject.
        var strData = "{\"product_id\":" + MzConverter.ToJson(productIds) + "}";
        if (GameManager.playerUser.availabelForItems(itemFree))
        {
            // No failure callback is passed, unlike BuyAnItem.
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBuyAllInShop, strData, BuyAllItemSucceed));
        }
    }

    private void BuyAllItemSucceed(string result)
    {
        var shopReward = MzConverter.JsonToObject<ShopReward>(result);
        AddShopReward(shopReward);
        if (currentShopMenu == ShopMenu.CashShop)
        {
            // Clears the list right away so the scroll empties before the new list arrives.
            listShopItem.Clear();
            RefreshScroll();
            GetShopInfo();
        }
    }

    #endregion

    #region BUTTON CLICK
    /// <summary>
    /// Opens a detail popup only; buying goes through OnClickBuyItem.
    /// </summary>
    public void OnClickShopItem(GameObject sender)
    {
        var item = sender.GetComponent<ShopItemObject>().shopItem;
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item
            , PopupItemInfoController.ItemInfoType.DetailInfo);
    }


    public void OnClickBuyItem(GameObject sender)
    {
        var _item = sender.GetComponent<ShopItemObject>().shopItem;
        if (currentShopMenu == ShopMenu.ViemDe)
        {
            var _popupInfo = new PopupUsingItemController.UsingItemPopupInfo();
            _popupInfo.itemScript = _item;
            // Integer division gives the most this balance can buy. For example, 250 points at a
            // price of 60 allows 4.
            _popupInfo.maxQuantity = vd_point / _item.priceAfterDiscount;
            _popupInfo.onSubmitItem = (quantity) => BuyAnItem(_item, quantity);
            PopupMenuController.staticScript.PopupUsingItem.ShowPopup(_popupInfo);
        }
        else if (currentShopMenu == ShopMenu.SongDau)
        {
            var _popupInfo = new PopupUsingItemController.UsingItemPopupInfo();
            _popupInfo.itemScript = _item;
            _popupInfo.maxQuantity = sd_point / _item.priceAfterDiscount;
            _popupInfo.onSubmitItem = (quantity) => BuyAnItem(_item, quantity);
            PopupMenuController.staticScript.PopupUsingItem.ShowPopup(_popupInfo);
        }
        else
        {
            // Picks the inline tag for the price's currency used in the confirmation text.
            // Currencies not listed leave the tag empty.
            var currency = string.Empty;
            switch (_item.currency)
            {
                case Currency.COIN:
                    currency = "[*knb]";
                    break;
                case Currency.SILVER:
                    currency = "[*bac]";
                    break;
                case Currency.CREDIT_POINT:
                    currency = "[*pvp]";
                    break;
                case Currency.TK_POINT:
                    currency = "[*dtk]";
                    break;
                case Currency.VD_POINT:
                    currency = "[*vdl]";
                    break;
                case Currency.SD_POINT:
                    currency = "[*sdp]";
                    break;
            }
            string strConfirm = string.Format(GameText.Shop_ConfirmBuy, _item.GetItemName, _item.priceAfterDiscount, currency);
            SystemManager.staticScript.ConfirmMessage.ShowMessage(strConfirm, () =>
            {
                // The item is read from sender again when the player confirms, rather than taken
                // from _item.
                BuyAnItem(sender.GetComponent<ShopItemObject>().shopItem);
            });
        }
    }

    public void OnClickBuyAll()
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.Shop_ConfirmBuyAll, BuyAllItem);
    }

    public void OnClickRefreshShop()
    {
        RequestRefreshShop();
    }

    public void OnClickNapTien()
    {
    }

    public void OnClickNextShop()
    {
        currentShopIndex++;
        // Wraps after the last shop; for example, Next on index 4 goes to 0.
        if (currentShopIndex > numberShop)
            currentShopIndex = 0;
        EnableMenu(currentShopIndex);
    }

    public void OnClickPrevShop()
    {
        currentShopIndex--;
        // Wraps before the first shop; for example, Prev on index 0 goes to 4.
        if (currentShopIndex < 0)
            currentShopIndex = numberShop;
        EnableMenu(currentShopIndex);
    }
    #endregion
}

/// <summary>
/// Buy response, shared by every shop. AddShopReward reads only the balance field that belongs to
/// the current shop.
/// </summary>
public class ShopReward
{
    public ItemScript item;
    public List<ItemScript> items;
    public SilverChange silver_change;
    public CoinChange coin_change;
    public int lucky_point;
    public int credit;
    public int tk_point;
    public int vd_point;
    public int sd_point;
}

/// <summary>
/// List response for the cash, PVP and TongKim shops, and for the refresh endpoint.
/// </summary>
public class ShopDataResponse
{
    public List<ShopItemScript> shop;
    public int lucky_point;
    public int turn_refresh_shop;
    public SilverChange silver_change;
    public CoinChange coin_change;
}

public class ShopItemScript : ItemScript
{
    public string product_id { get; set; }
    public bool is_vip_item { get; set; }
    public bool is_coin { get; set; }
    public int available { get; set; }
    public int discount { get; set; }
    public int price { get; set; }
    public int priceAfterDiscount
    {
        get
        {
            // The discount is a percentage, and the int cast truncates. For example, price 80 with
            // discount 25 gives 80 * 0.75 = 60.
            return (int)(price * (1f - (discount / 100f)));
        }
    }
    public string unit { get; set; }
    public Currency currency
    {
        get
        {
            // Any unit that is not listed, including null, falls through to silver.
            switch (unit)
            {
                case "COIN": return Currency.COIN;
                case "SILVER": return Currency.SILVER;
                case "TK_POINT": return Currency.TK_POINT;
                case "CREDIT_POINT": return Currency.CREDIT_POINT;
                case "VD_POINT":
                    return Currency.VD_POINT;
                case "SD_POINT":
                    return Currency.SD_POINT;
                case "TRADE_POINT":
                    return Currency.TRADE_POINT;
                case "NP":
                    return Currency.NP;
            }
            return Currency.SILVER;
        }
    }


}

/// <summary>
/// One ViemDe entry. GetShopViemDeSuccess copies its id and price onto the wrapped item.
/// </summary>
public class ViemDeShopProduct
{
    public string product_id { get; set; }
    public ShopItemScript item { get; set; }
    public int price { get; set; }
}

/// <summary>
/// ViemDe list response. vd_point becomes the cached and the player's ViemDe balance.
/// </summary>
public class ViemDeShopData
{
    public List<ViemDeShopProduct> products { get; set; }
    public int vd_point { get; set; }
}

/// <summary>
/// SongDau list response. sd_point becomes the cached and the player's SongDau balance.
/// </summary>
public class SongDauShopData
{
    public int sd_point { get; set; }
    public List<ShopItemScript> products;
}

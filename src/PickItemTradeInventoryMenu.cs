/*
 * Runs the inventory screen where the player picks an item to post for trade. A tab or filter
 * choice rebuilds the list into an InfiniteScroll; clicking a row highlights it, sets the quantity
 * limit and slides the info box in. The pick button checks the item and switches to the buy panel,
 * whose price and quantity fields are clamped by the setters below. Confirming posts a
 * TradePickItem as JSON, and on success the player's coins and items are updated before the menu
 * closes and the item is handed to TradeMenuManager.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PickItemTradeInventoryMenu : MzMenuController {
    public enum InventoryMenu {
        None,
        Equipment,
        Misc,
        Gem,
        Quest
    }

    public enum ViewInfoStt
    {
        Normal,
        Buy
    }

    private ViewInfoStt _viewInfo;

    private InventoryMenu currentMenu;
    public GameObject TabEquipment, TabMisc;
    public GameObject BoxInfo, BtnSell;
    public GameObject InfoScroll, InfoIcon, LblName, LblDescription,NormalPnl,ActivePnl,ReadyView,BuyReadyView;
    public Transform QuantityGroup,PriceGroup;
    public GameObject InputPrice,InputQuantity;
    public GameObject ItemScroll, LblInventory, BtnFilter, Highlight;
    public GameObject btnUuTien;

    [SerializeField]
    UIToggle btnPrivateLock;

    [SerializeField]
    UILabel lblLockCost;

    /// <summary>
    /// The info box slides between these two local positions over flyTime seconds.
    /// </summary>
    Vector3 showPos = new Vector3(-270, 0, 0), hidePos = new Vector3(-1000, 0, 0);
    float flyTime = 0.2f;
    ItemScript focusItem;
    string qualitySell = string.Empty;
    /// <summary>
    /// Upper bound for quantityBuy: 1 for equipment, else the clicked item's full quantity.
    /// </summary>
    int maxQuantity = 1, usingQuantity;
    int _quantityBuy = 1;
    /// <summary>
    /// Floor for priceBuy, and the size of one price button step.
    /// </summary>
    int minPrice = 10;
    int _priceBuy = 1;

    GameObject focusObj;

    /// <summary>
    /// Changing the view swaps the two panels and resets price and quantity through RefreshItem, so
    /// entering Buy always starts from price 10 and quantity 1.
    /// </summary>
    public ViewInfoStt SttView
    {
        
        get { return _viewInfo; }
        set {
            _viewInfo = value;
            NormalPnl.SetActive(value == ViewInfoStt.Normal);
            ActivePnl.SetActive(value == ViewInfoStt.Buy);
            RefreshItem();
        }
    }

    /// <summary>
    /// Rebuilt from the player's list on every read: Equipment keeps unequipped equipment, Misc
    /// keeps all non-equipment, and any other menu value yields an empty list.
    /// </summary>
    public List<ItemScript> listItem {
        get {
            List<ItemScript> tempList = new List<ItemScript>();
            switch (currentMenu) {
                case InventoryMenu.Equipment:
                    for (int i = 0; i < GameManager.playerUser.listItem.Count; i++) {
                        if (GameManager.playerUser.listItem[i].IsEquipment&&!GameManager.playerUser.listItem[i].equipped) {
                            tempList.Add(GameManager.playerUser.listItem[i]);
                        }
                    }
                    break;
                case InventoryMenu.Misc:
                    for (int i = 0; i < GameManager.playerUser.listItem.Count; i++) {
                        if (!GameManager.playerUser.listItem[i].IsEquipment) {
                            tempList.Add(GameManager.playerUser.listItem[i]);
                        }
                    }
                    break;
            }
            return tempList;
        }
    }

    /// <summary>
    /// Clamps to 1..maxQuantity and shows each step button only when a step in its direction is
    /// possible; with maxQuantity 1 both are hidden.
    /// </summary>
    int quantityBuy
    {
        get { return _quantityBuy; }
        set {
            _quantityBuy = value;
            if (_quantityBuy < 1) _quantityBuy = 1;
            if (_quantityBuy > maxQuantity) _quantityBuy = maxQuantity;

            QuantityGroup.Find("BtnPrev").gameObject.SetActive(_quantityBuy > 1);
            QuantityGroup.Find("BtnNext").gameObject.SetActive(_quantityBuy < maxQuantity);
        }
    }

    /// <summary>
    /// Only a lower bound is kept here; setting 1 stores 10, writes "10" to the label and hides the
    /// down button.
    /// </summary>
    int priceBuy
    {
        get { return _priceBuy; }
        set {
            _priceBuy = value;
            if (_priceBuy < minPrice) _priceBuy = minPrice;
            InputPrice.transform.Find("LblDetail").GetComponent<UILabel>().text = _priceBuy.ToString("0");
            PriceGroup.Find("BtnPrev").gameObject.SetActive(_priceBuy > minPrice);
        }
    }

    /// <summary>
    /// base.EnableMenu always gets 0; subMenu only picks the tab, with 2, 3 and 4 giving Misc, Gem
    /// and Quest and any other value Equipment.
    /// </summary>
    public override void EnableMenu(int subMenu = 0) {
        base.EnableMenu(0);

        focusObj = null;
        focusItem = null;
        btnUuTien.GetComponent<UIToggle>().value = false;

        GameManager.playerUser.OrderListItem();
        LoadItemInfo(null);

        switch (subMenu) {
            case 2:
                LoadInventoryMenu(InventoryMenu.Misc);
                break;
            case 3:
                LoadInventoryMenu(InventoryMenu.Gem);
                break;
            case 4:
                LoadInventoryMenu(InventoryMenu.Quest);
                break;
            default:
                LoadInventoryMenu(InventoryMenu.Equipment);
                break;
        }
        // Only the Equipment and Misc tabs have toggles, so for Gem or Quest no tab is set.
        if (currentMenu == InventoryMenu.Equipment) {
            TabEquipment.GetComponent<UIToggle>().Set(true);
        }
        if (currentMenu == InventoryMenu.Misc) {
            TabMisc.GetComponent<UIToggle>().Set(true);
        }
    }

    /// <summary>
    /// Resetting currentMenu to None makes the next EnableMenu pass LoadInventoryMenu's change
    /// check and reload the list.
    /// </summary>
    public override void DisableMenu() {
        base.DisableMenu();
        currentMenu = InventoryMenu.None;
        BoxInfo.transform.localPosition = hidePos;
        PopupMenuController.staticScript.PopupSellGroupItem.ClosePopup();
        PopupMenuController.staticScript.PopupItemFilter.ClosePopup();
        PopupMenuController.staticScript.PopupUsingItem.ClosePopup();
        PopupMenuController.staticScript.PopupItemUpgrade.ClosePopup();
    }

    void RefreshInventory() {
        GameManager.playerUser.OrderListItem();
        LoadListItem(listItem);
        RefreshInventorySize();
    }

    void RefreshInventorySize() {
        LblInventory.GetComponent<UILabel>().text = GameManager.playerUser.getNumberItemInventory + "/" + GameManager.playerUser.inventory.size;
        HudController.staticScript.RefreshNotiFullInventory();
    }

    void LoadListItem(List<ItemScript> listItem) {
        ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listItem, OnUpdateScroll);
        LoadItemInfo(null);
    }

    void SetHighlight(GameObject sender) {
        Highlight.SetActive(true);
        Highlight.transform.parent = sender.transform;
        Highlight.transform.position = sender.transform.position;
    }

    /// <summary>
    /// Called as scroll rows are reused; the highlight stays only while the reused object still
    /// holds the focused item, so it does not follow the object onto a different item.
    /// </summary>
    void OnUpdateScroll(GameObject obj) {
        if (focusObj == obj) {
            if (obj.GetComponent<InventroyObjectScript>().itemScript == focusItem) {
                SetHighlight(obj);
            } else {
                Highlight.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Rounds the typed price down to a multiple of 10 with 10 as the floor: 257 becomes 250, and 7
    /// or an unparsable value becomes 10.
    /// </summary>
    public void OnChangeValue()
    {
        int iPrice = MzConverter.SafeConvertStringToInt(InputPrice.GetComponent<UIInput>().value);
        int iContinue = 0;
        if (iPrice <= 10)
        {
            iContinue = 10;
        }
        else if (iPrice > 10)
        {
           iContinue = iPrice - iPrice % 10;
            
        }
        InputPrice.GetComponent<UIInput>().value = iContinue.ToString();
        priceBuy = iContinue;
    }
    /// <summary>
    /// Clamps the typed text to 10..1000000 without touching priceBuy, which OnChangeValue sets.
    /// </summary>
    public void onChangePickNumber()
    {
        if (MzConverter.SafeConvertStringToInt(InputPrice.GetComponent<UIInput>().value) > 1000000)
        {
            InputPrice.GetComponent<UIInput>().value = 1000000 + "";
        }
        if (MzConverter.SafeConvertStringToInt(InputPrice.GetComponent<UIInput>().value) < 10)
        {
            InputPrice.GetComponent<UIInput>().value = 10 + "";
        }
    }
    /// <summary>
    /// Clamps the typed quantity to 1..maxQuantity and writes the clamped value back so the field
    /// and quantityBuy agree.
    /// </summary>
    public void OnChangeQuantityInput()
    {
        int iPrice = MzConverter.SafeConvertStringToInt(InputQuantity.GetComponent<UIInput>().value);
        if (iPrice < 1)
        {
            iPrice = 1;
            InputQuantity.GetComponent<UIInput>().value = 1 + "" ;
        }
        if (iPrice > maxQuantity)
        {
            iPrice = maxQuantity;
            InputQuantity.GetComponent<UIInput>().value = maxQuantity + "";
        }
        quantityBuy = iPrice;
    }

    /// <summary>
    /// Clicking the tab already shown does nothing, so the list and any active filter stay as they
    /// are.
    /// </summary>
    void LoadInventoryMenu(InventoryMenu menu) {
        if (currentMenu != menu) {
            currentMenu = menu;
            if (menu == InventoryMenu.Equipment) {
                BtnFilter.SetActive(true);
                BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = GameText.ITEM_EQUIPMENT;
            } else if (menu == InventoryMenu.Misc) {
                BtnFilter.SetActive(false);
            }
            RefreshInventory();
        }

    }

    /// <summary>
    /// Null clears the labels, hides the sell button and highlight, and slides the box out; an item
    /// fills it and slides it to showPos, with equipment showing its full option text.
    /// </summary>
    void LoadItemInfo(ItemScript item) {
        focusItem = item;
        if (item != null) {
            InfoIcon.SetActive(true);
            InfoIcon.GetComponent<ItemObjectScript>().LoadItem(item, true, string.Empty);
            InfoIcon.GetComponent<ItemObjectScript>().LblQuantity.SetActive(false);
            LblName.GetComponent<UILabel>().text = item.GetItemName;
            LblDescription.GetComponent<UILabel>().text = item.GetItemDescription;

            if (item.IsEquipment) {
                InfoScroll.transform.Find("Label").GetComponent<UILabel>().text = item.GetFullOptionDescription;
                BtnSell.SetActive(true);
            } else {
                InfoScroll.transform.Find("Label").GetComponent<UILabel>().text = item.description;
                BtnSell.SetActive(true);
            }
            // Scrolls the description back to the top, since the box is reused for every item.
            InfoScroll.GetComponent<UIScrollView>().ResetPosition();
            TweenPosition.Begin(BoxInfo, flyTime, showPos);
        } else {
            InfoIcon.SetActive(false);
            LblName.GetComponent<UILabel>().text = string.Empty;
            LblDescription.GetComponent<UILabel>().text = string.Empty;
            InfoScroll.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
            BtnSell.SetActive(false);
            Highlight.SetActive(false);
            TweenPosition.Begin(BoxInfo, flyTime, hidePos);
        }
    }

    /// <summary>
    /// Filters the current tab list by qualityNum and relabels the filter button with the colored
    /// quality name.
    /// </summary>
    void FilterByQuality(int quality) {
        BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = GameText.ITEM_EQUIPMENT + " " + Common.StrColorQuality(ItemScript.GetQualityDescription(quality), quality);
        List<ItemScript> newList = new List<ItemScript>();
        for (int i = 0; i < listItem.Count; i++) {
            if (listItem[i].qualityNum == quality) {
                newList.Add(listItem[i]);
            }
        }
        LoadListItem(newList);
    }

    void FilterByType(ItemScript.ItemType type) {
        // Choosing the weapon type resets to the whole equipment list; any other type loads the
        // player's items of that type.
        if (type == ItemScript.ItemType.EQUIPMENT_WEAPON) {
            BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = GameText.ITEM_EQUIPMENT;
            LoadListItem(listItem);
        } else {
            BtnFilter.transform.Find("Label").GetComponent<UILabel>().text = ItemScript.GetItemTypeDescription(type);
            LoadListItem(GameManager.playerUser.GetListItemByType(type,false));
        }
    }

    public void OnClickItemInventory(GameObject sender) {
        focusObj = sender;
        ItemScript newItem = sender.GetComponent<InventroyObjectScript>().itemScript;
        // Equipment is traded one piece at a time; other items allow up to the stack size.
        maxQuantity = currentMenu == InventoryMenu.Equipment ? 1 : newItem.quantity;
        // Switching to Normal also resets price and quantity through the SttView setter.
        SttView = ViewInfoStt.Normal;
        SetHighlight(sender);
        LoadItemInfo(newItem);
    }

    public void OnClickOpenFilterBox() {
        // The popup calls back into FilterByType or FilterByQuality.
        PopupMenuController.staticScript.PopupItemFilter.ShowPopup(FilterByType, FilterByQuality);
    }

    public void OnClickTabEquipment() {
        LoadInventoryMenu(InventoryMenu.Equipment);
    }

    public void OnClickTabMisc() {
        LoadInventoryMenu(InventoryMenu.Misc);
    }

    public void OnBtnPrevQuantityClick()
    {
        quantityBuy--;
        InputQuantity.GetComponent<UIInput>().value = quantityBuy.ToString();
    }
    public void OnBtnNextQuantityClick()
    {
        quantityBuy++;
        InputQuantity.GetComponent<UIInput>().value = quantityBuy.ToString();
    }
    public void OnBtnPrevPriceClick()
    {
        priceBuy -= 10;
    }
    public void OnBtnNextPriceClick()
    {
        priceBuy += 10;
    }
    public void OnBtnPickClick() {
        // Items with lock_trade show an error message and the buy panel is not opened.
        if (focusItem.lock_trade)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage("[ff0000]Trang bị khóa, không thể giao dịch[-]");
            return;
        }
        // Materials never offer the private lock, and only YELLOW quality may go to the buy panel.
        if (focusItem.itemType == ItemScript.ItemType.Material)
        {
            btnPrivateLock.gameObject.SetActive(false);
            lblLockCost.gameObject.SetActive(false);

            if (focusItem.quality == "YELLOW")
            {
                SttView = ViewInfoStt.Buy;
            }
            else
            {
                SystemManager.staticScript.DialogMessage.ShowMessage(GameText.Trade_OnlyYellowMaterial);
            }
            
        }
        else
        {
            
            btnPrivateLock.value = false;
            btnPrivateLock.gameObject.SetActive(true);
            lblLockCost.gameObject.SetActive(true);

            // Default lock costs indexed by qualityNum, used when the game data has none; quality
            // 3 costs 500 and 5 costs 3000.
            if (MzUtilities.IsNullOrEmpty(GameManager.gameData.prices.trade_pwd)) GameManager.gameData.prices.trade_pwd = new List<int>() { 0, 0, 0, 500, 1000, 3000, 3000, 3000 };
            // Only qualities 3 to 6 show the lock toggle and its cost; other qualities hide both.
            switch (focusItem.qualityNum)
            {
                case 3:
                case 4:
                case 5:
                case 6:
                    lblLockCost.text = GameManager.gameData.prices.trade_pwd[focusItem.qualityNum].ToString();
                    break;
                default:
                    btnPrivateLock.gameObject.SetActive(false);
                    lblLockCost.gameObject.SetActive(false);
                    break;
            }


            SttView = ViewInfoStt.Buy;
        }
        
            
    }
    public void OnBtnCancelClick() {
        SttView = ViewInfoStt.Normal;
    }
    /// <summary>
    /// Shows the name, quantity and price for confirmation, then runs SubmitTradeItem when
    /// accepted.
    /// </summary>
    public void OnBtnBuyClick() {
        InputPrice.GetComponent<UIInput>().value = priceBuy.ToString();
        SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.Trade_ConfirmSellItem, focusItem.GetItemName + " x" + quantityBuy, priceBuy), SubmitTradeItem);
    }


    /// <summary>
    /// With the private lock on, asks for a password and passes it to the string overload;
    /// otherwise sends an empty one.
    /// </summary>
    void SubmitTradeItem()
    {
        if (btnPrivateLock.value)
        {
            PopupMenuController.staticScript.PopInputString.ShowPopup(SubmitTradeItem, "Nhập mật mã");
        }
        else
        {
            SubmitTradeItem("");
        }
    }

    /// <summary>
    /// JsonMapper serializes the property names as the request keys; priority is 1 when the
    /// btnUuTien toggle is on.
    /// </summary>
    void SubmitTradeItem(string password) {
        TradePickItem dataSend = new TradePickItem
        {
            item_id = focusItem.id,
            quantity = quantityBuy,
            buy = priceBuy,
            priority = btnUuTien.GetComponent<UIToggle>().value ? 1 : 0,
            password = string.IsNullOrEmpty(password) ? "" : password
        };
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPostItemTrade, JsonMapper.ToJson(dataSend), tradePickItemSuccess, tradePickItemFail));
    }

    void tradePickItemFail(RequestResult result) {
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format(result.errorMessage.message));
    }

    /// <summary>
    /// The response is parsed into PickItemResult for the coin and NganPhieu changes and the traded
    /// item.
    /// </summary>
    void tradePickItemSuccess(string result) {
        Debug.Log(result);
        PickItemResult resultData = JsonMapper.ToObject<PickItemResult>(result);
        GameManager.playerUser.SetCoinChange(resultData.coin_change);
        GameManager.playerUser.SetNganPhieuChange(resultData.nganphieu_change);

        // Stackable types lose the traded amount, added_quantity negated, through UsingItem; other
        // items are removed whole.
        if (focusItem.itemType == ItemScript.ItemType.Material || focusItem.itemType == ItemScript.ItemType.USABLE_ITEM) {
            GameManager.playerUser.UsingItem(resultData.item, resultData.item.added_quantity * -1);
        } else {
            GameManager.playerUser.RemoveItem(focusItem);
        }

        focusItem = null;
        // quantityBuy and priceBuy are not reset before this call, so the values just sent reach
        // TradeMenuManager.
        OnRequestSellItemSuccess(result);
    }

    /// <summary>
    /// Parses the same response again, closes the home menu and hands the item with the sent
    /// quantity and price to the trade screen.
    /// </summary>
    void OnRequestSellItemSuccess(string result) {
        PickItemResult resultData = JsonMapper.ToObject<PickItemResult>(result);
        HomeMenuController.staticScript.OnClickCloseMenu();
        TradeMenuManager.StaticScript.BuyItem(resultData.item,quantityBuy, priceBuy);
    }

    /// <summary>
    /// Called from the SttView setter; the setters clamp price to 10 and quantity to 1.
    /// </summary>
    void RefreshItem() {
        priceBuy = 1;
        quantityBuy = 1;
        // Overrides the visibility the quantityBuy setter chose: for non-equipment the up button
        // is always shown, and for equipment it is hidden.
        QuantityGroup.Find("BtnNext").gameObject.SetActive(currentMenu != InventoryMenu.Equipment);
        InputQuantity.GetComponent<UIInput>().value = "1";
        // Turning the collider off stops the quantity field being edited for equipment.
        InputQuantity.GetComponent<BoxCollider2D>().enabled = (currentMenu != InventoryMenu.Equipment);
    }
}

/// <summary>
/// Request body for the trade post: the item id, quantity, asking price in buy, the priority flag
/// and an optional password.
/// </summary>
public class TradePickItem {
    public string item_id {
        get;
        set;
    }
    public int quantity
    {
        get;
        set;
    }
    public int buy {
        get;
        set;
    }
    public int priority
    {
        get;
        set;
    }
    public string password
    {
        get;
        set;
    }


}

/// <summary>
/// Response of the trade post, read with JsonMapper.ToObject; item.added_quantity gives the amount
/// taken from stackable items.
/// </summary>
public class PickItemResult {
    public ItemScript item {
        get;
        set;
    }
    public CoinChange coin_change;
    public NganPhieu_Change nganphieu_change;
    public int count_change;
}

/// <summary>
/// Holds the change and remaining amount passed to SetNganPhieuChange.
/// </summary>
public class NganPhieu_Change
{
    public int change
    {
        get;
        set;
    }
    public int remain
    {
        get;
        set;
    }
}

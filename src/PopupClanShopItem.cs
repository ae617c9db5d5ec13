/*
 * Shows one clan shop cell whose items are paid for with the player's dedicate points.
 * LoadItemInScroll hands the data to Initialize, which shows the price and the remaining stock
 * (limit minus count_buy). Buy is enabled only while stock remains and the player can afford at
 * least one unit. A purchase runs from onBtnBuyClick through the quantity popup to onSubmitItem,
 * which posts the request. onBuyRequestSuccess then applies the server's item and dedicate balance
 * and refreshes the row. currentQuantity carries the chosen quantity from submission to the
 * response.
 */
using UnityEngine;

public class PopupClanShopItem : InfiniteObject
{
    public UILabel lblTitle;
    public UILabel lblPrice;
    public UIButton btnBuy;
    public ItemObjectScript itemObj;
    public UILabel lblDonate;
    private int currentQuantity;
    PopupClan_Tab_ClanShop.ClanItemData itemData;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // The check compares exact types, so any other object, including a subclass of
        // ClanItemData, leaves the cell's previous content in place.
        if (obj.GetType() == typeof(PopupClan_Tab_ClanShop.ClanItemData))
        {
            Initialize((PopupClan_Tab_ClanShop.ClanItemData)obj);
        }
    }

    public void Initialize(PopupClan_Tab_ClanShop.ClanItemData itemData)
    {
        this.itemData = itemData;
        btnBuy.transform.GetChild(0).GetComponent<UILabel>().text = "[*chb]" + itemData.price;
        lblTitle.text = itemData.item.name;
        itemObj.LoadItem(itemData.item);
        // For example, limit 5 with count_buy 2 shows "…: 3", while count_buy 5 shows the red end
        // text.
        int quantityRemain = itemData.limit - itemData.count_buy;
        itemObj.SetShowQuantity(false);
        lblPrice.text = quantityRemain <= 0? "[ff0000]" + GameText.MENUPU_GUILD_END + "[-]" : GameText.MENUPU_GUILD_REMAIN + ": " + quantityRemain;
        btnBuy.isEnabled = itemData.count_buy < itemData.limit && GameManager.playerUser.player.dedicate >= itemData.price;
        // EventDelegate.Set replaces existing handlers, so a cell reused by the scroll list does
        // not collect duplicate callbacks.
        EventDelegate.Set(btnBuy.onClick, onBtnBuyClick);
        EventDelegate.Set(transform.Find("Background").GetComponent<UIButton>().onClick, OnClickItem);
    }

    void onBtnBuyClick()
    {
        if (GameManager.playerUser.player.dedicate >= itemData.price)
        {
            // The item's quantity is overwritten with itemData.remain before the item is handed to
            // the quantity popup.
            itemData.item.quantity = itemData.remain;
            PopupMenuController.staticScript.PopupUsingItem.ShowPopup(itemData.item, onSubmitItem);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_DEDICATION_NOTENOUGH);
        }
    }

    void onSubmitItem(int quantity)
    {
        currentQuantity = quantity;
        // The total cost is checked locally; for example, price 20 and quantity 3 need at least 60
        // dedicate before the request is sent.
        if (GameManager.playerUser.player.dedicate >= itemData.price * quantity)
        {
            JSONObject postdata = new JSONObject();
            postdata.AddField("product_id", itemData.product_id);
            postdata.AddField("quantity", quantity);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanShopBuyItem, postdata.Print(), onBuyRequestSuccess, onBuyRequestFailure));
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MENUPU_GUILD_DEDICATION_NOTENOUGH);
        }
    }

    void onBuyRequestFailure(RequestResult result)
    {
        // Every failure disables Buy and marks the item's quantity label with the end text,
        // whatever the reason for the failure.
        btnBuy.isEnabled = false;
        itemObj.GetComponent<ItemObjectScript>().LblQuantity.GetComponent<UILabel>().text = "[ff0000]"+GameText.MENUPU_GUILD_END+"[-]";
    }

    void onBuyRequestSuccess(string result)
    {
        JSONObject objData = new JSONObject(result);
        ItemScript itemBought = MzConverter.JsonToObject<ItemScript>(objData.GetField("item").Print());
        // The server's dedicate_remain replaces the local balance rather than being subtracted.
        // The float field is truncated to int.
        int dedicateRemain = (int)objData.GetField("dedicate_remain").n;
        GameManager.playerUser.AddItem(itemBought);
        GameManager.playerUser.player.dedicate = dedicateRemain;
        lblDonate.text = dedicateRemain.ToString();

        // This uses the quantity stored by the latest onSubmitItem call.
        itemData.count_buy += currentQuantity;
        btnBuy.isEnabled = itemData.count_buy < itemData.limit && GameManager.playerUser.player.dedicate >= itemData.price;
        int quantityRemain = itemData.limit - itemData.count_buy;
        lblPrice.text = quantityRemain <= 0 ? "[ff0000]" + GameText.MENUPU_GUILD_END + "[-]" : GameText.MENUPU_GUILD_REMAIN + ": " + quantityRemain;
        SystemManager.staticScript.DialogMessage.ShowMessage(string.Format("{2}: {0} x{1}", itemData.item.GetItemName, currentQuantity, GameText.MENUPU_GUILD_HAS_BUYITEM));
    }

    void OnClickItem()
    {
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(itemData.item, PopupItemInfoController.ItemInfoType.DetailInfo);
    }
}

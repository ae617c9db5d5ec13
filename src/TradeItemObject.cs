/*
 * Fills one row of a scrolled trade list from a TradeItemScript. LoadItemInScroll hands the data
 * to LoadItem, which switches the badge, lock, VIP mark, labels and item icon on or off by the
 * item's _type (New, Vip, Exist or Mine). It colours the buy button by type. For Exist and Mine
 * rows it shows the discounted price with a currency icon, and for most currencies it enables the
 * button only when the player's balance covers that price. For Vip rows, maxSlot and
 * newVipOpenSlot read the nextvip slot table in the game config to hide the row or name the next
 * VIP level that adds slots.
 */
using SimpleJSON;
using UnityEngine;
using System;


public class TradeItemObject : InfiniteObject
{
    public GameObject Badge;
    public GameObject ItemObject;
    public GameObject VipMark;
    public GameObject LblCost;
    public GameObject BtnBuy;
    public GameObject LblName;
    public GameObject LblPrice;
    public GameObject IconAdd;
    public GameObject LblDetail;
    public GameObject LblBtnDetail;
    public UILabel lblTime;
    public GameObject IconLock;
    public TradeItemScript shopItem;


    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // The runtime type must be exactly TradeItemScript, so an object of a subclass would not
        // be loaded here.
        if (obj.GetType() == typeof(TradeItemScript))
        {
            LoadItem((TradeItemScript)obj);
        }
    }

    public override void ClearDataObject()
    {
        // The null check covers a row whose time label has not yet been looked up, since LoadItem
        // assigns it by child name.
        if (lblTime != null) lblTime.text = string.Empty;
    }

    void LoadItem(TradeItemScript item)
    {
        Debug.LogWarning(item);
        // Looked up again on every load; if no child is named LblTime, Find returns null and
        // GetComponent throws.
        lblTime = transform.Find("LblTime").GetComponent<UILabel>();
        shopItem = item;
        // The lock icon is optional: the field is replaced only when a child named IconLock
        // exists, otherwise any value assigned in the inspector is kept.
        if (transform.Find("IconLock") != null)
        {
            IconLock = transform.Find("IconLock").gameObject;
        }
        if( IconLock)
        {
            IconLock.SetActive(item.password);
        }

        // A discount takes priority and builds the sprite name from its value, e.g. discount 20
        // loads badge_20; only an undiscounted TRADE_POINT item with priority 1 gets the priority
        // badge, and every other row hides the badge.
        if (shopItem.discount > 0)
        {
          
            Badge.SetActive(true);  
            AtlasManager.LoadSprite(Badge, "badge_" + shopItem.discount);
        } else if (item.currency == Currency.TRADE_POINT && item.priority == 1)
        {
            Badge.SetActive(true); 
            AtlasManager.LoadSprite(Badge, "badge_uutien");
        }else
        {
            Badge.SetActive(false); 
        }
        
        VipMark.SetActive(shopItem.is_vip_item);

        // New and Vip rows show the add icon and detail text, Exist rows show cost and name, Mine
        // rows show the price, and the button label shows for every type except Exist.
        IconAdd.SetActive(shopItem._type == TradeItemScript.Type.New || shopItem._type == TradeItemScript.Type.Vip);
        LblCost.SetActive(shopItem._type == TradeItemScript.Type.Exist);
        LblName.SetActive(shopItem._type == TradeItemScript.Type.Exist);
        LblBtnDetail.SetActive(!(shopItem._type == TradeItemScript.Type.Exist));
        LblDetail.SetActive(shopItem._type == TradeItemScript.Type.New || shopItem._type == TradeItemScript.Type.Vip);
        LblPrice.SetActive(shopItem._type == TradeItemScript.Type.Mine);

        // Only Exist and Mine rows hold a real item, so only they show its icon and name.
        if (shopItem._type == TradeItemScript.Type.Mine || shopItem._type == TradeItemScript.Type.Exist)
        {
            ItemObject.SetActive(true);
            ItemObject.GetComponent<ItemObjectScript>().LoadItem(shopItem, true, string.Empty);
            LblName.GetComponent<UILabel>().text = shopItem.GetItemName;
        }
        else ItemObject.SetActive(false);

        GameObject moneyIcon = null;
        // Mine rows get red button sprites and all other types get green ones, e.g. bt_red_none
        // when idle and bt_red_active on hover or press.
        string buttonString = shopItem._type == TradeItemScript.Type.Mine ? "red" : "green";
        AtlasManager.LoadSprite(BtnBuy, string.Format("bt_{0}_none", buttonString));
        BtnBuy.GetComponent<UIButton>().normalSprite = string.Format("bt_{0}_none", buttonString);
        BtnBuy.GetComponent<UIButton>().hoverSprite = string.Format("bt_{0}_active", buttonString);
        BtnBuy.GetComponent<UIButton>().pressedSprite = string.Format("bt_{0}_active", buttonString);
        // moneyIcon chooses which price label receives the currency icon; New and Vip rows leave
        // it null and skip the whole price block.
        if (shopItem._type == TradeItemScript.Type.Exist)
        {
            moneyIcon = LblCost;
        }
        if (shopItem._type == TradeItemScript.Type.Mine)
        {
            moneyIcon = LblPrice;
            LblBtnDetail.GetComponent<UILabel>().text = GameText.Lbl_Cancel;
        }
        if (shopItem._type == TradeItemScript.Type.New)
        {
            LblDetail.GetComponent<UILabel>().text = GameText.Trade_SelectToTrade;
            LblBtnDetail.GetComponent<UILabel>().text = GameText.Lbl_Select;
        }
        if (shopItem._type == TradeItemScript.Type.Vip)
        {
            // At the top slot count the row is hidden; below the last entry of gameData.vips the
            // text shows the current VIP level and the level that opens more slots.
            if (maxSlot())
            {
                gameObject.SetActive(false);
            }
            else if (GameManager.playerUser.player.vip < GameManager.gameData.vips.Count - 1)
            {
                LblDetail.GetComponent<UILabel>().text = string.Format(GameText.Trade_CurrentSlot, GameManager.playerUser.player.vip, newVipOpenSlot());
                LblBtnDetail.GetComponent<UILabel>().text = GameText.Trade_UpVip;
            }
            
        }
        if (moneyIcon != null)
        {

            // Each currency sets its icon and enables the button only if the matching balance is
            // at least priceAfterDiscount; TRADE_POINT always enables it, and any other currency
            // uses the silver icon and silver balance.
            if (shopItem.currency == Currency.TK_POINT)
            {
                AtlasManager.LoadSprite(moneyIcon.transform.Find("Icon").gameObject, "icon_diemtongkim");
                BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.tk_point >= item.priceAfterDiscount;
            }
            else if (shopItem.currency == Currency.CREDIT_POINT)
            {
                AtlasManager.LoadSprite(moneyIcon.transform.Find("Icon").gameObject, "icon_diempvp");
                BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.credit >= item.priceAfterDiscount;
            }
            else if (shopItem.currency == Currency.COIN)
            {
                AtlasManager.LoadSprite(moneyIcon.transform.Find("Icon").gameObject, "icon_vang");
                BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.coin >= item.priceAfterDiscount;
            }
            else if (shopItem.currency == Currency.TRADE_POINT)
            {
                AtlasManager.LoadSprite(moneyIcon.transform.Find("Icon").gameObject, "icon_nganphieu");
                BtnBuy.GetComponent<UIButton>().isEnabled = true;
            }
            else
            {
                AtlasManager.LoadSprite(moneyIcon.transform.Find("Icon").gameObject, "icon_bac");
                BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.silver >= item.priceAfterDiscount;
            }



            // The icon is resized to the new sprite's own size after the swap, then the label
            // shows the discounted price.
            moneyIcon.transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
            moneyIcon.GetComponent<UILabel>().text = item.priceAfterDiscount.ToString();
        }


    }

    /// <summary>
    /// Scans nextvip from the current VIP level for the first level with more slots than the
    /// current one, e.g. {2,2,3} at vip 0 skips indices 0 and 1 and returns 2; it returns 0 if no
    /// later level has more.
    /// </summary>
    int newVipOpenSlot()
    {
        int[] arraySlot = GameManager.gameData.game_config.nextvip;
        int currentNumberSlot = arraySlot[GameManager.playerUser.player.vip];
        int index = 0;
        for(int i = GameManager.playerUser.player.vip ;  i < arraySlot.Length;i++)
        {
            if( arraySlot[i] > currentNumberSlot)
            {
                index = i;
                break;
            }
        }
        return index;
    }
    /// <summary>
    /// True when the current level's slot count equals the count at index 15; nextvip needs at
    /// least 16 entries, or the lookup throws.
    /// </summary>
    bool maxSlot()
    {
        bool result = false;
        if (GameManager.gameData.game_config.nextvip[15] == GameManager.gameData.game_config.nextvip[GameManager.playerUser.player.vip])
        {
            result = true;
        }
        else
        {
            result = false;
        }
        return result;
    } 
}

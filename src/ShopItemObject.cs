/*
 * Draws one shop entry in an infinite scroll: item icon, name, discount badge, VIP mark, price,
 * and a buy button enabled only when the player can afford the item. The currency decides both the
 * price icon and which player balance is compared with priceAfterDiscount. Any currency not listed
 * is treated as silver.
 */
using UnityEngine;

public class ShopItemObject : InfiniteObject
{
    public GameObject Badge;
    public GameObject ItemObject;
    public GameObject VipMark;
    public GameObject LblCost;
    public GameObject BtnBuy;
    public GameObject LblName;

    public ShopItemScript shopItem;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // Only an exact ShopItemScript is drawn; any other object leaves the row unchanged.
        if (obj.GetType() == typeof(ShopItemScript))
        {
            LoadItem((ShopItemScript)obj);
        }
    }

    private void LoadItem(ShopItemScript item)
    {
        shopItem = item;
        ItemObject.GetComponent<ItemObjectScript>().LoadItem(shopItem, true);
        LblName.GetComponent<UILabel>().text = shopItem.GetItemName;
        if (shopItem.discount > 0)
        {
            Badge.SetActive(true);
            // The badge sprite name is built from the discount, e.g. discount 20 loads badge_20,
            // so each discount offered needs a matching sprite.
            AtlasManager.LoadSprite(Badge, "badge_" + shopItem.discount);
        }
        else
        {
            Badge.SetActive(false);
        }

        VipMark.SetActive(shopItem.is_vip_item);

        if (shopItem.currency == Currency.TK_POINT)
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_diemtongkim");
            // Buy is enabled when the balance covers the discounted price, e.g. 500 points against
            // a price of 500 enables it.
            BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.tk_point >= item.priceAfterDiscount;
        }
        else if (shopItem.currency == Currency.CREDIT_POINT)
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_diempvp");
            BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.credit >= item.priceAfterDiscount;
        }
        else if (shopItem.currency == Currency.COIN)
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_vang");
            BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.coin >= item.priceAfterDiscount;
        }
        else if (shopItem.currency == Currency.VD_POINT)
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_viemde");
            BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.vd_point >= item.priceAfterDiscount;
        }
        else if (shopItem.currency == Currency.SD_POINT)
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_diemsongdau");
            BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.sd_point >= item.priceAfterDiscount;
        }
        else
        {
            // Fallback for every other currency value.
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_bac");
            BtnBuy.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.silver >= item.priceAfterDiscount;
        }
        // Resizes the icon to the loaded sprite's native size after the swap.
        LblCost.transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
        LblCost.GetComponent<UILabel>().text = item.priceAfterDiscount.ToString();
    }
}

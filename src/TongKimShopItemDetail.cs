/*
 * Renders one shop entry for this mode in a scrolling list: item image, discount badge, VIP mark,
 * and a cost label whose icon depends on the currency.
 */
using UnityEngine;

public class TongKimShopItemDetail : InfiniteObject
{
    public GameObject Badge;
    public GameObject Border;
    public GameObject Image;
    public GameObject VipMark;
    public GameObject LblCost;
    public GameObject LblDetail;
    public ShopItemScript shopItem;
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // Exact type check, so only a TongKimShopItemScript is loaded here; any other object loads
        // nothing beyond the base call.
        if (obj.GetType() == typeof(TongKimShopItemScript))
        {
            LoadItem((TongKimShopItemScript)obj);
        }
    }

    private void LoadItem(TongKimShopItemScript item)
    {
        shopItem = item;
        AtlasManager.LoadSprite(Image, item.code);

        if (shopItem.discount > 0)
        {
            Badge.SetActive(true);
            // The badge sprite name carries the discount, e.g. 20 gives "badge_20".
            AtlasManager.LoadSprite(Badge, "badge_" + shopItem.discount);
        }
        else
        {
            Badge.SetActive(false);
        }
        AtlasManager.LoadSprite(Image, shopItem.code);
        VipMark.SetActive(shopItem.is_vip_item);
        // The cost icon sprite depends on is_coin, and the label then shows the price after
        // discount.
        if (shopItem.is_coin)
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_vang");
        }
        else
        {
            AtlasManager.LoadSprite(LblCost.transform.Find("Icon").gameObject, "icon_bac");
        }

        LblCost.GetComponent<UILabel>().text = shopItem.priceAfterDiscount.ToString();



    }

}

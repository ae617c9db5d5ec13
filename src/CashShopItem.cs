/// <summary>
/// A shop entry read from server JSON, adding a material id, a type string, a discounted price and
/// a VIP requirement to ShopItemScript. cashShopType maps the strings "SPECIAL", "VIP" and
/// "EXCHANGE" to the enum. Any other string, null included, falls through to VIP, so UNKNOWN is
/// never returned.
/// </summary>
public class CashShopItem : ShopItemScript
{
	public CashShopItem ()
	{
	}

	public string material_id;
	public string type;

    /// <summary>
    /// Gets the cash shop type.
    /// <example>SPECIAL, VIP, EXCHANGE</example>
    /// </summary>
    /// <value>The cash shop type.</value>
    public CashShopType cashShopType {
        get {
            switch (type) {
                case "SPECIAL":
                    return CashShopType.SPECIAL;
                case "VIP":
                    return CashShopType.VIP;
                case "EXCHANGE":
                    return CashShopType.EXCHANGE;
                default:
                    return CashShopType.VIP;
            }
        }
    }

    public enum CashShopType
    {
        SPECIAL,
        VIP,
        EXCHANGE,
        UNKNOWN
    }

    public int price_discount {
        get;
        set;
    }

    public int vip_require {
        get;
        set;
    }
}

/// <summary>
/// Store shown by ShopMenuController; the value is the sub-menu index passed to EnableMenu, and
/// the next/previous buttons step through the stores in this order.
/// </summary>
public enum ShopMenu
{
    CashShop,
    PvpShop,
    TongKim,
    ViemDe,
    SongDau
}

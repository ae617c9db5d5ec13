/// <summary>
/// Currency a price is paid in.
/// </summary>
public enum Currency
{
    COIN,
    SILVER,
    CREDIT_POINT,
    TK_POINT,
    NP,
    SD_POINT,
    TRADE_POINT,
    VD_POINT
}

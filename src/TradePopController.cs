/*
 * Declares the trade listing entry, which extends the shop item with a type, an end date, a
 * priority and a password flag. It also declares plain holders for the trade list, the picked
 * items, a buy request and the buy and cancel results.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class TradeItemScript : ShopItemScript
{
    /// <summary>
    /// Each new instance starts with the Exist type and with unit set to TRADE_POINT.
    /// </summary>
    public TradeItemScript(){
        this._type = Type.Exist; 
        this.unit = "TRADE_POINT";
    }

    public enum Type
    {
        Exist,
        Mine,
        New,
        Vip,
        /// <summary>
        /// Normal shares the underlying value of Exist, so the two compare equal and cannot both be
        /// case labels in one switch.
        /// </summary>
        Normal = Exist
    }

    private Type __type;
    /// <summary>
    /// The setter only stores into __type; it runs no check or side effect.
    /// </summary>
    public Type _type  {
        get { return __type; }
        set {
            __type = value;
        }
    }
    public double enddate { get; set; }
    public int priority { get; set; }
    /// <summary>
    /// Trang thai su dung password
    /// </summary>
    public bool password { get; set; }
}

public class TradeDataResponse
{
    public List<TradeItemScript> shop;
    public int lucky_point;
    public int turn_refresh_shop;
    public SilverChange silver_change;
    public CoinChange coin_change;
}

public class TradeGetListResponse{
    public List<TradeItemScript> items;
}

public class TradeGetListPickItme
{
    public List<TradeItemScript> items;
}

/// <summary>
/// Buy request body: the item id, how many to buy, and a password string.
/// </summary>
public class TradeBuyItem{
    public string item_id { get; set; }
    public int quantity { get; set; }
    /// <summary>
    /// Password
    /// </summary>
    public string password { get; set; }
}
public class TradeBuyItemSuccess
{
    public ItemScript item { get; set; }
    public NganPhieu_Change nganphieu_change { get; set; }
}
public class CancleTradeItemSuccess
{
    public List<ItemScript> items { get; set; }
    public NganPhieu_Change nganphieu_change { get; set; }
}

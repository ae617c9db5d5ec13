using Gosu.Net;
using SimpleJSON;
using Gosu;
using UnityEngine;
using spine;

/// <summary>
/// Event-points shop item type; it adds nothing to ShopItemScript.
/// </summary>
public class TongKimShopItemScript : ShopItemScript
{
   
}

/*
 * Declares a shop item type that adds no members of its own to ShopItemScript.
 */
using SimpleJSON;
using UnityEngine;

public class TongKimShopItemScript : ShopItemScript
{
   
}

using UnityEngine;
using System.Collections.Generic;
using System;

public class TradePageItemActive : InfiniteObject
{
    public TradeItemObject[] lstTradeItem;

    void Start()
    {
    }

    void Update()
    {
    }

    public override void LoadItemInScroll(System.Object obj)
    {
        base.LoadItemInScroll(obj);
        // Only an exact List of TradeItemScript is accepted; any other object leaves the slots
        // untouched.
        if (obj.GetType() != typeof(List<TradeItemScript>))
            return;

        var list = (List<TradeItemScript>)obj;
        // Slots up to the list's count are switched on and the remaining slots off;
        // a list longer than lstTradeItem throws.
        for (int i = 0; i < list.Count; i++)
        {
            lstTradeItem[i].gameObject.SetActive(true);
        }
        for (int i = list.Count; i < lstTradeItem.Length; i++)
        {
            lstTradeItem[i].gameObject.SetActive(false);
        }
    }
}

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
        // Slots are only switched on, never off, so slots left over from a longer earlier list
        // stay visible; a list longer than lstTradeItem throws.
        for (int i = 0; i < list.Count; i++)
        {
            lstTradeItem[i].gameObject.SetActive(true);
        }
    }
}

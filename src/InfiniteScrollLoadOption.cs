using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Callbacks of one InfiniteScroll.LoadInfiniteScroll call.
/// </summary>
public class InfiniteScrollLoadOption
{
    /// <summary>
    /// Called for each row after it has been given its item.
    /// </summary>
    public Action<GameObject> onUpdateObject;

    /// <summary>
    /// Executed once all rows are loaded and placed.
    /// </summary>
    public List<EventDelegate> onLoadScrollDone = new List<EventDelegate>();
}

// Stand-in for NGUI's EventDelegate: a callback kept in a List<EventDelegate> (button clicks, value
// changes, tween ends); Set, Add and Execute work on such lists.
using System;
using System.Collections.Generic;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    Callback callback;

    public EventDelegate(Callback call) { callback = call; }

    /// <summary>Replaces the list's callbacks with this one.</summary>
    public static void Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return;
        list.Clear();
        if (callback != null) list.Add(new EventDelegate(callback));
    }

    /// <summary>Appends the callback, unless the list already holds the same one.</summary>
    public static void Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null || callback == null) return;
        foreach (EventDelegate d in list)
            if (d != null && Equals(d.callback, callback)) return;
        list.Add(new EventDelegate(callback));
    }

    /// <summary>Runs the callbacks in order; one removed from the list by an earlier one is
    /// skipped, one added meanwhile waits for the next run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        foreach (EventDelegate d in list.ToArray())
            if (d != null && d.callback != null && list.Contains(d)) d.callback();
    }
}

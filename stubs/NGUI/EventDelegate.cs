// Stand-in for NGUI's EventDelegate: a callback, or a scene's binding to a script's method, kept in a
// List<EventDelegate> (button clicks, value changes, tween ends); Set, Add and Execute work on such lists.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    Callback callback;
    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    [SerializeField] UnityEngine.Object[] mParameters;

    public EventDelegate(Callback call) { callback = call; }

    /// <summary>A binding that a scene holds: a public method of a script, given the objects;
    /// in a copy made by Instantiate, an object inside the copied one is its copy.</summary>
    public EventDelegate(MonoBehaviour target, string methodName, params UnityEngine.Object[] parameters)
    {
        mTarget = target;
        mMethodName = methodName;
        mParameters = parameters;
    }

    void Run()
    {
        if (callback != null) callback();
        else if (mTarget != null) mTarget.GetType().GetMethod(mMethodName).Invoke(mTarget, mParameters);
    }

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
            if (d != null && list.Contains(d)) d.Run();
    }
}

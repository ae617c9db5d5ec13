// Stand-in for NGUI's UIToggle: an on/off value with onChange, and groups in which one toggle at a
// time is on.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    /// <summary>The live toggles, searched by group.</summary>
    static readonly List<UIToggle> list = new List<UIToggle>();

    /// <summary>Toggles sharing a non-zero group turn each other off.</summary>
    public int group;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] bool mIsActive;

    public bool value { get { return mIsActive; } set { Set(value); } }

    void Awake() { Register(); }

    void OnDestroy() { list.Remove(this); }

    void Register()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    /// <summary>Changes the value; on a change, turns off the others of the group first (when
    /// turning on), then runs onChange.</summary>
    public void Set(bool state)
    {
        Register();
        if (state == mIsActive) return;
        if (state && group != 0)
            foreach (UIToggle other in list.ToArray())
                if (other != this && other != null && other.group == group && other.mIsActive) other.Set(false);
        mIsActive = state;
        EventDelegate.Execute(onChange);
    }

    /// <summary>A tap: turns the toggle on (one outside a group flips), when it is enabled and its
    /// object is shown.</summary>
    public void Press()
    {
        if (enabled && gameObject.activeInHierarchy) Set(group == 0 ? !mIsActive : true);
    }

    /// <summary>The toggle of the group that is on, or null.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle t in list)
            if (t != null && t.group == group && t.mIsActive) return t;
        return null;
    }
}

/*
 * Shows a paged hint panel. Each tab is a set of transforms toggled together; previous and next
 * buttons move one tab at a time, and close hides the panel.
 */
using UnityEngine;

[System.Serializable]
public struct HintTabData
{
    public Transform[] childs;

    /// <summary>
    /// Setter only. It calls SetActive only on children whose state differs.
    /// </summary>
    public bool visible
    {
        set
        {
            for (int i = 0; i < childs.Length; i++)
            {
                if (childs[i].gameObject.activeInHierarchy != value) childs[i].gameObject.SetActive(value);
            }
        }
    }
}

public class DuLongHint : MonoBehaviour
{
    public HintTabData[] tabs;
    public UIButton closeBtn;
    public UIButton nextBtn;
    public UIButton prevBtn;

    int curTab = -1;

    void Start()
    {
        EventDelegate.Set(closeBtn.onClick, delegate ()
        {
            gameObject.SetActive(false);
        });
        EventDelegate.Set(prevBtn.onClick, delegate ()
        {
            setCurTab(curTab - 1);
        });
        EventDelegate.Set(nextBtn.onClick, delegate ()
        {
            setCurTab(curTab + 1);
        });

        setCurTab(0);
    }

    void setCurTab(int tabId)
    {
        // Clamping keeps repeated previous/next presses at the ends in range. curTab starts at -1,
        // so setCurTab(0) in Start always applies.
        tabId = Mathf.Clamp(tabId, 0, tabs.Length - 1);
        if (curTab != tabId)
        {
            curTab = tabId;
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i].visible = curTab == i;
            }

            prevBtn.isEnabled = curTab > 0;
            nextBtn.isEnabled = curTab < tabs.Length - 1;
        }
    }
}

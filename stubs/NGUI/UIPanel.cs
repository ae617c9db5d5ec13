// Stand-in for NGUI's UIPanel, UIScrollView and UICenterOnClick: panel settings held as values; a
// scroll view moves its content and resets it.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] int mSortingOrder;
    [SerializeField] Vector2 mClipOffset;
    [SerializeField] Vector2 mClipCenter;
    [SerializeField] Vector2 mClipSize;

    public float alpha { get { return mAlpha; } set { mAlpha = value; } }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    /// <summary>The clipped area's size; a panel that clips nothing covers the screen.</summary>
    public float width { get { return mClipSize.x > 0f ? mClipSize.x : Screen.width; } }

    public float height { get { return mClipSize.y > 0f ? mClipSize.y : Screen.height; } }

    /// <summary>Nothing is drawn here, so there is nothing to rebuild.</summary>
    public void Refresh() { }

    /// <summary>Sets the clipped area: x, y is its bottom-left corner.</summary>
    public override void SetRect(float x, float y, float width, float height)
    {
        mClipSize = new Vector2(width, height);
        mClipCenter = new Vector2(x + width * 0.5f, y + height * 0.5f);
    }

    /// <summary>Anchors the panel's bottom edge to the object's bottom, offset by that many pixels
    /// (a project addition to NGUI).</summary>
    public void SetAnchorBottom(GameObject go, int offset)
    {
        Anchor(bottomAnchor, go == null ? null : go.transform, 0f, offset);
    }
}

public class UIScrollView : MonoBehaviour
{
    [SerializeField] Vector3 mStart;
    [SerializeField] bool mMoved;

    /// <summary>Scrolls the content by delta, as a mouse wheel would.</summary>
    public void Scroll(float delta)
    {
        if (!mMoved)
        {
            mStart = transform.localPosition;
            mMoved = true;
        }
        transform.localPosition += new Vector3(0f, delta, 0f);
    }

    /// <summary>Puts the content back where it was before any scrolling.</summary>
    public void ResetPosition()
    {
        if (!mMoved) return;
        transform.localPosition = mStart;
        mMoved = false;
    }
}

/// <summary>Centres a scroll view on the tapped child; nothing is laid out on a screen here.</summary>
public class UICenterOnClick : MonoBehaviour
{
    public void OnClick() { }
}

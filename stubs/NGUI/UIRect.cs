// Stand-in for NGUI's UIRect and UIWidget: anchors, size, colour, alpha and depth held as values;
// nothing is drawn.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One side's anchor: a target, a relative point on it (0..1) and a pixel offset.</summary>
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative) { this.relative = relative; }

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }
    }

    public AnchorPoint topAnchor = new AnchorPoint(1f);
    [SerializeField] protected AnchorPoint leftAnchor = new AnchorPoint(0f);
    [SerializeField] protected AnchorPoint rightAnchor = new AnchorPoint(1f);
    [SerializeField] protected AnchorPoint bottomAnchor = new AnchorPoint(0f);

    /// <summary>Anchors all four sides to the object's edges (null clears the anchors).</summary>
    public void SetAnchor(GameObject go)
    {
        SetAnchor(go, 0, 0, 0, 0);
    }

    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform target = go == null ? null : go.transform;
        Anchor(leftAnchor, target, 0f, left);
        Anchor(bottomAnchor, target, 0f, bottom);
        Anchor(rightAnchor, target, 1f, right);
        Anchor(topAnchor, target, 1f, top);
    }

    protected static void Anchor(AnchorPoint point, Transform target, float relative, int absolute)
    {
        point.target = target;
        point.Set(relative, absolute);
    }

    /// <summary>Nothing is laid out on a screen here, so the anchors need no update.</summary>
    public void ResetAndUpdateAnchors() { }

    /// <summary>Places the rectangle: x, y is its bottom-left corner in the parent's space.</summary>
    public abstract void SetRect(float x, float y, float width, float height);
}

public class UIWidget : UIRect
{
    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;
    [SerializeField] int mDepth;

    public Color color { get { return mColor; } set { mColor = value; } }

    public float alpha { get { return mColor.a; } set { mColor.a = value; } }

    public int width { get { return mWidth; } set { mWidth = value; } }

    public int height { get { return mHeight; } set { mHeight = value; } }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    /// <summary>There are no colliders to fit here.</summary>
    public void ResizeCollider() { }

    /// <summary>Rounds the position to whole pixels; sizes stay as set (no art to measure).</summary>
    public void MakePixelPerfect()
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
    }

    /// <summary>Sets the size, and centres the widget on the rectangle.</summary>
    public override void SetRect(float x, float y, float width, float height)
    {
        mWidth = Mathf.RoundToInt(width);
        mHeight = Mathf.RoundToInt(height);
        transform.localPosition = new Vector3(x + width * 0.5f, y + height * 0.5f, transform.localPosition.z);
    }
}

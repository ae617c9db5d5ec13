// Stand-in for NGUI's tweens (UITweener and TweenPosition, TweenAlpha, TweenScale, TweenRotation,
// TweenColor, TweenWidth, TweenHeight, TweenVolume): each frame moves a value from "from" to "to"
// over simulated time (Time.deltaTime), then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    [SerializeField] float mFactor;
    [SerializeField] float mDirection = 1f;
    [SerializeField] bool mStarted;
    [SerializeField] float mDelayLeft;

    /// <summary>Applies the value at this point of the tween (0 = from, 1 = to).</summary>
    protected abstract void Sample(float factor);

    void Update()
    {
        // Time.deltaTime is always read here, whereas NGUI's tweens by default ignore the time
        // scale and step by real time.
        float dt = Time.deltaTime;
        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            if (dt <= mDelayLeft)
            {
                mDelayLeft -= dt;
                return;
            }
            dt -= mDelayLeft;
            mDelayLeft = 0f;
        }
        // The factor reaches Sample unshaped, so every tween here moves at an even rate; NGUI
        // first passes it through the tween's animationCurve.
        mFactor += duration > 0f ? mDirection * dt / duration : mDirection;

        if (style == Style.Loop)
        {
            if (mFactor > 1f || mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -mDirection; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = -mDirection; }
            mFactor = Mathf.Clamp01(mFactor);
        }
        else if ((mDirection > 0f && mFactor >= 1f) || (mDirection < 0f && mFactor <= 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }
        Sample(mFactor);
    }

    /// <summary>Plays from the current point, toward "to" (forward) or back toward "from".</summary>
    public void Play(bool forward = true)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    /// <summary>Goes back to the start of the current direction; the delay applies again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor);
    }

    /// <summary>Gets or adds the tween on the object and starts it forward, once, from the start.</summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        UITweener tween = comp;
        tween.mStarted = false;
        tween.mFactor = 0f;
        tween.mDirection = 1f;
        tween.duration = duration;
        tween.style = Style.Once;
        tween.enabled = true;
        return comp;
    }

    /// <summary>The widget or panel on the same object, found without adding one.</summary>
    protected T Find<T>() where T : Component
    {
        T[] found = GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    [SerializeField] bool mWorldSpace;

    Vector3 value
    {
        get { return mWorldSpace ? transform.position : transform.localPosition; }
        set { if (mWorldSpace) transform.position = value; else transform.localPosition = value; }
    }

    protected override void Sample(float factor) { value = from + (to - from) * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        return Begin(go, duration, pos, false);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.mWorldSpace = worldSpace;
        comp.from = comp.value;
        comp.to = pos;
        return comp;
    }
}

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float value
    {
        get
        {
            UIPanel panel = Find<UIPanel>();
            if (panel != null) return panel.alpha;
            UIWidget widget = Find<UIWidget>();
            return widget != null ? widget.alpha : 1f;
        }
        set
        {
            UIPanel panel = Find<UIPanel>();
            if (panel != null) panel.alpha = value;
            UIWidget widget = Find<UIWidget>();
            if (widget != null) widget.alpha = value;
        }
    }

    protected override void Sample(float factor) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return comp;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor) { transform.localScale = from + (to - from) * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = go.transform.localScale;
        comp.to = scale;
        return comp;
    }
}

public class TweenRotation : UITweener
{
    /// <summary>Euler angles, in degrees.</summary>
    public Vector3 from;
    public Vector3 to;

    protected override void Sample(float factor) { transform.localEulerAngles = from + (to - from) * factor; }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void Sample(float factor)
    {
        // Only a UIWidget is coloured here. NGUI's TweenColor also drives a SpriteRenderer, a
        // light or a renderer's material on the object.
        UIWidget widget = Find<UIWidget>();
        if (widget != null) widget.color = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        UIWidget widget = comp.Find<UIWidget>();
        comp.from = widget != null ? widget.color : Color.white;
        comp.to = color;
        return comp;
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void Sample(float factor)
    {
        UIWidget widget = Find<UIWidget>();
        if (widget != null) widget.width = Mathf.RoundToInt(from + (to - from) * factor);
    }
}

public class TweenHeight : UITweener
{
    public int from = 100;
    public int to = 100;

    protected override void Sample(float factor)
    {
        UIWidget widget = Find<UIWidget>();
        if (widget != null) widget.height = Mathf.RoundToInt(from + (to - from) * factor);
    }
}

public class TweenVolume : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void Sample(float factor)
    {
        AudioSource source = Find<AudioSource>();
        if (source != null) source.volume = Mathf.Lerp(from, to, factor);
    }

    public static TweenVolume Begin(GameObject go, float duration, float targetVolume)
    {
        TweenVolume comp = Begin<TweenVolume>(go, duration);
        AudioSource source = comp.Find<AudioSource>();
        comp.from = source != null ? source.volume : 1f;
        comp.to = targetVolume;
        return comp;
    }
}

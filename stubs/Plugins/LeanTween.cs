// Stand-in for the LeanTween plug-in: rotateZ turns an object's z angle to a target over simulated
// time, with an ease; cancel stops an object's tweens where they are.
using UnityEngine;

public enum LeanTweenType { linear, easeOutCubic }

public class LTDescr
{
    internal LeanTweenRotateZ runner;

    public LTDescr setEase(LeanTweenType easeType)
    {
        runner.ease = easeType;
        return this;
    }
}

public static class LeanTween
{
    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        LeanTweenRotateZ runner = gameObject.AddComponent<LeanTweenRotateZ>();
        runner.from = gameObject.transform.localEulerAngles.z;
        runner.to = to;
        runner.time = time;
        return new LTDescr { runner = runner };
    }

    public static void cancel(GameObject gameObject)
    {
        foreach (LeanTweenRotateZ runner in gameObject.GetComponents<LeanTweenRotateZ>())
        {
            runner.enabled = false;
            Object.Destroy(runner);
        }
    }
}

/// <summary>Runs one rotateZ on the frame loop, and removes itself at the end.</summary>
internal class LeanTweenRotateZ : MonoBehaviour
{
    [SerializeField] internal float from;
    [SerializeField] internal float to;
    [SerializeField] internal float time;
    [SerializeField] internal LeanTweenType ease;
    [SerializeField] float elapsed;

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
        if (ease == LeanTweenType.easeOutCubic) t = 1f - (1f - t) * (1f - t) * (1f - t);
        Vector3 angles = transform.localEulerAngles;
        angles.z = from + (to - from) * t;
        transform.localEulerAngles = angles;
        if (t >= 1f) Destroy(this);
    }
}

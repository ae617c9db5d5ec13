using UnityEngine;

/// <summary>
/// Spinning reel of the One-Two-Three search: StartSpring scrolls Content upward without end,
/// wrapping every loopLength, and StopSpring lets it spring back to where it started.
/// </summary>
public class NhSpringScrollToDie : MonoBehaviour
{
    public Transform Content;

    public float speed = 1500f;

    public float loopLength = 300f;

    /// <summary>
    /// Share of the remaining distance closed per second while springing back.
    /// </summary>
    public float springStrength = 10f;

    private bool spinning;
    private bool springing;
    private bool hasRestPosition;
    private Vector3 restPosition;
    private float offset;

    public void StartSpring()
    {
        if (Content == null)
        {
            Content = transform;
        }
        if (!hasRestPosition)
        {
            restPosition = Content.localPosition;
            hasRestPosition = true;
        }
        spinning = true;
        springing = false;
    }

    public void StopSpring()
    {
        spinning = false;
        springing = hasRestPosition;
    }

    private void Update()
    {
        if (spinning)
        {
            offset = (offset + speed * Time.deltaTime) % loopLength;
            SetOffset(offset);
        }
        else if (springing)
        {
            // Offsets 0 and loopLength look the same, so it settles on the nearer one.
            float target = offset < loopLength / 2f ? 0f : loopLength;
            offset = Mathf.Lerp(offset, target, Mathf.Clamp01(springStrength * Time.deltaTime));
            if (Mathf.Abs(target - offset) < 0.5f)
            {
                offset = 0f;
                springing = false;
            }
            SetOffset(offset);
        }
    }

    private void SetOffset(float value)
    {
        Content.localPosition = restPosition + new Vector3(0f, value, 0f);
    }
}

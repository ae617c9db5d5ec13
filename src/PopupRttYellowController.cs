using System.Collections;
using UnityEngine;

/// <summary>
/// Yellow highlight that runs over the cells of the Ruong Than Tai chest. PlayNomal flashes it and
/// hides it again, which returns it to the manager's pool; PlayFinish blinks it on the winning
/// cell and leaves it shown.
/// </summary>
public class PopupRttYellowController : MonoBehaviour
{
    public float timeNormal = 0.1f;

    public float timeFinish = 1.0f;

    public float timeBlink = 0.2f;

    public float alphaBlink = 0.3f;

    public void PlayNomal()
    {
        Show();
        StartCoroutine(HideAfter(timeNormal));
    }

    /// <summary>
    /// Returns how long the finish animation lasts, for the caller to wait before going on.
    /// </summary>
    public float PlayFinish()
    {
        Show();
        StartCoroutine(Blink(timeFinish));
        return timeFinish;
    }

    private void Show()
    {
        StopAllCoroutines();
        gameObject.SetActive(true);
        SetAlpha(1f);
    }

    private IEnumerator HideAfter(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }

    private IEnumerator Blink(float time)
    {
        float elapsed = 0f;
        bool dim = true;
        while (elapsed < time)
        {
            SetAlpha(dim ? alphaBlink : 1f);
            dim = !dim;
            float step = Mathf.Min(timeBlink, time - elapsed);
            yield return new WaitForSeconds(step);
            elapsed += step;
        }
        SetAlpha(1f);
    }

    private void SetAlpha(float alpha)
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null)
        {
            widget.alpha = alpha;
        }
    }
}

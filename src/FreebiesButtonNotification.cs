/*
 * Fades this sprite in while any object in snitchObj is active and out when none is. A rescan runs
 * once 0.75 seconds have built up, and between rescans Update eases the alpha toward 1 or 0 every
 * frame.
 */
using UnityEngine;

public class FreebiesButtonNotification : MonoBehaviour
{
    public Transform[] snitchObj;

    private bool tmpStatus;

    private UISprite spriteRenderer;

    private float counter;

    private const float UPDATE_DELAYED = 0.75f;

    private void Awake()
    {
        spriteRenderer = GetComponent<UISprite>();
    }

    private void Update()
    {
        if (counter < UPDATE_DELAYED)
        {
            counter += Time.deltaTime;
        }
        else
        {
            counter = 0f;
            tmpStatus = false;
            for (int i = 0; i < snitchObj.Length; i++)
            {
                if (snitchObj[i].gameObject.activeSelf)
                {
                    tmpStatus = true;
                    break;
                }
            }
        }
        float num = (!tmpStatus) ? 0 : 1;
        if (spriteRenderer.color.a != num)
        {
            // Moves 15 × deltaTime of the remaining gap each frame; at 60 fps that is a quarter of
            // the gap per frame.
            spriteRenderer.color = Color.Lerp(spriteRenderer.color, new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, num), 15f * Time.deltaTime);
        }
    }
}

/*
 * Plays a frame-by-frame sprite animation on a pooled object, taking frames from its manager's
 * loadedSprites. Play turns sprite names into list indices once. Update then steps through them
 * every delayedFrame seconds, looping or stopping at the end, while an optional lifetime counts
 * down separately and stops the effect when it runs out. Stop clears the state and deactivates the
 * object, which lets VL_EffectsManager.FreeEffectObject hand it out again.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteRenderer))]
public class VL_VisualEffect : MonoBehaviour
{
    /// <summary>
    /// For lifeTime, -1 plays the frames once, 0 loops with no time limit, and a positive value
    /// loops until that many seconds have passed.
    /// </summary>
    public const float VL_EFFECT_ONCE = -1;
    public const float VL_EFFECT_LOOP = 0;

    private SpriteRenderer spriteRenderer;
    public int[] spriteIdArray;

    private float counter;
    private int curId;
    private float delayedFrame;
    private bool loop;
    private float cdTime;
    private bool playing;

    /// <summary>
    /// Fetches the renderer lazily if it is still unset, unlike Alpha, which relies on the renderer
    /// cached in Awake.
    /// </summary>
    public int SortingOrder
    {
        get
        {
            if (spriteRenderer == null)
                spriteRenderer = GetComponent<SpriteRenderer>();
            return spriteRenderer.sortingOrder;
        }
        set
        {
            if (spriteRenderer == null)
                spriteRenderer = GetComponent<SpriteRenderer>();
            spriteRenderer.sortingOrder = value;
        }
    }

    public float Alpha
    {
        get
        {
            return spriteRenderer.color.a;
        }
        set
        {
            // Setting the alpha also resets the tint to white, and values outside 0 to 1 are
            // clamped.
            spriteRenderer.color = new Color(1, 1, 1, Mathf.Clamp(value, 0f, 1f));
        }
    }

    public bool isPlaying
    {
        get
        {
            return playing;
        }
    }

    public VL_EffectsManager manager;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // Stopping in Awake leaves a fresh object inactive, so the manager's pool counts it as
        // free.
        Stop();
    }


    /// <summary>
    /// Frame names resolve to indices in the manager's list, and missing names give -1. The effect
    /// only starts when at least one name resolves. Each call doubles the scale, which Stop sets
    /// back to one, so a reused object plays at the same size.
    /// </summary>
    public void Play(List<string> listOfSpriteName, float delayedFrame = 0.0375f, float lifeTime = VL_EFFECT_ONCE, float alpha = 1)
    {
        if (listOfSpriteName == null || listOfSpriteName.Count == 0)
        {
            return;
        }

        float temp;
        temp = this.transform.localScale.x;
        this.transform.localScale = new Vector3(temp * 2, temp * 2, temp * 2);

        // Any other negative lifetime is only logged; it loops with no countdown.
        if (lifeTime < 0 && lifeTime != VL_EFFECT_ONCE) Debug.Log("Here: " + lifeTime);
        spriteIdArray = new int[listOfSpriteName.Count];
        bool isExist = false;
        for (int i = 0; i < listOfSpriteName.Count; ++i)
        {
            // Names absent from the list give -1; for example, names [a, missing, b] with a at 3
            // and b at 7 give [3, -1, 7].
            spriteIdArray[i] = manager.loadedSprites.FindIndex(x => x.name.Equals(listOfSpriteName[i]));
            if (!isExist && spriteIdArray[i] >= 0) isExist = true;
        }

        if (isExist == false)
        {
            return;
        }

        Alpha = alpha;

        Alpha = 0.8f;
        // The counter starts full, so Update waits one whole delayedFrame before its first step.
        this.counter = this.delayedFrame = delayedFrame;
        curId = 0;
        loop = (lifeTime == VL_EFFECT_ONCE ? false : true);
        this.cdTime = lifeTime;

        playing = true;

        SetSprite(0);
        this.gameObject.SetActive(true);
    }

    public void Stop()
    {
        playing = false;
        this.transform.localScale = Vector3.one;
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = null;
        }
        // Update never reads the array after this, because playing is already false.
        spriteIdArray = null;
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        if (playing)
        {
            if (counter > 0)
            {
                counter -= Time.deltaTime;
            }
            else
            {
                counter = delayedFrame;

                // With ids [3, -1, 7], curId moves from 0 to 2, skipping the missing name, and
                // then from 2 to 3 on the next step, which passes the end of the array.
                if (curId < spriteIdArray.Length - 1)
                {
                    for (int i = curId + 1; i < spriteIdArray.Length; ++i)
                    {
                        if (spriteIdArray[i] > 0)
                        {
                            curId = i;
                            break;
                        }
                    }
                }
                else
                {
                    ++curId;
                }
          
                if (curId < spriteIdArray.Length)
                {
                    SetSprite(spriteIdArray[curId]);
                }
                else
                {
                    // A looping effect restarts at index 0; an effect set to play once stops here.
                    if (loop)
                    {
                        curId = 0;

                        SetSprite(spriteIdArray[curId]);
                    }
                    else
                    {
                        Stop();
                    }
                }
            }


            // The lifetime runs alongside the frame steps, so a looping effect with lifeTime 2
            // stops after about two seconds, whatever frame it is on.
            if (cdTime > 0)
            {
                cdTime -= Time.deltaTime;
                if (cdTime <= 0)
                {
                    Stop();
                }
            }
        }
    }

    private bool SetSprite(int spriteId)
    {
        // The range check keeps a -1 from a missing name, or any index outside the list, from
        // touching the list; the return value says whether a sprite was taken.
        if (spriteId > 0 && spriteId < manager.loadedSprites.Count)
        {
            if (spriteRenderer.sprite != manager.loadedSprites[spriteId])
            {
                spriteRenderer.sprite = manager.loadedSprites[spriteId];
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Matches the current sprite by name against the given list, and only when a match is found
    /// does it unload that sprite's asset and clear the renderer.
    /// </summary>
    public void UnloadSprite(List<Sprite> listImg)
    {
        if (spriteRenderer.sprite != null)
        {
            int index = -1;
            for (int i = 0; i < listImg.Count; i++)
            {
                if (listImg[i].name.Equals(spriteRenderer.sprite.name))
                {
                    index = i;
                    break;
                }
            }
            if (index >= 0)
            {
                Resources.UnloadAsset(spriteRenderer.sprite);
                spriteRenderer.sprite = null;
            }
        }
    }
}

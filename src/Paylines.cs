/*
 * Shows and updates several game UI pieces. Paylines sets the alpha of one sprite per line in this
 * order of priority: a short fade after the line count changes, then the line under a held press
 * on either number column, then a pulse on the latest won lines, and otherwise hidden.
 * QuantityAdjustment keeps an integer between a minimum and a maximum, which two buttons step
 * either by one or along a milestone array, and it passes every change to a callback. Slot exposes
 * its local position as a 2D vector. WonVFX plays a timed count-up and scale of a won score with
 * coin particles, and a click can skip ahead or dismiss it.
 */
using UnityEngine;
using System;

public class Paylines : MonoBehaviour
{
    public BoxCollider2D lNumCol, rNumCol;
    public UISprite[] lines;
    public QuantityAdjustment linesAdjustment;
    public UILabel lblLines;
    public AnimationCurve curveLinesVisible;
    public Camera mainCam;

    /// <summary>
    /// Assigned only when a column row is pressed, and read only while focusingLineId is at least
    /// 0, so it is set before use.
    /// </summary>
    int[] lineOrder;
    /// <summary>
    /// Counts down from visibleOnAdjust after each line-count change; while it is positive, the
    /// fade overrides the focus and won-line display.
    /// </summary>
    float linesVisibleTime = 0;
    public float visibleOnAdjust = 3;
    int focusingLineId = -1;
    /// <summary>
    /// Holds 1-based line numbers, so sprite i shows line i + 1.
    /// </summary>
    public int[] latestWonLine = new int[] {};

    /// <summary>
    /// Each entry is the 1-based line number for one row of a column, with row 0 at the bottom
    /// because the click height is measured up from the collider's bottom edge.
    /// </summary>
    readonly int[] lLineOrder = new int[] { 5, 3, 9, 7, 1, 6, 8, 2, 4 };
    readonly int[] rLineOrder = new int[] { 5, 3, 8, 7, 1, 6, 9, 2, 4 };

    void Start()
    {
        // Range 1 to 9 with a default of 9. Initialize runs this callback at once, so the label is
        // filled and the fade starts on the first frame.
        linesAdjustment.Initialize(1, 9, 9, (int value) =>
        {
            linesVisibleTime = visibleOnAdjust;
            lblLines.text = GameText.DuLong_Line + ": " + value;
            if (DuLongMenuController.instance)
			{
				DuLongMenuController.instance.refreshBetSum ();
			}
        });
    }

    void Update()
    {
        if (Input.GetMouseButton(0))
        {
            // Casting to Vector2 drops z. A zero-direction raycast returns whatever collider lies
            // at that point.
            var mousePos = (Vector2)mainCam.ScreenToWorldPoint(Input.mousePosition);
            var raycast = Physics2D.Raycast(mousePos, Vector2.zero);

            BoxCollider2D focusingRectCol = null;
            if (raycast)
            {
                if (raycast.collider == lNumCol || raycast.collider == rNumCol)
                {
                    focusingRectCol = raycast.transform.GetComponent<BoxCollider2D>();
                }
            }

            if (focusingRectCol)
            {
                var localClickPos = raycast.transform.InverseTransformPoint(raycast.point);
                // Shifts the local y from a centre origin to a bottom origin. Example: size.y 9
                // and a click at y 1.2 give 5.7, so row floor(9 / 9 * 5.7) = 5, which is line
                // lLineOrder[5] = 6. Min keeps a click exactly on the top edge at row 8.
                var localColPos = localClickPos + Vector3.up * focusingRectCol.size.y * .5f;
                var curFocusingLine = Mathf.Min(lLineOrder.Length - 1, Mathf.FloorToInt(lLineOrder.Length / focusingRectCol.size.y * localColPos.y));

                // Play the sound and pick the order only when the row changes, so holding still
                // does not repeat the sound.
                if (focusingLineId != curFocusingLine)
                {
                    focusingLineId = curFocusingLine;

                    if (raycast.collider == lNumCol)
                        lineOrder = lLineOrder;
                    else
                        lineOrder = rLineOrder;
                    DuLongMenuController.instance.playSound("check_line_thuong");
                }
            }
            else
            {
                focusingLineId = -1;
            }
        }
        else
        {
            focusingLineId = -1;
        }

        if (linesVisibleTime > 0)
        {
            linesVisibleTime -= Time.deltaTime;
        }

        for (int i = 0; i < lines.Length; ++i)
        {
            if (linesVisibleTime > 0)
            {
                // Rises from 0 to 1 as the countdown drains; for example, with visibleOnAdjust 3
                // and 1.5 s left it is 0.5. Only the first curValue sprites are shown.
                var timer = 1f - (1f / visibleOnAdjust) * linesVisibleTime;
                var alpha = i < linesAdjustment.curValue ? curveLinesVisible.Evaluate(timer) : 0;

                setSpriteAlpha(lines[i], alpha);
            }
            else
            {
                if (focusingLineId >= 0)
                {
                    // Gives 1 only to the sprite whose line number matches the focused row.
                    var alpha = focusingLineId >= 0
                                ? lineOrder[focusingLineId] - 1 == i
                                  ? 1 : 0
                                : 0;

                    setSpriteAlpha(lines[i], alpha);
                }
                else if (latestWonLine != null && latestWonLine.Length > 0)
                {
                    // PingPong moves between 0 and 0.4, so won lines pulse between alpha 0.2 and
                    // 0.6.
                    setSpriteAlpha(lines[i], Array.Exists(latestWonLine, (x) => x.Equals(i + 1))
                                                ? Mathf.PingPong(Time.time * 1.25f, .4f) + .2f : 0);
                }
                else
                {
                    setSpriteAlpha(lines[i], 0);
                }
            }
        }
    }

    void setSpriteAlpha(UISprite target, float alpha)
    {
        var color = target.color;
        // Writes the color only when alpha differs, so an unchanged widget is not reassigned each
        // frame.
        if (color.a != alpha)
        {
            target.color = new Color(target.color.r, target.color.g, target.color.b, alpha);
        }
    }
}

[Serializable]
public class QuantityAdjustment
{
    public UIButton buttonDecrease, buttonIncrease;
    public int minValue, maxValue;
    public int curValue;
    public int[] betMilestones;
    /// <summary>
    /// Index into betMilestones; it is meaningful only in milestone mode.
    /// </summary>
    int curBetId;

    Action<int> onChanged;

    /// <summary>
    /// refreshButtons fires onChanged right away with the default. EventDelegate.Set replaces
    /// earlier handlers, so calling this again does not stack clicks.
    /// </summary>
    public void Initialize(int minVal, int maxVal, int defaultVal, Action<int> onChanged)
    {
        minValue = minVal;
        maxValue = maxVal;
        curValue = defaultVal;
        this.onChanged = onChanged;
        refreshButtons();

        EventDelegate.Set(buttonDecrease.onClick, () =>
        {
            if (curValue > minValue)
            {
                // In milestone mode a click moves the index one step and applies that milestone
                // instead of adding or subtracting 1.
                var _usingDefault = betMilestones != null && betMilestones.Length > 0;

                if (_usingDefault)
                    curBetId--;

                SetValue(!_usingDefault ? curValue - 1 : betMilestones[curBetId]);
            }
        });

        EventDelegate.Set(buttonIncrease.onClick, () =>
        {
            if (curValue < maxValue)
            {
                var _usingDefault = betMilestones != null && betMilestones.Length > 0;

                if (_usingDefault)
                    curBetId++;

                SetValue(!_usingDefault ? curValue + 1 : betMilestones[curBetId]);
            }
        });
    }

    /// <summary>
    /// Min and max come from the first and last entries, so index stepping agrees with the button
    /// limits when the array ascends. The array is stored after the inner call, so the first
    /// callback runs before milestone mode is set.
    /// </summary>
    public void Initialize(int[] betMilestones, int defaultIndex, Action<int> onChanged)
    {
        Initialize(betMilestones[0], betMilestones[betMilestones.Length - 1],
                   betMilestones[defaultIndex], onChanged);

        this.betMilestones = betMilestones;
        curBetId = defaultIndex;
    }

    /// <summary>
    /// Reapplies the current value so that it is clamped into the new range.
    /// </summary>
    public void SetMinMax(int minVal, int maxVal)
    {
        minValue = minVal;
        maxValue = maxVal;
        SetValue(curValue);
    }

    /// <summary>
    /// In milestone mode a value not in the array is ignored completely: there is no clamp, no
    /// button refresh and no callback. With duplicates, the first match wins.
    /// </summary>
    public void SetValue(int value)
    {
        if (betMilestones != null && betMilestones.Length > 0)
        {
            var betId = Array.FindIndex(betMilestones, (x) => x == value);

            if (betId < 0)
                return;

            if (curBetId != betId)
            {
                curBetId = betId;
            }
        }
        // Example: with range 1 to 9, a value of 12 becomes 9.
        curValue = Mathf.Clamp(value, minValue, maxValue);
        refreshButtons();
    }

    void refreshButtons()
    {
        buttonDecrease.isEnabled = curValue > minValue;
        buttonIncrease.isEnabled = curValue < maxValue;

        // Runs on every SetValue, even when the value has not changed.
        if (onChanged != null)
        {
            onChanged(curValue);
        }
    }
}

public class Slot : MonoBehaviour
{
    public UIWidget widget;
    public UISprite background, overlayBg;

    public UILabel content;

    /// <summary>
    /// The setter's Vector2 becomes a Vector3 with z set to 0, and the getter drops z.
    /// </summary>
    public Vector2 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    public int holdingDataId { get; set; }
}

public class WonVFX : MonoBehaviour
{
    public ParticleSystem particlesOfCoin;
    public UISprite wonTitle;
    public UILabel wonValue;

    public float autoHideAfter;
    public float scoreIncreaseDur, scoreScaleDur;
    public AnimationCurve scoreIncreasing, scoreScaling;

    int scoreTarget;
    /// <summary>
    /// Runs from 0 up to autoHideAfter; while it is below that, Update keeps animating the score.
    /// </summary>
    float hideTimer;

    void Update()
    {
        if (hideTimer < autoHideAfter)
        {
            hideTimer = Mathf.Min(autoHideAfter, hideTimer + Time.deltaTime);

            //_Execute increasing
            var timer1 = 1f / scoreIncreaseDur * Mathf.Min(scoreIncreaseDur, hideTimer);
            var temp1 = string.Format("{0:#,##0.##}", Mathf.RoundToInt(scoreIncreasing.Evaluate(timer1) * scoreTarget));
            if (!wonValue.text.Equals(temp1))
            {
                wonValue.text = temp1;
            }

            //_Execute scaling
            var timer2 = 1f / scoreScaleDur * Mathf.Min(scoreScaleDur, hideTimer);
            var temp2 = Vector3.one * scoreScaling.Evaluate(timer2);
            if (wonValue.transform.localScale != temp2)
            {
                wonValue.transform.localScale = temp2;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // The first click jumps to the end of the longer animation, and a later click ends
                // the display.
                var fasterTarget = Mathf.Max(scoreIncreaseDur, scoreScaleDur);

                if (hideTimer < fasterTarget)
                {
                    hideTimer = fasterTarget;
                }
                else
                {
                    //_allow user hide vfx by click
                    hideTimer = autoHideAfter;
                }
            }
        }
        else if (hideTimer == autoHideAfter)
        {
            hideTimer += 1;
            SetFuckingUp(null);
        }
    }

    /// <summary>
    /// The title picks the sprite, particle rate and durations. An empty title, "LOSE" or any title
    /// not listed leaves the rate at 0 and takes the hide branch. immediately starts at the final
    /// score and scale.
    /// </summary>
    public void SetFuckingUp(string title, int value = 0, bool immediately = false)
    {
        float particleRate = 0;

        if (string.IsNullOrEmpty(title) || title.Equals("LOSE"))
        {
            wonTitle.spriteName = string.Empty;
        }
        else
        {
            switch (title)
            {
                case "WIN":
                    wonTitle.spriteName = "dulong_win";
                    particleRate = 0.1f;
                    scoreIncreaseDur = 2;
                    scoreScaleDur = 2.25f;
                    break;

                case "BIG_WIN":
                    wonTitle.spriteName = "dulong_bigwin";
                    particleRate = 25f;
                    scoreIncreaseDur = 2.5f;
                    scoreScaleDur = 2.75f;
                    break;

                case "BINGO":
                    wonTitle.spriteName = "dulong_jackpot";
                    particleRate = 30f;
                    scoreIncreaseDur = 3;
                    scoreScaleDur = 3.25f;
                    break;
            }

            wonTitle.MakePixelPerfect();
        }

        if (particleRate > 0)
        {
            particlesOfCoin.emissionRate = particleRate;
            particlesOfCoin.Play();

            // Starting at the longer duration makes the next Update show the full score and the
            // final scale.
            hideTimer = immediately ? Mathf.Max(scoreIncreaseDur, scoreScaleDur) : 0;
            scoreTarget = value;
            wonValue.text = "0";
            wonTitle.GetComponent<TweenAlpha>().ResetToBeginning();
            wonTitle.GetComponent<TweenScale>().ResetToBeginning();
            wonTitle.GetComponent<TweenAlpha>().PlayForward();
            wonTitle.GetComponent<TweenScale>().PlayForward();
        }
        else
        {
            particlesOfCoin.Stop();
            // Puts the timer at its end, so Update stops the count-up and scaling.
            hideTimer = autoHideAfter;
            wonValue.text = string.Empty;
        }
    }
}

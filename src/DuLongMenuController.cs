/*
 * Drives a five-reel, three-row slot machine. Start lays out a 5x4 grid of cloned slots, wires the
 * bet, auto-count and button handlers, and requests the jackpot. Spin and auto both run autoSpin,
 * which checks the balance and runs spinning each round. spinning posts bet and line count, builds
 * a per-reel strip ending in the server's result, and scrolls it frame by frame until curLine
 * passes maxLine, then shows the win. curState, set by the buttons and read by Update and
 * autoSpin, controls button states and whether auto continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serialized with MzConverter.ToJson as the spin request body, with the field names as keys.
/// </summary>
struct DuLongRequestParam
{
    public int bet;
    public int line_select;

    public DuLongRequestParam(int bet, int line_select)
    {
        this.bet = bet;
        this.line_select = line_select;
    }
}

#pragma warning disable 0649 // Field 'field' is never assigned to, and will always have its default value null
class DuLongResult_Jackpot
{
    public int jackpot;
}

/// <summary>
/// result is a flat row-major list that data2ReelLine turns into [reel, row]. line_success goes to
/// paylines, and win_type "WIN" selects one sound, any other value the other.
/// </summary>
class DuLongResult_Spin
{
    public int[] result;
    public string win_type;
    public int[] line_success;
    public int[][] index_line_success;
    public int reward_point;
    public NganPhieu_Change nganphieu_change;
    public int jackpot;
}
#pragma warning restore 0649
public class DuLongMenuController : MzMenuController
{
    const int reelCount = 5;
    const int lineCount = 3;
    /// <summary>
    /// One more than lineCount. Row 0 is an extra slot above the three result rows, left empty by
    /// Start and filled while scrolling.
    /// </summary>
    const int slotsPerReel = 4;
#pragma warning disable 0414 // Field 'field' is never assigned to, and will always have its default value null
    /// <summary>
    /// Auto versus normal rolling decides whether autoSpin continues after a round. spinning also
    /// writes the literal 0 for idle.
    /// </summary>
    const int STATE_IDLE = 0;
    const int STATE_ROLLING_NORMAL = 1;
    const int STATE_ROLLING_AUTO = 2;
#pragma warning restore 0414

    [Header("Configuration")]
    [Tooltip("Absolute rounds number will rolling per reel (excluded final round)")]
    public int[] reelRounds = new int[reelCount];
    [Tooltip("How many round per second")]
    public float roolSpeed = 1f;

    [Header("Inspector")]
    public UIPanel slotsPanel;
    public Slot slotPrototype;
    public Paylines paylines;
    public UIButton btnSpin;
    public string[] itemsData;
    public QuantityAdjustment betQA;
    public QuantityAdjustment autoQA;
    public UIButton btnAuto;
    public UIButton btnBetAll;
    public UIButton btnInfo;
    public UIButton btnMoreMoney;
    public UIButton btnBack;
    public UILabel lblBet;
    public UILabel lblBetSum;
    public UILabel lblWon;
    public UILabel lblAuto;
    public UILabel lblNganPhieu;
    public UILabel lblTopFund;
    public WonVFX wonVfx;
    public DuLongHint hint;

    #region fields
    /// <summary>
    /// Row-major: slot i is on reel i % 5, row i / 5.
    /// </summary>
    Slot[] slots = new Slot[slotsPerReel * reelCount];
    /// <summary>
    /// The last shown result as [reel, row]. Start seeds it at random, and each spin replaces it
    /// with the server's result.
    /// </summary>
    int[,] latestResult = new int[0, 0];
    int dataContent = 0;
    int curState = STATE_IDLE;
    bool[] reelCompleted = new bool[reelCount];
    /// <summary>
    /// Scroll progress in rows. Each reel stops at reelRounds[reel] * lineCount, and the spin
    /// button can jump it forward.
    /// </summary>
    float curLine;
    float minLine;
    float maxLine;
    /// <summary>
    /// Cost of the current spin (lines times bet), set in autoSpin and deducted locally in
    /// spinning.
    /// </summary>
    int requiredNP;
    AudioClip[] soundsData;
    #endregion

    #region Propertys
    public static DuLongMenuController instance { get; private set; }

    /// <summary>
    /// Random.Range excludes its int maximum, so ids run from 1 to itemsData.Length; fillDataToSlot
    /// maps id n to itemsData[n - 1].
    /// </summary>
    int rndItem()
    {
        return UnityEngine.Random.Range(1, itemsData.Length + 1);
    }
    #endregion



    void Start()
    {
        instance = this;

        minLine = Mathf.Min(reelRounds) * lineCount;
        maxLine = Mathf.Max(reelRounds) * lineCount;
        latestResult = data2ReelLine(new int[] {
            rndItem(), rndItem(), rndItem(), rndItem(), rndItem(),
            rndItem(), rndItem(), rndItem(), rndItem(), rndItem(),
            rndItem(), rndItem(), rndItem(), rndItem(), rndItem (),
        });
        // Sprite names are "dulong_item_" plus one of these entries.
        itemsData = new string[] { "kim", "moc", "thuy", "hoa", "tho", "diamon", "ruby", "rongden", "rongvang" };
        for (var i = 0; i < slots.Length; i++)
        {
            var clone = slots[i] = Instantiate(slotPrototype);
            clone.transform.SetParent(slotsPanel.transform);
            clone.transform.localScale = Vector3.one;
            float w = clone.widget.width;
            float h = clone.widget.height;
            int reel = i % reelCount;
            // For example, i = 12 gives reel 2, row 2.
            int lineIndex = Mathf.FloorToInt(i / (float)reelCount);
            // The five reels are centred horizontally; row 0 sits at the panel's top edge and each
            // row is one slot height lower.
            float line_x = (reel * w) - (w * reelCount / 2f);
            float line_y = (lineIndex * -h) + slotsPanel.height / 2f;
            clone.widget.SetRect(line_x, line_y, w, h);
            // Rows 1 to 3 show latestResult rows 0 to 2, and row 0 stays empty.
            if (lineIndex > 0)
            {
                fillDataToSlot(clone, latestResult[reel, lineIndex - 1]);
            }
        }
        slotPrototype.gameObject.SetActive(false);

        // Every bet change relabels the bet and recomputes the total.
        betQA.Initialize(new int[] { 50, 100, 200, 300, 500 }, 0,
        delegate (int value)
        {
            lblBet.text = GameText.DuLong_Bet + ": " + value.ToString();
            refreshBetSum();
        });
        autoQA.Initialize(1, 100, 10,
        delegate (int value)
        {
            lblAuto.text = value.ToString();
        });
        EventDelegate.Set(btnAuto.onClick, delegate ()
        {
            if (curState == STATE_IDLE)
            {
                curState = STATE_ROLLING_AUTO;
                // Clears any leftover coroutine. autoSpin is started by name so that
                // StopCoroutine("autoSpin") in spinning can stop it.
                StopAllCoroutines();
                StartCoroutine("autoSpin");
            }
        });
        EventDelegate.Set(btnSpin.onClick, delegate ()
        {
            if (curState == STATE_IDLE)
            {
                curState = STATE_ROLLING_NORMAL;
                StopAllCoroutines();
                StartCoroutine("autoSpin");
            }
            else
            {
                // A press mid-spin ends auto mode after this round. If curLine is below minLine -
                // lineCount, it jumps there so all reels finish sooner; with minLine 6, curLine 2
                // jumps to 3.
                if (curState == STATE_ROLLING_AUTO) curState = STATE_ROLLING_NORMAL;
                if (curLine < minLine - lineCount)
                {
                    curLine = minLine - lineCount;
                }
            }
        });
        EventDelegate.Set(btnBetAll.onClick, delegate () { betQA.SetValue(betQA.maxValue); });
        EventDelegate.Set(btnInfo.onClick, delegate () { ((Component)hint).gameObject.SetActive(true); });
        EventDelegate.Set(btnBack.onClick, delegate ()
        {
            HomeMenuController.staticScript.OnClickCloseMenu();
        });
        EventDelegate.Set(btnMoreMoney.onClick, onClickBtnMoreNP);
        lblWon.text = "0";
        ((Component)((Component)btnBack).transform.GetChild(0)).GetComponent<UILabel>().text = GameText.ClanMine_Back;
        ((Component)((Component)lblWon).transform.parent.Find("Label - Won (text)")).GetComponent<UILabel>().text = GameText.DuLong_Won + ":";

        lblNganPhieu.text = GameManager.playerUser.player.nganphieu.ToString();
        wonVfx.SetFuckingUp(null, 0, false);

        // request jackpot
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlDuLongJackpot,
        delegate (string result)
        {
            DuLongResult_Jackpot jackpotResult = MzConverter.JsonToObject<DuLongResult_Jackpot>(result);
            lblTopFund.text = string.Format("{0:#,##0.##}", jackpotResult.jackpot.ToString());
        }, null, -1));
    }

    public void playSound(string name)
    {
        // soundsData must already be loaded by EnableMenu, since Array.Find throws on a null
        // array. An unknown name finds nothing and plays nothing.
        AudioClip clip = Array.Find<AudioClip>(soundsData, delegate (AudioClip x)
        {
            return x.name.Equals(name);
        });
        if (clip) NGUITools.PlaySound(clip);
    }

    public void refreshBetSum()
    {
        // Total stake is active lines times bet per line; for example, 20 lines at 100 gives 2000.
        lblBetSum.text = GameText.DuLong_BetSum + ": " + (paylines.linesAdjustment.curValue * betQA.curValue);
        playSound("tang_muc_cuoc");
    }

    /// <summary>
    /// While not idle, this locks the auto, more-money and back buttons and swaps the spin button
    /// to its stop sprites. The spin button stays usable mid-spin only while a skip is still
    /// possible.
    /// </summary>
    void Update()
    {
        bool auto_idle = curState == STATE_IDLE;
        // Properties are written only on change, since Update runs every frame.
        if (btnAuto.isEnabled != auto_idle)
        {
            btnMoreMoney.isEnabled = btnBack.isEnabled = btnAuto.isEnabled = auto_idle;
        }

        var normalSprite = curState == STATE_IDLE ? "dulong_button_quay_none" : "dulong_button_stop_none";
        var pressedSprite = curState == STATE_IDLE ? "dulong_button_quay_active" : "dulong_button_stop_active";

        if (!btnSpin.normalSprite.Equals(normalSprite))
        {
            btnSpin.normalSprite = normalSprite;
        }

        if (!btnSpin.pressedSprite.Equals(pressedSprite))
        {
            btnSpin.pressedSprite = pressedSprite;
        }

        var spinBtnIsEnabled = curLine < minLine - lineCount || curState == STATE_IDLE;
        if (btnSpin.isEnabled != spinBtnIsEnabled)
        {
            btnSpin.isEnabled = spinBtnIsEnabled;
        }
    }

    void onClickBtnMoreNP()
    {
        PopupMenuController.staticScript.PopupVip.ShowPopup(0, true);
    }

    void fillDataToSlot(Slot slot, int data, bool highlight = false)
    {
        var idx = data - 1;
        // Ids outside 1..itemsData.Length, such as 0, clear the sprite.
        slot.background.spriteName = idx < 0 || idx >= this.itemsData.Length ? "" : "dulong_item_" + this.itemsData[idx];
        slot.holdingDataId = data;
    }

    /// <summary>
    /// Expects at most reelCount * lineCount values. For example, element 7 lands at reel 2, row 1.
    /// </summary>
    int[,] data2ReelLine(int[] originData)
    {
        var newData = new int[reelCount, lineCount];
        for (int i = 0; i < originData.Length; i++)
        {
            newData[i % reelCount, Mathf.FloorToInt(i / (float)reelCount)] = originData[i];
        }

        return newData;
    }

    /// <summary>
    /// Counts autoQA down from its value to its minimum, showing the remaining rounds, and checks
    /// the balance before each one. A normal spin also goes through here but stops after one round
    /// because curState is not auto.
    /// </summary>
    IEnumerator autoSpin()
    {
        for (int i = autoQA.curValue; i >= autoQA.minValue; --i)
        {
            requiredNP = paylines.linesAdjustment.curValue * betQA.curValue;
            if (GameManager.playerUser.player.nganphieu < requiredNP)
            {
                SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.MES_NOTENOUGHNP_BUY, requiredNP), onClickBtnMoreNP, null);

                break;
            }
            autoQA.SetValue(i);
            // Waiting on spinning means the next round starts only after the reels have stopped.
            yield return StartCoroutine("spinning");
            if (curState == STATE_ROLLING_AUTO)
            {
                // The pause between auto rounds is random, from 0.5 to 1 second.
                yield return new WaitForSeconds(UnityEngine.Random.value * .5f + .5f);
            }
            else
            {
                break;
            }
        }
        curState = STATE_IDLE;
    }

    IEnumerator spinning()
    {
        wonVfx.SetFuckingUp(null, 0, false);
        paylines.latestWonLine = new int[0];
        DuLongResult_Spin serverData = null;
        reelCompleted = new bool[reelCount];
        yield return StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlDuLongSpin, MzConverter.ToJson(new DuLongRequestParam(betQA.curValue, paylines.linesAdjustment.curValue)), delegate (string result)
        {
            serverData = MzConverter.JsonToObject<DuLongResult_Spin>(result);
        }, null, -1));
        // On a failed request this returns to idle and stops autoSpin, so no further auto rounds
        // run.
        if (serverData == null)
        {
            Debug.Log("Request failed");
            curState = 0;
            StopCoroutine("autoSpin");
            yield break;
        }

        #region prepare data
        // The stake is deducted locally at once so the label drops during the spin; the server's
        // own change is applied after the animation.
        var npChanged = new NganPhieu_Change { change = -requiredNP, remain = GameManager.playerUser.player.nganphieu - requiredNP };
        GameManager.playerUser.SetNganPhieuChange(npChanged, true);
        lblNganPhieu.text = GameManager.playerUser.player.nganphieu.ToString();

        var final_result = data2ReelLine(serverData.result);
        int[][/*reel count*/] data = new int[reelCount][/*row count*/];
        for (var i = 0; i < data.Length; i++)
        {
            // Each strip is reelRounds[i] * 3 lead-in rows plus 3 final rows. For example,
            // reelRounds 4 gives 15 entries.
            var numRow = data[i] = new int[(reelRounds[i] * lineCount) + lineCount];
            for (int j = 0; j < numRow.Length; j++)
            {
                // final_result[reelCount-1-r, l] reduces to final_result[i, length-1-j], so the
                // strip ends with result rows 2, 1, 0.
                var r = data.Length - 1 - i;
                var l = numRow.Length - 1 - j;
                if (j < numRow.Length - 3)
                {
                    // The first three entries repeat the previous result in reverse (j = 0 is row
                    // 2), so the spin starts from what was on screen; the rest are random.
                    numRow[j] = j >= latestResult.GetLength(1) ? rndItem() : latestResult[i, 2 - j];
                }
                else
                {
                    numRow[j] = final_result[reelCount - 1 - r, l];
                }
            }
        }
        latestResult = final_result;
        #endregion

        curLine = 0;
        do
        {
            for (int i = 0; i < slots.Length; i++)
            {
                var slot = slots[i];
                int reel = i % reelCount;
                int lineIndex = Mathf.FloorToInt(i / (float)reelCount);
                float maxLineEachReel = reelRounds[reel] * lineCount;
                // Capping at the reel's own stop point freezes reels with fewer rounds first.
                float line = Mathf.Min(curLine, maxLineEachReel);
                float x = (reel * slot.widget.width) - (slot.widget.width * reelCount / 2f);
                // The fractional part slides slots down by part of a row; whole rows are covered
                // by changing sprites through dataRow.
                float y = (Mathf.Repeat(line, 1f)) * -slot.widget.height;
                slot.widget.SetRect(x, y + lineIndex * -slot.widget.height + slotsPanel.height / 2f, slot.widget.width, slot.widget.height);
                var dataRow = Mathf.FloorToInt(line) - lineIndex + slotsPerReel - 1;
                if (dataRow < data[reel].Length)
                {
                    if (dataRow < maxLine + slotsPerReel - 1)
                    {
                        var num = data[reel][dataRow];
                        fillDataToSlot(slot, num, false);
                    }
                }
                else if (!reelCompleted[reel])
                {
                    // Once row 0 runs past the strip end, the reel counts as stopped and plays the
                    // stop sound once.
                    reelCompleted[reel] = true;
                    playSound("bam_quay");
                }
            }
            // roolSpeed is rounds per second, and each round is three rows.
            var newCurLine = curLine + Time.deltaTime * roolSpeed * lineCount;
            // Snaps to exactly maxLine once so one frame draws the final rows before the loop
            // exits.
            if (newCurLine >= maxLine && curLine < maxLine)
            {
                curLine = maxLine;
            }
            else
            {
                curLine = newCurLine;
            }

            yield return new WaitForEndOfFrame();
        } while (curLine <= maxLine);

        // show final result
        paylines.latestWonLine = serverData.line_success;
        lblWon.text = serverData.reward_point.ToString();
        lblTopFund.text = string.Format("{0:#,##0.##}", serverData.jackpot.ToString());
        // The server's balance change is applied after the animation, then the label is refreshed.
        GameManager.playerUser.SetNganPhieuChange(serverData.nganphieu_change, false);
        lblNganPhieu.text = GameManager.playerUser.player.nganphieu.ToString();
        if (serverData.reward_point > 0)
        {
            playSound(serverData.win_type.Equals("WIN") ? "thang_coins" : "thanglon_win");
        }
        // The effect is also told whether auto mode is still running.
        wonVfx.SetFuckingUp(serverData.win_type, serverData.reward_point, curState == STATE_ROLLING_AUTO);
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        // Clips are loaded each time the menu opens; DisableMenu unloads them and nulls the array.
        soundsData = Resources.LoadAll<AudioClip>("Sound/slot_machine");
    }

    public override void DisableMenu()
    {
        base.DisableMenu();

        if (soundsData != null)
        {
            for (int i = 0; i < soundsData.Length; i++)
            {
                Resources.UnloadAsset(soundsData[i]);
            }
            soundsData = null;
        }
    }
}

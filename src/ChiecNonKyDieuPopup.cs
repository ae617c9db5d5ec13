/*
 * Runs a wheel spin. The first open requests the view and fills up to twelve wheel slots with the
 * first item of each reward that has items. Those items are kept in _listItem in slot order for
 * later matching. The spin buttons post turn_rotation 1 or 10. The reply's first item is matched
 * to a slot, and Effect rotates sp3 by V1 full turns plus an angle derived from that slot's
 * position before showing the reward popup. isRunEffectReward blocks new spins from the request
 * until the effect ends or the request fails. Spin costs are recomputed from a locally decremented
 * turn_remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChiecNonKyDieuManager : MzMenuController
{
    public Transform ListItem;
    public GameObject sp3;
    public GameObject Gold1;
    public GameObject Gold2;
    public GameObject spSoLanFree;
    public GameObject BtnQuay1;
    public GameObject BtnQuay10;
    public TweenRotation tweensp3;     // hieu ung khi vao game se roll ra 

    public float timeScaleAndRotate3Item = 1.5f;   // time nhay len tram tu va rotate
    public float firstScale = 1.2f;


    public int V1 = 4;
    /// <summary>
    /// Turns used by the pending request. It is subtracted from turn_remain once the reply
    /// succeeds.
    /// </summary>
    int roundUsing;

    bool isRunEffectFirst;   // true : nếu đang chạy effec roll nhảy lên dưới giữa màn hình, # false 
    bool isRunEffectReward;  // true : nếu đang chạy effec quay
    int goldQuay10;
    int goldQuay1;

    /// <summary>
    /// Parallel to ListItemReward: index i in both refers to the same slot, which GetObjWillSelect
    /// relies on.
    /// </summary>
    List<ItemScript> _listItem = new List<ItemScript>();
    List<GameObject> _listItemReward = new List<GameObject>();
    CnkdScript _me = new CnkdScript();

    /// <summary>
    /// Collects the children of ListItem once and renames them item_00, item_01 and so on. If
    /// ListItem has no children, it is rescanned on every access.
    /// </summary>
    private List<GameObject> ListItemReward
    {
        get
        {
            if (_listItemReward.Count == 0)
            {
                for (int i = 0; i < ListItem.childCount; i++)
                {
                    _listItemReward.Add(ListItem.GetChild(i).gameObject);
                    _listItemReward[i].name = "item_" + i.ToString("00");
                }
            }
            return _listItemReward;
        }
    }

    private RewardScript rewardDisplay = new RewardScript();

    bool isInit;
    void InitData()
    {
        // isInit is set only by the view reply, so this guard does not cover a request that is
        // still pending.
        if (!isInit)
        {
            StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLuckyView, OnRequestViewSuccess));
        }
    }

    void OnRequestViewSuccess(string result)
    {
        CnkdScript cnkdScript = MzConverter.JsonToObject<CnkdScript>(result);
        _me = cnkdScript;
        int i = 0;
        // Rewards without items are skipped without using a slot. If reward 3 has no items, slot 3
        // shows reward 4's item. Filling stops after 12 slots.
        foreach (RewardScript item in _me.rewards)
        {
            if (i == 12)
            {
                break;
            }
            if (item.items != null)
            {
                ListItemReward[i].GetComponent<ItemObjectScript>().LoadItem(item.items[0], true);
                _listItem.Add(item.items[0]);
                ListItemReward[i].SetActive(true);
                i++;
            }
        }
        ResetA();
        ReLoadInfoLuckyStar();
        isInit = true;
    }
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        // On the first open, ResetA and the cost refresh run from the view reply instead of here.
        if (!isInit)
        {
            InitData();
            return;
        }
        ResetA();
        ReLoadInfoLuckyStar();
    }



    /// <summary>
    /// Stops any running effect by the name it was started with, restores sp3 to firstScale and
    /// points the rotation tween at zero.
    /// </summary>
    void ResetA()
    {
        if (isRunEffectFirst)
        {
            StopCoroutine("EffectFirst");
        }
        isRunEffectFirst = false;
        if (isRunEffectReward)
        {
            StopCoroutine("Effect");
        }
        isRunEffectReward = false;
        sp3.transform.localScale = new Vector3(firstScale, firstScale, firstScale);
        tweensp3.style = UITweener.Style.Once;
        tweensp3.to = new Vector3(0, 0, 0);        // reset vị trí

    }

    public override void DisableMenu()
    {
        if (isRunEffectFirst)
        {
            StopCoroutine("EffectFirst");
        }
        if (isRunEffectReward)
        {
            StopCoroutine("Effect");
            // The spin itself is a LeanTween rotation on sp3, so stopping the coroutine alone
            // would leave the wheel turning.
            LeanTween.cancel(sp3);
        }
        base.DisableMenu();
    }

    /// <summary>
    /// Scales sp3 down to 1 while the rotation tween plays once, both over timeScaleAndRotate3Item
    /// seconds.
    /// </summary>
    private IEnumerator EffectFirst()
    {
        isRunEffectFirst = true;
        tweensp3.to = new Vector3(0, 0, 0);
        tweensp3.duration = timeScaleAndRotate3Item;
        TweenScale.Begin(sp3, timeScaleAndRotate3Item, new Vector3(1, 1, 1));
        tweensp3.ResetToBeginning();
        tweensp3.Play();
        yield return new WaitForSeconds(timeScaleAndRotate3Item);
        isRunEffectFirst = false;
    }

    public void OnBtnQuay1_Click()
    {
        if (isRunEffectReward)
        {
            return;
        }
        roundUsing = 1;
        StartRequestQuay(1);
    }


    /// <summary>
    /// The target comes from the slot's angle to +X, in the range 0 to 180. Below the x axis it
    /// becomes negative, otherwise -(360 − angle), and then it is shifted. A slot at (1,-1) gives
    /// -45 and then 45. A slot at (0,1) gives -270 and then -180. Exactly -90 falls to the last
    /// branch and becomes -270.
    /// </summary>
    private IEnumerator Effect(GameObject tranfocus)
    {
        SuKienManager.StaticScript.Loading.SetActive(true);
        isRunEffectReward = true;
        // tính góc tương ứng cần quay
        float angle = Vector3.Angle(tranfocus.transform.localPosition, new Vector3(1, 0, 0));
        float zNew = angle;
        Vector3 vectran = tranfocus.transform.localPosition;
        if (vectran.y < 0)
        {
            zNew = zNew * -1;
        }
        else
        {
            zNew = (360 - angle) * -1;
        }

        if (zNew < -90)
        {
            zNew = zNew + 90;
        }
        else if (zNew < 0 && zNew > -90)
        {
            zNew = 90 - zNew * -1;
        }
        else
        {
            zNew = ((360 + zNew) * -1);
        }

        // V1 sets both the number of full backward turns and the tween length in seconds. With V1
        // = 4, the wheel turns -1440 degrees plus zNew over 4 s.
        float row = -360 * V1;
        row += zNew;

        LeanTween.rotateZ(sp3, row, V1).setEase(LeanTweenType.easeOutCubic);
        // Waits one second past the tween before showing the popup.
        yield return new WaitForSeconds(V1 + 1);
        PopupSuKienManager.StaticScript.ChiecNonKiDIeuPopup.EnablePopup(rewardDisplay);
        isRunEffectReward = false;
        SuKienManager.StaticScript.Loading.SetActive(false);
    }

    public void OnBtnQuay10_Click()
    {
        if (isRunEffectReward)
        {
            return;
        }
        roundUsing = 10;
        StartRequestQuay(10);
    }

    private GameObject GetObjWillSelect(ItemScript item)
    {
        // Slots are matched by parent_id and name; with no match null is returned and the spin
        // effect is skipped.
        int indexSelect = _listItem.FindIndex(x => x.parent_id.Equals(item.parent_id) && x.name.Equals(item.name));
        if (indexSelect >= 0)
        {
            return ListItemReward[indexSelect];
        }
        return null;
    }

    private void ReLoadInfoLuckyStar()
    {
        int turn = _me.turn_remain;
        spSoLanFree.GetComponent<UILabel>().text = string.Format("{0}: {1} {2}", GameText.EVT_MCTB_FREE, turn > 0 ? turn : 0, GameText.EVT_MCTB_TURN);
        int turnFree = turn < 0 ? 0 : turn;
        // A single spin is free while any free turn remains; otherwise it costs one lucky_rotation
        // price.
        goldQuay1 = turnFree > 0 ? 0 : GameManager.gameData.prices.lucky_rotation;
        // Ten spins cost (9 − free turns) × price. With 2 free turns and a price of 100, that is
        // 700.
        goldQuay10 = (9 - turnFree) * GameManager.gameData.prices.lucky_rotation;
        Gold1.GetComponent<UILabel>().text = goldQuay1.ToString();
        Gold2.GetComponent<UILabel>().text = goldQuay10.ToString();
        // Each button is enabled only when the player's coins cover its cost.
        BtnQuay1.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.coin >= goldQuay1;
        BtnQuay10.GetComponent<UIButton>().isEnabled = GameManager.playerUser.player.coin >= goldQuay10;
    }

    public void OnBtnHelpClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.MECUNGTHAMBAO));
    }



    /// <summary>
    /// The busy flag is set before sending, so a second click during the request is ignored. The
    /// fail handler clears it.
    /// </summary>
    private void StartRequestQuay(int num)
    {
        isRunEffectReward = true;
        JSONObject sendData = new JSONObject();
        sendData.AddField("turn_rotation", num);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlLuckyRotation, sendData.ToString(), OnRequestRotationSuccess, OnRequestRotationFail));
    }

    private void OnRequestRotationSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        rewardDisplay = reward;
        // Only the first returned item picks the slot to land on.
        GameObject objSelect = GetObjWillSelect(reward.items[0]);
        if (objSelect != null)
        {
            // Started by name so that StopCoroutine("Effect") in ResetA and DisableMenu can stop
            // it.
            StartCoroutine("Effect", objSelect);
        }
        else
        {
            isRunEffectReward = false;
            PopupSuKienManager.StaticScript.ChiecNonKiDIeuPopup.EnablePopup(rewardDisplay);
        }
        if (reward.coin_change != null)
        {
            GameManager.playerUser.SetCoinChange(reward.coin_change, false);
        }
        // Decremented locally instead of re-fetched. It can go below zero, and the display and
        // cost code treat that as 0.
        _me.turn_remain -= roundUsing;
        ReLoadInfoLuckyStar();
    }

    private void OnRequestRotationFail(RequestResult result)
    {
        isRunEffectReward = false;
    }
}

public class CnkdScript
{
    public int turn_remain { get; set; }
    public List<RewardScript> rewards { get; set; }
}

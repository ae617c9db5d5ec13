/*
 * Runs a box-reward spin in which the player stakes keys and a highlight steps around the reward
 * slots before it stops on the box the server returns. EnableMenu runs Init once to fill the slots
 * and key-button labels, then requests the current state. Each reply is parsed into
 * ViewResultData, kept in _lastResult and redrawn by ReloadDataView. An empty box_item_id means no
 * round is active: the key buttons are clickable and the star lines are hidden. Otherwise the
 * round is shown with its star level and claimable reward until the player accepts it as an item
 * or as keys, or spins again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BachBaoRuongManager : MzMenuController
{
    /// <summary>
    /// Assigned in Init only while it is still null, so the first instance that initializes keeps
    /// it.
    /// </summary>
    public static BachBaoRuongManager StaticScript;
    public List<GameObject> ListItemRandomReward;
    public List<Transform> ListLineStars;
    public Transform SelectStarObj;
    public Transform ToogleUseLockObj;
    public GameObject LblMyKey;
    public List<GameObject> ListBtnKeyUse;
    public GameObject LblKeyUse;
    public GameObject LblRewardCanAccept;
    public GameObject GroupNormal;
    public GameObject GroupActive;
    public GameObject BtnStart;
    public GameObject BtnContinue;
    public Transform PrefapStars;
    /// <summary>
    /// Index of the highlighted reward slot. ReloadDataView sets it to 0 or to the selected box,
    /// and the spin coroutine advances it from there, so each animation starts at the slot last
    /// shown.
    /// </summary>
    private int indexItemSelect = 0;
    private bool IsInit;
    /// <summary>
    /// Set by OnBtnStartClick. It is true only when a new round starts, and it tells
    /// OnRequestRotateSuccess to deduct the staked keys locally. Continuing a round deducts nothing
    /// here.
    /// </summary>
    private bool IsUsingItemKey;
    private List<BachBaoBoxItemData> listBoxItemData { get { return GameManager.gameData.pbox.list_box_item; } }
    private string keyId { get { return GameManager.gameData.pbox.key_id; } }
    private ItemData KeyData { get { return GameManager.gameData.GetItemData(keyId); } }
    /// <summary>
    /// Callers always get an object. It is blank when no key id is configured, and it is a
    /// placeholder carrying only parent_id when the player does not hold the key item.
    /// </summary>
    private ItemScript KeyItem
    {
        get
        {
            if (string.IsNullOrEmpty(keyId))
            {
                return new ItemScript();
            }
            ItemScript item = GameManager.playerUser.GetItemByParentId(keyId);
            if (item != null)
            {
                return item;
            }
            else
            {
                return new ItemScript()
                {
                    parent_id = keyId
                };
            }
        }
    }
    /// <summary>
    /// Resolves _lastResult.box_item_id to its box entry, then resolves that entry's parent id to
    /// the item definition whose name appears in the claim text.
    /// </summary>
    private ItemData GetItemDataSelect
    {
        get
        {
            BachBaoBoxItemData data = listBoxItemData.Find(x => x.id.Equals(_lastResult.box_item_id));
            return GameManager.gameData.items.Find(x => x.id.Equals(data.parent));
        }
    }
    /// <summary>
    /// Current round state, shared by the view, rotate and accept handlers. It starts as an empty
    /// object, so the empty-id checks read no round before the first reply arrives.
    /// </summary>
    private ViewResultData _lastResult = new ViewResultData();
    /// <summary>
    /// Index into both key_require_list and ListBtnKeyUse. -1 means no stake has been chosen.
    /// </summary>
    private int indexKeySelect = -1;
    #region Data
    /// <summary>
    /// Reads and writes the UIToggle on ToogleUseLockObj. Its value is sent as the "lock" field of
    /// each rotate request.
    /// </summary>
    private bool tgLockValue
    {
        get { return ToogleUseLockObj.GetComponent<UIToggle>().value; }
        set { ToogleUseLockObj.GetComponent<UIToggle>().value = value; }
    }
    #endregion
    /// <summary>
    /// Shape of both the view reply and the rotate reply. After a spin, key_use is overwritten
    /// locally with the chosen stake.
    /// </summary>
    private class ViewResultData
    {
        public string box_item_id { get; set; }
        public int star { get; set; }
        public int key_qtt { get; set; }
        public int item_qtt { get; set; }
        public int key_use { get; set; }
        public bool rotate_success { get; set; }
        public CoinChange coin_change { get; set; }
        public RewardScript reward { get; set; }
    }
    private void Init()
    {
        if (!IsInit)
        {
            IsInit = true;
            if (StaticScript == null)
            {
                StaticScript = this;
            }
            // Fills only as many slots as both lists allow. With 10 box entries and 8 slots, only
            // the first 8 entries are loaded and the rest are ignored.
            for (int i = 0; i < listBoxItemData.Count; i++)
            {
                if (i >= ListItemRandomReward.Count)
                {
                    break;
                }
                ListItemRandomReward[i].GetComponent<BachBaoItemRandomDetail>().LoadData(listBoxItemData[i]);
                ListItemRandomReward[i].SetActive(true);
            }
            for (int i = 0; i < ListBtnKeyUse.Count; i++)
            {
                // Each button label shows the key count at the same index of key_require_list, so
                // that list needs at least as many entries as there are buttons.
                ListBtnKeyUse[i].transform.Find("Label").GetComponent<UILabel>().text = GetKeyRequireByIndex(i).ToString();
            }
        }
    }
    private int GetKeyRequireByIndex(int index)
    {
        return GameManager.gameData.pbox.key_require_list[index];
    }
    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        Init();
        gameObject.SetActive(true);
        // The view is requested on every open, so the round state is refreshed even after Init has
        // already run.
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlBachBaoView, OnRequestGetViewSuccess));
    }
    private void OnRequestGetViewSuccess(string result)
    {
        _lastResult = MzConverter.JsonToObject<ViewResultData>(result);
        ReloadDataView();
    }
    private void ReloadDataView()
    {
        // IsLock is true when no round is active. Every branch below depends on it.
        bool IsLock = string.IsNullOrEmpty(_lastResult.box_item_id);
        BachBaoBoxItemData boxItemSelectData = listBoxItemData.Find(x => x.id.Equals(_lastResult.box_item_id));
        double qttBase = 0;
        indexItemSelect = 0;
        LblRewardCanAccept.GetComponent<UILabel>().text = string.Empty;
        if (!IsLock)
        {
            indexItemSelect = listBoxItemData.FindIndex(x => x.id.Equals(_lastResult.box_item_id));
            qttBase = boxItemSelectData.base_qtt;
        }
        for (int i = 0; i < ListItemRandomReward.Count; i++)
        {
            ListItemRandomReward[i].GetComponent<BachBaoItemRandomDetail>().BlurObj(boxItemSelectData == null ? string.Empty : boxItemSelectData.parent);
            ListItemRandomReward[i].GetComponent<BachBaoItemRandomDetail>().SelectObj(i == indexItemSelect && !IsLock);
        }
        for (int i = 0; i < ListLineStars.Count; i++)
        {
            ListLineStars[i].gameObject.SetActive(!IsLock);
            // Each line's quantity is base_qtt × key_use × star_increase[i]. For example, 2.5 × 1
            // × 1.1 = 2.75, which is formatted as "2.75" and ceiled to 3. With no round, qttBase
            // stays 0, so every line shows 0.
            double qttQuantity = (qttBase * _lastResult.key_use * GameManager.gameData.pbox.star_increase[i]);
            ListLineStars[i].transform.Find("LblDetail").GetComponent<UILabel>().text = Mathf.CeilToInt(float.Parse(qttQuantity.ToString("0.00"))).ToString("0");
        }
        SelectStarObj.gameObject.SetActive(!IsLock);

        LblMyKey.GetComponent<UILabel>().text = string.Format("{0}: [ffff00]{1}[-]", GameText.EVT_BBR_CURRENTKEY, KeyItem.quantity);
        for (int i = 0; i < ListBtnKeyUse.Count; i++)
        {
            // Key buttons accept clicks only while no round is active, so the stake cannot change
            // mid-round.
            ListBtnKeyUse[i].GetComponent<BoxCollider2D>().enabled = IsLock;
            if (IsLock)
            {
                ListBtnKeyUse[i].GetComponent<UIToggle>().value = false;
            }
            else
            {
                // The button whose required count equals the server's key_use becomes selected,
                // restoring indexKeySelect. If no button matches, indexKeySelect keeps its earlier
                // value.
                bool IsSelect = GetKeyRequireByIndex(i) == _lastResult.key_use;
                ListBtnKeyUse[i].GetComponent<UIToggle>().value = IsSelect;
                if (IsSelect)
                {
                    indexKeySelect = i;
                }
            }
        }
        if (IsLock)
        {
            indexKeySelect = -1;
        }
        else
        {
            // star is 1-based, so star 1 moves the marker under ListLineStars[0]. Zeroing the
            // local position centres it on that line.
            SelectStarObj.parent = ListLineStars[_lastResult.star - 1];
            SelectStarObj.localPosition = Vector3.zero;

            // Same product as the line label, but rounded to the nearest whole number instead of
            // ceiled, then raised to at least 1. For example, 0.2 rounds to 0 and becomes 1, and
            // 2.3 gives 2 here while its line shows 3.
            int x = int.Parse((qttBase * _lastResult.key_use * GameManager.gameData.pbox.star_increase[_lastResult.star - 1]).ToString("0"));
            if (x < 1)
            {
                x = 1;
            }
            LblRewardCanAccept.GetComponent<UILabel>().text = string.Format(GameText.BaoRuongRewarCanAccept, x.ToString("0") + " " + GetItemDataSelect.name, KeyData.name +
                " " + _lastResult.key_qtt);

            // Continue stays enabled only while star is below 6.
            BtnContinue.GetComponent<UIButton>().isEnabled = _lastResult.star < 6;

        }
        GroupNormal.SetActive(IsLock);
        GroupActive.SetActive(!IsLock);
        ReloadLabelUseKey();


    }

    /// <summary>
    /// Shows the choose-a-stake prompt while indexKeySelect is -1; otherwise shows the staked key
    /// count for the selected button.
    /// </summary>
    private void ReloadLabelUseKey()
    {
        if (indexKeySelect < 0)
        {
            LblKeyUse.GetComponent<UILabel>().text = GameText.EVT_BBR_CHOOSEQUANTITYKEY;
        }
        else
        {
            LblKeyUse.GetComponent<UILabel>().text = string.Format("{0} [ffff00]{1}[-] {2}", GameText.EVT_BBR_BETTED, GetKeyRequireByIndex(indexKeySelect), GameText.EVT_BBR_KEY);
        }
    }

    /// <summary>
    /// The reply's box id is turned into a slot index for the animation. An id missing from
    /// listBoxItemData gives -1, which the coroutine's step cap handles.
    /// </summary>
    private void OnRequestRotateSuccess(string result)
    {
        ViewResultData resultDetail = MzConverter.JsonToObject<ViewResultData>(result);
        if (IsUsingItemKey)
        {
            GameManager.playerUser.UsingItem(KeyItem, GetKeyRequireByIndex(indexKeySelect));
        }
        RandomToItemIndex(listBoxItemData.FindIndex(x => x.id.Equals(resultDetail.box_item_id)), resultDetail);
    }


    private void AcceptReward(string key)
    {
        JSONObject sendData = new JSONObject();
        sendData.AddField("type", key);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBachBaoAcceptReward, sendData.ToString(), OnAcceptRewardSuccess));
    }

    /// <summary>
    /// After the server accepts, box_item_id is cleared locally and the view is redrawn in the
    /// no-round state without another view request.
    /// </summary>
    private void OnAcceptRewardSuccess(string result)
    {
        RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(reward);
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);
        _lastResult.box_item_id = string.Empty;
        ReloadDataView();
    }

    public void OnBtnUseKeyClick(GameObject obj)
    {
        // The button's GameObject name must be its integer index; int.Parse throws on any other
        // name.
        indexKeySelect = int.Parse(obj.name);
        ReloadLabelUseKey();
    }

    public void OnBtnStartClick()
    {
        // A stake is required only when starting a new round. Continuing an active round skips
        // this check.
        if (indexKeySelect < 0 && string.IsNullOrEmpty(_lastResult.box_item_id))
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_BBR_PLEASECHOOSEQUANTITYKEY);
            return;
        }
        IsUsingItemKey = false;
        if (string.IsNullOrEmpty(_lastResult.box_item_id))
        {
            IsUsingItemKey = true;
            // A new round needs at least the staked number of keys. When short, a message is shown
            // and no request is sent.
            if (KeyItem.quantity < GetKeyRequireByIndex(indexKeySelect))
            {
                SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_BBR_NOTENOUGHKEY);
                return;
            }
        }
        LblRewardCanAccept.GetComponent<UILabel>().text = string.Empty;
        JSONObject sendData = new JSONObject();
        sendData.AddField("key_qtt", GetKeyRequireByIndex(indexKeySelect));
        sendData.AddField("lock", tgLockValue);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlBachBaoRotate, sendData.ToString(), OnRequestRotateSuccess));

    }
    /// <summary>
    /// Runs the slot animation as a coroutine, so the rotate reply handler returns immediately.
    /// </summary>
    private void RandomToItemIndex(int index, ViewResultData result)
    {
        StartCoroutine(StartEffectRandomItem(index, result));
    }

    /// <summary>
    /// Shows the loading overlay, then makes two laps of ListItemRandomReward.Count steps. Each
    /// step waits timeSpeed and grows it by the fraction gt, and gt itself grows by 0.001 per step,
    /// or by 0.0002 once the wait exceeds 0.7 s. Starting at 0.02, the second wait is 0.02 × 1.038
    /// ≈ 0.0208 and gt becomes 0.039.
    /// </summary>
    IEnumerator StartEffectRandomItem(int index, ViewResultData result)
    {
        SuKienManager.StaticScript.Loading.SetActive(true);
        int maxRound = 2;
        float timeSpeed = 0.02f;
        float gt = 0.038f;
        for (int i = 0; i < maxRound; i++)
        {
            for (int j = 0; j < ListItemRandomReward.Count; j++)
            {
                int currentIndex = indexItemSelect;
                UpIndexSelect(ref indexItemSelect);
                ListItemRandomReward[indexItemSelect].GetComponent<BachBaoItemRandomDetail>().SelectObj(true);
                ListItemRandomReward[currentIndex].GetComponent<BachBaoItemRandomDetail>().SelectObj(false);
                yield return new WaitForSeconds(timeSpeed);
                timeSpeed += timeSpeed * gt;
                if (timeSpeed > 0.7f)
                {
                    gt += 0.0002f;
                }
                else
                {
                    gt += 0.001f;
                }
               
            }
        }
        // Keeps stepping at the last delay until the highlight reaches the result. The cap stops
        // the loop after Count + 1 steps, so an index of -1 cannot spin forever.
        int count = 0;
        while (indexItemSelect != index)
        {
            int currentIndex = indexItemSelect;
            UpIndexSelect(ref indexItemSelect);
            ListItemRandomReward[indexItemSelect].GetComponent<BachBaoItemRandomDetail>().SelectObj(true);
            ListItemRandomReward[currentIndex].GetComponent<BachBaoItemRandomDetail>().SelectObj(false);
            yield return new WaitForSeconds(timeSpeed);
            count++;
            if (count > ListItemRandomReward.Count)
            {
                break;
            }
        }
        SuKienManager.StaticScript.Loading.SetActive(false);
        if (result.coin_change != null && result.coin_change.change != 0)
        {
            GameManager.playerUser.SetCoinChange(result.coin_change, true);
        }
        _lastResult = result;
        // Stores the stake in key_use so that ReloadDataView can compute quantities and restore
        // the selected key button.
        _lastResult.key_use = GetKeyRequireByIndex(indexKeySelect);
        // A reward in the reply ends the round at once and is credited. With no reward, a false
        // rotate_success ends the round with a miss message. Otherwise the round stays active,
        // showing its star and claim.
        if (result.reward != null)
        {
            GameManager.playerUser.AddReward(result.reward);
            PopupMenuController.staticScript.PopupReward.ShowPopup(result.reward, string.Empty, string.Empty);
            _lastResult.box_item_id = string.Empty;
        }
        else
        {
            if (_lastResult.rotate_success == false)
            {
                _lastResult.box_item_id = string.Empty;
                SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.EVT_BBR_YOUMISSPLZTRYAGAIN);
            }
        }
        ReloadDataView();
    }
    /// <summary>
    /// Wraps forward, so with 8 slots, index 7 becomes 0.
    /// </summary>
    private void UpIndexSelect(ref int index)
    {
        index += 1;
        if (index >= ListItemRandomReward.Count)
        {
            index = 0;
        }
    }

    /// <summary>
    /// Wraps backward, so index 0 becomes the last slot.
    /// </summary>
    private void BackIndexSelect(ref int index)
    {
        index -= 1;
        if (index < 0)
        {
            index = ListItemRandomReward.Count - 1;
        }
    }

    /// <summary>
    /// Turning the lock on asks for confirmation. Cancel switches the toggle back off, and OK
    /// leaves it on.
    /// </summary>
    public void OnTgLockClick()
    {
        if (tgLockValue)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.BaoRuongLockReward, 30),
                GameText.EVT_BBR_KEY2, OnClickOkConfirm, OnClickCancelConfirm);
        }
    }

    private void OnClickOkConfirm()
    {

    }

    private void OnClickCancelConfirm()
    {
        tgLockValue = false;
    }

    public void OnBtnAcceptRewardClick()
    {
        AcceptReward("ITEM");
    }

    public void OnBtnAcceptKeyClick()
    {
        AcceptReward("KEY");
    }

    /// <summary>
    /// Reuses the start path. With a round active, the key check and the local key deduction are
    /// both skipped.
    /// </summary>
    public void OnBtnContinueClick()
    {
        OnBtnStartClick();
    }

    public void OnBtnHelperClick()
    {
        PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.PBOX));
    }
}

/// <summary>
/// Event configuration. star_increase is indexed by star line and key_require_list by key button.
/// </summary>
public class BachBaoData
{
    public List<double> star_increase { get; set; }
    public List<BachBaoBoxItemData> list_box_item { get; set; }
    public string key_id { get; set; }
    public List<int> key_require_list { get; set; }
}

public class BachBaoBoxItemData
{
    public string id { get; set; }
    public string parent { get; set; }
    public string code { get; set; }
    public int star { get; set; }
    public double base_qtt { get; set; }
    public int quality { get; set; }
    /// <summary>
    /// Builds a new ItemScript on every read from id, parent and quality.
    /// </summary>
    public ItemScript itemScript
    {
        get
        {
            ItemScript item = new ItemScript();
            item.id = id;
            item.parent_id = parent;
            item.quantity = quality;
            return item;
        }
    }
}

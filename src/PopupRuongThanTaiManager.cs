/*
 * Shows one chest type's reward slots in a grid, asks the server what a spin costs and which slots
 * are already claimed, and runs a spin on request. EnablePopup fills the slots from
 * RuongThanTaiManager's chest data and posts the open request. The reply sets numKeyUsing and the
 * claimed list, which ReloadItemUsing and ReloadRewardNhan turn into the key label, the start
 * button state and the covering overlays. OnBtnStartClick posts the spin, and its reply starts
 * RunEffect, which moves a highlight across the slots, lands on the server's index and refreshes
 * the same state. Overlays come from two pools parked under Hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupRuongThanTaiManager : MonoBehaviour {

    public GameObject LblTitle;
    public GameObject LblQuantity;
    public GameObject Icon;
    public Transform GridItem;
    public GameObject BtnStart;
    public Transform Hidden;

    public Transform prefapChe;
    public Transform prefapYellow;

    private int curType;
    private bool validate;
    private int numKeyUsing;

    /// <summary>
    /// RunEffect's random phase keeps going while its accumulated time is below maxTime and steps
    /// every timeTurn seconds, so 3.0 / 0.1 gives roughly 30 random hops.
    /// </summary>
    private float maxTime = 3.0f;
    private float timeTurn = 0.1f;

    /// <summary>
    /// Pools of cloned overlays. An inactive entry counts as free, so hiding an overlay returns it
    /// to its pool.
    /// </summary>
    private List<Transform> listPrefapChe = new List<Transform>();
    private List<Transform> listPrefapYellow = new List<Transform>();

    /// <summary>
    /// Slot indices already claimed. Each one is used directly as an index into ListItem, so every
    /// value must lie within the grid.
    /// </summary>
    private List<int> listRewardNhan = new List<int>();

    /// <summary>
    /// indexStart is the highlighted slot and indexOld the one before it. GetIndexNext avoids both,
    /// so the highlight neither stays put nor steps straight back.
    /// </summary>
    private int indexStart;
    private int indexOld;

    private List<ItemScript> _listItemScript = new List<ItemScript>();

    private List<Transform> _listItem = new List<Transform>();
    /// <summary>
    /// Caches GridItem's children on first read and renames them item_00, item_01 and so on. Once
    /// filled, the cache is never rebuilt, so children added to the grid later are not seen.
    /// </summary>
    private List<Transform> ListItem
    {
        get
        {
            if (_listItem.Count == 0)
            {
                for (int i = 0; i < GridItem.childCount; i++)
                {
                    _listItem.Add(GridItem.GetChild(i));
                    _listItem[i].name = "item_" + i.ToString("00");
                }
            }
            return _listItem;
        }
        set
        {
            _listItem = value;
        }
    }

    /// <summary>
    /// Types 0, 1 and 2 select the copper, silver and gold lists and keys. Any other value yields
    /// an empty slot list and an empty title.
    /// </summary>
    public void EnablePopup(int type)
    {
        this.curType = type;

        PopupSuKienManager.StaticScript.EnablePopup();

        // Hides highlights left over from a previous spin and returns them to the pool.
        for (int i = 0; i < listPrefapYellow.Count; i++)
        {
            listPrefapYellow[i].gameObject.SetActive(false);
        }

        List<RewardScript> _listRs = GetListItemUsingByType(type);

        // Clears claimed marks until the open request answers with the current list.
        DisableAllListPrefap();

        int count = 0;

        _listItemScript.Clear();
        for (int i = 0; i < _listRs.Count; i++)
        {
            if (i < ListItem.Count)
            {
                // Only the first item of each reward entry is shown. Entries past the last grid
                // slot are dropped by the bound check above.
                ListItem[i].GetComponent<ItemObjectScript>().LoadItem(_listRs[i].items[0],true, string.Empty);
                _listItemScript.Add(_listRs[i].items[0]);
                ListItem[i].gameObject.SetActive(true);
                count++;
            }
        }

        if (count < (ListItem.Count - 1))
        {
            for (int i = count; i < ListItem.Count; i++)
            {
                ListItem[i].gameObject.SetActive(false);
            }
        }

        LblTitle.GetComponent<UILabel>().text = GetNameByType(curType);

        gameObject.SetActive(true);

        JSONObject param = new JSONObject();
        param.AddField("use_type", type);

        // This runs before the reply arrives, so the label and button first reflect the previous
        // numKeyUsing, which is zero on first open.
        ReloadItemUsing();

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlOpenRuongTt, param.ToString(), OnRequestOpenRuongTtSuccess, OnRequestOpenRuongTtFail));
    }

    private void OnRequestOpenRuongTtSuccess(string result)
    {

        RuongTtOpenResult _result = MzConverter.JsonToObject<RuongTtOpenResult>(result);

        numKeyUsing = _result.amount_key_open;

        ReloadItemUsing();

        listRewardNhan.Clear();

        if (_result.rewards_index != null && _result.rewards_index.Count > 0)
        {
            // Sorts in descending order by negating the comparison, e.g. [3, 10, 7] becomes [10,
            // 7, 3]. ReloadRewardNhan marks every listed slot regardless of order.
            _result.rewards_index.Sort(delegate(int a, int b)
            {
                return (-a.CompareTo(b));
            });
            listRewardNhan = _result.rewards_index;
            ReloadRewardNhan();
        }
    }

    /// <summary>
    /// Compares the owned key count with numKeyUsing. With 2 keys and a cost of 3, the label reads
    /// [ff0000]2[-]/3 in NGUI colour markup and the start button is disabled. With 3 or more keys
    /// it turns green and enabled. A missing key item counts as 0.
    /// </summary>
    private void ReloadItemUsing()
    {
        ItemScript _itemScript = GetItemUseByType(curType);
        ItemData _itemNew = GetMaterialByType(curType);

        int quantity = 0;
        if (_itemScript != null)
        {
            quantity = _itemScript.quantity;
        }

        AtlasManager.LoadSprite(Icon, _itemNew.code);

        string color = quantity < numKeyUsing ? "[ff0000]" : "[00ff00]";

        LblQuantity.GetComponent<UILabel>().text = color + quantity + "[-]/" + numKeyUsing;

        validate = quantity >= numKeyUsing;

        BtnStart.GetComponent<UIButton>().isEnabled = validate;
    }

    private void OnRequestOpenRuongTtFail(RequestResult result)
    {
    }

    public void DisablePopup()
    {
        gameObject.SetActive(false);

        PopupSuKienManager.StaticScript.DisablePopup();
    }

    public void OnBtnStartClick()
    {
        JSONObject param = new JSONObject();
        param.AddField("use_type", curType);

        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlGetRewardRuongTt, param.ToString(), OnRequestGetRewardSuccess, OnRequestGetRewardFail));
    }

    private void OnRequestGetRewardSuccess(string result)
    {
        RuongTtGetRewardResult _rs = MzConverter.JsonToObject<RuongTtGetRewardResult>(result);

        if (_rs.reward != null)
        {
            // The coroutine is started by name, so the method must keep the name RunEffect.
            StartCoroutine("RunEffect", _rs);
        }
        // The index is recorded even when reward is null, and before the animation ends.
        listRewardNhan.Add(_rs.reward_index);

        // Keys are deducted at the current numKeyUsing, before RunEffect applies open_next_key for
        // the next spin. The reward is credited immediately while the animation is still playing.
        GameManager.playerUser.UsingItem(GetItemUseByType(curType), numKeyUsing);
        GameManager.playerUser.AddReward(_rs.reward);
    }

    private IEnumerator RunEffect(RuongTtGetRewardResult reward)
    {
        // The loading overlay stays on for the whole animation.
        SuKienManager.StaticScript.Loading.SetActive(true);

        indexStart = 0;
        indexOld = 0;

        float countTime = 0;
        while (countTime < maxTime)
        {
            int indexNew = GetIndexNext();
            PlayNormalAtIndex(indexNew);
            indexOld = indexStart;
            indexStart = indexNew;
            yield return new WaitForSeconds(timeTurn);

            countTime += timeTurn;
        }

        // Walks one slot at a time toward the server's index. Going from 10 to 13 visits 11, 12
        // and 13. Only the final step plays the finish effect, and its returned duration is added
        // to the wait.
        while (indexStart != reward.reward_index)
        {
            if (reward.reward_index > indexStart)
            {
                int indexNew = indexStart + 1;
                indexOld = indexStart;
                indexStart = indexNew;

                yield return
                    new WaitForSeconds(PlayNormalAtIndex(indexNew, indexNew == reward.reward_index ? false : true) + timeTurn);
            }
            else
            {
                int indexNew = indexStart - 1;
                indexOld = indexStart;
                indexStart = indexNew;

                yield return
                    new WaitForSeconds(PlayNormalAtIndex(indexNew, indexNew == reward.reward_index ? false : true) + timeTurn);
            }
        }

        SuKienManager.StaticScript.Loading.SetActive(false);

        PopupMenuController.staticScript.PopupReward.ShowPopup(reward.reward, string.Empty, string.Empty);

        // A zero or negative open_next_key keeps the current cost.
        if (reward.open_next_key > 0)
        {
            numKeyUsing = reward.open_next_key;
        }

        // Refreshes the label and button with the new cost, then redraws the claimed marks, which
        // resets them once every slot is claimed.
        ReloadItemUsing();
        ReloadRewardNhan();

        for (int i = 0; i < listPrefapYellow.Count; i++)
        {
            listPrefapYellow[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Moves a free pooled highlight onto the slot. A normal step returns 0. The final step returns
    /// whatever PlayFinish returns, so the caller can wait for it.
    /// </summary>
    private float PlayNormalAtIndex(int indexNew, bool normal = true)
    {
        Transform _tem = GetPrefapYellow();
        _tem.parent = ListItem[indexNew];
        _tem.localPosition = Vector3.zero;

        if (normal)
        {
            _tem.GetComponent<PopupRttYellowController>().PlayNomal();
            return 0.0f;
        }

        return _tem.GetComponent<PopupRttYellowController>().PlayFinish();
    }

    /// <summary>
    /// Adds random offsets from ±1, ±5, ±6 and ±7, cumulatively, until the result lies in 0–23 and
    /// differs from both indexStart and indexOld. For example, from 0 with indexOld 0, drawing -1
    /// gives -1, which is rejected, then +7 gives 6, which is returned.
    /// </summary>
    private int GetIndexNext()
    {
        List<int> listRandom = new List<int>() { 1, -1, 6, -6, 5, -5, 7, -7 };
        int indexNext = indexStart;
        while (indexNext == indexOld || indexNext == indexStart || indexNext < 0 || indexNext > 23)
        {
            indexNext = indexNext + listRandom[Random.Range(0, listRandom.Count)];
        }

        return indexNext;
    }

    private void OnRequestGetRewardFail(RequestResult result)
    {
    }

    private string GetNameByType(int type)
    {
        if (type == 0)
        {
            return GameText.EVT_RTT_BRONZE_CHEST;
        }
        else if (type == 1)
        {
            return GameText.EVT_RTT_SILVER_CHEST;
        }
        else if (type == 2)
        {
            return GameText.EVT_RTT_GOLD_CHEST;
        }
        return string.Empty;
    }

    private List<RewardScript> GetListItemUsingByType(int type)
    {
        if (type == 0)
        {
            return RuongThanTaiManager.StaticScript._rtt.ruongthantai_copper;
        }
        else if (type == 1)
        {
            return RuongThanTaiManager.StaticScript._rtt.ruongthantai_silver;
        }
        else if (type == 2)
        {
            return RuongThanTaiManager.StaticScript._rtt.ruongthantai_gold;
        }
        return new List<RewardScript>();
    }

    /// <summary>
    /// Finds the player's first item whose parent_id matches the key id configured for the type.
    /// Returns null when the player holds none.
    /// </summary>
    private ItemScript GetItemUseByType(int type)
    {
        string keyId = string.Empty;
        if (type == 0)
        {
            keyId = GameManager.gameData.smithy_config.copper_key_id;
        }
        if (type == 1)
        {
            keyId = GameManager.gameData.smithy_config.silver_key_id;
        }
        if (type == 2)
        {
            keyId = GameManager.gameData.smithy_config.gold_key_id;
        }
        ItemScript _item = GameManager.playerUser.listItem.Find(x => x.parent_id.Equals(keyId));
        return _item;
    }

    /// <summary>
    /// Looks up the key's item definition in game data, which supplies the icon even when the
    /// player owns no keys.
    /// </summary>
    private ItemData GetMaterialByType(int type)
    {
        string keyId = string.Empty;
        if (type == 0)
        {
            keyId = GameManager.gameData.smithy_config.copper_key_id;
        }
        if (type == 1)
        {
            keyId = GameManager.gameData.smithy_config.silver_key_id;
        }
        if (type == 2)
        {
            keyId = GameManager.gameData.smithy_config.gold_key_id;
        }
        ItemData _item = GameManager.gameData.items.Find(x => x.id.Equals(keyId));
        return _item;
    }

    private void DisableAllListPrefap()
    {
        for (int i = 0; i < listPrefapChe.Count; i++)
        {
            listPrefapChe[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns the first inactive overlay in the pool, or clones a new one under Hidden at unit
    /// scale, named by its pool position. GetPrefapYellow follows the same pattern.
    /// </summary>
    private Transform GetPrefapChe()
    {
        Transform _item = listPrefapChe.Find(x => x.gameObject.activeSelf == false);
        if (_item != null) return _item;

        _item = Instantiate(prefapChe);
        _item.parent = Hidden;
        _item.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _item.name = "che_" + listPrefapChe.Count.ToString("00");
        listPrefapChe.Add(_item);

        return _item;
    }

    private Transform GetPrefapYellow()
    {
        Transform _item = listPrefapYellow.Find(x => x.gameObject.activeSelf == false);
        if (_item != null) return _item;

        _item = Instantiate(prefapYellow);
        _item.parent = Hidden;
        _item.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        _item.name = "yellow_" + listPrefapYellow.Count.ToString("00");
        listPrefapYellow.Add(_item);

        return _item;
    }

    /// <summary>
    /// Hides all marks, then places one on each claimed slot. When the claimed count reaches the
    /// slot count, the list is emptied, so a full board starts over unmarked.
    /// </summary>
    private void ReloadRewardNhan()
    {
        DisableAllListPrefap();

        if (listRewardNhan.Count >= ListItem.Count)
        {
            listRewardNhan.Clear();
        }

        for (int i = 0; i < listRewardNhan.Count; i++)
        {
            Transform _tem = GetPrefapChe();
            _tem.parent = ListItem[listRewardNhan[i]];
            _tem.localPosition = Vector3.zero;
            _tem.gameObject.SetActive(true);
        }
    }
}

/// <summary>
/// Reply to the open request, carrying the spin cost in keys and the slot indices already claimed.
/// </summary>
public class RuongTtOpenResult
{
    public int amount_key_open { get; set; }

    public List<int> rewards_index { get; set; }
}

/// <summary>
/// Reply to a spin, carrying the reward, its slot index and the next spin's cost, which is applied
/// only when positive.
/// </summary>
public class RuongTtGetRewardResult
{
    public RewardScript reward { get; set; }

    public int reward_index { get; set; }

    public int open_next_key { get; set; }
}

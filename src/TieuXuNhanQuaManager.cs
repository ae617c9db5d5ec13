/*
 * Shows a spend-reward track. On enable it fetches the player's hoarded coin and the reward tiers,
 * converts them to a list for an infinite scroll, and sets a progress bar toward the next tier.
 * Each row's item buttons open a detail popup, and a claim button posts the tier's id and coin
 * requirement. On success the reward is added to the player, the claimed tier is marked Accepted
 * in the cached list, and the whole scroll is reloaded from that list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class TieuXuNhanQuaManager : MzMenuController
{
    public List<NapXuNhanQuaScript> _nxnqScript = new List<NapXuNhanQuaScript>();
    public GameObject LblDaNap;
    public GameObject SliderKnb;
    public GameObject ScrollTichLuy;
    /// <summary>
    /// Holds the row whose claim was sent last; the success handler reads it to find which tier to
    /// mark.
    /// </summary>
    GameObject ItemClick;

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlGetTieuXuNhanQua, OnRequestGetSuccess, null));
    }

    void OnRequestGetSuccess(string result)
    {
        DebugManager.staticScript.DebugLog(result);
        NapXuNhanQuaInfoDetail nxnqCoin = MzConverter.JsonToObject<NapXuNhanQuaInfoDetail>(result);
        // The converted list is kept in the field so later claims can update it and reload the
        // scroll.
        _nxnqScript = nxnqCoin.ConvertToTxnqScript();
        ScrollTichLuy.GetComponent<InfiniteScroll>().LoadInfiniteScroll<NapXuNhanQuaScript>(_nxnqScript, OnUpdateInfiObject);
        LblDaNap.GetComponent<UILabel>().text = GameText.EVT_NXNQ_HAS_RECHARGE + ": [ffff00]" + nxnqCoin.coin_hoard + " " + GameText.EVT_NTL_KNB;
        // Starts from the last tier, then picks the first tier whose requirement exceeds the
        // hoard; the list must be non-empty. Example: with tiers 100, 500 and 1000 and a hoard of
        // 300, the target is 500 and the bar value is 0.6. With a hoard of 1200, no tier exceeds
        // it, so 1000 is used and the value is 1.2.
        int requireCoin = _nxnqScript[_nxnqScript.Count - 1].coinRequire;
        for (int i = 0; i < _nxnqScript.Count; i++)
        {
            if (_nxnqScript[i].coinRequire > nxnqCoin.coin_hoard)
            {
                requireCoin = _nxnqScript[i].coinRequire;
                break;
            }
        }
        // Multiplying by 1.0f makes the division floating-point even when both values are whole
        // numbers.
        SliderKnb.GetComponent<UIProgressBar>().value = nxnqCoin.coin_hoard / (requireCoin * 1.0f);
    }

    void OnUpdateInfiObject(GameObject obj)
    {
        List<GameObject> lstItem = obj.GetComponent<NapXuNhanQuaItemRewardDetail>().ListItem;
        for (int i = 0; i < lstItem.Count; i++)
        {

            GameObject itemObj = lstItem[i];

            // itemObj is declared inside the loop, so each lambda captures its own button rather
            // than the last one.
            EventDelegate.Set(itemObj.GetComponent<UIButton>().onClick, () => { ViewDetailItem(itemObj); });
        }
    }

    void ViewDetailItem(GameObject obj)
    {
        int index = 0;
        // The index comes from digits in the button name: a name containing 3 gives 2, one
        // containing 2 gives 1, and any other gives 0. The check for 3 runs last, so a name with
        // both digits maps to 2.
        if (obj.name.Contains("2"))
        {
            index = 1;
        }
        if (obj.name.Contains("3"))
        {
            index = 2;
        }
        ItemScript item = obj.transform.parent.GetComponent<NapXuNhanQuaItemRewardDetail>()._item.reward.listItemShow[index];

        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
    }

    public void OnBtnTichLuyClick()
    {
        // Closes the event menu before opening the recharge screen.
        SuKienManager.StaticScript.DisableMenu();
        HudController.staticScript.OnClickNapKnb();
    }

    public void OnBtnNhanThuongClick(GameObject item)
    {
        ItemClick = item;
        NapXuNhanQuaScript txnqScript = item.GetComponent<NapXuNhanQuaItemRewardDetail>()._item;
        if (txnqScript != null)
        {
            // A claim is sent only when the row's tier has a non-empty id.
            if (!string.IsNullOrEmpty(txnqScript.id))
            {
                JSONObject jClick = new JSONObject();
                jClick.AddField("reward_id", txnqScript.id);
                jClick.AddField("coin_require", txnqScript.coinRequire);
                StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlRewardTieuXuNhanQua, jClick.ToString(), OnRequestExchangeRewardSuccess, null));
            }
        }
    }

    void OnRequestExchangeRewardSuccess(string result)
    {
        RewardScript _itemRewardResult = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(_itemRewardResult);
        PopupMenuController.staticScript.PopupReward.ShowPopup(_itemRewardResult, string.Empty, string.Empty);
        NapXuNhanQuaScript itemNhan = ItemClick.GetComponent<NapXuNhanQuaItemRewardDetail>()._item;
        // The tier is matched on both id and coinRequire, so tiers that share an id stay distinct.
        _nxnqScript.Find(x => x.id.Equals(itemNhan.id) && x.coinRequire == itemNhan.coinRequire).Stt = NapXuNhanQuaScript.SttItem.Accepted;
        ScrollTichLuy.GetComponent<InfiniteScroll>().LoadInfiniteScroll<NapXuNhanQuaScript>(_nxnqScript, OnUpdateInfiObject);
    }

    public void OnBtnHelpClick()
    {

    }
}

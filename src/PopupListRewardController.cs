/*
 * A popup that passes a list of RewardListData to an InfiniteScroll, which builds one
 * ListRewardObjectItem row for each entry. Clicking a row opens the reward popup for that row's
 * reward. The callback given to ShowPopup is called with two nulls when the popup closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupListRewardController : MzPopupController
{
    public GameObject RewardScroll;

    private List<RewardListData> listRewardListData;
    private OnBossHkRespon onClosed;

    public void ShowPopup(List<RewardListData> listRewardListData, OnBossHkRespon closed = null)
    {
        base.OnShowPopup();
        this.gameObject.SetActive(true);
        this.listRewardListData = listRewardListData;
        LoadListReward();
        // The callback is stored only after the list is loaded, so while LoadListReward runs, the
        // callback from the previous show is still the one set.
        onClosed = closed;
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
        if (onClosed != null)
            onClosed(null, null);
    }

    public void LoadListReward()
    {
        RewardScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listRewardListData);
    }

    public void OnClickBtnClaimReward(GameObject sender)
    {
    }

    public void OnClickObject(GameObject obj)
    {
        var rw = obj.GetComponent<ListRewardObjectItem>();
        // Clicks on objects without a ListRewardObjectItem are ignored.
        if (rw == null) return;
        PopupMenuController.staticScript.PopupReward.ShowPopup(rw.rewardListdata.reward, rw.rewardListdata.description);
    }
}

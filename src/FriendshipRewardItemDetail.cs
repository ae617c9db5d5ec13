/*
 * Renders one reward row of the friendship reward list from a FriendshipDetailData. It shows item
 * slots for the reward, plus either a member-progress counter for milestone rows or a VIP label
 * for VIP rows, and tapping a slot opens item info.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendshipRewardItemDetail : InfiniteObject {

    public List<GameObject> listItemReward;
    public GameObject LblDetailCountMember;
    public GameObject LblCountMember, LblDetailVip, LblVip;

    public FriendshipDetailData _data;

    /// <summary>
    /// The format holds a colour code, the current member count and the required count.
    /// </summary>
    private string countDetail = "[{0}]{1}/{2}";

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(FriendshipDetailData))
        {
            LoadData((FriendshipDetailData)obj);
        }
    }

    private void LoadData(FriendshipDetailData data)
    {
        _data = data;
        ReloadData();
    }

    private void ReloadData()
    {
        List<ItemScript> _listItem = _data.reward.listItemShow;
        // Items beyond the number of slots are not shown, and slots beyond the item count are
        // hidden in the next loop.
        for (int i = 0; i < _listItem.Count; i++)
        {
            if (i < listItemReward.Count)
            {
                listItemReward[i].transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(_listItem[i]);
                listItemReward[i].SetActive(true);
            }
        }
        if (_listItem.Count < listItemReward.Count)
        {
            for (int i = _listItem.Count; i <listItemReward.Count; i++)
            {
                listItemReward[i].SetActive(false);
            }
        }

        LblCountMember.SetActive(!_data.isVip);
        LblDetailCountMember.SetActive(!_data.isVip);
        LblVip.SetActive(_data.isVip);
        LblDetailVip.SetActive(_data.isVip);
        if (!_data.isVip)
        {
            // The counter is red when there are not enough members (canAccept 2) and green
            // otherwise; for example, 2 invited for milestone 3 gives 2/3 in red.
            LblCountMember.GetComponent<UILabel>().text = string.Format(countDetail, _data.canAccept >= 2 ? "ff0000" : "00ff00", _data.countMem, _data.milestone);
        }
        else
        {
            LblVip.GetComponent<UILabel>().text = "[ffff00]VIP" + _data.milestone;
        }

    }

    public void OnViewItemDetail(GameObject obj)
    {
        int pos = -1;
        // Each slot object's name is its index into listItemShow, and a name that is not a number
        // does nothing.
        if (int.TryParse(obj.name, out pos))
        {
            ItemScript item = _data.reward.listItemShow[pos];
            PopupMenuController.staticScript.PopupItemInfo.ShowPopup(item, PopupItemInfoController.ItemInfoType.DetailInfo);
        }
    }
}

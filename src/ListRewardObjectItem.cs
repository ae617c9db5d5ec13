/*
 * A scroll row that shows one RewardListData as a description label and a grid of item slots. The
 * first load makes five copies of the first slot, named "1" to "5". Each load then fills and shows
 * one slot per listed item and hides the rest. A slot click turns the sender's name back into a
 * list index to open the item info popup.
 */
using System.Collections.Generic;
using UnityEngine;

public class ListRewardObjectItem : InfiniteObject
{
    public GameObject LblDescription;
    public List<GameObject> ListItem;
    public UIGrid gridItem;
    public RewardListData rewardListdata;

    private bool isInit;

    private void Init()
    {
        if (!isInit)
        {
            // Slot 0 is the template. The names 1..5 equal the list positions only when ListItem
            // starts with just that template, and OnClickSingleReward relies on this.
            for (int i = 1; i < 6; i++)
            {
                var obj = Instantiate(ListItem[0]);
                obj.name = i.ToString();
                obj.transform.parent = gridItem.transform;
                obj.transform.localScale = new Vector3(1, 1, 1);
                ListItem.Add(obj);
            }
            gridItem.Reposition();
            isInit = true;
        }
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        Init();
        if (obj.GetType() == typeof(RewardListData))
        {
            var data = (RewardListData)obj;
            LoadReward(data);
        }
    }

    void LoadReward(RewardListData _rewardListdata)
    {
        rewardListdata = _rewardListdata;
        LblDescription.GetComponent<UILabel>().text = rewardListdata.description;
        for (int i = 0; i < ListItem.Count; i++)
        {
            // Items past the slot count are not shown. With six slots, a reward of 8 items shows
            // only the first 6.
            if (i < rewardListdata.reward.listItemShow.Count)
            {
                ListItem[i].SetActive(true);
                ListItem[i].transform.GetChild(0).GetComponent<ItemObjectScript>().LoadItem(rewardListdata.reward.listItemShow[i]);
            }
            else
            {
                ListItem[i].SetActive(false);
            }
        }
        gridItem.Reposition();
    }

    public void OnClickSingleReward(GameObject sender)
    {
        // The sender's name is used as the index into listItemShow, so it must match the slot's
        // list position.
        var index = MzConverter.SafeConvertStringToInt(sender.name);
        PopupMenuController.staticScript.PopupItemInfo.ShowPopup(rewardListdata.reward.listItemShow[index]);
    }
}

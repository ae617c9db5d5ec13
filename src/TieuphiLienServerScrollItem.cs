/*
 * Renders one rank row of the cross-server event: the rank label, a chest sprite chosen by rank,
 * and up to three reward cells. A button to view the full reward appears when there are more than
 * three items. LoadItemInScroll stores the entry and redraws, and the preview button opens the
 * stored reward in a popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class TieuphiLienServerScrollItem : InfiniteObject
{
    public GameObject rewardPreview;

    public List<GameObject> listItemCell;
    public GameObject rewardInfo;

    public GameObject lblChisoXephang;
    public GameObject btnViewReward;

    public EventTieuphiLienServerReward reward = new EventTieuphiLienServerReward();

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(EventTieuphiLienServerReward))
        {
            UpdateUI((EventTieuphiLienServerReward)obj);
        }
    }

    void UpdateUI(EventTieuphiLienServerReward obj)
    {
        reward = obj;
        UpdateRewardItemInfo();
    }

    void UpdateRewardItemInfo()
    {
        lblChisoXephang.GetComponent<UILabel>().text = reward.rank.ToString();

        UISprite imgRuinRender = rewardInfo.transform.Find("Image").GetComponent<UISprite>();
        // Ranks 1 to 3 get their own sprite and number. Every other rank is labeled "4-10" and
        // shares one sprite, whatever its actual value.
        switch (reward.rank)
        {
            case 1:
                imgRuinRender.spriteName = "ruong_do";
                break;

            case 2:
                imgRuinRender.spriteName = "ruong_tim";
                break;

            case 3:
                imgRuinRender.spriteName = "ruong_xanh";
                break;

            default:
                lblChisoXephang.GetComponent<UILabel>().text = "4-10";
                imgRuinRender.spriteName = "ruong_lam";
                break;
        }

        List<ItemScript> items = reward.reward.listItemShow;


        // Example: five items show the first three cells plus the view button, while two items
        // show two cells with the button and third cell hidden. listItemCell needs at least three
        // cells whenever there are three or more items.
        bool moreThan3Item = false;
        int itemCount;
        if (items.Count > 3)
        {
            moreThan3Item = true;
            itemCount = 3;
        }
        else
        {
            moreThan3Item = false;
            itemCount = items.Count;
        }

        btnViewReward.SetActive(moreThan3Item);
        // Cells beyond itemCount are hidden after the fill, so a reused cell does not keep an
        // earlier row's content.
        for (int i = 0; i < itemCount; i++)
        {
            ItemScript itemData = items[i];
            listItemCell[i].transform.Find("Item").GetComponent<ItemObjectScript>().LoadItem(items[i], false);
            // A null entry is still passed to LoadItem, but its label shows "x0".
            int itemCountDisplay = 0;
            if (itemData != null)
            {
                itemCountDisplay = itemData.quantity;
            }
            listItemCell[i].transform.Find("Label").GetComponent<UILabel>().text = "x" + itemCountDisplay;
            listItemCell[i].SetActive(true);
        }
        for (int i = itemCount; i < listItemCell.Count; i++)
        {
            listItemCell[i].SetActive(false);
        }
    }

    public void OnBtnRewardPreviewClick()
    {
        PopupMenuController.staticScript.PopupReward.ShowPopup(reward.reward, "", "");
    }
}

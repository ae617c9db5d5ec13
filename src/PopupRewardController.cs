/*
 * Shows a reward popup that lists up to three items in fixed slots and switches to a scroll list
 * for more, resizing itself to fit. ShowPopup fills the labels and calls LoadReward. It turns the
 * camera viewport off, and ClosePopup turns it back on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupRewardController : MzPopupController
{
    public GameObject LblConfirm;
    public GameObject LblTitle;
    public GameObject ItemScroll,TableReward;
    public List<GameObject> listReward;

    RewardScript rewardScript;
    /// <summary>
    /// Example: 2 items fill slots 0 and 1, hide slot 2 and set the height to 175 + 2 * 100 = 375;
    /// 4 items use the scroll at a fixed 475.
    /// </summary>
    void LoadReward()
    {
        if (rewardScript.listItemShow.Count > 3)
        {
            ItemScroll.SetActive(true);
            GetComponent<UIWidget>().height = 475;
            ItemScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(rewardScript.listItemShow);
            for(int i = 0; i < listReward.Count; i++)
            {
                listReward[i].SetActive(false);
            }
        }
        else
        {
            ItemScroll.SetActive(false);
            // Loops to a fixed 3, so listReward needs at least three slots.
            for (int i = 0; i < 3; i++)
            {
                if (i < rewardScript.listItemShow.Count)
                {
                    listReward[i].SetActive(true);
                    listReward[i].GetComponent<RewardObjectItem>().LoadItem(rewardScript.listItemShow[i]);
                }
                else
                {
                    listReward[i].SetActive(false);
                }

            }
            GetComponent<UIWidget>().height = 175 +  rewardScript.listItemShow.Count * 100;
            TableReward.GetComponent<UITable>().Reposition();
            
        }
    }

    public void ShowPopup(RewardScript reward, string title = "", string lblConfirm = "")
    {
        // A null reward or an empty item list returns before OnShowPopup, leaving the popup
        // untouched.
        if (reward == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(lblConfirm))
        {
            lblConfirm = GameText.Lbl_Confirm;
        }
        if (MzUtilities.IsNullOrEmpty(reward.listItemShow))
        {
            return;
        }
        OnShowPopup();
        LblTitle.GetComponent<UILabel>().text = (!string.IsNullOrEmpty(title))? title : GameText.MENUPU_RANK_REWARD;
        LblConfirm.GetComponent<UILabel>().text = lblConfirm;
        this.gameObject.SetActive(true);
        // Must be set before LoadReward, which reads it.
        rewardScript = reward;
        LoadReward();
        CameraManager.staticScript.DisableViewPort();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
        CameraManager.staticScript.EnableViewPort();
    }


}

/*
 * Shows the reward tiers. ShowPopup sorts the shared loandau_config list in place by index before
 * loading the scroll, so other readers of that list see it sorted afterwards.
 */
using UnityEngine;
using System;

public class PopupLoanDauRankReward : MzPopupController
{
    [SerializeField]
    private InfiniteScroll RankRewardScroll;

    public void ShowPopup()
    {
        OnShowPopup();
        gameObject.SetActive(true);
        GameManager.gameData.loandau_config.Sort(CompareSkillDataLevel);
        RankRewardScroll.LoadInfiniteScroll(GameManager.gameData.loandau_config);
    }

    /// <summary>
    /// Ascending by index, passing through CompareTo's negative, zero or positive result.
    /// </summary>
    public int CompareSkillDataLevel(LoanDauConfig d1, LoanDauConfig d2)
    {
        int compareResul;
        compareResul = d1.index.CompareTo(d2.index);
        return compareResul;
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }
}

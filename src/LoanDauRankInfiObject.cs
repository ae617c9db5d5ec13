/*
 * Draws one reward-tier row in the reward-list scroll and loads only LoanDauConfig items. It sets
 * the name label and the rank icon from the config's code and keeps the config. OnClickBtnReward
 * hands that config's reward to the reward popup, so it needs a row to have been loaded first.
 */
using UnityEngine;

public class LoanDauRankInfiObject : InfiniteObject
{
    [SerializeField]
    private UILabel lblName;

    [SerializeField]
    private GameObject iconRank;

    [SerializeField]
    private UIButton btnRewward;

    private LoanDauConfig data;
    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(LoanDauConfig))
        {
            LoadRankReward((LoanDauConfig)obj);
        }
    }

    private void LoadRankReward(LoanDauConfig data)
    {
        this.data = data;
        lblName.text = data.name;
        AtlasManager.LoadSprite(iconRank, data.code);
    }

    public void OnClickBtnReward()
    {
        PopupMenuController.staticScript.PopupReward.ShowPopup(data.reward, string.Empty, string.Empty);
    }
}

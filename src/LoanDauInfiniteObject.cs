/*
 * Draws one row of the ranking scroll and keeps only LoanDauPlayerInfo items. It fills the rank,
 * name and point labels and shows the background sprite on odd ranks, so rows alternate. The fight
 * button is enabled only for other players who are not yet defeated.
 */
using UnityEngine;

public class LoanDauInfiniteObject : InfiniteObject
{
    [SerializeField]
    private UISprite background;

    [SerializeField]
    private UILabel lblIndex;

    [SerializeField]
    private UILabel lblName;

    [SerializeField]
    private UILabel lblPoint;

    [SerializeField]
    private UIButton btnFight;

    /// <summary>
    /// Read by LoanDauMenuController.OnClickBtnFight to get the id of the player to fight.
    /// </summary>
    public LoanDauPlayerInfo playerInfo;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(LoanDauPlayerInfo))
        {
            LoanDauPlayerInfo r = (LoanDauPlayerInfo)obj;
            LoadPlayer(r);
        }
    }

    private void LoadPlayer(LoanDauPlayerInfo info)
    {
        playerInfo = info;
        lblIndex.text = info.rank.ToString();
        lblName.text = info.name;
        lblPoint.text = info.point.ToString();
        background.gameObject.SetActive(playerInfo.rank % 2 == 1);


        btnFight.isEnabled = !playerInfo.isPlayer && !playerInfo.defeated;
    }
}

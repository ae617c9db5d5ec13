/*
 * Shows the join screen for the group chosen on the main menu: it posts the group id, then uses
 * the returned tong and kim member counts to fill each side's progress label, full marker and join
 * button. A failed request sends the manager back to the main view. The join buttons call the
 * manager with side 1 for tong and 0 for kim, but only while that side's button is enabled.
 */
using UnityEngine;

public class TongKimJoinMenu : MonoBehaviour
{
    public GameObject GroupType;
    public Transform TongGroup;
    public Transform KimGroup;


    /// <summary>
    /// Copy of the selected group; LoadDataGroup reads its max_member.
    /// </summary>
    InfoTongKimConfigDetail configDetail = new InfoTongKimConfigDetail();



    TkJoinDetail _joinDetail = new TkJoinDetail();
    public void EnableMenu()
    {
        InfoTongKimConfigDetail groupInfo = TongKimMainMenu.staticScript.InfoGroupSelect;
        configDetail = groupInfo;
        gameObject.SetActive(true);
        JSONObject request = new JSONObject();
        request.AddField("tongkim_id", groupInfo.id);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlJoinTongKim, request.ToString(),
            new RequestResponseSuccess(OnRequestJoinGroupSuccess), new RequestResponseFailure(OnRequestJoinGroupFail)));

        // The title is the index's color tag followed by the group name.
        GroupType.GetComponent<UILabel>().text = GetStrGroupByIndex(groupInfo.index) + groupInfo.name;
    }

    void OnRequestJoinGroupSuccess(string result)
    {
        _joinDetail = MzConverter.JsonToObject<TkJoinDetail>(result);
        // A side can be joined only while it leads the other by fewer than 10 members. Example:
        // tong 25 and kim 14 give 11, so tong's button is disabled, while kim (-11) stays enabled
        // unless full.
        LoadDataGroup(TongGroup, _joinDetail.tong, _joinDetail.tong - _joinDetail.kim < 10);
        LoadDataGroup(KimGroup, _joinDetail.kim, _joinDetail.kim - _joinDetail.tong < 10);
        GameManager.playerUser.SetSilverChange(_joinDetail.silver_change, false);
    }

    void OnRequestJoinGroupFail(RequestResult result)
    {
        TongKimManager.staticScript.EnableMenu(TongKimManager.StatusView.Main);
    }

    public void DisableMenu()
    {
        gameObject.SetActive(false);
    }

    private void LoadDataGroup(Transform group, int num, bool enable)
    {
        int max = configDetail.max_member;
        // The count takes one color tag once the side reaches max_member and another below it;
        // "[-]" ends the color.
        group.Find("LblProgress").GetComponent<UILabel>().text = (num >= max ? "[00ff00]" : "[ff0000]") + num + "[-]/" + max;
        group.Find("LblFull").gameObject.SetActive(num >= max);
        group.Find("BtnJoin").GetComponent<UIButton>().isEnabled = enable && num < max;
    }

    public void OnBtnJoinTongClick()
    {
        if (TongGroup.Find("BtnJoin").GetComponent<UIButton>().isEnabled)
        {
            TongKimManager.staticScript.JoinGroupToBattle(1);
        }
    }

    public void OnBtnJoinKimClick()
    {
        if (KimGroup.Find("BtnJoin").GetComponent<UIButton>().isEnabled)
        {
            TongKimManager.staticScript.JoinGroupToBattle(0);
        }
    }



    /// <summary>
    /// Indexes 0 to 2 each map to their own color tag; any other index yields an empty string.
    /// </summary>
    private string GetStrGroupByIndex(int index)
    {
        string tkColor = string.Empty;
        switch (index)
        {
            case 0:
                {
                    tkColor += ("[00fe00]");
                    break;
                }
            case 1:
                {
                    tkColor += ("[00bef2]");
                    break;
                }
            case 2:
                {
                    tkColor += ("[fe00fe]");
                    break;
                }
        }
        return tkColor;
    }

}


public class TkJoinDetail
{

    public int tong { get; set; }

    public int kim { get; set; }

    public SilverChange silver_change { get; set; }


}

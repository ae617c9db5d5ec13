/*
 * Shows a leaderboard from a row list the caller already built, with no request and no tabs.
 * ShowPopup stores the list and hands it to the InfiniteScroll, whose RankingObject rows render
 * it. Clicking a row opens the same view or add-friend menu as the main ranking popup, but reads
 * the row's singleDetail.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupSingleRankingController : MzPopupController
{
    public GameObject RankingScroll;
    List<SingleRankingDetailScript> listRankingDetail;
    bool isInit;

    private int CompareRanking(ApiRanking a1, ApiRanking a2)
    {
        return a1.index.CompareTo(a2.index);
    }
   
    public void ShowPopup(List<SingleRankingDetailScript> listRanking)
    {
        OnShowPopup();
        // The list is passed unchanged to the scroll, so the caller must already have set each
        // rank.
        listRankingDetail = listRanking;
        this.gameObject.SetActive(true);
        LoadRankingData();
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        this.gameObject.SetActive(false);
    }

    void LoadRankingData()
    {
        RankingScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listRankingDetail);
    }

    void ClearLeaderBoard()
    {
        RankingScroll.GetComponent<InfiniteScroll>().ClearDataScroll();
    }

    SingleRankingDetailScript focusRank;
    public void OnClickPlayer(GameObject sender)
    {
        // Rows with no id or with the player's own id get no menu; focusRank keeps the chosen row
        // for the callbacks, which take no arguments.
        SingleRankingDetailScript detail = sender.GetComponent<RankingObject>().singleDetail;
        if (!string.IsNullOrEmpty(detail.id) && !detail.id.Equals(GameManager.playerUser.player.id))
        {
            focusRank = detail;
            List<string> listBtnName = new List<string>();
            List<PopupQuickButtonController.OnClickButtonGroup> listOnClickBtn = new List<PopupQuickButtonController.OnClickButtonGroup>();
            // Friends get only the view action, others also get add-friend, paired by list
            // position.
            if (GameManager.playerUser.friendData.IsFriend(detail.id))
            {
                listBtnName = new List<string>
                {
                    GameText.MENUPU_WATCH
                };
                listOnClickBtn = new List<PopupQuickButtonController.OnClickButtonGroup>
                {
                    ViewPlayerInfo
                };
            }
            else
            {
                listBtnName = new List<string>
                {
                    GameText.MENUPU_WATCH,
                    GameText.MENUPU_ADDFRIEND
                };
                listOnClickBtn = new List<PopupQuickButtonController.OnClickButtonGroup>
                {
                    ViewPlayerInfo,
                    AddFriend
                };
            }
            PopupMenuController.staticScript.PopupQuick.ShowGroupButton(listBtnName, listOnClickBtn);
            // Places the menu 200 units to the right of the row in its local space, converted to
            // world space.
            PopupMenuController.staticScript.PopupQuick.SetPosition(sender.transform.TransformPoint(new Vector3(200, 0, 0)));
        }
    }

    void ViewPlayerInfo()
    {
        HomeMenuController.staticScript.ViewOtherPlayerInfo(focusRank.id);
        // Closes this popup once the profile view has been requested.
        ClosePopup();
    }

    void AddFriend()
    {
        HomeMenuController.staticScript.AddFriend(focusRank.id, focusRank.name);
    }
}

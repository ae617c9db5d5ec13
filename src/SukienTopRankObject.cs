/*
 * Draws one EventRankData entry in the event ranking scroll: avatar, level, name, clan, total
 * points and rank. Ranks up to 3 get medal sprites built from the rank number, and other ranks
 * show the number in a plain label.
 */
using UnityEngine;

public class SukienTopRankObject : InfiniteObject
{
    public GameObject Background;
    public GameObject Avatar;
    public GameObject LblName;
    public GameObject TopRank;
    public GameObject LblRank;
    public GameObject TopBg;
    public EventRankData rankData;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);

        // An exact type check, so entries of other types are ignored.
        if (obj.GetType() == typeof(EventRankData))
        {
            var playerData = (EventRankData)obj;
            LoadPlayer(playerData);
        }
    }

    void LoadPlayer(EventRankData data)
    {
        rankData = data;
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(rankData.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = rankData.level.ToString();

        var Name = rankData.name + "\n";
        Name += "[fc02fc]" + rankData.clan + "[-]\n";
        Name += "Tổng điểm: [D7801A]" + rankData.totalPoint + "[-]\n";

        LblName.GetComponent<UILabel>().text = Name;
        // Example: rank 2 uses the sprites "top_2_bg", "top_2" and "top_2_box".
        if (rankData.rank <= 3)
        {
            TopRank.SetActive(true);
            LblRank.SetActive(false);
            TopBg.SetActive(true);
            TopBg.GetComponent<UISprite>().spriteName = "top_" + rankData.rank + "_bg";
            TopRank.GetComponent<UISprite>().spriteName = "top_" + rankData.rank;
            Background.GetComponent<UISprite>().spriteName = "top_" + rankData.rank + "_box";
        }
        else
        {
            // For other ranks the medal sprites are hidden and the rank appears as text on the
            // plain "skill_list" background.
            TopRank.SetActive(false);
            LblRank.SetActive(true);
            TopBg.SetActive(false);

            LblRank.GetComponent<UILabel>().text = rankData.rank.ToString();
            Background.GetComponent<UISprite>().spriteName = "skill_list";
        }
    }


    public void OnClickRankingTab()
    {
    }
}

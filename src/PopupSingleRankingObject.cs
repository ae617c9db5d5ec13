/*
 * Renders one leaderboard row from either a RankingDetailScript or a SingleRankingDetailScript.
 * LoadItemInScroll picks the loader by the item's type. Each loader sets the avatar, the level and
 * a multi-line label, and keeps its item in the matching field while nulling the other. A click
 * handler reading rankingDetail or singleDetail therefore sees only the current item. Ranks of 3
 * or below get medal sprites, others a plain number.
 */
using UnityEngine;
using System.Text;

public class RankingObject : InfiniteObject
{
    public GameObject Background;
    public GameObject Avatar;
    public GameObject LblName;
    public GameObject TopRank;
    public GameObject LblRank;
    public GameObject TopBg;
    /// <summary>
    /// Read by PopupRankingController.OnClickPlayer; null while the row shows a
    /// SingleRankingDetailScript.
    /// </summary>
    public RankingDetailScript rankingDetail;
    public SingleRankingDetailScript singleDetail;

    void LoadPlayer(RankingDetailScript detail)
    {
        rankingDetail = detail;
        singleDetail = null;
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(detail.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = detail.level + "";
        // The label uses NGUI color tags, each closed by [-]; the clan line is always added, even
        // when the clan is empty.
        string description = detail.name + "\n";
        description += "[fc02fc]" + detail.clan + "[-]\n";
        // Example: unit "Points" with point 120 adds "Points: 120", the number colored.
        if(detail.isShowPoint)
        {
            description += detail.unit + ": [D7801A]" + detail.point + "[-]\n";
        }
        LblName.GetComponent<UILabel>().text = description;
        // Sprite names are built from the rank: rank 2 uses "top_2_bg", "top_2" and "top_2_box".
        // Any rank of 3 or below, 0 included, takes this branch.
        if (detail.rank <= 3)
        {
            TopRank.SetActive(true);
            LblRank.SetActive(false);
            TopBg.SetActive(true);
            TopBg.GetComponent<UISprite>().spriteName = "top_" + detail.rank + "_bg";
            TopRank.GetComponent<UISprite>().spriteName = "top_" + detail.rank;
            Background.GetComponent<UISprite>().spriteName = "top_" + detail.rank + "_box";
        }
        else
        {
            TopRank.SetActive(false);
            LblRank.SetActive(true);
            TopBg.SetActive(false);
            LblRank.GetComponent<UILabel>().text = detail.rank.ToString();
            Background.GetComponent<UISprite>().spriteName = "skill_list";
        }
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        // Compares exact types, so a subclass of either type matches neither branch and only the
        // base load runs.
        if(obj.GetType() == typeof(RankingDetailScript))
        {
            RankingDetailScript detail = (RankingDetailScript)obj;
            LoadPlayer(detail);
        }
        else if(obj.GetType() == typeof(SingleRankingDetailScript))
        {
            SingleRankingDetailScript detail = (SingleRankingDetailScript)obj;
            LoadSingleRanking(detail);
        }
    }

    void LoadSingleRanking(SingleRankingDetailScript detail)
    {
        rankingDetail = null;
        singleDetail = detail;
        AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(detail.code));
        Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = detail.level + "";
        StringBuilder description = new StringBuilder();
        description.AppendLine(detail.name);
        // Unlike LoadPlayer, an empty clan adds no line, and the description text takes the place
        // of the point line.
        if(!string.IsNullOrEmpty(detail.clan))
        {
            description.AppendLine("[fc02fc]" + detail.clan + "[-]");
        }
        description.AppendLine(detail.description);
        LblName.GetComponent<UILabel>().text = description.ToString();
        if (detail.rank <= 3)
        {
            TopRank.SetActive(true);
            LblRank.SetActive(false);
            TopBg.SetActive(true);
            TopBg.GetComponent<UISprite>().spriteName = "top_" + detail.rank + "_bg";
            TopRank.GetComponent<UISprite>().spriteName = "top_" + detail.rank;
            Background.GetComponent<UISprite>().spriteName = "top_" + detail.rank + "_box";
        }
        else
        {
            TopRank.SetActive(false);
            LblRank.SetActive(true);
            TopBg.SetActive(false);
            LblRank.GetComponent<UILabel>().text = detail.rank.ToString();
            Background.GetComponent<UISprite>().spriteName = "skill_list";
        }
    }
}
public class SingleRankingDetailScript
{ 
    public string code { get; set; }  
    public string id { get; set; }  
    public int level { get; set; }          
    public string name { get; set; } 
    public string clan { get; set; } 
    public int rank { get; set; }
    public string description { get; set; }
}

/*
 * Fills one rival slot of the PvP menu from a Rival and the current mode, or hides the slot when
 * the rival is null. The part of rival.code before the first underscore picks the class icon
 * sprite and the border sprite. The mode decides whether the slot shows rank and rewards or chaos
 * points with no reward text.
 */
using UnityEngine;

public class PvpPlayerObject : MonoBehaviour
{
    public GameObject LblRank;
    public GameObject LblName;
    public GameObject LblReward;
    public GameObject AvatarClass;
    public GameObject BtnFight;
    public GameObject ArtClass;


    /// <summary>
    /// Read by PvpMenuController.OnClickBtnFight to learn which rival was clicked; it is stored
    /// even when null.
    /// </summary>
    public Rival rival;

    public void LoadRival(Rival rival, PvpMenuController.PvpMode mode)
    {
        this.rival = rival;
        if (rival != null)
        {
            gameObject.SetActive(true);
            AtlasManager.LoadResourcesTexture(ArtClass, "Artwork/art_" + rival.code);
            string nameClass = string.Empty;
            // The border defaults to the code prefix itself, and three prefixes below reuse
            // another prefix's border.
            string nameBorder = rival.code.Split('_')[0];
            // A prefix not listed leaves nameClass empty, so the icon sprite requested is just
            // "name_".
            switch (rival.code.Split('_')[0])
            {
                case "thieulam": nameClass = "thieu_lam"; break;
                case "caibang": nameClass = "cai_bang"; break;
                case "ngamy": nameClass = "nga_my"; break;
                case "duongmon": nameClass = "duong_mon"; break;
                case "vodang": nameClass = "vo_dang"; break;
                case "ngudoc": nameClass = "ngu_doc"; nameBorder = "duongmon"; break;
                case "thiennhan": nameClass = "thien_nhan"; nameBorder = "caibang"; break;
                case "thuyyen": nameClass = "thuy_yen"; nameBorder = "ngamy"; break;

            }
            AtlasManager.LoadSprite(ArtClass.transform.parent.gameObject, "lc_border_" + nameBorder);
            AtlasManager.LoadSprite(AvatarClass.transform.Find("Icon").gameObject, "name_"+nameClass);
            // Runs after the sprite is loaded so the icon takes that sprite's native size.
            AvatarClass.transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
            AvatarClass.transform.Find("LblLevel").GetComponent<UILabel>().text = rival.level.ToString();
            if (mode == PvpMenuController.PvpMode.Normal)
            {
                LblRank.GetComponent<UILabel>().text = GameText.Pvp_Rank + ": " + rival.rank;
            }
            else if (mode == PvpMenuController.PvpMode.Server)
            {
                LblRank.GetComponent<UILabel>().text = GameText.LBL_REWARDPVPSERVER + ": " + rival.chaos_point;
            }
            string name = rival.name + "\n";
            name += GameText.METAPOWER + " [D7801A]" + rival.meta_power + "[-]";
            LblName.GetComponent<UILabel>().text = name;
            string des = string.Empty;
            des += GameText.LBL_REWARDCOIN + " [00ff00]" + rival.coin + "[-]\n";
            des += GameText.LBL_REWARDPVP + " [00ff00]" + rival.credit + "[-]";
            // The reward text is built in both modes but shown only in Normal; Server clears the
            // label.
            if (mode == PvpMenuController.PvpMode.Normal)
            {
                LblReward.GetComponent<UILabel>().text = des;
            }
            else if (mode == PvpMenuController.PvpMode.Server)
            {
                LblReward.GetComponent<UILabel>().text = string.Empty;
            }
        }
        else
        {
            gameObject.SetActive(false);
        }
        
    }
}

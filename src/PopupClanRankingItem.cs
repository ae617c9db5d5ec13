/*
 * Fills one row of a clan ranking list in one of three modes: a clan entry, a clan member entry,
 * or a damage entry matched to a member by id. Each setContent overload switches between the
 * single player avatar and the clan avatar group, writes the labels using NGUI bracket colour
 * markup, and ends with setRankingSprite, which picks the rank badge. Only the clan overload shows
 * or hides TopBg; the member and damage overloads leave it as it was.
 */
using UnityEngine;

public class PopupClanRankingItem : MonoBehaviour
{
    public UILabel clanName;
    public UILabel clanStyle;
    public UILabel clanMembers;
    public UILabel clanLevel;
    public UILabel clanLevelExt;

    public UISprite playerAvatar;
    public UISprite[] clanAvatar = new UISprite[3];
    public UISprite clanBrand;
    public GameObject Background;
    public GameObject TopBg;

    public void setContent(ClanDetails clanDetails, int rank)
    {
        playerAvatar.transform.parent.gameObject.SetActive(false);
        clanAvatar[0].transform.parent.gameObject.SetActive(true);
        PopupClanAvatarData.setViewObject(clanAvatar, clanDetails.avatar);
        clanName.text = clanDetails.name;
        // Yellow for a CHINHPHAI clan_type string and magenta for any other value, with the style
        // label chosen by the same test.
        clanName.color = clanDetails.clan_type == ClanType.CHINHPHAI.ToString() ? new Color(1, 1, 0) : new Color(1, 0, 1);
        clanStyle.text = clanDetails.clan_type == ClanType.CHINHPHAI.ToString() ? GameText.MENUPU_GUILD_LIGHTSIDE : GameText.MENUPU_GUILD_DARKSIDE;
        clanLevel.text = GameText.MENUPU_GUILD_LEVEL + ": " + clanDetails.level.ToString();
        // The member count is shown against a fixed cap, so 12 members reads "…: 12/50".
        clanMembers.text = GameText.CLAN_THANHVIEN + ": " + clanDetails.members.ToString()+"/50";
        clanLevelExt.text = clanDetails.level.ToString();



        // For example, rank 2 selects "top_2_bg" and "top_2_box"; rank 4 and above hide TopBg and
        // fall back to the "skill_list" box.
        if (rank <= 3)
        {
            TopBg.SetActive(true);
            TopBg.GetComponent<UISprite>().spriteName = "top_"+rank+"_bg";
            Background.GetComponent<UISprite>().spriteName = "top_"+rank+"_box";
        }
        else
        {
            TopBg.SetActive(false);
            Background.GetComponent<UISprite>().spriteName = "skill_list";
        }

        setRankingSprite(rank);
    }

    public void setContent(ClanMemberDetails memberDetails, int rank)
    {
        playerAvatar.transform.parent.gameObject.SetActive(true);
        clanAvatar[0].transform.parent.gameObject.SetActive(false);
        AtlasManager.LoadSprite(playerAvatar.gameObject, Common.StrAvatar( memberDetails.code));
        clanName.color = Color.white;
        clanName.text = "[FFFFCC]" + memberDetails.name + "[-]";
        // Both arrays are indexed by the cast position: 1 gives CLAN_THANHVIEN in "99CC00", 2
        // gives CLAN_TRUONGLAO in "CC9900" and 3 gives CLAN_BANGCHU in "9933FF". A position
        // outside 0–3 throws IndexOutOfRangeException.
        string[] arrColor = { "99CC00", "99CC00", "CC9900", "9933FF" };
        string[] arrName = { string.Empty, GameText.CLAN_THANHVIEN, GameText.CLAN_TRUONGLAO, GameText.CLAN_BANGCHU };
        clanStyle.text = "[" + arrColor[(int)memberDetails.position] + "]" + arrName[(int)memberDetails.position] + "[-]";
        clanLevel.text = string.Format("[FFFFCC]{0}: {1}[-]", GameText.MENUPU_GUILD_LEVEL, memberDetails.level.ToString());
        clanMembers.text = string.Format("[FFFFCC]{0}: {1}[-]", GameText.MENUPU_GUILD_DEDICATION_MEMBER, memberDetails.dedicate.ToString());
        clanLevelExt.text = memberDetails.level.ToString();
        // Unlike the clan overload, TopBg is not touched here, so it keeps the state left by the
        // row's previous content.
        if (rank <= 3)
        {
            Background.GetComponent<UISprite>().spriteName = "top_" + rank + "_box";
        }
        else
        {
            Background.GetComponent<UISprite>().spriteName = "skill_list";
        }
        setRankingSprite(rank);
    }

    public void setContent(PopupClanRanking.TopDamageItem damageDetails, int rank, System.Collections.Generic.List<ClanMemberDetails> extMembersDetails)
    {
        playerAvatar.transform.parent.gameObject.SetActive(true);
        clanAvatar[0].transform.parent.gameObject.SetActive(false);
        // Find returns null when no member's id equals the damage entry's pid. In that case the
        // labels and badge keep whatever the row showed before, and only a log line is printed.
        var member = extMembersDetails.Find(x => x.id.Equals(damageDetails.pid));
        if (member != null)
        {
            AtlasManager.LoadSprite(playerAvatar.gameObject, Common.StrAvatar(member.code));
            clanName.color = Color.white;
            clanName.text = "[FFFFCC]" + member.name + "[-]";
            // These arrays follow the same order as the member overload and have four
            // entries, so position here must be between 0 and 3.
            string[] arrColor = { "99CC00", "99CC00", "CC9900", "9933FF" };
            string[] arrName = { string.Empty, GameText.CLAN_THANHVIEN, GameText.CLAN_TRUONGLAO, GameText.CLAN_BANGCHU };
            clanStyle.text = "[" + arrColor[(int)member.position] + "]" + arrName[(int)member.position] + "[-]";
            clanLevel.text = string.Format("[FFFFCC]{0}: {1}[-]", GameText.MENUPU_GUILD_LEVEL, member.level.ToString());
            clanMembers.text = string.Format("[FFFFCC]{0}: {1}[-]", GameText.MENUPU_GUILD_TOTAL_DAMAGE, damageDetails.damage.ToString());
            clanLevelExt.text = member.level.ToString();
            setRankingSprite(rank);
        }
        else
        {
            print("[Clan] An error occruss: pid(" + damageDetails.pid + ") is not found");
        }
    }

    /// <summary>
    /// Ranks 1 to 3 use the "top_1" to "top_3" sprites with an empty number label. Any other rank,
    /// including 0, uses "top_cycle" with the number drawn on it; for example, rank 7 shows "7".
    /// </summary>
    void setRankingSprite(int rank)
    {
        bool topThree = (rank > 0 && rank < 4);
        clanBrand.spriteName = topThree ? "top_"+rank : "top_cycle";
        // This needs a child named "Rank" that carries a UILabel. MakePixelPerfect then resizes
        // the badge to the size of whichever sprite was chosen.
        clanBrand.transform.Find("Rank").GetComponent<UILabel>().text = topThree? string.Empty : rank.ToString();
        clanBrand.MakePixelPerfect();
    }
}

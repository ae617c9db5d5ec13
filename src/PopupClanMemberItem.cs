/*
 * One clan-member row in the infinite scroll list, filled when the scroll hands it a
 * ClanMemberDetails. It shows level, name, contribution and avatar, highlights the viewing
 * player's own row, and colours the position label by rank.
 */
using UnityEngine;

public class PopupClanMemberItem : InfiniteObject
{
	public UISprite	focusBorder;
	public UILabel	playerLevel;
	public UISprite	playerAvatar;
	public UILabel	labelName;
	public UILabel	labelPosition;
	public UILabel	labelDonate;
	public UISprite	spriteBg;

	public ClanMemberDetails clanMember;

	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll (obj);
		
		if (obj.GetType () == typeof(ClanMemberDetails)) {
			LoadMember((ClanMemberDetails)obj);
		}
	}

	public void LoadMember(ClanMemberDetails memDetails)
	{
		clanMember = memDetails;

		playerLevel.text = memDetails.level.ToString();
		labelName.text = memDetails.name;
		labelDonate.text = memDetails.dedicate.ToString();
		// The contribution caption goes on the UILabel of labelDonate's parent, so that parent
		// must carry a UILabel.
		AtlasManager.LoadSprite(playerAvatar.gameObject, Common.StrAvatar(memDetails.code));
		((labelDonate).transform.parent).GetComponent<UILabel> ().text = GameText.MENUPU_GUILD_CONTRIBUTE + ":";

		// A row whose id equals the current player's id gets the "map_box_3" background; every
		// other row gets "skill_list".
		spriteBg.spriteName = GameManager.playerUser.player.id.Equals(memDetails.id) ? "map_box_3" : "skill_list";

		// Master and Elder get their own text and colour; any other position is shown as a plain
		// member in green.
		if(clanMember.position == ClanDetails.ClanPosition.Master)
		{
			labelPosition.text = GameText.CLAN_BANGCHU;
			labelPosition.color = new Color(0.75f, 0f, 1f);
		}else if(clanMember.position == ClanDetails.ClanPosition.Elder)
		{
			labelPosition.text = GameText.CLAN_TRUONGLAO;
			labelPosition.color = new Color(0f, 0.35f, 1f);
		}else{
			labelPosition.text = GameText.CLAN_THANHVIEN;
			labelPosition.color = new Color(0.35f, 1f, 0f);
		}
	}
}

/*
 * One clan row in the infinite scroll list. When the scroll hands it a ClanDetails, it shows the
 * name, the master, the member count and the clan avatar. PutContent fills the same labels from
 * plain values and loads the three avatar sprites by name.
 */
using UnityEngine;

public class PopupClanGuildItem : InfiniteObject
{
	public ClanAvatarObject Avatar;

	public UISprite	avatarBorder;
	public UISprite	avatarBackground;
	public UISprite	avatarIcon;
	public UILabel labelLevel;
	public UILabel labelName;
	public UILabel labelMaster;
	public UILabel labelMembers;
	public UIButton buttonView;
	public ClanDetails clanDetail;

	[HideInInspector]
	public PopupClan_Panel_ChangeAvatar avatarPanel;

	
	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll (obj);
		
		// The exact type is compared, so a subclass of ClanDetails or any other object leaves the
		// row as the base class left it.
		if (obj.GetType () == typeof(ClanDetails)) {
			LoadClanDetails((ClanDetails)obj);
		}
	}
	
	private void LoadClanDetails(ClanDetails clanDetail)
	{
		this.clanDetail = clanDetail;
		labelName.text = clanDetail.name;

		// Clans whose type equals the CHINHPHAI name get a yellow name (1, 1, 0); every other type
		// gets magenta (1, 0, 1).
		labelName.color = (clanDetail.clan_type == ClanType.CHINHPHAI.ToString()) ? new UnityEngine.Color(1f, 1f, 0f) : new UnityEngine.Color(1f, 0f, 1f);

		labelMaster.text = GameText.CLAN_BANGCHU+": " + clanDetail.master;
		// The count is shown against a fixed 50; for example, 12 members reads "…: 12/50".
		labelMembers.text = GameText.CLAN_THANHVIEN+": " + clanDetail.members.ToString() + "/50";
		
		// The button's caption is the UILabel on its first child.
		buttonView.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.MENUPU_WATCH;
	
		Avatar.LoadClan(clanDetail);
	}

	public void PutContent(
		string name, string master, int members, int level, string[] avatar
		){
		labelName.text = name;
		labelLevel.text = level.ToString();
		labelMaster.text = GameText.CLAN_BANGCHU+": " + master;
		labelMembers.text = GameText.CLAN_THANHVIEN+": " + members.ToString() + "/50";

		buttonView.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.MENUPU_WATCH;

		// The order is index 0 for the icon, 1 for the background and 2 for the border, so a
		// non-null array needs at least three entries. A null array leaves the current sprites in
		// place.
		if( avatar != null )
		{
			AtlasManager.LoadSprite(avatarBorder.gameObject, avatar[2]);
			AtlasManager.LoadSprite(avatarBackground.gameObject, avatar[1]);
			AtlasManager.LoadSprite(avatarIcon.gameObject, avatar[0]);
		}
	}
}

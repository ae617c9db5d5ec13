/*
 * Shows a clan's level and avatar, loading three sprites chosen by the indexes in the clan's
 * avatar array.
 */
using UnityEngine;

public class ClanAvatarObject : MonoBehaviour {
	public GameObject avatarBorder;
	public GameObject avatarBackground;
	public GameObject avatarIcon;
	public UILabel labelLevel;

	public void LoadClan(ClanCommonInfo clanDetail)
	{
		labelLevel.text = clanDetail.level.ToString ();
		// Index 2 picks the border, 1 the background and 0 the icon.
		AtlasManager.LoadSprite (avatarBorder, PopupClanAvatarData.avatarBorder [clanDetail.avatar [2]]);
		AtlasManager.LoadSprite (avatarBackground, PopupClanAvatarData.avatarBackground [clanDetail.avatar [1]]);
		AtlasManager.LoadSprite (avatarIcon, PopupClanAvatarData.avatarIcon [clanDetail.avatar [0]]);
	}
}

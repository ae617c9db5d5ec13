/*
 * Popup that shows a clan war result between an owning clan and an attacking clan. ShowPopup fills
 * a boss name for each tower from GameSetting, the defence and attack scores for each tower, and
 * both clan names. It then fills a castle panel for each side through LoadGroupInfoCastle and sets
 * the win and lose sprites. The owner is drawn on GroupRight and the attacker on GroupLeft.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PopupClanWarResultController : MzPopupController
{


	public List<UILabel> listLblClan;
	public List<UILabel> listLblTower;
	public List<UILabel> listLblAtk;
	public List<UILabel> listLblDef;
	public GameObject GroupLeft;
	public GameObject GroupRight;

	public override void ClosePopup ()
	{
		base.ClosePopup ();
		gameObject.SetActive (false);
	}

	public void ShowPopup (ClanWarResult result)
	{
		gameObject.SetActive (true);
		// Tower labels follow ListClanWarBossId order, and a boss id with no mob in game data gets
		// an empty label.
		for (int i = 0; i < GameSetting.ListClanWarBossId.Length; i++) {
			CharacterScript t = GameManager.gameData.GetMobById (GameSetting.ListClanWarBossId [i]);
			if (t != null) {
				listLblTower [i].text = t.name;
			} else {
				listLblTower [i].text = string.Empty;
			}
		}
		for (int i = 0; i < listLblDef.Count; i++) {
			UILabel lb = listLblDef [i];
			int ss = result.clan_owner_score [i];
			// The custom format "0,0" adds group separators, so 12345 becomes 12,345 under a
			// culture that groups digits with commas.
			lb.text = string.Format ("{0:0,0}", ss);
		}
		for (int i = 0; i < listLblAtk.Count; i++) {
			UILabel lb = listLblAtk [i];
			int ss = result.clan_atk_score [i];
			lb.text = string.Format ("{0:0,0}", ss);
		}
		listLblClan [0].text = result.clan_owner == null ? string.Empty : result.clan_owner.FullName;

		listLblClan [1].text = result.clan_atk == null ? string.Empty : result.clan_atk.FullName;

		LoadGroupInfoCastle (GroupRight, result.clan_owner);
		LoadGroupInfoCastle (GroupLeft, result.clan_atk);


		// The attacker wins only when it is present and its clan_id equals clan_win. With no
		// attacker, the owner side shows pvp_win.
		bool win = result.clan_atk != null && result.clan_atk.clan_id == result.clan_win;
		AtlasManager.LoadSprite (GroupRight.transform.Find ("Scale/Result").gameObject, !win ? "pvp_win" : "pvp_lose", true);
		AtlasManager.LoadSprite (GroupLeft.transform.Find ("Scale/Result").gameObject, !win ? "pvp_lose" : "pvp_win", true);
	}

	private void LoadGroupInfoCastle (GameObject obj, ClanBiddingInfo clan)
	{
		if (clan != null) {
			obj.transform.Find ("ClanAvatar").gameObject.SetActive (true);
			obj.transform.Find ("ClanAvatar").GetComponent<ClanAvatarObject> ().LoadClan (clan);
			StringBuilder builder = new StringBuilder ();
			// NGUI colour tags make the clan name show in yellow.
			builder.AppendFormat ("[ffff00]{0}[-]\n", clan.FullName);
			obj.transform.Find ("LblName").GetComponent<UILabel> ().text = builder.ToString ();
		} else {
			obj.transform.Find ("ClanAvatar").gameObject.SetActive (false);
			obj.transform.Find ("LblName").GetComponent<UILabel> ().text = GameText.ClanWar_CastleNone;
		}

	}
}

/*
 * Member records for a clan, with a pass that sets each member's rank and finds the current
 * player's own record.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClanMemberDetails{
    public string id;
    public string name;
    public string str_silver;
    public string code;
    public int coin;
    public int rank;
    public int meta_power;
    public int level;
	public string clan;
	public int talent;
    public int turn_boss;
    public int dedicate;
	public ClanDetails.ClanPosition position;
}

public class ClanMembersData {
	public List<ClanMemberDetails> clan_members;
	public ClanMemberDetails myInfo;

	/// <summary>
	/// A master id match wins over the elders list, and everyone else becomes Member. myInfo is
	/// filled only while it is still null, so a record found earlier stays even after the list
	/// changes.
	/// </summary>
	public void RefreshPosition(ClanDetails clanDetail){
		for (int i = 0; i < clan_members.Count; i++) {
			if (clan_members [i].id.Equals (clanDetail.master_id))
				clan_members [i].position = ClanDetails.ClanPosition.Master;
			else if (clanDetail.elders.Exists (x => x.Equals (clan_members [i].id)))
				clan_members [i].position = ClanDetails.ClanPosition.Elder;
			else
				clan_members [i].position = ClanDetails.ClanPosition.Member;

			if(myInfo == null && clan_members [i].id.Equals (GameManager.playerUser.player.id))
				myInfo = clan_members [i];
		}
	}
}

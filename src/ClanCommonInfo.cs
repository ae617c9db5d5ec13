/*
 * Plain data for clans: shared summary fields and a display name, plus a detail subtype that works
 * out the current player's rank from the master and elder ids.
 */
using UnityEngine;

public class ClanCommonInfo {
	public string server;
	public string name;
	public string master;
	public int level;
	public int[] avatar;
	public string clan_id;
	public string master_id;
	public int members;

	public string FullName{ 
		get{
			if (string.IsNullOrEmpty(server))
				return name;
			// With server "3" and name "Dragons" this yields "3. Dragons"; an empty server gives
			// just the name.
			return string.Format("{0}. {1}",server,name);}
	}
}

public class ClanDetails : ClanCommonInfo{
	public enum ClanPosition{
		Unknown, Member, Elder,  Master
	}
	public string slogan;
	public int dedicate;
	public int bidding_point;
	public int tower_key;
	public bool approval;
	public int experience;
	public System.Collections.Generic.List<string> elders;

	public string clan_type;

	public ClanDetails.ClanPosition MyPositionInClan{
		get{ 
			// Master is checked first, then the elders; any other player gets Unknown, not Member.
			if (master_id.Equals (GameManager.playerUser.player.id))
				return ClanPosition.Master;

			if (elders.Exists (x => x.Equals (GameManager.playerUser.player.id)))
			    return ClanPosition.Elder;

			return ClanPosition.Unknown;
		}
	}
}

/*
 * Fills one row of a scrolling PvP history list from a PvpHistory record: avatar, level, win or
 * lose badge, rank change, and a three-line label with opponent, clan and time ago.
 */
using UnityEngine;
using System.Text;

public class PopupPvpHistoryObject : InfiniteObject{

	public GameObject Avatar;
	public GameObject LblName;
	public GameObject Arrow;
	public GameObject LblRankChanged;
	public GameObject Badge;

	public PvpHistory history;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		// This is an exact type check, so a row handed any other object keeps its previous
		// contents.
		if(obj.GetType() == typeof(PvpHistory)){
			LoadHistory((PvpHistory)obj);
		}
	}

	public void LoadHistory(PvpHistory _history){
		history = _history;
		AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(history.code));
		Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = history.level.ToString();
		AtlasManager.LoadSprite(Badge, history.win ? "badge_pvp_win" : "badge_pvp_lose");
		if(history.range_change == 0){
			LblRankChanged.SetActive(false);
		}else{
			LblRankChanged.SetActive(true);
			// A positive change gets a green tint and a plus sign, and a negative one is red and
			// keeps its own minus sign: 5 shows +5 and -3 shows -3. Zero hides the label and
			// leaves the arrow untouched.
			LblRankChanged.GetComponent<UILabel>().text = ( history.range_change <= 0? "[ff0000]" : "[00ff00]+" ) + history.range_change.ToString();
			AtlasManager.LoadSprite(Arrow, history.range_change <= 0? "skill_down_icon" : "skill_up_icon");
		}

		StringBuilder sb = new StringBuilder();
		sb.AppendLine(history.opponent_name);
		sb.AppendLine("[ff00ff]" + history.clan_name + "[-]");
		sb.AppendLine("[594B3F]" + MzConverter.StrTimeAgo(history.longTime) + "[-]");
		LblName.GetComponent<UILabel>().text = sb.ToString();
	}
}

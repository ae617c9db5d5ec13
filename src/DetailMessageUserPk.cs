/*
 * Scroll row for a PvP battle log that shows the opponent's avatar, level, detail text and a win
 * or lose badge. It keeps the log in _logPk, where PopupDetailMessage's menu handlers read it
 * back.
 */
using UnityEngine;

public class DetailMessageUserPk : InfiniteObject
{

	public GameObject Avatar;

	public GameObject LblDetail;

	public GameObject SpWin;

	public BattleLogPk _logPk = new BattleLogPk ();

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		// The type must match exactly, so subclasses of BattleLogPk are ignored.
		if (obj.GetType () == typeof(BattleLogPk)) {
			LoadInfoPk ((BattleLogPk)obj);
		}
	}

	private void LoadInfoPk (BattleLogPk logPk)
	{
		_logPk = logPk;
		AtlasManager.LoadSprite (Avatar.transform.Find ("Icon").gameObject, Common.StrAvatar (logPk.code));
		Avatar.transform.Find ("LblLevel").GetComponent<UILabel> ().text = logPk.level.ToString ("0");
		LblDetail.GetComponent<UILabel> ().text = logPk.StringDetail;
		AtlasManager.LoadSprite (SpWin, "badge_pvp_" + (logPk.IsWin ? "win" : "lose"));
	}


}

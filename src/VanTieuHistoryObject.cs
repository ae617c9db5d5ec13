/*
 * Draws one row of the VanTieu battle history inside an infinite scroll list. The scroll calls
 * LoadItemInScroll with each row's object, and only a VanTieuLogBattle is drawn, filling avatar,
 * level, win or lose badge and three lines of text.
 */
using UnityEngine;

public class VanTieuHistoryObject : InfiniteObject {

	public GameObject Avatar;
    public GameObject LblName;
    public GameObject Badge;    

    public VanTieuLogBattle history;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        System.Type type = obj.GetType();
        // Exact type match, so a subclass of VanTieuLogBattle would be skipped.
        if (type == typeof(VanTieuLogBattle))
        {
            LoadHistory((VanTieuLogBattle)obj);            
        }
    }

    public void LoadHistory(VanTieuLogBattle _history)
    {
		history = _history;
		AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject,Common.StrAvatar(history.code));
		Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = history.level + "";
		AtlasManager.LoadSprite(Badge, (history.win == false) ? "badge_pvp_lose" : "badge_pvp_win");
		System.Text.StringBuilder sb = new System.Text.StringBuilder ();
		sb.AppendLine (history.opponent_name);
		// Bracket tags are NGUI label color markup, and [-] ends the color so the following text
		// returns to the previous color.
		sb.AppendLine (GameText.METAPOWER + ": [ff00ff]" + history.meta_power+"[-]");		
		sb.AppendLine("[594B3F]"+MzConverter.StrTimeAgo (history.longTime)+"[-]");
		LblName.GetComponent<UILabel>().text = sb.ToString();
    }
}

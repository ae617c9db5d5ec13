/*
 * Scroll row that shows a PvP battle log's StringDetail2 text and keeps that log in _log; any
 * other object type leaves the row unchanged.
 */
using UnityEngine;

public class DetailMessageLogPkDetail : InfiniteObject
{

	public GameObject LblDetail;

	public BattleLogPk _log;

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		if (obj.GetType () == typeof(BattleLogPk)) {
			LoadInfo ((BattleLogPk)obj);
		}
	}

	private void LoadInfo (BattleLogPk log)
	{
		_log = log;
		LblDetail.GetComponent<UILabel> ().text = log.StringDetail2;
	}


}

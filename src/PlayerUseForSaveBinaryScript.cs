/*
 * Property-only holders for battle data with no behaviour beyond get and set; the list properties
 * stay null until assigned, since no constructor or initializer creates them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattlePvpScript {
	public BattlePvpScript () {
	}
	public BattleDetailScript battle { get; set; }
	public int rank { get; set; }
}

/// <summary>
/// Inherits battle and rank, adding an integer win value and a next-battle flag.
/// </summary>
public class BattleLoanDauData : BattlePvpScript {
	public int win { get; set; }
	public bool next_battle { get; set; }
}

public class AllInfoOfBattle {
	public AllInfoOfBattle () {
	}

	public List<BattleSkillDisplayDetail> listSkillEffectData { get; set; }
	public List<BattleMapScript> listMapPointData { get; set; }
	public List<BattleMapInfo> listMapSizeData { get; set; }
	public List<BattleCodeWithAtlas> listCodeAtlas { get; set; }

}

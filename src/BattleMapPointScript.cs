/*
 * Data for one map point: position, name, reachable point names, teleport flag and a run range
 * that defaults to 150.
 */
using System.Collections.Generic;

public class BattleMapPointScript {
	public BattleMapPointScript() {
		rangeRun = 150;
	}
	public double x { get; set; }

	public double y { get; set; }
	
	public double z { get; set; }
	
	public string name { get; set; }

	public List<string> posCanMove { get; set; }

	public bool canTele { get; set; }

    public int rangeRun { get; set; }
}

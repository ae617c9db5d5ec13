/*
 * Data for a battle map: ids, image link, scale and its points.
 */
using System.Collections.Generic;

public class BattleMapScript {
	public string id { get; set; }

	public string clientId { get; set; }

	public string linkImg { get; set; }

	public double scale { get; set; }

    public List<BattleMapPointScript> listPoint { get; set; }
}

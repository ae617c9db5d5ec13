/*
 * Holds a clan list with its ids and a join flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class ClanData {
	public List<string> clans_id;
	public List<ClanDetails> clans;

    public bool join_clan { get; set; }
}

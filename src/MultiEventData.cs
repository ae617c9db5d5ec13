using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Point-exchange event config parsed from the server.
/// </summary>
public class MultiEventData
{
	public MultiEventData()
	{
	}

	public string points_name { get; set; }

	public string description { get; set; }

	public List<MultiEventItemData> item_exchange { get; set; }

	public List<RewardScript> reward_top{get;set;}

	/// <summary>
	/// Sets each entry's index to its list position for trade requests.
	/// Stamps each entry with its list position on every call, so index always matches the current
	/// order of item_exchange.
	/// </summary>
	public List<MultiEventItemData> GetListItemExchange()
	{
		for (int i = 0; i < item_exchange.Count; i++)
		{
			item_exchange[i].index = i;
		}
		return item_exchange;
	}
}

/*
 * Exchange event config. GetListItemExchange sets each entry's index to its list position, which
 * trade requests send back.
 */
using System.Collections.Generic;

public class DoiquaNhuYData
{
	public string description { get; set; }

	public List<DoiquaNhuYItemData> item_exchange { get; set; }

	public List<DoiquaNhuYItemData> GetListItemExchange()
	{
		for (int i = 0; i < item_exchange.Count; i++)
		{
			item_exchange[i].index = i;
		}
		return item_exchange;
	}
}

using System.Collections.Generic;

/// <summary>
/// A clan-war castle of the clan config: its code (the name of its button) and prices.
/// </summary>
public class CastleData
{
	public string id { get; set; }

	public string code { get; set; }

	public int price_active { get; set; }

	public List<int> price_upgrade { get; set; }
}

using System.Collections.Generic;

/// <summary>
/// Final battle stats of one character, written as JSON to compare the client's numbers with the
/// server's. The lists hold the five elements (physical, fire, cold, poison, lightning).
/// </summary>
public class PvpCharacterDebug
{
	public string id;
	public string name;
	public int level;
	public int totalHP;
	public int totalMP;
	public int totalChiMang;
	public int totalResChiMang;
	public int totalDodge;
	public int totalAccuracy;
	public int totalCritical;
	public int totalAS;
	public List<int> totalDamageMin;
	public List<int> totalDamageMax;
	public List<int> totalPercentDamage;
	public List<int> totalResist;
	public List<int> totalPercentResist;
}

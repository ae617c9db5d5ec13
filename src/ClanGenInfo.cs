/// <summary>
/// Clan name, slogan, type, approval flag and a three-slot avatar index array.
/// </summary>
public class ClanGenInfo {	
	public string clan_name;
	public string clan_slogan;
	public ClanType clan_type;
	public bool approval;
	public int[] avatar = new int[3];
}

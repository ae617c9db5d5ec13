/// <summary>
/// Data for joining a clan-war session. count and total_score seed the player's attack-count and
/// damage labels.
/// </summary>
public class ClanWarJoinData
{
    public string clan_war_session_id;

    public int count;

    public long total_score;

    public int lane;
}

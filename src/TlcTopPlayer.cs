/*
 * Data shapes for the ranking page: a list of ranked players, each with a name, point total, rank
 * and optional reward that PopupTLCManager shows when set.
 */
using System.Collections.Generic;

public class TlcTopPlayer
{
    public int total_point
    {
        get;
        set;
    }

    public List<TlcTopPlayerDetail> players_top
    {
        get;
        set;
    }
}

public class TlcTopPlayerDetail
{
    public string player_name
    {
        get;
        set;
    }

    public int total_point
    {
        get;
        set;
    }

    public RewardScript reward_top
    {
        get;
        set;
    }

    public int top
    {
        get;
        set;
    }

}

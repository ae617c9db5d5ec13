/*
 * Plain property holders for the VanTieu feature's config, current log, battle history and upgrade
 * result, plus a CuopTieuPlayer record. VanTieuData bundles config, turns, the current log and
 * battle history. The computed properties turn loosely typed fields into an enum or long values.
 */
using System.Collections.Generic;

public class VanTieuConfig
{
	public int max_level { get; set; }
	public int level_limited { get; set; }
	public List<int> free_turn { get; set; }
	public List<int> max_turn { get; set; }
	public List<RewardScript> rewards { get; set; }
}

public class VanTieuLog
{
	public int level { get; set; }
	public string status { get; set; }
	/// <summary>
	/// Parses status into VanTieuState, and a failed parse, whatever the cause, falls back to
	/// SLEEP.
	/// </summary>
	public VanTieuState state
	{
		get
		{
			try
			{
				return MzUtilities.ToEnum<VanTieuState>(status, true);
			}
			catch { }
			return VanTieuState.SLEEP;
		}
	}
	public bool is_rewarded { get; set; }
	/// <summary>
	/// Held as object so a number or a string can be stored. timeStart converts it through ToString
	/// and returns 0 when it is null, as timeRemain does for time_remain.
	/// </summary>
	public object time_start { get; set; }
	public long timeStart
	{
		get
		{
			if (time_start == null) return 0;
			return MzConverter.SafeConvertStringToLong(time_start.ToString());
		}
	}
	public object time_remain { get; set; }
	public long timeRemain
	{
		get
		{
			if (time_remain == null) return 0;
			return MzConverter.SafeConvertStringToLong(time_remain.ToString());
		}
	}
}

public class VanTieuData
{
	public VanTieuConfig config { get; set; }
	public List<int> turn { get; set; }
	public VanTieuLog log { get; set; }
	public List<VanTieuLogBattle> log_battle { get; set; }
	public CoinChange coin_change { get; set; }	
}

public class VanTieuUpgradeResult
{
    public bool is_success;
    public CoinChange coin_change;
}

public class VanTieuLogBattle
{
    public string opponent_id { get; set; }
    public string opponent_name { get; set; }
    public int meta_power { get; set; }
    public int level { get; set; }
    public string code { get; set; }
    public string time { get; set; }
    public bool win { get; set; }
    /// <summary>
    /// Converts the time string to a long, which the history row turns into time-ago text.
    /// </summary>
    public long longTime
    {
        get
        {
            return MzConverter.SafeConvertStringToLong(time);
        }
    }

}
public class CuopTieuPlayer {
    public int level;
    public string name;
    public string id;
    public string server;
}

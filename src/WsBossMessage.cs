/*
 * Data shapes for boss-fight socket messages. Each message is first read as WsBossMessage, whose
 * cmd text picks a WsBossMessageType, and is then read again as one of the nested command classes.
 */
using System.Collections.Generic;

/// <summary>
/// Player entry in the history and top lists of an update message.
/// </summary>
public class WsBossRecentFightPlayer
{
	public string name;
	public int level;
	public int count;
	public int total_score;
}

public class WsBossStealPlayer
{
	public string id;
	public string name;
	public string clan_name;
	public int level;
	public int total_score;
}

public class WsBossMessage
{
	public string cmd;

	public WsBossMessageType messageType
	{
		get
		{
			switch (cmd)
			{
				case "join": return WsBossMessageType.Join;
				case "update": return WsBossMessageType.Update;
				case "error": return WsBossMessageType.Error;
				case "endgame": return WsBossMessageType.End;
				case "battle": return WsBossMessageType.BeginBattle;
				case "finish_battle": return WsBossMessageType.FinishBattle;
				case "last_hit": return WsBossMessageType.LastHit;
				case "revival": return WsBossMessageType.Revival;
				case "xDamage": return WsBossMessageType.XDamage;
				case "steal": return WsBossMessageType.Steal;
				case "lost_point": return WsBossMessageType.LostPoint;
				// An unrecognised cmd is treated as an update.
				default: return WsBossMessageType.Update;
			}
		}
	}

	public class ErrorCommand
	{
		public string cmd;
		public string message;

		/// <summary>
		/// Maps the server's message text to an error code; any other text gives Unknown, which the
		/// controller ignores.
		/// </summary>
		public WsBossErrorCode errorCode
		{
			get
			{
				switch (message)
				{
					case "BOSS_PLEASE_WAIT":
						return WsBossErrorCode.WaitingTime;
					case "MISSING_COIN":
						return WsBossErrorCode.MissingCoin;
					default:
						return WsBossErrorCode.Unknown;
				}
			}
		}
	}

	public class JoinCommand
	{
		public int count;
		public int total_score;
		public int boss_level;
		public int boss_health;
	}

	public class UpdateCommand
	{
		public int health;
		public int health_lost;
		public long time;

		public List<WsBossRecentFightPlayer> history;
		public List<WsBossRecentFightPlayer> top;
	}

	public class BeginBattleCommand
	{
		public string data;

		/// <summary>
		/// The data field holds Base64 text that decodes to reward JSON. Empty or null data gives
		/// null, and then the controller grants no reward at finish_battle.
		/// </summary>
		public RewardScript GetRewardBattle
		{
			get
			{
				if (!string.IsNullOrEmpty(this.data))
				{
					var jsonString = MzUtilities.Base64Decode(this.data);
					return MzConverter.JsonToObject<RewardScript>(jsonString);
				}
				return null;
			}
		}
	}

	public class FinishBattleCommand
	{
		public string data;
		public int count;
		public int total_score;

		/// <summary>
		/// Decoded the same way as BeginBattleCommand, and both rewards must be non-null for the
		/// controller to grant anything.
		/// </summary>
		public RewardScript GetRewardBattle
		{
			get
			{
				if (!string.IsNullOrEmpty(this.data))
				{
					var jsonString = MzUtilities.Base64Decode(this.data);
					return MzConverter.JsonToObject<RewardScript>(jsonString);
				}
				return null;
			}
		}
	}

	public class DamageCommand
	{
		public int count;
		public int total_score;
		public string data;
	}

	/// <summary>
	/// The controller reads only player_name, for the kill announcement.
	/// </summary>
	public class LastHitCommand
	{
		public int player_level { get; set; }
		public string player_name { get; set; }
		public int next_boss_level { get; set; }
		public int next_boss_health { get; set; }
	}

	public class StealCommand
	{
		public object time;
		public object last_steal;

		public List<WsBossStealPlayer> players;

		/// <summary>
		/// time and last_steal are declared as object, so the JSON value's type is not fixed; each
		/// getter converts its text to a long.
		/// </summary>
		public long timeServer
		{
			get
			{
				return MzConverter.SafeConvertStringToLong(this.time.ToString());
			}
		}

		public long lastTimeSteal
		{
			get
			{
				return MzConverter.SafeConvertStringToLong(this.last_steal.ToString());
			}
		}
	}

	public class LostPointCommand
	{
		public string message;
	}
}

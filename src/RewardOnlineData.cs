/*
 * Holds one online-reward entry as received from the server, and turns its status text into a
 * RewardOnlineStatus.
 */
using UnityEngine;

public class RewardOnlineData {

	public string id;
	public string time;
	public string status;
	public RewardScript reward;

	public RewardOnlineStatus rewardStatus 
	{
		get 
		{ 
			RewardOnlineStatus result;

			// Any exception from parsing, including an unrecognised status text, gives UNKNOWN
			// instead of propagating.
			try
			{
				result = MzUtilities.ToEnum<RewardOnlineStatus>(status, true);
			}
			catch
			{
				result = RewardOnlineStatus.UNKNOWN;
			}

			return result;
		}
	}

	public enum RewardOnlineStatus
	{
		WAITING,
		CAN_RECEIVE,
		RECEIVED,
		TIME_OUT,
		UNKNOWN,
		LOCK
	}
}

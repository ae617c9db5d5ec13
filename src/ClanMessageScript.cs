/*
 * A clan message record; setting message_type also converts it to the matching ClanMessageType, so
 * both forms stay in step.
 */
using UnityEngine;

public class ClanMessageScript {
	public enum ClanMessageType{
		NOTICE = 0,
		JOIN_CLAN
	}

	public string title;
	public string content;
	public string sender_id;
	public string clan_id;
	private string _message_type;
	public long create_time;
	public ClanMessageType messageType;
	public string message_type{
		get {
			return _message_type;
		}
		set{
			_message_type = value;
			messageType = MzUtilities.ToEnum<ClanMessageType>(_message_type,true);
		}
	}
}

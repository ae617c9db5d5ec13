using System;

/// <summary>
/// A mail of the player's mailbox. type names the tab it belongs to, as a MailMenuController.MailType
/// name or number.
/// </summary>
public class MailScript
{
	public string id;

	public string type;

	public string title;

	public string content;

	/// <summary>
	/// Epoch milliseconds.
	/// </summary>
	public long create_time;

	public bool is_rewarded;

	public string code_reward;

	public string link;

	public string party_id;

	public string mail_id;

	/// <summary>
	/// Names are read without regard to case or underscores ("PRIVATE_MESSAGE" is PrivateMessage);
	/// an unknown type reads as None.
	/// </summary>
	public MailMenuController.MailType mailType
	{
		get
		{
			if (string.IsNullOrEmpty(type))
			{
				return MailMenuController.MailType.None;
			}
			int number;
			if (int.TryParse(type, out number))
			{
				return Enum.IsDefined(typeof(MailMenuController.MailType), number) ? (MailMenuController.MailType)number : MailMenuController.MailType.None;
			}
			try
			{
				return MzUtilities.ToEnum<MailMenuController.MailType>(type.Replace("_", string.Empty), true);
			}
			catch
			{
				return MailMenuController.MailType.None;
			}
		}
	}

	/// <summary>
	/// How long ago the mail was sent, e.g. "3 giờ trước".
	/// </summary>
	public string strTime
	{
		get
		{
			return MzConverter.StrTimeAgo(create_time);
		}
	}
}

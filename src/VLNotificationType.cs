/// <summary>
/// Kind of badge a notification feeds (NotificationAlert.Type); server push actions map to it in
/// ChatMessage.notifyType.
/// </summary>
public enum VLNotificationType
{
	UNKNOWN,
	QUEST,
	ACHIEVEMENT,
	DAILY_QUEST,
	REWARD_ONLINE,
	BOSS_ASSASSIN,
	EXCHANGE_SERVICE,
	FRIEND,
	MAIL,
	SILVER_BUY,
	CODE_FRIEND,
	FAST_FIGHT,
	PVP,
	TONG_KIM
}

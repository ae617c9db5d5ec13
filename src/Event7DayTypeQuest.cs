/// <summary>
/// Kind of a 7-day event quest, parsed from the server's type name (exact case); a name that is
/// not listed reads as UNKNOWN.
/// </summary>
public enum Event7DayTypeQuest
{
	UNKNOWN,
	REWARD_BONUS,
	USE_COIN,
	PHUC_LOI,
	KILL_MOB,
	PARTY,
	HOA_SON,
	CUONG_HOA,
	TINH_LUYEN,
	BOSS_MAP,
	BOSS_HK,
	PHONG_LANG_DO,
	TONG_KIM,
	HAO_HUU,
	CHANGE_SILVER,
	DA_TAU,
	CLAN_JOIN,
	CLAN_DEDICATE,
	THOREN_REN,
	THOREN_PHANGIAI,
	THOREN_HK,
	MAP_PK
}

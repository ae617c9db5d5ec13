/// <summary>
/// Combat mode sent to the server by its name. The map battles use MOB and BOSS, and the Phong
/// Lang Do battles PHONG_LANG_DO and PHONG_LANG_DO_BOSS.
/// </summary>
public enum CombatMode
{
	FIGHTING = 0,
	FRIEND = 1,
	FUCK_FOE = 2,
	TONG_KIM = 3,
	MOB = 4,
	BOSS = 5,
	PARTY = 6,
	PK = 7,
	NONE = 8,
	PHONG_LANG_DO = 10,
	PHONG_LANG_DO_BOSS = 11
}

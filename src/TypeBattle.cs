/// <summary>
/// Game mode of the battle on the map. The queue of battles plays higher values first, and the
/// map loop of normal fights is 0 (BattleMapManager.LoadMap(map, 0));
/// Neutral is the name the mob/boss controller uses for that same loop. PhongLangDoBoss is 5,
/// which BattlePldController passes as a number.
/// </summary>
public enum TypeBattle
{
	Mob = 0,
	Neutral = Mob,
	Boss = 1,
	TongKim = 2,
	ToDoi = 3,
	PhongLangDo = 4,
	PhongLangDoBoss = 5,
	ThienTamThap = 6,
	SanHeo = 7,
	ViemDe = 8,
	PvpResult = 9,
	BossHk = 10
}

/// <summary>
/// How the current battle is shown: a replay of a server result, a live (real-time) fight, or the
/// boss fights.
/// </summary>
public enum BattleType
{
	ShowResult,
	Normal,
	RealTime,
	BossHk
}

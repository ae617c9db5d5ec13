/// <summary>
/// Kind of replayed result: a fight against mobs or bosses, or one between players.
/// </summary>
public enum BattleResultType
{
	TRAIN,
	PVP
}

/// <summary>
/// One character hit by a battle-log action.
/// </summary>
public class BattleDefendersDetail : BattleAttackerDefendersDetail
{
}

/// <summary>
/// The attacker of a battle-log action.
/// </summary>
public class BattleAttackerDetail : BattleAttackerDefendersDetail
{
}

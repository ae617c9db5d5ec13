/// <summary>
/// An id with a number to sort by: the attack speed, or a distance or height when characters or
/// points are ordered by place.
/// </summary>
public class BattleOrderHero
{
	public string id;
	public float attack_speed;
}

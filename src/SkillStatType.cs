/// <summary>
/// Element a skill effect works on. The first five index the five-entry stat lists in the same
/// order as DamageType; All spreads over the five, Missing marks an unknown element.
/// </summary>
public enum SkillStatType
{
	Physic,
	Fire,
	Cold,
	Poison,
	Lightning,
	All,
	Missing
}

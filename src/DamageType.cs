/// <summary>
/// Element of a hit. The first five index the five-entry resist and damage lists (physical,
/// fire, cold, poison, lightning); TrueDamage skips resistance.
/// </summary>
public enum DamageType
{
	Physic,
	Fire,
	Cold,
	Poison,
	Lightning,
	TrueDamage
}

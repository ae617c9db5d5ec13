/// <summary>
/// Kind of status effect carried by an Ailment.
/// </summary>
public enum AilmentTypeEnum
{
	DamageOverTime,
	HealOverTime,
	RestoreManaOverTime,
	ReflectionDamage,
	ReduceFireResist,
	Stun,
	Silence
}

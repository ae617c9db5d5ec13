/// <summary>
/// A status effect on a battle character (damage, heal or mana over time, a stun, a lowered
/// resist...). Skills fill it in and hand it to BattleCharacterObject.AddAilment, which sets
/// character; it then ticks every timePerInvoke seconds and removes itself when effectDuration
/// runs out.
/// </summary>
public class Ailment
{
	public AilmentTypeEnum ailmentType;
	/// <summary>
	/// Text shown in the debug sheet; empty shows the type.
	/// </summary>
	public string name;
	/// <summary>
	/// Seconds left.
	/// </summary>
	public float effectDuration;
	public int maxOfStacks;
	/// <summary>
	/// Seconds between two ticks; 0 or less never ticks.
	/// </summary>
	public float timePerInvoke;
	public AilmentStackModeEnum stackMode;
	public SkillScript skillScript;
	/// <summary>
	/// Amount of each tick (damage, heal, mana) or of the resist change.
	/// </summary>
	public double powerParameter;
	public DamageType damageType;
	public BattleCharacterObject character;

	private SpecifiedAilment specifiedAilment;
	private float timeToInvoke;
	private bool removed;
	private double resistChanged;

	public Ailment(AilmentTypeEnum type)
	{
		ailmentType = type;
		maxOfStacks = 1;
		stackMode = AilmentStackModeEnum.ResetTime;
		damageType = DamageType.TrueDamage;
		specifiedAilment = new SpecifiedAilment();
		specifiedAilment.parent = this;
	}

	/// <summary>
	/// Name of the effect object shown on the character while the ailment lasts.
	/// </summary>
	public string strAilment
	{
		get { return "ailment_" + ailmentType.ToString().ToLower(); }
	}

	public void OnAddAilment()
	{
		removed = false;
		timeToInvoke = timePerInvoke;
		if (ailmentType == AilmentTypeEnum.ReduceFireResist && character.modifiedResist != null)
		{
			resistChanged = powerParameter;
			character.modifiedResist[(int)DamageType.Fire] -= resistChanged;
		}
		specifiedAilment.Init();
		specifiedAilment.OnAddAilment();
	}

	/// <summary>
	/// Undoes what OnAddAilment changed; a second call does nothing.
	/// </summary>
	public void OnRemoveAilment()
	{
		if (removed)
		{
			return;
		}
		removed = true;
		if (ailmentType == AilmentTypeEnum.ReduceFireResist && character.modifiedResist != null)
		{
			character.modifiedResist[(int)DamageType.Fire] += resistChanged;
			resistChanged = 0;
		}
		specifiedAilment.OnRemoveAilment();
	}

	public void OnDying()
	{
		specifiedAilment.OnDying();
	}

	/// <summary>
	/// Ticks once for each full timePerInvoke passed, then removes the ailment from its character
	/// when the duration is over.
	/// </summary>
	public void Update(float deltaTime)
	{
		if (removed || character == null)
		{
			return;
		}
		specifiedAilment.Update(deltaTime);
		float elapsed = deltaTime < effectDuration ? deltaTime : effectDuration;
		effectDuration -= deltaTime;
		if (timePerInvoke > 0)
		{
			timeToInvoke -= elapsed;
			while (timeToInvoke <= 0 && !removed)
			{
				timeToInvoke += timePerInvoke;
				Invoke();
			}
		}
		if (effectDuration <= 0 && !removed && character != null)
		{
			character.RemoveAilment(this);
		}
	}

	void Invoke()
	{
		switch (ailmentType)
		{
			case AilmentTypeEnum.DamageOverTime:
				if (character.currentHp > 0)
				{
					character.InflictDamage(powerParameter, damageType);
				}
				break;
			case AilmentTypeEnum.HealOverTime:
				if (character.currentHp > 0)
				{
					character.Heal((int)powerParameter);
				}
				break;
			case AilmentTypeEnum.RestoreManaOverTime:
				if (character.currentHp > 0)
				{
					character.RestoreMana((int)powerParameter);
				}
				break;
		}
	}
}

/*
 * Base for ailment behaviours bound to an Ailment through parent; every hook is empty except add
 * and remove, which show and hide parent.strAilment's effect on parent.character.
 */
using UnityEngine;

public class SpecifiedAilment {

    public Ailment parent;

    public virtual void Init()
    {

    }

    public virtual void Update(float _deltaTime)
    {

    }

    public virtual void OnAddAilment()
    {
        parent.character.ShowAilmentEffect(parent.strAilment );      
    }

    public virtual void OnRemoveAilment()
    {
        parent.character.DisableAilmentEffect(parent.strAilment);
    }

    public virtual void WhenTakeDamage(int amount, BattleCharacterObject attacker)
    {

    }

    public virtual void OnDying()
    {

    }

    public virtual void OnDodge()
    {

    }
}

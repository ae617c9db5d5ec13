/*
 * Adds powerParameter to modifiedResist slot 4 on add and subtracts it on removal, netting zero.
 */
using UnityEngine;

public class AilmentModifyLightningResist : SpecifiedAilment
{
    public override void OnAddAilment()
    {
        parent.character.modifiedResist[4] += parent.powerParameter;
    }

    public override void OnRemoveAilment()
    {
        parent.character.modifiedResist[4] -= parent.powerParameter;
    }
}

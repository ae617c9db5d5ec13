/*
 * While active, modifiedResist goes through SubGameProperty with a list holding 250 at index 2 and
 * zeros elsewhere; removal runs SumGameProperty with that same list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AilmentTest : SpecifiedAilment
{
    List<double> listResist = new List<double>(){0,0,250,0,0}; 
    public override void OnAddAilment()
    {
        parent.character.modifiedResist = GameProperty.SubGameProperty(parent.character.modifiedResist, listResist);
    }

    public override void OnRemoveAilment()
    {
        parent.character.modifiedResist = GameProperty.SumGameProperty(parent.character.modifiedResist, listResist);
    }
}

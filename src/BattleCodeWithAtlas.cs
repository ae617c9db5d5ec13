/*
 * Pairs a code with its atlas name and maps the type string onto TypeAtlas.
 */
using UnityEngine;

public class BattleCodeWithAtlas {

    public enum TypeAtlas {
        MAP,MOB,SKILL
    }
    public string code { get; set; }
    
    public string atlas { get; set; }

    public string type { get; set; }

    /// <summary>
    /// Matching is exact and case-sensitive: "SKILL" and "MAP" give those values, and anything else
    /// gives MOB.
    /// </summary>
    public TypeAtlas Type
    {
        get
        {
            TypeAtlas _type = TypeAtlas.MOB;
            if (type.Equals("SKILL"))
                _type = TypeAtlas.SKILL;
            if (type.Equals("MAP"))
                _type = TypeAtlas.MAP;
            return _type;
        }
    }
}

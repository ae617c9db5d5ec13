// Stand-in for Ultimate Mobile's settings asset (UltimateMobileSettings) and its in-app product
// entries (UM_InAppProduct).
using System.Collections.Generic;

public class UltimateMobileSettings
{
    static UltimateMobileSettings instance;

    public static UltimateMobileSettings Instance
    {
        get
        {
            if (instance == null) instance = new UltimateMobileSettings();
            return instance;
        }
    }

    public List<UM_InAppProduct> InAppProducts = new List<UM_InAppProduct>();
}

public class UM_InAppProduct
{
    public string id;
    public bool IsConsumable;
    public string AndroidId;
    public string _price;
}

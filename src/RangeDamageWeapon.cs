using System.Collections.Generic;

/// <summary>
/// Damage range of a weapon kind, in percent of the base damage (GameData.damage_weapon).
/// </summary>
public class RangeDamageWeapon
{
    /// <summary>
    /// Name of a WeaponType value, e.g. "SWORD".
    /// </summary>
    public string weapon_type { get; set; }

    /// <summary>
    /// Lowest and highest percent, e.g. 80 and 120.
    /// </summary>
    public List<int> range { get; set; }

    public WeaponType weaponType
    {
        get { return ItemData.ParseWeaponType(weapon_type); }
    }
}

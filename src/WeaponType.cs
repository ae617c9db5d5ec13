/// <summary>
/// Kind of weapon held in the weapon slot; None when the slot is empty. Each kind other than
/// None has its damage range in GameData.damage_weapon.
/// </summary>
public enum WeaponType
{
    None,
    SWORD,
    BLADE,
    STAFF,
    SPEAR,
    HAMMER,
    DUAL_BLADE,
    BOW,
    DART,
    GLOVE
}

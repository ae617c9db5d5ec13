using System.Collections.Generic;

/// <summary>
/// Static definition of an item (GameData.items): name, icon code, kind, quality and who may wear
/// it.
/// </summary>
public class ItemData
{
    public string id { get; set; }

    public string name { get; set; }

    /// <summary>
    /// Icon sprite name.
    /// </summary>
    public string code { get; set; }

    public string description { get; set; }

    /// <summary>
    /// Name of an ItemScript.ItemType value, e.g. "WEAPON", "MATERIAL", "USABLE_ITEM".
    /// </summary>
    public string doc_type { get; set; }

    /// <summary>
    /// WHITE, GREEN, BLUE, PURPLE, YELLOW, RED or PLATINUM.
    /// </summary>
    public string quality { get; set; }

    public string id_set { get; set; }

    /// <summary>
    /// Class allowed to wear it, in the codes of CharacterData.character_class ("THIEU_LAM" ...);
    /// empty for every class.
    /// </summary>
    public string character_class { get; set; }

    /// <summary>
    /// MALE or FEMALE; empty for both.
    /// </summary>
    public string gender_require { get; set; }

    /// <summary>
    /// Name of a WeaponType value, for weapons.
    /// </summary>
    public string weapon_type { get; set; }

    /// <summary>
    /// For stones: the item types they can be set into.
    /// </summary>
    public List<string> valid_equip { get; set; }

    /// <summary>
    /// Whether the item is listed in the encyclopedia.
    /// </summary>
    public bool visible_doc { get; set; }

    public int qualityNum
    {
        get { return ItemScript.QualityNumOf(quality); }
    }

    /// <summary>
    /// The name in the colour of its quality.
    /// </summary>
    public string GetItemDataName
    {
        get { return Common.StrColorQuality(name, qualityNum); }
    }

    public CharacterClass characterClass
    {
        get { return CharacterData.ClassOfCode(character_class); }
    }

    public Gender gender
    {
        get
        {
            if (string.IsNullOrEmpty(gender_require))
            {
                return Gender.None;
            }
            switch (gender_require.ToUpperInvariant())
            {
                case "MALE":
                    return Gender.Male;
                case "FEMALE":
                    return Gender.Female;
            }
            return Gender.None;
        }
    }

    public string GetClassDescription
    {
        get { return CharacterData.ClassName(character_class) ?? GameText.CLASS_ALL; }
    }

    public string GetGenderDescription
    {
        get
        {
            switch (gender)
            {
                case Gender.Male:
                    return GameText.LBL_MALE;
                case Gender.Female:
                    return GameText.LBL_FEMALE;
            }
            return GameText.LBL_ALL;
        }
    }

    /// <summary>
    /// The set bonuses, one line each with the number of pieces that opens it; empty for an item
    /// outside any set. With n pieces worn the first n-1 bonuses are active, and the full set opens
    /// them all (see CharacterScript.RefreshItemSetBonus).
    /// </summary>
    public string GetSetDescription
    {
        get
        {
            if (string.IsNullOrEmpty(id_set) || GameManager.gameData == null || GameManager.gameData.options_set == null)
            {
                return string.Empty;
            }
            SetOptionData setData = GameManager.gameData.options_set.Find(x => id_set.Equals(x.id_set));
            if (setData == null || setData.options.IsNullOrEmpty())
            {
                return string.Empty;
            }
            int pieces = GameManager.gameData.ListItemBySet(id_set).Count;
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = 0; i < setData.options.Count; i++)
            {
                int need = System.Math.Min(i + 2, pieces);
                text.AppendFormat("[{0}] {1}\n", need, setData.options[i].Description);
            }
            return text.ToString().TrimEnd('\n');
        }
    }

    public static WeaponType ParseWeaponType(string value)
    {
        WeaponType result;
        if (!string.IsNullOrEmpty(value) && System.Enum.TryParse(value, true, out result))
        {
            return result;
        }
        return WeaponType.None;
    }
}

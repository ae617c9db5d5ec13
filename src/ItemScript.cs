using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// An item the player owns or is shown (inventory, rewards, shops): the instance data sent by the
/// server, with its static definition looked up in GameData.items by parent_id. Name, icon code,
/// description, kind and quality fall back to that definition when the instance does not carry
/// them. Display-only items (currencies in a reward, check-in gifts) have no definition and set
/// these members themselves.
/// </summary>
public class ItemScript
{
    /// <summary>
    /// None, then the ten equipment slots in the order of CharacterMenuController.SlotType
    /// (WEAPON = 1 ... RING = 10), then the other kinds.
    /// </summary>
    public enum ItemType
    {
        None = 0,
        WEAPON = 1,
        HELM = 2,
        ARMOR = 3,
        GLOVE = 4,
        BELT = 5,
        BOOTS = 6,
        MOUNT = 7,
        NECKLACE = 8,
        JEWELRY = 9,
        RING = 10,
        HUYENTINH,
        HUYENTINHSTONE,
        Material,
        USABLE_ITEM,
        Miscellaneous,
        COIN,
        SILVER,
        EXP,
        EQUIPMENT_WEAPON,
        UNKNOWN
    }

    public enum EquipmentType
    {
        NORMAL,
        HUYEN_TINH
    }

    /// <summary>
    /// Kind of an option: the basic stat that upgrading raises, a magic option, or a breaking
    /// option that rerolling changes.
    /// </summary>
    public enum ItemOptionType
    {
        Basic,
        Magic,
        Breaking
    }

    public const int MaxQuality = 6;

    private static readonly string[] qualityNames = { "WHITE", "GREEN", "BLUE", "PURPLE", "YELLOW", "RED", "PLATINUM" };

    private ItemData _itemData;
    private ItemType? _itemType;
    private int? _qualityNum;
    private string _name;
    private string _code;
    private string _description;
    private string _doc_type;

    public ItemScript()
    {
    }

    /// <summary>
    /// A view of the item definition itself, with no stack.
    /// </summary>
    public ItemScript(ItemData data)
    {
        _itemData = data;
        if (data != null)
        {
            parent_id = data.id;
        }
    }

    #region Data from the server

    public string id { get; set; }

    /// <summary>
    /// Id of the item definition in GameData.items.
    /// </summary>
    public string parent_id { get; set; }

    public int quantity { get; set; }

    /// <summary>
    /// How many the last action added, when the answer reports it.
    /// </summary>
    public int added_quantity { get; set; }

    /// <summary>
    /// Amount of a currency reward too large for quantity.
    /// </summary>
    public long quantity_long { get; set; }

    public int level { get; set; }

    public int level_upgrade { get; set; }

    public int meta_power { get; set; }

    public bool equipped { get; set; }

    public bool lock_trade { get; set; }

    /// <summary>
    /// Free Huyen Tinh sockets.
    /// </summary>
    public int socketAvailable { get; set; }

    /// <summary>
    /// HUYEN_TINH for equipment made in the Huyen Tinh menu; empty otherwise.
    /// </summary>
    public string equipment_type { get; set; }

    public List<ItemOption> options { get; set; }

    /// <summary>
    /// Character wearing the item and the slot it is in; set when it is equipped.
    /// </summary>
    public string characterId { get; set; }

    public int characterSlot { get; set; }

    public string name
    {
        get
        {
            if (_name != null)
            {
                return _name;
            }
            return itemData != null ? itemData.name : string.Empty;
        }
        set { _name = value; }
    }

    /// <summary>
    /// Icon sprite name.
    /// </summary>
    public string code
    {
        get
        {
            if (_code != null)
            {
                return _code;
            }
            return itemData != null ? itemData.code : string.Empty;
        }
        set { _code = value; }
    }

    public string description
    {
        get
        {
            if (_description != null)
            {
                return _description;
            }
            return itemData != null ? itemData.description : string.Empty;
        }
        set { _description = value; }
    }

    /// <summary>
    /// Name of the item kind, e.g. "WEAPON" or "MATERIAL"; gives itemType.
    /// </summary>
    public string doc_type
    {
        get
        {
            if (_doc_type != null)
            {
                return _doc_type;
            }
            return itemData != null ? itemData.doc_type : null;
        }
        set { _doc_type = value; }
    }

    /// <summary>
    /// WHITE, GREEN, BLUE, PURPLE, YELLOW, RED or PLATINUM; an unknown name leaves the quality as
    /// it was.
    /// </summary>
    public string quality
    {
        get { return QualityNameOf(qualityNum); }
        set
        {
            int num = QualityNumOf(value, -1);
            if (num >= 0)
            {
                _qualityNum = num;
            }
        }
    }

    #endregion

    #region Display-only items

    /// <summary>
    /// The item stands for a currency or a gift and has no definition.
    /// </summary>
    public bool isFakeItem { get; set; }

    /// <summary>
    /// Shows a display-only item as a set piece.
    /// </summary>
    public bool isFakeSetItem { get; set; }

    #endregion

    public ItemData itemData
    {
        get
        {
            if (_itemData != null && _itemData.id == parent_id)
            {
                return _itemData;
            }
            _itemData = null;
            if (!string.IsNullOrEmpty(parent_id) && GameManager.gameData != null && GameManager.gameData.items != null)
            {
                _itemData = GameManager.gameData.items.Find(x => x.id != null && x.id.Equals(parent_id));
            }
            return _itemData;
        }
    }

    public int qualityNum
    {
        get
        {
            if (_qualityNum.HasValue)
            {
                return _qualityNum.Value;
            }
            return itemData != null ? itemData.qualityNum : 0;
        }
        set { _qualityNum = value; }
    }

    /// <summary>
    /// Set by the code for Huyen Tinh gems and stones; otherwise read from doc_type, with None
    /// when there is none and UNKNOWN when it names no kind.
    /// </summary>
    public ItemType itemType
    {
        get
        {
            if (_itemType.HasValue)
            {
                return _itemType.Value;
            }
            string type = doc_type;
            if (string.IsNullOrEmpty(type))
            {
                return ItemType.None;
            }
            ItemType result;
            if (System.Enum.TryParse(type.Trim(), true, out result) && System.Enum.IsDefined(typeof(ItemType), result))
            {
                return result;
            }
            return ItemType.UNKNOWN;
        }
        set { _itemType = value; }
    }

    public EquipmentType equipmentType
    {
        get
        {
            EquipmentType result;
            if (!string.IsNullOrEmpty(equipment_type) && System.Enum.TryParse(equipment_type, true, out result))
            {
                return result;
            }
            return EquipmentType.NORMAL;
        }
    }

    public WeaponType weaponType
    {
        get
        {
            if (itemType != ItemType.WEAPON || itemData == null)
            {
                return WeaponType.None;
            }
            return ItemData.ParseWeaponType(itemData.weapon_type);
        }
    }

    #region Kinds

    /// <summary>
    /// Worn in one of the ten equipment slots.
    /// </summary>
    public bool IsEquipment
    {
        get
        {
            ItemType type = itemType;
            return type >= ItemType.WEAPON && type <= ItemType.RING;
        }
    }

    public bool IsUsable
    {
        get { return itemType == ItemType.USABLE_ITEM; }
    }

    /// <summary>
    /// Equipment other than mounts can be enhanced.
    /// </summary>
    public bool IsUpgradeable
    {
        get { return IsEquipment && itemType != ItemType.MOUNT; }
    }

    /// <summary>
    /// Equipment made in the Huyen Tinh menu, which takes gems in its sockets.
    /// </summary>
    public bool IsRealFukingHuyenTinh
    {
        get { return IsEquipment && equipmentType == EquipmentType.HUYEN_TINH; }
    }

    public bool isSetItem
    {
        get
        {
            if (isFakeSetItem)
            {
                return true;
            }
            return itemData != null && !string.IsNullOrEmpty(itemData.id_set);
        }
    }

    /// <summary>
    /// Indexed by (int)ItemOptionType: whether the item has an option of that kind.
    /// </summary>
    public List<bool> itemHasOptionType
    {
        get
        {
            int count = System.Enum.GetValues(typeof(ItemOptionType)).Length;
            List<bool> list = new List<bool>();
            for (int i = 0; i < count; i++)
            {
                list.Add(false);
            }
            if (options != null)
            {
                for (int i = 0; i < options.Count; i++)
                {
                    list[(int)options[i].optionType] = true;
                }
            }
            return list;
        }
    }

    #endregion

    #region Texts

    /// <summary>
    /// The name in the colour of its quality, with the enhance level of equipment: "[ffff00]Long
    /// Phong Kiếm[-] +5".
    /// </summary>
    public string GetItemName
    {
        get
        {
            string text = Common.StrColorQuality(name, qualityNum);
            if (IsEquipment && level_upgrade > 0)
            {
                text += " [ffff00]+" + level_upgrade + "[-]";
            }
            return text;
        }
    }

    /// <summary>
    /// Equipment: kind, level, class, gender and power, one per line. Other items: their kind when
    /// it has a name, and the quantity.
    /// </summary>
    public string GetItemDescription
    {
        get
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            string typeDescription = GetItemTypeDescription(itemType);
            if (IsEquipment)
            {
                text.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.ITEM_EQUIP_TYPE, typeDescription);
                text.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.MENUPU_LV, level);
                if (itemData != null)
                {
                    text.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.ITEM_EQUIP_CLASS, itemData.GetClassDescription);
                    text.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.ITEM_EQUIP_GENDER, itemData.GetGenderDescription);
                }
                text.AppendFormat("{0}: [ffff00]{1}[-]", GameText.METAPOWER, meta_power);
            }
            else
            {
                if (!string.IsNullOrEmpty(typeDescription))
                {
                    text.AppendFormat("{0}: [ffff00]{1}[-]\n", GameText.ITEM_EQUIP_TYPE, typeDescription);
                }
                long amount = quantity_long > quantity ? quantity_long : quantity;
                text.AppendFormat("{0}: [ffff00]{1}[-]", GameText.LBL_QUANTITY, amount.ToString("#,0"));
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Every option, basic ones first, each kind in its colour, then the set bonuses of a set
    /// piece.
    /// </summary>
    public string GetFullOptionDescription
    {
        get
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendOptions(text, ItemOptionType.Basic, "ffffff");
            AppendOptions(text, ItemOptionType.Magic, "00aeff");
            AppendOptions(text, ItemOptionType.Breaking, "ff00ff");
            if (itemData != null)
            {
                string setDescription = itemData.GetSetDescription;
                if (!string.IsNullOrEmpty(setDescription))
                {
                    text.AppendFormat("[ffff00]{0}[-]\n", setDescription);
                }
            }
            return text.ToString().TrimEnd('\n');
        }
    }

    /// <summary>
    /// Name of the basic option that enhancing raises; empty when the item has none.
    /// </summary>
    public string GetUpgradeBasicOptionName
    {
        get
        {
            ItemOption option = BasicOption;
            if (option == null)
            {
                return string.Empty;
            }
            return option.optionData != null ? option.optionData.DisplayName : option.parent_id;
        }
    }

    /// <summary>
    /// Value of the basic option, e.g. "120" or "15%".
    /// </summary>
    public string GetUpgradeBasicOptionValue
    {
        get
        {
            ItemOption option = BasicOption;
            if (option == null)
            {
                return string.Empty;
            }
            bool percent = option.optionData != null && option.optionData.is_percent;
            return option.valueDouble.ToString("0.##", CultureInfo.InvariantCulture) + (percent ? "%" : string.Empty);
        }
    }

    /// <summary>
    /// The options other than the basic one, one per line; these are what rerolling changes.
    /// </summary>
    public string GetMagicPropertyDes
    {
        get
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            AppendOptions(text, ItemOptionType.Magic, "00aeff");
            AppendOptions(text, ItemOptionType.Breaking, "ff00ff");
            return text.ToString().TrimEnd('\n');
        }
    }

    /// <summary>
    /// What changes when this item replaces the other one (null for an empty slot): the power,
    /// then each stat that differs, gains in green and losses in red.
    /// </summary>
    public List<string> CompareItem(ItemScript other)
    {
        List<string> list = new List<string>();
        int otherPower = other != null ? other.meta_power : 0;
        int powerChange = meta_power - otherPower;
        if (powerChange != 0)
        {
            list.Add(ChangeLine(GameText.METAPOWER, powerChange, false));
        }
        List<string> keys = new List<string>();
        Dictionary<string, double> changes = new Dictionary<string, double>();
        Dictionary<string, ItemOption> samples = new Dictionary<string, ItemOption>();
        AddOptionValues(this, 1d, keys, changes, samples);
        AddOptionValues(other, -1d, keys, changes, samples);
        for (int i = 0; i < keys.Count; i++)
        {
            double change = changes[keys[i]];
            if (System.Math.Abs(change) > 0.0001d)
            {
                ItemOption sample = samples[keys[i]];
                string optionName = sample.optionData != null ? sample.optionData.DisplayName : sample.parent_id;
                bool percent = sample.optionData != null && sample.optionData.is_percent;
                list.Add(ChangeLine(optionName, change, percent));
            }
        }
        return list;
    }

    #endregion

    #region Static helpers

    /// <summary>
    /// Name of an equipment slot kind or of materials; empty for the other kinds.
    /// </summary>
    public static string GetItemTypeDescription(ItemType type)
    {
        switch (type)
        {
            case ItemType.WEAPON:
                return GameText.ITEM_TYPE_WEAPON;
            case ItemType.HELM:
                return GameText.ITEM_TYPE_HELM;
            case ItemType.ARMOR:
                return GameText.ITEM_TYPE_ARMOR;
            case ItemType.GLOVE:
                return GameText.ITEM_TYPE_GLOVE;
            case ItemType.BELT:
                return GameText.ITEM_TYPE_BELT;
            case ItemType.BOOTS:
                return GameText.ITEM_TYPE_BOOTS;
            case ItemType.MOUNT:
                return GameText.ITEM_TYPE_MOUNT;
            case ItemType.NECKLACE:
                return GameText.ITEM_TYPE_NECKLACE;
            case ItemType.JEWELRY:
                return GameText.ITEM_TYPE_JEWELRY;
            case ItemType.RING:
                return GameText.ITEM_TYPE_RING;
            case ItemType.Material:
                return GameText.ITEM_MATERIAL;
        }
        return string.Empty;
    }

    /// <summary>
    /// 0 white ... 5 red, 6 platinum; empty outside that range.
    /// </summary>
    public static string GetQualityDescription(int quality)
    {
        switch (quality)
        {
            case 0:
                return GameText.ITEM_WHITE;
            case 1:
                return GameText.ITEM_GREEN;
            case 2:
                return GameText.ITEM_BLUE;
            case 3:
                return GameText.ITEM_PURPLE;
            case 4:
                return GameText.ITEM_YELLOW;
            case 5:
                return GameText.ITEM_RED;
            case 6:
                return GameText.ITEM_PLATINUM;
        }
        return string.Empty;
    }

    public static int QualityNumOf(string quality)
    {
        return QualityNumOf(quality, 0);
    }

    public static int QualityNumOf(string quality, int unknown)
    {
        if (!string.IsNullOrEmpty(quality))
        {
            int index = System.Array.IndexOf(qualityNames, quality.Trim().ToUpperInvariant());
            if (index >= 0)
            {
                return index;
            }
        }
        return unknown;
    }

    public static string QualityNameOf(int qualityNum)
    {
        if (qualityNum >= 0 && qualityNum < qualityNames.Length)
        {
            return qualityNames[qualityNum];
        }
        return qualityNames[0];
    }

    /// <summary>
    /// Material entry named by a currency ("COIN", "SILVER", "NGANPHIEU", any case) as a
    /// display-only item; any other text is taken as an item definition id.
    /// </summary>
    public static ItemScript createSpecialItem(string code)
    {
        switch (string.IsNullOrEmpty(code) ? string.Empty : code.ToUpperInvariant())
        {
            case "COIN":
                return CreateCurrencyItem(ItemType.COIN, Common.StrVang, GameText.LBL_REWARDCOIN, 0);
            case "SILVER":
                return CreateCurrencyItem(ItemType.SILVER, Common.StrBac, GameText.LBL_REWARDSILVER, 0);
            case "NGANPHIEU":
                ItemScript item = CreateCurrencyItem(ItemType.Miscellaneous, "nganphieu", GameText.LBL_REWARDNP, 0);
                if (GameManager.gameData != null && GameManager.gameData.game_config != null)
                {
                    item.parent_id = GameManager.gameData.game_config.nganphieu_id;
                    if (item.itemData != null)
                    {
                        item.code = item.itemData.code;
                    }
                }
                return item;
        }
        return new ItemScript { parent_id = code };
    }

    /// <summary>
    /// Display-only item for an amount of a currency or of exp, with the icon "item_" + iconKey.
    /// </summary>
    public static ItemScript CreateCurrencyItem(ItemType type, string iconKey, string itemName, long amount)
    {
        ItemScript item = new ItemScript();
        item.itemType = type;
        item.code = Common.StrItemIconSmall(iconKey);
        item.name = itemName;
        item.qualityNum = 4;
        item.isFakeItem = true;
        item.quantity = (int)System.Math.Min(amount, int.MaxValue);
        item.quantity_long = amount;
        return item;
    }

    #endregion

    private ItemOption BasicOption
    {
        get
        {
            if (options == null)
            {
                return null;
            }
            return options.Find(x => x.optionType == ItemOptionType.Basic);
        }
    }

    private void AppendOptions(System.Text.StringBuilder text, ItemOptionType type, string color)
    {
        if (options == null)
        {
            return;
        }
        for (int i = 0; i < options.Count; i++)
        {
            if (options[i].optionType == type)
            {
                text.AppendFormat("[{0}]{1}[-]\n", color, options[i].Description);
            }
        }
    }

    private static void AddOptionValues(ItemScript item, double sign, List<string> keys, Dictionary<string, double> changes, Dictionary<string, ItemOption> samples)
    {
        if (item == null || item.options == null)
        {
            return;
        }
        for (int i = 0; i < item.options.Count; i++)
        {
            ItemOption option = item.options[i];
            string key = option.optionData != null ? option.optionData.stat + (option.optionData.is_percent ? "%" : string.Empty) + option.optionData.skill_id : option.parent_id;
            if (key == null)
            {
                continue;
            }
            if (!changes.ContainsKey(key))
            {
                keys.Add(key);
                changes[key] = 0d;
                samples[key] = option;
            }
            changes[key] += option.valueDouble * sign;
        }
    }

    private static string ChangeLine(string label, double change, bool percent)
    {
        string number = change.ToString("0.##", CultureInfo.InvariantCulture) + (percent ? "%" : string.Empty);
        return change > 0 ? string.Format("[00ff00]{0} +{1}[-]", label, number) : string.Format("[ff0000]{0} {1}[-]", label, number);
    }
}

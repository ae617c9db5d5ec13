/// <summary>
/// Holds one character's base stats, equipment ids and skill slot ids, and works out combat totals
/// from them. Equipping an item, a passive skill or a set bonus adds its option values into the
/// itemModified* accumulators with sign +1, and removing it subtracts the same values with sign -1,
/// so those accumulators are correct only when every add is matched by a remove of the same data.
/// The Total*, List* and Sum* properties recompute on each read from base stats, characterData
/// coefficients, the accumulators and coefficientBonus multipliers. Slot lists hold ids, and
/// listEquipItemScript, right_skill and bonus_skill resolve them through userInfo on first read.
/// Every five-entry list is indexed 0 physical, 1 fire, 2 water, 3 poison, 4 lightning, matching
/// the option switch in StatChangeWhenEquip.
/// </summary>
public class CharacterScript : System.ICloneable {
    private System.Collections.Generic.List<SkillScript> _left_skill;
    private System.Collections.Generic.List<SkillScript> _right_skill;
    private System.Collections.Generic.List<SkillScript> _bonus_skill;
    private int _quality;
    /// <summary>
    /// Running total of option power from every spot applied by LoadActiveSpot, added into
    /// numMetaPower. Nothing in this class subtracts from it, so applying the same spot twice
    /// counts its power twice.
    /// </summary>
    private int kinhMachPower;
    /// <summary>
    /// Cache filled on first read of characterData from the game data lookup by parent_id.
    /// </summary>
    private CharacterData _characterData;
    /// <summary>
    /// Cache of equipped items with one entry per frame slot and null for an empty slot.
    /// EquipItemOnInit and UnequipItem write it by slot index, so it must stay the same length as
    /// frame.
    /// </summary>
    private System.Collections.Generic.List<ItemScript> _listEquipItemScript;
    private UserScript _userInfo;
    public WeaponType weaponType;
    /// <summary>
    /// Set ids seen on equipped set items. RefreshItemSetBonus only adds to it, with no duplicates,
    /// and nothing in this class removes an entry.
    /// </summary>
    private System.Collections.Generic.List<string> listSetOnEquip = new System.Collections.Generic.List<string>();
    /// <summary>
    /// Synthetic item whose options are the active bonuses of every set. It is currently applied to
    /// the accumulators, and RefreshItemSetBonus subtracts it before building and applying a new
    /// one.
    /// </summary>
    public ItemScript itemSetBonus = new ItemScript();
    /// <summary>
    /// Flat min and max damage per element from passive skill effects. ListMinDamage and
    /// ListMaxDamage add these directly, without weapon range scaling.
    /// </summary>
    public System.Collections.Generic.List<double> itemModifiedListDamageMin = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    public System.Collections.Generic.List<double> itemModifiedListDamageMax = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    /// <summary>
    /// Flat element damage from item options. Unlike the min/max lists above, ListMinDamage and
    /// ListMaxDamage multiply it by the weapon range factor.
    /// </summary>
    public System.Collections.Generic.List<double> itemModifiedListElementDamage = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    /// <summary>
    /// Percent damage per element from item options and passive effects. SumMinDamage and
    /// SumMaxDamage apply it as (percent + 100) / 100.
    /// </summary>
    public System.Collections.Generic.List<double> itemModifiedListPercentElementDamage = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    /// <summary>
    /// Flat resist per element. TotalListResist adds it to base and per-level resist before the
    /// percent scaling.
    /// </summary>
    public System.Collections.Generic.List<double> itemModifiedListResist = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    /// <summary>
    /// Percent resist per element, applied by TotalListResist as (percent + 100) / 100 over the
    /// flat total.
    /// </summary>
    public System.Collections.Generic.List<double> itemModifiedListPercentResist = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    /// <summary>
    /// Resist-ignore per element from discard* item options, added to the matching discard_* base
    /// value in TotalListIgnoreResist.
    /// </summary>
    public System.Collections.Generic.List<double> itemModifiedListPercentIgnoreResist = new System.Collections.Generic.List<double>(){0d, 0d, 0d, 0d, 0d};
    /// <summary>
    /// Creates every slot list filled with empty strings: 11 equipment slots, 4 active skill slots,
    /// 2 passive slots and 3 bonus passive slots. An empty string marks an empty slot in every
    /// method that reads these lists. These counts bound the slot argument of the Equip* methods,
    /// and the Init variants and EquipSkill do not check it.
    /// </summary>
    public CharacterScript() {
        // Starting at level 1 makes ResetStats refund (1 - 1) * StatPerLevel = 0 points for a new
        // character.
        level = 1;
        frame = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 11; i++) {
            frame.Add(string.Empty);
        }
        left_frame = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 4; i++) {
            left_frame.Add(string.Empty);
        }
        right_frame = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 2; i++) {
            right_frame.Add(string.Empty);
        }
        bonus_frame = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 3; i++) {
            bonus_frame.Add(string.Empty);
        }
        coefficientBonus = new CharacterCoefficientBonus();
    }
    public string name {
        get;
        set;
    }
    public string id {
        get;
        set;
    }
    public string parent_id {
        get;
        set;
    }
    public string playerId {
        get;
        set;
    }
    public string currentId {
        get;
        set;
    }
    /// <summary>
    /// Picks the element from damage_type when it is set, and falls back to the class only when
    /// damage_type is null or empty. A non-empty damage_type that matches no case does not fall
    /// back, so it gives NONE, and so does a class outside the five listed. Example: damage_type
    /// empty and class "NGA_MY" goes to Cold, then THUY.
    /// </summary>
    public FiveElements _FiveElement {
        get {
            SkillStatType element = SkillStatType.Missing;
            if (!string.IsNullOrEmpty(damage_type)) {
                switch (damage_type) {
                case "PHYSICAL":
                    element = SkillStatType.Physic;
                    break;
                case "FIRE":
                    element = SkillStatType.Fire;
                    break;
                case "WATER":
                    element = SkillStatType.Cold;
                    break;
                case "POISON":
                    element = SkillStatType.Poison;
                    break;
                case "LIGHTING":
                    element = SkillStatType.Lightning;
                    break;
                }
            } else if (!string.IsNullOrEmpty(characterData.character_class)) {
                switch (characterData.character_class) {
                case "VO_DANG":
                    element = SkillStatType.Lightning;
                    break;
                case "THIEU_LAM":
                    element = SkillStatType.Physic;
                    break;
                case "DUONG_MON":
                    element = SkillStatType.Poison;
                    break;
                case "NGA_MY":
                    element = SkillStatType.Cold;
                    break;
                case "CAI_BANG":
                    element = SkillStatType.Fire;
                    break;
                }
            }
            // Second step: maps the chosen stat type onto the element enum, and Missing or any
            // other value falls to NONE.
            switch (element) {
            case SkillStatType.Physic:
                return FiveElements.KIM;
            case SkillStatType.Fire:
                return FiveElements.HOA;
            case SkillStatType.Cold:
                return FiveElements.THUY;
            case SkillStatType.Poison:
                return FiveElements.MOC;
            case SkillStatType.Lightning:
                return FiveElements.THO;
            default:
                return FiveElements.NONE;
            }
        }
    }
    /// <summary>
    /// Display name of the element for the UI. NONE gives an empty string.
    /// </summary>
    public string _FiveElementsToString {
        get {
            switch (_FiveElement) {
            case FiveElements.HOA:
                return "Hỏa";
            case FiveElements.MOC:
                return "Mộc";
            case FiveElements.KIM:
                return "Kim";
            case FiveElements.THUY:
                return "Thủy";
            case FiveElements.THO:
                return "Thổ";
            default:
                return string.Empty;
            }
        }
    }
    /// <summary>
    /// Equipment item ids by slot. Slot 0 also drives weaponType through EquipItemOnInit and
    /// UnequipItem.
    /// </summary>
    public System.Collections.Generic.List<string> frame {
        get;
        set;
    }
    /// <summary>
    /// Active skill ids by slot, written by EquipSkill.
    /// </summary>
    public System.Collections.Generic.List<string> left_frame {
        get;
        set;
    }
    public System.Collections.Generic.List<string> right_frame {
        get;
        set;
    }
    public System.Collections.Generic.List<string> bonus_frame {
        get;
        set;
    }
    /// <summary>
    /// Unlike right_skill and bonus_skill, this list is not built from its frame. It stays null
    /// until assigned, and GetLeftSkillByCode and GetSkillById handle that null.
    /// </summary>
    public System.Collections.Generic.List<SkillScript> left_skill {
        get {
            return _left_skill;
        }
        set {
            _left_skill = value;
        }
    }
    /// <summary>
    /// Built once from right_frame through userInfo.GetSkillById on first read. EquipPassive
    /// changes right_frame but never touches this cache, so it keeps the old skills until it is set
    /// again or set to null.
    /// </summary>
    public System.Collections.Generic.List<SkillScript> right_skill {
        get {
            if (_right_skill == null) {
                _right_skill = new System.Collections.Generic.List<SkillScript>();
                for (int i = 0; i < right_frame.Count; i++) {
                    _right_skill.Add(userInfo.GetSkillById(right_frame[i]));
                }
            }
            return _right_skill;
        }
        set {
            _right_skill = value;
        }
    }
    /// <summary>
    /// Same lazy build as right_skill but from bonus_frame. EquipPassiveBonus does not update this
    /// cache either.
    /// </summary>
    public System.Collections.Generic.List<SkillScript> bonus_skill {
        get {
            if (_bonus_skill == null) {
                _bonus_skill = new System.Collections.Generic.List<SkillScript>();
                for (int i = 0; i < bonus_frame.Count; i++) {
                    _bonus_skill.Add(userInfo.GetSkillById(bonus_frame[i]));
                }
            }
            return _bonus_skill;
        }
        set {
            _bonus_skill = value;
        }
    }
    public System.Collections.Generic.List<SkillScript> skills {
        get;
        set;
    }
    public int qualityNum {
        get {
            return _quality;
        }
        set {
            _quality = value;
        }
    }
    /// <summary>
    /// Maps the stored quality number 0 to 5 onto colour names. Any other number reads as "WHITE".
    /// </summary>
    public string quality {
        get {
            switch (_quality) {
            case 0:
                return "WHITE";
            case 1:
                return "GREEN";
            case 2:
                return "BLUE";
            case 3:
                return "PURPLE";
            case 4:
                return "YELLOW";
            case 5:
                return "RED";
            default:
                return "WHITE";
            }
        }
        // An unrecognised name leaves _quality unchanged instead of resetting it.
        set {
            switch (value) {
            case "WHITE":
                _quality = 0;
                break;
            case "GREEN":
                _quality = 1;
                break;
            case "BLUE":
                _quality = 2;
                break;
            case "PURPLE":
                _quality = 3;
                break;
            case "YELLOW":
                _quality = 4;
                break;
            case "RED":
                _quality = 5;
                break;
            }
        }
    }
    public string damage_type {
        get;
        set;
    }
    /// <summary>
    /// Resolves the damage type from damage_type first. If that matches no case, it uses the class:
    /// None gives Physic, and any other class is cast by its ordinal, with ordinals of 5 and above
    /// folded down by 5.
    /// </summary>
    public DamageType damageType {
        get {
            switch (damage_type) {
            case "PHYSICAL":
                return DamageType.Physic;
            case "FIRE":
                return DamageType.Fire;
            case "WATER":
                return DamageType.Cold;
            case "POISON":
                return DamageType.Poison;
            case "LIGHTING":
                return DamageType.Lightning;
            }
            if (characterClass == CharacterClass.None) {
                return DamageType.Physic;
            }
            // The cast assumes the first five class ordinals line up with the five DamageType
            // values. Example: a class with ordinal 7 becomes 7 - 5 = 2 and is read as DamageType
            // 2.
            int classIndex = (int)characterClass;
            if (classIndex >= 5) {
                classIndex -= 5;
            }
            return (DamageType)classIndex;
        }
    }
    public CharacterCoefficientBonus coefficientBonus {
        get;
        set;
    }
    public int strength {
        get;
        set;
    }
    public int dexterity {
        get;
        set;
    }
    public int vitality {
        get;
        set;
    }
    public int energy {
        get;
        set;
    }
    public double attack_speed {
        get;
        set;
    }
    public int movement_speed {
        get;
        set;
    }
    public int health {
        get;
        set;
    }
    public int mana {
        get;
        set;
    }
    public double hand_force {
        get;
        set;
    }
    public double accuracy {
        get;
        set;
    }
    public double dodge_chance {
        get;
        set;
    }
    public double critical {
        get;
        set;
    }
    public double critical_resist {
        get;
        set;
    }
    public double chimang {
        get;
        set;
    }
    public double chimang_resist {
        get;
        set;
    }
    public double physical_defense {
        get;
        set;
    }
    public double fire_resist {
        get;
        set;
    }
    public double water_resist {
        get;
        set;
    }
    public double poison_resist {
        get;
        set;
    }
    public double lighting_resist {
        get;
        set;
    }
    public double discard_physical_defense {
        get;
        set;
    }
    public double discard_fire_resist {
        get;
        set;
    }
    public double discard_water_resist {
        get;
        set;
    }
    public double discard_poison_resist {
        get;
        set;
    }
    public double discard_lighting_resist {
        get;
        set;
    }
    public int level {
        get;
        set;
    }
    public int level_individual {
        get;
        set;
    }
    public int potiential {
        get;
        set;
    }
    public long exp {
        get;
        set;
    }
    public int exp_individual {
        get;
        set;
    }
    public int stat_point {
        get;
        set;
    }
    public int skill_point {
        get;
        set;
    }
    public bool main {
        get;
        set;
    }
    public bool is_main {
        get;
        set;
    }
    public bool follower {
        get;
        set;
    }
    public bool isFakeChar {
        get;
        set;
    }
    public bool isOtherPlayer {
        get;
        set;
    }
    public bool effect_equipment {
        get;
        set;
    }
    public int meta_power {
        get;
        set;
    }
    /// <summary>
    /// Power score: each base point of the four stats is worth 4, plus each equipped item's
    /// meta_power, plus four times each tangkinhcac stat total, plus kinhMachPower. It uses the raw
    /// base stats, not the Total* values, so percent modifiers and clan buffs do not count.
    /// Example: 10 points in each stat with nothing equipped gives 160.
    /// </summary>
    public int numMetaPower {
        get {
            int power = 0;
            power += strength * 4;
            power += dexterity * 4;
            power += vitality * 4;
            power += energy * 4;
            // Reading listEquipItemScript builds the item cache from frame if it has not been
            // built yet.
            for (int i = 0; i < listEquipItemScript.Count; i++) {
                if (listEquipItemScript[i] != null) {
                    power += listEquipItemScript[i].meta_power;
                }
            }
            if (tangkinhcac != null) {
                power += tangkinhcac.TotalStrength() * 4;
                power += tangkinhcac.TotalDexterity() * 4;
                power += tangkinhcac.TotalVitality() * 4;
                power += tangkinhcac.TotalEnergy() * 4;
            }
            return power + kinhMachPower;
        }
    }
    public CharacterTangKinhCac tangkinhcac {
        get;
        set;
    }
    /// <summary>
    /// Returns the display name of the main stat wrapped in a colour tag. Classes not named in
    /// either check fall through to dexterity.
    /// </summary>
    public string MainStat {
        get {
            if (characterClass == CharacterClass.CaiBang || characterClass == CharacterClass.VoDang) {
                return "[00aeff]" + GameText.ENERGY + "[-]";
            }
            if (characterClass == CharacterClass.ThieuLam || characterClass == CharacterClass.NgaMy || characterClass == CharacterClass.NguDoc || characterClass == CharacterClass.ThienNhan) {
                return "[ff0000]" + GameText.STRENGTH + "[-]";
            }
            return "[00ffff]" + GameText.DEXTERITY + "[-]";
        }
    }
    /// <summary>
    /// Maps the class string from characterData to the enum. A null or unknown string gives
    /// CharacterClass.None, which damageType treats as physical.
    /// </summary>
    public CharacterClass characterClass {
        get {
            switch (characterData.character_class) {
            case "THIEU_LAM":
                return CharacterClass.ThieuLam;
            case "CAI_BANG":
                return CharacterClass.CaiBang;
            case "NGA_MY":
                return CharacterClass.NgaMy;
            case "DUONG_MON":
                return CharacterClass.DuongMon;
            case "VO_DANG":
                return CharacterClass.VoDang;
            case "THIEN_VUONG":
                return CharacterClass.ThienVuong;
            case "THIEN_NHAN":
                return CharacterClass.ThienNhan;
            case "THUY_YEN":
                return CharacterClass.ThuyYen;
            case "NGU_DOC":
                return CharacterClass.NguDoc;
            case "CON_LON":
                return CharacterClass.ConLon;
            }
            return CharacterClass.None;
        }
    }
    /// <summary>
    /// Looks up the data by parent_id on first read and caches it. If the lookup returns null the
    /// field stays null, so the lookup runs again on the next read.
    /// </summary>
    public CharacterData characterData {
        get {
            if (_characterData == null) {
                _characterData = GameManager.gameData.GetCharacterData(parent_id);
            }
            return _characterData;
        }
    }
    public string GetCharacterName {
        get {
            return string.Format("{0} [{1}]", characterData.characterName, characterData.name);
        }
    }
    /// <summary>
    /// Built once from frame, with null for empty ids and the user's item for the rest. It
    /// therefore has frame's length, which is what lets slot indexes be used in both lists
    /// interchangeably.
    /// </summary>
    public System.Collections.Generic.List<ItemScript> listEquipItemScript {
        get {
            if (_listEquipItemScript == null) {
                _listEquipItemScript = new System.Collections.Generic.List<ItemScript>();
                for (int i = 0; i < frame.Count; i++) {
                    if (string.IsNullOrEmpty(frame[i])) {
                        _listEquipItemScript.Add(null);
                    } else {
                        _listEquipItemScript.Add(userInfo.GetItemById(frame[i]));
                    }
                }
            }
            return _listEquipItemScript;
        }
        set {
            _listEquipItemScript = value;
        }
    }
    /// <summary>
    /// True only when every equipment slot id is empty.
    /// </summary>
    public bool IsUnequipAll {
        get {
            for (int i = 0; i < frame.Count; i++) {
                if (!string.IsNullOrEmpty(frame[i])) {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// Matches by the item's template id (parent_id), not its instance id. It indexes
    /// listEquipItemScript with frame's indexes, relying on the two lists having the same length.
    /// </summary>
    public bool IsEquipSetItem(string id) {
        for (int i = 0; i < frame.Count; i++) {
            if (listEquipItemScript[i] != null && listEquipItemScript[i].parent_id.Equals(id)) {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// An item flagged IsRealFukingHuyenTinh is refused until the player's unlock check passes.
    /// Otherwise the item's class and gender must each be None or equal the character's.
    /// </summary>
    public bool CanEquipAnItem(ItemScript item) {
        if (item.IsRealFukingHuyenTinh && !userInfo.player.IsUnlockHuyenTinh()) {
            return false;
        }
        return (item.itemData.characterClass == CharacterClass.None || item.itemData.characterClass == characterClass) && (item.itemData.gender == Gender.None || item.itemData.gender == gender);
    }
    /// <summary>
    /// Derived from characterData.female, so it has no None value for a character.
    /// </summary>
    public Gender gender {
        get {
            return !characterData.female ? Gender.Male : Gender.Female;
        }
    }
    /// <summary>
    /// Quality 0 to 4 caps level_individual at 10. Higher quality caps it at 15.
    /// </summary>
    public bool IsFollowerMaxUpgrade() {
        if (qualityNum <= 4) {
            return level_individual >= 10;
        }
        return level_individual >= 15;
    }
    /// <summary>
    /// Scales every stat-derived bonus in BasicDamage and the Total* properties. The main character
    /// always gets 1. Others get level_individual * 0.1, clamped to 0 to 1.5. Example: level 7
    /// gives 0.7, and level 20 clamps to 1.5.
    /// </summary>
    public double individual_factor {
        get {
            if (main) {
                return 1d;
            }
            return UnityEngine.Mathf.Clamp(level_individual * 0.1f, 0f, 1.5f);
        }
    }
    /// <summary>
    /// Falls back to GameManager.currentUser until SetUser assigns a user. Item and skill lookups
    /// and set bonus code therefore resolve against whichever user this returns.
    /// </summary>
    public UserScript userInfo {
        get {
            if (_userInfo == null) {
                return GameManager.currentUser;
            }
            return _userInfo;
        }
    }
    /// <summary>
    /// Binds this character to a specific user, for example one other than the current user, so
    /// slot ids resolve against that user's items and skills.
    /// </summary>
    public void SetUser(UserScript _user) {
        _userInfo = _user;
    }
    /// <summary>
    /// Rebuilds the set bonus in three steps. It subtracts the previously applied bonus item,
    /// records the set ids of equipped set items, then builds and applies a new bonus item. The
    /// subtraction must come first, or the old set options would stay in the accumulators alongside
    /// the new ones.
    /// </summary>
    public void RefreshItemSetBonus() {
        if (itemSetBonus != null) {
            StatChangeWhenEquip(itemSetBonus, false);
        }
        for (int i = 0; i < listEquipItemScript.Count; i++) {
            ItemScript item = listEquipItemScript[i];
            // Exists keeps each set id in the list only once, even when several pieces of one set
            // are equipped.
            if (item != null && item.isSetItem && !listSetOnEquip.Exists(x => x.Equals(item.itemData.id_set))) {
                listSetOnEquip.Add(item.itemData.id_set);
            }
        }
        itemSetBonus = new ItemScript();
        itemSetBonus.options = new System.Collections.Generic.List<ItemOption>();
        for (int i = 0; i < listSetOnEquip.Count; i++) {
            string setId = listSetOnEquip[i];
            // Set options are taken in list order. The set's item list from game data decides how
            // many pieces make a full set.
            System.Collections.Generic.List<ItemOption> setOptions = GameManager.gameData.options_set.Find(x => x.id_set.Equals(setId)).options;
            System.Collections.Generic.List<ItemData> setItems = GameManager.gameData.ListItemBySet(setId);
            System.Collections.Generic.List<ItemOption> activeOptions = new System.Collections.Generic.List<ItemOption>();
            // Counts how many of the set's item templates are equipped, using IsEquipSetItem.
            int equippedCount = 0;
            for (int j = 0; j < setItems.Count; j++) {
                if (IsEquipSetItem(setItems[j].id)) {
                    equippedCount++;
                }
            }
            // A full set activates every option. A partial set activates only the first
            // equippedCount - 1 options. Example: a 4-piece set with 5 options and 3 pieces
            // equipped activates options 0 and 1. With 1 piece, or with 0 after a set's items were
            // all removed, it activates none.
            if (equippedCount == setItems.Count) {
                for (int j = 0; j < setOptions.Count; j++) {
                    activeOptions.Add(setOptions[j]);
                }
            } else {
                for (int j = 0; j < setOptions.Count; j++) {
                    if (j < equippedCount - 1) {
                        activeOptions.Add(setOptions[j]);
                    }
                }
            }
            itemSetBonus.options.AddRange(activeOptions);
        }
        // Applying the rebuilt bonus with sign +1 makes it the value the next call will subtract.
        StatChangeWhenEquip(itemSetBonus, true);
    }
    public int itemModifiedStrength {
        get;
        set;
    }
    public double itemModifiedStrengthPercent {
        get;
        set;
    }
    /// <summary>
    /// (base + item flat + tangkinhcac + clan buff) * (100 + item percent) / 100, truncated to int.
    /// The clan buff counts only for the main character and only when user, player and clan_buff
    /// are all present. Example: 50 + 10 + 5 + 0 = 65 with 15 percent gives 74.75, which becomes
    /// 74.
    /// </summary>
    public int TotalStrength {
        get {
            int clanBonus = 0;
            if (userInfo != null && userInfo.player != null && userInfo.player.clan_buff != null && main) {
                clanBonus = userInfo.player.clan_buff.strength;
            }
            int tangKinhCacBonus = 0;
            if (tangkinhcac != null) {
                tangKinhCacBonus = tangkinhcac.TotalStrength();
            }
            return (int)((strength + itemModifiedStrength + tangKinhCacBonus + clanBonus) * (float)(itemModifiedStrengthPercent + 100d) / 100f);
        }
    }
    public int itemModifiedDexterity {
        get;
        set;
    }
    public double itemModifiedDexterityPercent {
        get;
        set;
    }
    /// <summary>
    /// Same formula as TotalStrength, using the dexterity parts and the clan dexterity buff.
    /// </summary>
    public int TotalDexterity {
        get {
            int clanBonus = 0;
            if (userInfo != null && userInfo.player != null && userInfo.player.clan_buff != null && main) {
                clanBonus = userInfo.player.clan_buff.dexterity;
            }
            int tangKinhCacBonus = 0;
            if (tangkinhcac != null) {
                tangKinhCacBonus = tangkinhcac.TotalDexterity();
            }
            return (int)((dexterity + itemModifiedDexterity + tangKinhCacBonus + clanBonus) * (float)(itemModifiedDexterityPercent + 100d) / 100f);
        }
    }
    public int itemModifiedVitality {
        get;
        set;
    }
    public double itemModifiedVitalityPercent {
        get;
        set;
    }
    /// <summary>
    /// Same formula as TotalStrength, using the vitality parts and the clan vitality buff.
    /// </summary>
    public int TotalVitality {
        get {
            int clanBonus = 0;
            if (userInfo != null && userInfo.player != null && userInfo.player.clan_buff != null && main) {
                clanBonus = userInfo.player.clan_buff.vitality;
            }
            int tangKinhCacBonus = 0;
            if (tangkinhcac != null) {
                tangKinhCacBonus = tangkinhcac.TotalVitality();
            }
            return (int)((vitality + itemModifiedVitality + tangKinhCacBonus + clanBonus) * (float)(itemModifiedVitalityPercent + 100d) / 100f);
        }
    }
    public int itemModifiedEnergy {
        get;
        set;
    }
    public double itemModifiedEnergyPercent {
        get;
        set;
    }
    /// <summary>
    /// Same formula as TotalStrength, using the energy parts and the clan energy buff.
    /// </summary>
    public int TotalEnergy {
        get {
            int clanBonus = 0;
            if (userInfo != null && userInfo.player != null && userInfo.player.clan_buff != null && main) {
                clanBonus = userInfo.player.clan_buff.energy;
            }
            int tangKinhCacBonus = 0;
            if (tangkinhcac != null) {
                tangKinhCacBonus = tangkinhcac.TotalEnergy();
            }
            return (int)((energy + itemModifiedEnergy + tangKinhCacBonus + clanBonus) * (float)(itemModifiedEnergyPercent + 100d) / 100f);
        }
    }
    /// <summary>
    /// hand_force plus each total stat times its class coefficient times individual_factor, rounded
    /// to the nearest int. Example: hand_force 10, strength 100 with coefficient 0.5, factor 1 and
    /// other coefficients 0 gives 60.
    /// </summary>
    public int BasicDamage {
        get {
            double damage = 0d;
            damage += hand_force;
            damage += TotalStrength * characterData.coefficient_strength * individual_factor;
            damage += TotalDexterity * characterData.coefficient_dexterity * individual_factor;
            damage += TotalEnergy * characterData.coefficient_energy * individual_factor;
            return UnityEngine.Mathf.RoundToInt((float)damage);
        }
    }
    /// <summary>
    /// Min and max damage multipliers from the weapon table. With no weapon both are 1. Otherwise
    /// the weapon's range percentages are divided by 100. Example: range [80, 120] gives [0.8,
    /// 1.2].
    /// </summary>
    private System.Collections.Generic.List<double> rangeDamage {
        get {
            if (weaponType == WeaponType.None) {
                return new System.Collections.Generic.List<double>() { 1d, 1d };
            }
            System.Collections.Generic.List<int> range = GameManager.gameData.damage_weapon.Find(x => x.weaponType == weaponType).range;
            return new System.Collections.Generic.List<double>() { range[0] / 100d, range[1] / 100d };
        }
    }
    public double itemModifiedAttackSpeed {
        get;
        set;
    }
    /// <summary>
    /// A lower result means faster. A positive bonus divides the base and a negative bonus
    /// multiplies it, so both directions change it smoothly. Example: base 1000 with bonus +25
    /// gives 800, and with bonus -25 gives 1250.
    /// </summary>
    public double TotalAttackSpeed {
        get {
            double bonus = 0d;
            bonus += itemModifiedAttackSpeed;
            double baseSpeed = characterData.attack_speed * coefficientBonus.baseAttackSpeed;
            if (bonus >= 0d) {
                return baseSpeed / (1d + bonus / 100d);
            }
            return baseSpeed * (1d - bonus / 100d);
        }
    }
    /// <summary>
    /// Shows 1000 divided by TotalAttackSpeed to up to three decimals. Example: 800 shows "1.25".
    /// </summary>
    public string StrTotalAttackSpeed {
        get {
            return (1000d / TotalAttackSpeed).ToString("0.###");
        }
    }
    public double itemModifiedPercentMovementSpeed {
        get;
        set;
    }
    /// <summary>
    /// Movement speed from the class base scaled by the item percent. Example: base 100 with +20
    /// percent gives 120.
    /// </summary>
    public double TotalMovementSpeed {
        get {
            double bonus = 0d;
            bonus += itemModifiedPercentMovementSpeed;
            return characterData.movement_speed * (1d + bonus / 100d);
        }
    }
    public double itemModifiedHp {
        get;
        set;
    }
    public double itemModifiedPercentHp {
        get;
        set;
    }
    /// <summary>
    /// flat = health, and for characters that are not fake it also adds level * health_per_level,
    /// vitality times its coefficient and factor, and item hp. It then scales by (100 + item
    /// percent + clan hp) / 100 and coefficientBonus.health and truncates. The clan hp acts as a
    /// percent and still applies to fake characters that are main. Example: 100 + 10 * 20 + 50 * 2
    /// = 400, with 10 + 5 percent gives 460.
    /// </summary>
    public double TotalHealth {
        get {
            int clanBonus = 0;
            if (userInfo != null && userInfo.player != null && userInfo.player.clan_buff != null && main) {
                clanBonus = userInfo.player.clan_buff.hp;
            }
            double flat = 0d;
            double percent = 0d;
            flat += health;
            if (!isFakeChar) {
                flat += level * characterData.health_per_level;
                flat += TotalVitality * characterData.coefficient_vitality * individual_factor;
                flat += itemModifiedHp;
                percent += itemModifiedPercentHp;
            }
            return (int)(flat * (100d + percent + clanBonus) / 100d * coefficientBonus.health);
        }
    }
    public double itemModifiedMp {
        get;
        set;
    }
    public double itemModifiedPercentMp {
        get;
        set;
    }
    /// <summary>
    /// Same shape as TotalHealth, using energy and mana coefficients, but with no clan buff and no
    /// coefficientBonus multiplier. Fake characters keep only their raw mana.
    /// </summary>
    public double TotalMana {
        get {
            double flat = 0d;
            double percent = 0d;
            flat += mana;
            if (!isFakeChar) {
                flat += level * characterData.mana_per_level;
                flat += TotalEnergy * characterData.coefficient_mana * individual_factor;
                flat += itemModifiedMp;
                percent += itemModifiedPercentMp;
            }
            return (int)(flat * (100d + percent) / 100d);
        }
    }
    public double itemModifiedAccuracy {
        get;
        set;
    }
    public double itemModifiedPercentAccuracy {
        get;
        set;
    }
    /// <summary>
    /// Base accuracy plus dexterity times its coefficient and factor plus item flat, scaled by the
    /// item percent and coefficientBonus.accuracy. This applies to fake characters too, unlike
    /// health and mana.
    /// </summary>
    public double TotalAccuracy {
        get {
            double flat = 0d;
            double percent = 0d;
            flat += accuracy;
            flat += TotalDexterity * characterData.coefficient_accuracy * individual_factor;
            flat += itemModifiedAccuracy;
            percent += itemModifiedPercentAccuracy;
            return flat * (100d + percent) / 100d * coefficientBonus.accuracy;
        }
    }
    public double itemModifiedDodge {
        get;
        set;
    }
    public double itemModifiedPercentDodge {
        get;
        set;
    }
    /// <summary>
    /// Dodge has no stat-derived part: only base plus item flat, scaled by the item percent and
    /// coefficientBonus.dodge_chance.
    /// </summary>
    public double TotalDodge {
        get {
            double flat = 0d;
            double percent = 0d;
            flat += dodge_chance;
            flat += itemModifiedDodge;
            percent += itemModifiedPercentDodge;
            return flat * (100d + percent) / 100d * coefficientBonus.dodge_chance;
        }
    }
    public double itemModifiedChiMang {
        get;
        set;
    }
    public double itemModifiedPercentChiMang {
        get;
        set;
    }
    /// <summary>
    /// Strength drives this value through coefficient_chi_damage, and the result is scaled by the
    /// item percent and coefficientBonus.chimang.
    /// </summary>
    public double TotalChiMang {
        get {
            double flat = 0d;
            double percent = 0d;
            flat += chimang;
            flat += TotalStrength * characterData.coefficient_chi_damage * individual_factor;
            flat += itemModifiedChiMang;
            percent += itemModifiedPercentChiMang;
            return flat * (100d + percent) / 100d * coefficientBonus.chimang;
        }
    }
    public double itemModifiedResChiMang {
        get;
        set;
    }
    public double itemModifiedPercentResChiMang {
        get;
        set;
    }
    public double skillModifiedResChiMang {
        get;
        set;
    }
    public double skillModifiedPercentResChiMang {
        get;
        set;
    }
    /// <summary>
    /// Energy drives this value, and it also takes flat and percent parts from the skillModified*
    /// fields, which nothing in this class writes.
    /// </summary>
    public double TotalResChiMang {
        get {
            double flat = 0d;
            double percent = 0d;
            flat += chimang_resist;
            flat += TotalEnergy * characterData.coefficient_res_chi_damage * individual_factor;
            flat += itemModifiedResChiMang + skillModifiedResChiMang;
            percent += itemModifiedPercentResChiMang + skillModifiedPercentResChiMang;
            return flat * (100d + percent) / 100d * coefficientBonus.chimang_resist;
        }
    }
    public double itemModifiedCritical {
        get;
        set;
    }
    public double skillModifiedCritical {
        get;
        set;
    }
    /// <summary>
    /// A plain sum with no percent scaling and no coefficient.
    /// </summary>
    public double TotalCritical {
        get {
            return critical + itemModifiedCritical + skillModifiedCritical;
        }
    }
    public double itemModifiedResCritical {
        get;
        set;
    }
    public double itemModifiedPercentResCritical {
        get;
        set;
    }
    /// <summary>
    /// Base plus item flat, scaled by the item percent, with no stat part and no coefficient.
    /// </summary>
    public double TotalResCritical {
        get {
            double flat = 0d;
            double percent = 0d;
            flat += critical_resist;
            flat += itemModifiedResCritical;
            percent += itemModifiedPercentResCritical;
            return flat * (100d + percent) / 100d;
        }
    }
    public double itemModifiedLifeSteal {
        get;
        set;
    }
    /// <summary>
    /// Only item and passive contributions feed this. There is no base value.
    /// </summary>
    public double TotalLifeSteal {
        get {
            double total = 0d;
            total += itemModifiedLifeSteal;
            return total;
        }
    }
    public double itemModifiedManaSteal {
        get;
        set;
    }
    public double TotalManaSteal {
        get {
            double total = 0d;
            total += itemModifiedManaSteal;
            return total;
        }
    }
    public double itemModifiedMagicFind {
        get;
        set;
    }
    public double TotalMagicFind {
        get {
            double total = 0d;
            total += itemModifiedMagicFind;
            return total;
        }
    }
    /// <summary>
    /// Running total of pointAllSkill option values, kept only for the detail text. The actual
    /// skill levels are changed through userInfo.
    /// </summary>
    public int itemModifiedAllSkill {
        get;
        set;
    }
    /// <summary>
    /// Each element is (base + per-level * level + item flat) * (100 + item percent) / 100 *
    /// coefficientBonus for that element. Example: fire 20 + 5 * 10 + 30 = 100 with 10 percent
    /// gives 110. A new list is built on every read.
    /// </summary>
    public System.Collections.Generic.List<double> TotalListResist {
        get {
            System.Collections.Generic.List<double> resist = new System.Collections.Generic.List<double>() { 0d, 0d, 0d, 0d, 0d };
            resist[0] = (physical_defense + characterData.physical_defense_perlevel * level + itemModifiedListResist[0]) * (itemModifiedListPercentResist[0] + 100d) / 100d * coefficientBonus.physical_defense;
            resist[1] = (fire_resist + characterData.fire_resist_perlevel * level + itemModifiedListResist[1]) * (itemModifiedListPercentResist[1] + 100d) / 100d * coefficientBonus.fire_resist;
            resist[2] = (water_resist + characterData.water_resist_perlevel * level + itemModifiedListResist[2]) * (itemModifiedListPercentResist[2] + 100d) / 100d * coefficientBonus.water_resist;
            resist[3] = (poison_resist + characterData.poison_resist_perlevel * level + itemModifiedListResist[3]) * (itemModifiedListPercentResist[3] + 100d) / 100d * coefficientBonus.poison_resist;
            resist[4] = (lighting_resist + characterData.lighting_resist_perlevel * level + itemModifiedListResist[4]) * (itemModifiedListPercentResist[4] + 100d) / 100d * coefficientBonus.lighting_resist;
            return resist;
        }
    }
    /// <summary>
    /// Each element is the base discard value plus the item ignore value, times a coefficientBonus
    /// multiplier. Index 0 uses the ignore_chimang_resist multiplier.
    /// </summary>
    public System.Collections.Generic.List<double> TotalListIgnoreResist {
        get {
            System.Collections.Generic.List<double> ignore = new System.Collections.Generic.List<double>() { 0d, 0d, 0d, 0d, 0d };
            ignore[0] = (discard_physical_defense + itemModifiedListPercentIgnoreResist[0]) * coefficientBonus.ignore_chimang_resist;
            ignore[1] = (discard_fire_resist + itemModifiedListPercentIgnoreResist[1]) * coefficientBonus.ignore_fire_resist;
            ignore[2] = (discard_water_resist + itemModifiedListPercentIgnoreResist[2]) * coefficientBonus.ignore_water_resist;
            ignore[3] = (discard_poison_resist + itemModifiedListPercentIgnoreResist[3]) * coefficientBonus.ignore_poison_resist;
            ignore[4] = (discard_lighting_resist + itemModifiedListPercentIgnoreResist[4]) * coefficientBonus.ignore_lighting_resist;
            return ignore;
        }
    }
    /// <summary>
    /// Restores the four base stats from class data and refunds (level - 1) * StatPerLevel points.
    /// Item and passive modifiers are left untouched because they live in separate fields.
    /// </summary>
    public void ResetStats() {
        strength = characterData.strength;
        dexterity = characterData.dexterity;
        energy = characterData.energy;
        vitality = characterData.vitality;
        stat_point = (level - 1) * GameSetting.StatPerLevel;
    }
    /// <summary>
    /// Unequips passive slot 0 first, so its effect is subtracted at the skill's current level
    /// before the levels are zeroed. Subtracting after the reset could use a different degree and
    /// leave a residue. It then zeroes this character's skills except those needing training or
    /// flagged IsPassive120, and refunds level - 1 skill points.
    /// </summary>
    public void ResetSkill() {
        EquipPassive(null, 0);
        // The matches are collected first and their levels zeroed in a second loop, so the filter
        // never sees a half-reset list.
        System.Collections.Generic.List<SkillScript> resetSkills = new System.Collections.Generic.List<SkillScript>();
        for (int i = 0; i < userInfo.listSkill.Count; i++) {
            if (userInfo.listSkill[i].character_id.Equals(id) && !userInfo.listSkill[i].skillData.require_train && !userInfo.listSkill[i].IsPassive120) {
                resetSkills.Add(userInfo.listSkill[i]);
            }
        }
        for (int i = 0; i < resetSkills.Count; i++) {
            resetSkills[i].level = 0;
        }
        skill_point = level - 1;
    }
    /// <summary>
    /// Clears the previous occupant's equipped flag and slot, found in GameManager.playerUser's
    /// skills rather than userInfo, then records the new id or clears the slot for null. There is
    /// no bounds check, so slot must be 0 to 3. Active skills do not touch the stat accumulators.
    /// </summary>
    public void EquipSkill(SkillScript skill, int slot) {
        if (!string.IsNullOrEmpty(left_frame[slot])) {
            SkillScript previous = GameManager.playerUser.listSkill.Find(x => x.id.Equals(left_frame[slot]));
            if (previous != null) {
                previous.equipped = false;
                previous.indexSlot = -1;
            }
        }
        if (skill == null) {
            left_frame[slot] = string.Empty;
        } else {
            skill.equipped = true;
            skill.indexSlot = slot;
            left_frame[slot] = skill.id;
        }
    }
    /// <summary>
    /// Used while loading. It does not remove the slot's previous skill or its effect, so calling
    /// it on an occupied slot stacks both effects. There is no bounds check.
    /// </summary>
    public void EquipPassiveInit(SkillScript skill, int slot) {
        if (skill == null) {
            right_frame[slot] = string.Empty;
        } else {
            skill.equipped = true;
            skill.indexSlot = slot;
            right_frame[slot] = skill.id;
            LoadPassiveEffect(skill, true);
        }
    }
    /// <summary>
    /// Removes the old passive's effect before applying the new one, so the accumulators change by
    /// the difference. A slot outside 0 to right_frame.Count - 1, or an empty frame, only logs a
    /// warning and changes nothing.
    /// </summary>
    public void EquipPassive(SkillScript skill, int slot) {
        if (!MzUtilities.IsNullOrEmpty<string>(right_frame) && slot < right_frame.Count && slot >= 0) {
            if (!string.IsNullOrEmpty(right_frame[slot])) {
                // The previous skill is looked up by id in the player user's skill list. If it is
                // not found there, its effect is not subtracted but the slot is still overwritten.
                SkillScript previous = GameManager.playerUser.listSkill.Find(x => x.id.Equals(right_frame[slot]));
                if (previous != null) {
                    previous.equipped = false;
                    previous.indexSlot = -1;
                    LoadPassiveEffect(previous, false);
                }
            }
            if (skill == null) {
                right_frame[slot] = string.Empty;
            } else {
                skill.equipped = true;
                skill.indexSlot = slot;
                right_frame[slot] = skill.id;
                LoadPassiveEffect(skill, true);
            }
        } else {
            DebugManager.staticScript.DebugLogWarning("Index slot Out of range: " + slot);
        }
    }
    /// <summary>
    /// Loading counterpart for bonus passive slots. Like EquipPassiveInit, it applies the new
    /// effect without removing any existing one.
    /// </summary>
    public void EquipPassiveBonusInit(SkillScript skill, int slot) {
        if (skill == null) {
            bonus_frame[slot] = string.Empty;
        } else {
            skill.equipped = true;
            skill.indexSlot = slot;
            bonus_frame[slot] = skill.id;
            LoadPassiveEffect(skill, true);
        }
    }
    /// <summary>
    /// Same swap and bounds rules as EquipPassive, applied to the bonus passive slots.
    /// </summary>
    public void EquipPassiveBonus(SkillScript skill, int slot) {
        if (!MzUtilities.IsNullOrEmpty<string>(bonus_frame) && slot < bonus_frame.Count && slot >= 0) {
            if (!string.IsNullOrEmpty(bonus_frame[slot])) {
                SkillScript previous = GameManager.playerUser.listSkill.Find(x => x.id.Equals(bonus_frame[slot]));
                if (previous != null) {
                    previous.equipped = false;
                    previous.indexSlot = -1;
                    LoadPassiveEffect(previous, false);
                }
            }
            if (skill == null) {
                bonus_frame[slot] = string.Empty;
            } else {
                skill.equipped = true;
                skill.indexSlot = slot;
                bonus_frame[slot] = skill.id;
                LoadPassiveEffect(skill, true);
            }
        } else {
            DebugManager.staticScript.DebugLogWarning("Index slot Out of range: " + slot);
        }
    }
    /// <summary>
    /// Adds or subtracts each skill effect's degree at the skill's TotalLevel into the same
    /// itemModified* fields items use, so passive and item bonuses sum together. Removal must
    /// happen at the same TotalLevel used when applying, or the totals drift. Stat names matching
    /// no case are ignored.
    /// </summary>
    private void LoadPassiveEffect(SkillScript parent, bool isEquipSkill) {
        int sign = !isEquipSkill ? -1 : 1;
        if (parent == null) {
            return;
        }
        if (!MzUtilities.IsNullOrEmpty<SkillEffectData>(parent.skillData.effects)) {
            foreach (SkillEffectData effect in parent.skillData.effects) {
                switch (effect.stat) {
                case "hp":
                    if (effect.isPercent) {
                        itemModifiedPercentHp += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedHp += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                case "mp":
                    if (effect.isPercent) {
                        itemModifiedPercentMp += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedMp += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                case "accuracy":
                    if (effect.isPercent) {
                        itemModifiedPercentAccuracy += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedAccuracy += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                case "chiDamage":
                    if (effect.isPercent) {
                        itemModifiedPercentChiMang += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedChiMang += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                case "blockChiDamage":
                    if (effect.isPercent) {
                        itemModifiedPercentResChiMang += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedResChiMang += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                // Critical ignores isPercent and always adds to the flat critical value.
                case "critical":
                    itemModifiedCritical += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    break;
                case "resCritical":
                    if (effect.isPercent) {
                        itemModifiedPercentResCritical += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedResCritical += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                case "dodgeChance":
                    if (effect.isPercent) {
                        itemModifiedPercentDodge += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    } else {
                        itemModifiedDodge += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    }
                    break;
                // All spreads the value over the five resists, and Missing is skipped. Any other
                // type is cast to an index, so it must be one of the five element values 0 to 4.
                case "resist":
                    if (effect.damageType == SkillStatType.All) {
                        for (int i = 0; i < 5; i++) {
                            if (effect.isPercent) {
                                itemModifiedListPercentResist[i] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                            } else {
                                itemModifiedListResist[i] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                            }
                        }
                    } else if (effect.damageType != SkillStatType.Missing) {
                        if (effect.isPercent) {
                            itemModifiedListPercentResist[(int)effect.damageType] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                        } else {
                            itemModifiedListResist[(int)effect.damageType] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                        }
                    }
                    break;
                case "attackSpeed":
                    itemModifiedAttackSpeed += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    break;
                // The list index comes straight from the cast of damageType, with no All or
                // Missing handling as the resist case has.
                case "minDamage":
                    itemModifiedListDamageMin[(int)effect.damageType] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    break;
                case "maxDamage":
                    itemModifiedListDamageMax[(int)effect.damageType] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    break;
                case "percentDamage":
                    itemModifiedListPercentElementDamage[(int)effect.damageType] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                    break;
                // resistAll ignores damageType and always hits all five resists.
                case "resistAll":
                    for (int i = 0; i < 5; i++) {
                        if (effect.isPercent) {
                            itemModifiedListPercentResist[i] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                        } else {
                            itemModifiedListResist[i] += effect.degreeAtLevel(parent.TotalLevel) * sign;
                        }
                    }
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Wraps the spot in a temporary one-option item and pushes it through the normal item path,
    /// then adds the option's power to kinhMachPower. If no option data matches the spot's stat and
    /// percent flag, nothing is applied. There is no matching removal method here.
    /// </summary>
    public void LoadActiveSpot(KinhMachSpotData spot) {
        ItemScript spotItem = new ItemScript();
        ItemOptionData optionData = GameManager.gameData.GetItemOptionDataByStat(spot.stat, spot.percent);
        if (optionData != null) {
            ItemOption option = new ItemOption();
            option.parent_id = optionData.id;
            option.value = spot.point.ToString();
            spotItem.options = new System.Collections.Generic.List<ItemOption>();
            spotItem.options.Add(option);
            StatChangeWhenEquip(spotItem, true);
            kinhMachPower += option.optionPower;
        }
    }
    /// <summary>
    /// Records the item in the slot and marks it equipped to this character. The cache entry is
    /// written before RefreshItemSetBonus because that method counts set pieces from
    /// listEquipItemScript. It does not remove the slot's previous item, so it is meant for empty
    /// slots; EquipItem handles occupied ones.
    /// </summary>
    public void EquipItemOnInit(ItemScript item, int slot) {
        frame[slot] = item.id;
        item.equipped = true;
        item.characterId = id;
        item.characterSlot = slot;
        listEquipItemScript[slot] = item;
        RefreshItemSetBonus();
        // Only slot 0 sets weaponType, which rangeDamage reads for the damage range.
        if (slot == 0) {
            weaponType = item.weaponType;
        }
        StatChangeWhenEquip(item, true);
    }
    /// <summary>
    /// Unequips first so the old item's options are subtracted before the new item's are added.
    /// </summary>
    public void EquipItem(ItemScript item, int slot) {
        UnequipItem(slot);
        EquipItemOnInit(item, slot);
    }
    /// <summary>
    /// Does nothing for an empty slot. Otherwise it subtracts the item's options, clears its flags
    /// and the slot, and then refreshes the set bonus so the count no longer includes this piece.
    /// characterSlot is reset to 0 while characterId is left as it was.
    /// </summary>
    public void UnequipItem(int slot) {
        if (!string.IsNullOrEmpty(frame[slot])) {
            StatChangeWhenEquip(listEquipItemScript[slot], false);
            listEquipItemScript[slot].equipped = false;
            listEquipItemScript[slot].characterSlot = 0;
            frame[slot] = string.Empty;
            listEquipItemScript[slot] = null;
            RefreshItemSetBonus();
            if (slot == 0) {
                weaponType = WeaponType.None;
            }
        }
    }
    /// <summary>
    /// Builds the stat sheet text from GameText templates. The bonus numbers include
    /// individual_factor, but the primary damage numbers use coefficient times total stat only.
    /// When a stat's primary damage rounds to 0 or less, the template without a damage figure is
    /// used.
    /// </summary>
    public string GetDetailCharacterDescription {
        get {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            int primaryDamage = 0;
            text.Append(GameText.CHARDETAIL_DESCRIPTION);
            int accuracyBonus = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_accuracy * TotalDexterity * (float)individual_factor);
            int chiMangBonus = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_chi_damage * TotalStrength * (float)individual_factor);
            int manaBonus = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_mana * TotalEnergy * (float)individual_factor);
            int healthBonus = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_vitality * TotalVitality * (float)individual_factor);
            text.AppendFormat(GameText.CHARDETAIL_TOTALSTR, TotalStrength);
            primaryDamage = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_strength * TotalStrength);
            if (primaryDamage > 0) {
                text.AppendFormat(GameText.CHARDETAIL_STR_EFFECT_PRIMARY, primaryDamage, chiMangBonus);
            } else {
                text.AppendFormat(GameText.CHARDETAIL_STR_EFFECT, chiMangBonus);
            }
            text.AppendFormat(GameText.CHARDETAIL_TOTALDEX, TotalDexterity);
            primaryDamage = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_dexterity * TotalDexterity);
            if (primaryDamage > 0) {
                text.AppendFormat(GameText.CHARDETAIL_DEX_EFFECT_PRIMARY, primaryDamage, accuracyBonus);
            } else {
                text.AppendFormat(GameText.CHARDETAIL_DEX_EFFECT, accuracyBonus);
            }
            text.AppendFormat(GameText.CHARDETAIL_TOTALENE, TotalEnergy);
            primaryDamage = UnityEngine.Mathf.RoundToInt((float)characterData.coefficient_energy * TotalEnergy);
            if (primaryDamage > 0) {
                text.AppendFormat(GameText.CHARDETAIL_ENE_EFFECT_PRIMARY, primaryDamage, manaBonus);
            } else {
                text.AppendFormat(GameText.CHARDETAIL_ENE_EFFECT, manaBonus);
            }
            text.AppendFormat(GameText.CHARDETAIL_TOTALVIT, TotalVitality, healthBonus);
            text.AppendFormat(GameText.CHARDETAIL_TOTALHP, TotalHealth);
            text.AppendFormat(GameText.CHARDETAIL_TOTALMP, TotalMana);
            text.AppendFormat(GameText.CHARDETAIL_LVEFFECT, level);
            text.AppendFormat(GameText.CHARDETAIL_TOTALACC, TotalAccuracy.ToString("0"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALDOD, TotalDodge.ToString("0"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALMAX, TotalChiMang.ToString("0"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALRESMAX, TotalResChiMang.ToString("0"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALCRI, TotalCritical.ToString("0.#"));
            text.Append("\n");
            text.AppendFormat(GameText.CHARDETAIL_TOTALAS, StrTotalAttackSpeed, itemModifiedAttackSpeed.ToString("0.#"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALMS, TotalMovementSpeed.ToString("0.#"), itemModifiedPercentMovementSpeed.ToString("0.#"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALLIFESTEAL, TotalLifeSteal.ToString("0.#"));
            text.AppendFormat(GameText.CHARDETAIL_TOTALMANASTEAL, TotalManaSteal.ToString("0.#"));
            text.Append("\n");
            // Each resist line shows the flat total and its reduction percent. TotalListResist is
            // rebuilt for each read.
            text.AppendFormat(GameText.CHARDETAIL_TOTALRESPHYSIC, TotalListResist[0].ToString("0"), PercentReduceDamageByResist(TotalListResist[0]));
            text.AppendFormat(GameText.CHARDETAIL_TOTALRESFIRE, TotalListResist[1].ToString("0"), PercentReduceDamageByResist(TotalListResist[1]));
            text.AppendFormat(GameText.CHARDETAIL_TOTALRESWATER, TotalListResist[2].ToString("0"), PercentReduceDamageByResist(TotalListResist[2]));
            text.AppendFormat(GameText.CHARDETAIL_TOTALRESPOISON, TotalListResist[3].ToString("0"), PercentReduceDamageByResist(TotalListResist[3]));
            text.AppendFormat(GameText.CHARDETAIL_TOTALRESLIGHTING, TotalListResist[4].ToString("0"), PercentReduceDamageByResist(TotalListResist[4]));
            text.Append("\n");
            text.AppendFormat(GameText.CHARDETAIL_TOTALIGNPHYSIC, TotalListIgnoreResist[0]);
            text.AppendFormat(GameText.CHARDETAIL_TOTALIGNFIRE, TotalListIgnoreResist[1]);
            text.AppendFormat(GameText.CHARDETAIL_TOTALIGNWATER, TotalListIgnoreResist[2]);
            text.AppendFormat(GameText.CHARDETAIL_TOTALIGNPOISON, TotalListIgnoreResist[3]);
            text.AppendFormat(GameText.CHARDETAIL_TOTALIGNLIGHTING, TotalListIgnoreResist[4]);
            text.Append("\n");
            text.AppendFormat(GameText.CHARDETAIL_TOTALALLSKILL, itemModifiedAllSkill);
            text.AppendFormat(GameText.CHARDETAIL_TOTALLUCK, TotalMagicFind.ToString("0.#"));
            return text.ToString();
        }
    }
    /// <summary>
    /// Converts a flat resist into a reduction percent: resist / (100 + 40 * level), capped at 75
    /// and formatted to one decimal. Example: at level 10 the divisor is 500, so 200 shows "40" and
    /// 400 (ratio 0.8) shows "75".
    /// </summary>
    private string PercentReduceDamageByResist(double resist) {
        int baseResist = 100;
        int resistPerLevel = 40;
        double ratio = resist / (baseResist + resistPerLevel * level);
        if (ratio > 0.75) {
            return "75";
        }
        return (ratio * 100d).ToString("0.#");
    }
    /// <summary>
    /// BasicDamage times the min range goes into the character's own damage element. Every element
    /// then adds its item flat damage times the min range plus the passive flat min. Example:
    /// BasicDamage 100, range 0.8, physical item 20 and passive 0 gives 80 + 16 = 96.
    /// </summary>
    public System.Collections.Generic.List<double> ListMinDamage {
        get {
            System.Collections.Generic.List<double> damage = new System.Collections.Generic.List<double>() { 0d, 0d, 0d, 0d, 0d };
            damage[(int)damageType] += BasicDamage * rangeDamage[0];
            for (int i = 0; i < 5; i++) {
                damage[i] += itemModifiedListElementDamage[i] * rangeDamage[0] + itemModifiedListDamageMin[i];
            }
            return damage;
        }
    }
    /// <summary>
    /// Sums each element's min damage scaled by (percent + 100) / 100. Example: 96 with 25 percent
    /// gives 120. ListMinDamage is rebuilt on each loop iteration.
    /// </summary>
    public double SumMinDamage {
        get {
            double sum = 0d;
            for (int i = 0; i < 5; i++) {
                sum += ListMinDamage[i] * (ListPercentDamage[i] + 100d) / 100d;
            }
            return sum;
        }
    }
    /// <summary>
    /// Same build as ListMinDamage but with the max range factor and the passive flat max list.
    /// </summary>
    public System.Collections.Generic.List<double> ListMaxDamage {
        get {
            System.Collections.Generic.List<double> damage = new System.Collections.Generic.List<double>() { 0d, 0d, 0d, 0d, 0d };
            damage[(int)damageType] += BasicDamage * rangeDamage[1];
            for (int i = 0; i < 5; i++) {
                damage[i] += itemModifiedListElementDamage[i] * rangeDamage[1] + itemModifiedListDamageMax[i];
            }
            return damage;
        }
    }
    public double SumMaxDamage {
        get {
            double sum = 0d;
            for (int i = 0; i < 5; i++) {
                sum += ListMaxDamage[i] * (ListPercentDamage[i] + 100d) / 100d;
            }
            return sum;
        }
    }
    /// <summary>
    /// Returns the accumulator list itself, not a copy, so a caller that changes it changes this
    /// character's damage.
    /// </summary>
    public System.Collections.Generic.List<double> ListPercentDamage {
        get {
            return itemModifiedListPercentElementDamage;
        }
    }
    /// <summary>
    /// Single dispatcher for item options. It adds option.valueDouble, or valueInt for flat stat
    /// points, discard values and skill points, into the field named by the option's stat, times
    /// sign. Removal must pass an item with the same options as when it was applied, or the
    /// accumulators keep the difference. An item with null or empty options changes nothing.
    /// </summary>
    private void StatChangeWhenEquip(ItemScript item, bool isEquipItem) {
        int sign = !isEquipItem ? -1 : 1;
        if (!MzUtilities.IsNullOrEmpty<ItemOption>(item.options)) {
            foreach (ItemOption option in item.options) {
                // isPercent is read only by the resistAll case, and the other cases check
                // is_percent directly.
                bool isPercent = false;
                switch (option.optionData.stat) {
                case "physicalDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentElementDamage[0] += option.valueDouble * sign;
                    } else {
                        itemModifiedListElementDamage[0] += option.valueDouble * sign;
                    }
                    break;
                case "fireDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentElementDamage[1] += option.valueDouble * sign;
                    } else {
                        itemModifiedListElementDamage[1] += option.valueDouble * sign;
                    }
                    break;
                case "waterDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentElementDamage[2] += option.valueDouble * sign;
                    } else {
                        itemModifiedListElementDamage[2] += option.valueDouble * sign;
                    }
                    break;
                case "poisonDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentElementDamage[3] += option.valueDouble * sign;
                    } else {
                        itemModifiedListElementDamage[3] += option.valueDouble * sign;
                    }
                    break;
                case "lightingDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentElementDamage[4] += option.valueDouble * sign;
                    } else {
                        itemModifiedListElementDamage[4] += option.valueDouble * sign;
                    }
                    break;
                case "accuracy":
                    if (option.optionData.is_percent) {
                        itemModifiedPercentAccuracy += option.valueDouble * sign;
                    } else {
                        itemModifiedAccuracy += option.valueDouble * sign;
                    }
                    break;
                case "dodgeChance":
                    if (option.optionData.is_percent) {
                        itemModifiedPercentDodge += option.valueDouble * sign;
                    } else {
                        itemModifiedDodge += option.valueDouble * sign;
                    }
                    break;
                case "chiDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedPercentChiMang += option.valueDouble * sign;
                    } else {
                        itemModifiedChiMang += option.valueDouble * sign;
                    }
                    break;
                case "blockChiDamage":
                    if (option.optionData.is_percent) {
                        itemModifiedPercentResChiMang += option.valueDouble * sign;
                    } else {
                        itemModifiedResChiMang += option.valueDouble * sign;
                    }
                    break;
                case "critical":
                    itemModifiedCritical += option.valueDouble * sign;
                    break;
                case "hp":
                    if (option.optionData.is_percent) {
                        itemModifiedPercentHp += option.valueDouble * sign;
                    } else {
                        itemModifiedHp += option.valueDouble * sign;
                    }
                    break;
                case "mp":
                    if (option.optionData.is_percent) {
                        itemModifiedPercentMp += option.valueDouble * sign;
                    } else {
                        itemModifiedMp += option.valueDouble * sign;
                    }
                    break;
                case "physicalDefense":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentResist[0] += option.valueDouble * sign;
                    } else {
                        itemModifiedListResist[0] += option.valueDouble * sign;
                    }
                    break;
                case "resistFire":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentResist[1] += option.valueDouble * sign;
                    } else {
                        itemModifiedListResist[1] += option.valueDouble * sign;
                    }
                    break;
                case "resistWater":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentResist[2] += option.valueDouble * sign;
                    } else {
                        itemModifiedListResist[2] += option.valueDouble * sign;
                    }
                    break;
                case "resistPoison":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentResist[3] += option.valueDouble * sign;
                    } else {
                        itemModifiedListResist[3] += option.valueDouble * sign;
                    }
                    break;
                case "resistLighting":
                    if (option.optionData.is_percent) {
                        itemModifiedListPercentResist[4] += option.valueDouble * sign;
                    } else {
                        itemModifiedListResist[4] += option.valueDouble * sign;
                    }
                    break;
                case "resistAll":
                    isPercent = option.optionData.is_percent;
                    for (int i = 0; i < 5; i++) {
                        if (isPercent) {
                            itemModifiedListPercentResist[i] += option.valueDouble * sign;
                        } else {
                            itemModifiedListResist[i] += option.valueDouble * sign;
                        }
                    }
                    break;
                case "attackSpeed":
                    itemModifiedAttackSpeed += option.valueDouble * sign;
                    break;
                case "speed":
                    itemModifiedPercentMovementSpeed += option.valueDouble * sign;
                    break;
                case "recruitHp":
                    itemModifiedLifeSteal += option.valueDouble * sign;
                    break;
                case "recruitMp":
                    itemModifiedManaSteal += option.valueDouble * sign;
                    break;
                case "luckyPoint":
                    itemModifiedMagicFind += option.valueDouble * sign;
                    break;
                // Flat stat options are added as whole numbers through valueInt, while percent
                // stat options use valueDouble.
                case "strength":
                    if (option.optionData.is_percent) {
                        itemModifiedStrengthPercent += option.valueDouble * sign;
                    } else {
                        itemModifiedStrength += option.valueInt * sign;
                    }
                    break;
                case "dexterity":
                    if (option.optionData.is_percent) {
                        itemModifiedDexterityPercent += option.valueDouble * sign;
                    } else {
                        itemModifiedDexterity += option.valueInt * sign;
                    }
                    break;
                case "vitality":
                    if (option.optionData.is_percent) {
                        itemModifiedVitalityPercent += option.valueDouble * sign;
                    } else {
                        itemModifiedVitality += option.valueInt * sign;
                    }
                    break;
                case "energy":
                    if (option.optionData.is_percent) {
                        itemModifiedEnergyPercent += option.valueDouble * sign;
                    } else {
                        itemModifiedEnergy += option.valueInt * sign;
                    }
                    break;
                // Discard options go into the resist-ignore list that TotalListIgnoreResist adds
                // to the discard_* base values.
                case "discardPhysicalDefense":
                    itemModifiedListPercentIgnoreResist[0] += option.valueInt * sign;
                    break;
                case "discardResistFire":
                    itemModifiedListPercentIgnoreResist[1] += option.valueInt * sign;
                    break;
                case "discardResistWater":
                    itemModifiedListPercentIgnoreResist[2] += option.valueInt * sign;
                    break;
                case "discardResistPoison":
                    itemModifiedListPercentIgnoreResist[3] += option.valueInt * sign;
                    break;
                case "discardResistLighting":
                    itemModifiedListPercentIgnoreResist[4] += option.valueInt * sign;
                    break;
                // Skill point options change skill levels through the user for this character id
                // rather than through a field here, so their removal also goes through the user.
                case "pointSkill":
                    userInfo.AddSkillBonusLevel(id, option.optionData.skill_id, option.valueInt * sign, false);
                    break;
                // Also tracked in itemModifiedAllSkill so the detail text can show the total.
                case "pointAllSkill":
                    userInfo.AddAllSkillBonusLevel(id, option.valueInt * sign, false);
                    itemModifiedAllSkill += option.valueInt * sign;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Snapshots the computed totals, truncated to int, into a debug object and serialises it to
    /// JSON. Percent resist goes through CalculateFlatValueToPercent, so it is rounded to an int,
    /// unlike the one-decimal text in the detail sheet.
    /// </summary>
    public string GetPvpDebug() {
        PvpCharacterDebug debug = new PvpCharacterDebug();
        debug.id = id;
        debug.name = name;
        debug.level = level;
        debug.totalHP = (int)TotalHealth;
        debug.totalMP = (int)TotalMana;
        debug.totalChiMang = (int)TotalChiMang;
        debug.totalResChiMang = (int)TotalResChiMang;
        debug.totalDodge = (int)TotalDodge;
        debug.totalAccuracy = (int)TotalAccuracy;
        debug.totalCritical = (int)TotalCritical;
        debug.totalAS = (int)TotalAttackSpeed;
        debug.totalDamageMin = new System.Collections.Generic.List<int>();
        for (int i = 0; i < ListMinDamage.Count; i++) {
            debug.totalDamageMin.Add((int)ListMinDamage[i]);
        }
        debug.totalDamageMax = new System.Collections.Generic.List<int>();
        for (int i = 0; i < ListMaxDamage.Count; i++) {
            debug.totalDamageMax.Add((int)ListMaxDamage[i]);
        }
        debug.totalPercentDamage = new System.Collections.Generic.List<int>();
        for (int i = 0; i < ListPercentDamage.Count; i++) {
            debug.totalPercentDamage.Add((int)ListPercentDamage[i]);
        }
        debug.totalResist = new System.Collections.Generic.List<int>();
        for (int i = 0; i < TotalListResist.Count; i++) {
            debug.totalResist.Add((int)TotalListResist[i]);
        }
        debug.totalPercentResist = new System.Collections.Generic.List<int>();
        for (int i = 0; i < TotalListResist.Count; i++) {
            debug.totalPercentResist.Add(CalculateFlatValueToPercent(TotalListResist[i], level));
        }
        return MzConverter.ToJson(debug);
    }
    /// <summary>
    /// Same ratio as PercentReduceDamageByResist but returns a rounded int. Example: at level 5 the
    /// divisor is 300, so 100 gives 33 and 300 gives 75.
    /// </summary>
    public static int CalculateFlatValueToPercent(double _value, int level) {
        int baseResist = 100;
        int resistPerLevel = 40;
        double ratio = _value / (baseResist + resistPerLevel * level);
        if (ratio > 0.75) {
            return 75;
        }
        return UnityEngine.Mathf.RoundToInt((float)(ratio * 100d));
    }
    /// <summary>
    /// Diminishing curve f * v / (1 + f * v) * 100, with f = 0.001, or 0.002 for dodge, so a
    /// positive value approaches but never reaches 100. Example: 1000 gives 50, or 66.7 with
    /// isDodge.
    /// </summary>
    public static double CalculateFlatValueToPercentDouble(double _value, int level, bool isDodge = false) {
        double factor = !isDodge ? 0.001 : 0.002;
        return factor * _value / (1d + factor * _value) * 100d;
    }
    /// <summary>
    /// Returns the first active skill whose data code equals code, or null when left_skill is unset
    /// or has no match.
    /// </summary>
    public SkillScript GetLeftSkillByCode(string code) {
        if (left_skill == null) {
            return null;
        }
        for (int i = 0; i < left_skill.Count; i++) {
            if (left_skill[i].skillData.code.Equals(code)) {
                return left_skill[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Searches skills, then left_skill, then right_skill, and returns the first id match. Reading
    /// right_skill builds its cache through userInfo if needed. Bonus passive skills are not
    /// searched.
    /// </summary>
    public SkillScript GetSkillById(string id) {
        if (skills != null) {
            for (int i = 0; i < skills.Count; i++) {
                if (skills[i] != null && skills[i].id.Equals(id)) {
                    return skills[i];
                }
            }
        }
        if (left_skill != null) {
            for (int i = 0; i < left_skill.Count; i++) {
                if (left_skill[i] != null && left_skill[i].id.Equals(id)) {
                    return left_skill[i];
                }
            }
        }
        if (right_skill != null) {
            for (int i = 0; i < right_skill.Count; i++) {
                if (right_skill[i] != null && right_skill[i].id.Equals(id)) {
                    return right_skill[i];
                }
            }
        }
        return null;
    }
    /// <summary>
    /// True when the player user's characters include one with this id. A missing player user or an
    /// empty id gives false.
    /// </summary>
    public bool MyCharacter {
        get {
            if (GameManager.playerUser == null || string.IsNullOrEmpty(id)) {
                return false;
            }
            return GameManager.playerUser.characters.Exists(x => x.id.Equals(id));
        }
    }
    /// <summary>
    /// Shallow copy: lists, caches and reference fields are shared with the original.
    /// </summary>
    public object Clone() {
        return MemberwiseClone();
    }
    /// <summary>
    /// Gives the copy its own element damage, percent damage, resist and ignore lists, so stat
    /// changes on the copy do not reach these lists on the original. The flat min/max damage lists,
    /// slot lists and caches are still shared with the original.
    /// </summary>
    public CharacterScript CloneObject() {
        CharacterScript copy = (CharacterScript)Clone();
        copy.itemModifiedListElementDamage = new System.Collections.Generic.List<double>();
        copy.itemModifiedListElementDamage.AddRange(itemModifiedListElementDamage);
        copy.itemModifiedListPercentElementDamage = new System.Collections.Generic.List<double>();
        copy.itemModifiedListPercentElementDamage.AddRange(itemModifiedListPercentElementDamage);
        copy.itemModifiedListResist = new System.Collections.Generic.List<double>();
        copy.itemModifiedListResist.AddRange(itemModifiedListResist);
        copy.itemModifiedListPercentResist = new System.Collections.Generic.List<double>();
        copy.itemModifiedListPercentResist.AddRange(itemModifiedListPercentResist);
        copy.itemModifiedListPercentIgnoreResist = new System.Collections.Generic.List<double>();
        copy.itemModifiedListPercentIgnoreResist.AddRange(itemModifiedListPercentIgnoreResist);
        copy.itemModifiedPercentAccuracy = double.Parse(itemModifiedPercentAccuracy.ToString());
        copy.itemModifiedAccuracy = double.Parse(itemModifiedAccuracy.ToString());
        copy.itemModifiedPercentDodge = double.Parse(itemModifiedPercentDodge.ToString());
        copy.itemModifiedDodge = double.Parse(itemModifiedDodge.ToString());
        copy.itemModifiedPercentChiMang = double.Parse(itemModifiedPercentChiMang.ToString());
        copy.itemModifiedChiMang = double.Parse(itemModifiedChiMang.ToString());
        copy.itemModifiedPercentResChiMang = double.Parse(itemModifiedPercentResChiMang.ToString());
        copy.itemModifiedResChiMang = double.Parse(itemModifiedResChiMang.ToString());
        copy.itemModifiedCritical = double.Parse(itemModifiedCritical.ToString());
        copy.itemModifiedPercentHp = double.Parse(itemModifiedPercentHp.ToString());
        copy.itemModifiedHp = double.Parse(itemModifiedHp.ToString());
        copy.itemModifiedPercentMp = double.Parse(itemModifiedPercentMp.ToString());
        copy.itemModifiedMp = double.Parse(itemModifiedMp.ToString());
        copy.itemModifiedAttackSpeed = double.Parse(itemModifiedAttackSpeed.ToString());
        copy.itemModifiedPercentMovementSpeed = double.Parse(itemModifiedPercentMovementSpeed.ToString());
        copy.itemModifiedLifeSteal = double.Parse(itemModifiedLifeSteal.ToString());
        copy.itemModifiedManaSteal = double.Parse(itemModifiedManaSteal.ToString());
        copy.itemModifiedMagicFind = double.Parse(itemModifiedMagicFind.ToString());
        copy.itemModifiedStrength = int.Parse(itemModifiedStrength.ToString());
        copy.itemModifiedDexterity = int.Parse(itemModifiedDexterity.ToString());
        copy.itemModifiedVitality = int.Parse(itemModifiedVitality.ToString());
        copy.itemModifiedEnergy = int.Parse(itemModifiedEnergy.ToString());
        copy.itemModifiedAllSkill = int.Parse(itemModifiedAllSkill.ToString());
        return copy;
    }
    public void AddAttributeBySkillEffect(System.Collections.Generic.List<SkillEffectData> effect) {
    }
}

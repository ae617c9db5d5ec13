using System;
using UnityEngine;

/// <summary>
/// Chứa các biến hằng, nên declare bằng từ khóa const để đảm bảo không bị thay đổi giá trị
/// </summary>
public class Common
{
    // Thông tin địa chỉ resource
    public const string PathMapBattle = "Map/";                  // Đường dẫn tới thư mục resource chứa các map battle
    public const string PathSDASect = "AssetBundle/Character/";    // Đường dẫn tới thư mục resource chứa các SDA của nhân vật
    public const string PathAssetEffect = "AssetBundle/EffectSkill/";
    public const string PathAssetMap = "AssetBundle/Map/";      // Đường dẫn tới thư mục chứa tài nguyên các map ở Battle
    public const string PathWorldMap = "Map/Full/";             // Đường dẫn tới các file Map ảnh full (của World và Battle)
    public const string PathThumbMap = "Map/Thumb/";            // Đường dẫn tới các file Map ảnh nhỏ (của World và Battle)
    public const string PathArtwork = "Artwork/";               // Đường dẫn tới các ảnh minh họa hiển thị khi load màn Battle
 
    // Tên biến của các loại tiền tệ trong game, phục vụ việc đưa log Taplx
    public const string StrDiemCongHien = "diemconghienbang";   // Điểm cống hiến bang
    public const string StrDiemTongKim = "diemtongkim";
    public const string StrDiemPvp = "diempvp";
    public const string StrQuyBang = "quybang";
    public const string StrBac = "bac";
    public const string StrVang = "vang";
    public const string StrExp = "exp";
    public const string StrViemDeLenh = "viemde";
    public const string StrDiemSongDau = "diemsongdau";                 // Điểm sống đấu

    #region Các phần handle liên quan tới tô màu

    /// <summary>
    /// Lấy thông tin color code hiển thị theo chất lượng
    /// </summary>
    /// <param name="quality"></param>
    /// <returns></returns>
    public static string ColorCodeByQuality(int quality)
    {
        // The result is an NGUI-style colour tag meant to be closed with "[-]"; quality outside
        // 0..6 falls back to white.
        switch (quality)
        {
            case 0:
                return "[ffffff]";
            case 1:
                return "[00ff00]";
            case 2:
                return "[00aeff]";
            case 3:
                return "[ff00ff]";
            case 4:
                return "[ffff00]";
            case 5:
                return "[ff0000]";
            case 6:
                return "[9cffff]";
            default:
                return "[ffffff]";
        }
    }

    /// <summary>
    /// Lấy màu sắc theo chất lượng
    /// </summary>
    public static Color ColorByQuality(int quality)
    {
        // This scale differs from ColorCodeByQuality: quality 0 is gray rather than white, and
        // quality 6 has no case, so it falls to white.
        switch (quality)
        {
            case 0:
                return Color.gray;
            case 1:
                return Color.green;
            case 2:
                return Color.blue;
            case 3:
                return new Color(1.0f, 0.0f, 1.0f);
            case 4:
                return Color.yellow;
			case 5:
				return Color.red;
			default:
				return Color.white;
        }
	}

    /// <summary>
    /// Nhuộm màu của text theo chất lượng
    /// </summary>
    /// <param name="str"></param>
    /// <param name="quality"></param>
    /// <returns></returns>
    public static string StrColorQuality(string str, int quality)
    {
        // Example: StrColorQuality("Sword", 4) gives "[ffff00]Sword[-]".
        return ColorCodeByQuality(quality) + str + "[-]";
    }

    // Hàm hiển thị ra màu khi đưa vào 1 color code
    public static string StrColorCode(string str, string colorcode)
    {
        // colorcode is expected without brackets, e.g. "ff8800".
        return "[" + colorcode + "]" + str + "[-]";
    }

    #endregion

    #region Các phần trả về tên icon theo tên truyền vào và loại icon phục vụ các trường hợp bên dưới
    /// <summary>
    /// Exp : qualityNum = 0 -> boder_gray
    /// qualityNum = 1 -> boder_green
    /// qualityNum = 2 -> boder_blue
    /// qualityNum = 3 -> boder_purple
    /// qualityNum = 4 -> boder_yellow
    /// </summary>
    public static string StrBorderByQuality(int quality)
    {
        // Unknown quality values fall back to the same border as quality 0.
        switch (quality)
        {
            case 0:
                return "boder_gray";
            case 1:
                return "boder_green";
            case 2:
                return "boder_blue";
            case 3:
                return "boder_purple";
            case 4:
                return "boder_yellow";
            case 5:
                return "boder_red";
		case 6:
			return "boder_platinum";
            default:
                return "boder_gray";
        }
    }


    public static string StrItemIconSmall(string str)
    {
        return "item_" + str;
    }

    /// <summary>
    /// Trả về tên icon theo mã avatar
    /// </summary>
    public static string StrAvatar(string code)
    {
        return "avatar_" + code;
    }

    /// <summary>
    /// Trả về tên icon theo mã avatar
    /// </summary>
    public static string StrAvatarFollower(string code)
    {
        return "avatar_detu_" + code;
    }

    /// <summary>
    /// Trả về tên icon theo mã map
    /// </summary>
    public static string MapThumb(string code)
    {
        return "thumb_" + code;
    }

    public static string StrFormSlot(string str)
    {
        return "form_slot_" + str;
    }

    public static string StrClassCreateThumb(string str)
    {
        return "create_thumb_" + str;
    }

    public static string StrIconVip(int vip)
    {
        return "icon_vip" + vip;
    }

    /// <summary>
    /// NONE yields an empty string, so callers should check before loading a sprite by this name.
    /// </summary>
    public static string StrIcon5Onions(FiveElements type)
    {
        if (type == FiveElements.NONE)
        {
            return string.Empty;
        }
        // The icon name follows the enum member name in lower case, so renaming an enum member
        // changes the icon it looks up.
        return "icon_nh_" + type.ToString().ToLower();
    }
    #endregion

    #region Các hàm so sánh tùy biến dành riêng cho quá trình Sort list các đối tượng 

    #region Common

    /// <summary>
    /// So sánh 2 SkillData theo class, rồi cấp độ mở khóa, rồi type tăng dần
    /// </summary>
    public static int CompareSkillDataLevel(SkillData skill1, SkillData skill2)
    {
        // Ordering keys are class, then level_unlock, then type, all ascending.
        int skillNum1 = skill1.character_class.CompareTo(skill2.character_class);
        if (skillNum1 != 0)
        {
            return skillNum1;
        }
        int skillNum2 = skill1.level_unlock.CompareTo(skill2.level_unlock);
        if (skillNum2 != 0)
        {
            return skillNum2;
        }
        else
        {
            int skillNum3 = skill1.type.CompareTo(skill2.type);
            return skillNum3;
        }
    }

    /// <summary>
    /// So sánh 2 KinhMachType theo index tăng dần
    /// </summary>
    public static int CompareKinhMachType(KinhMachType km1, KinhMachType km2)
    {
        return km1.index.CompareTo(km2.index);
    }

    /// <summary>
    /// So sánh 2 KinhMachPage theo index tăng dần
    /// </summary>
    public static int CompareKinhMachPage(KinhMachPage km1, KinhMachPage km2)
    {
        return km1.index.CompareTo(km2.index);
    }

    /// <summary>
    /// So sánh 2 KinhMachSpotData theo index tăng dần
    /// </summary>
    public static int CompareKinhMachSpot(KinhMachSpotData km1, KinhMachSpotData km2)
    {
        return km1.index.CompareTo(km2.index);
    }

    /// <summary>
    /// So sánh 2 ItemScript theo chỉ số giảm dần
    /// </summary>
    public static int CompareItemPower(ItemScript item1, ItemScript item2)
    {
        // Negating the result sorts by meta_power in descending order.
        return -item1.meta_power.CompareTo(item2.meta_power);
    }

    /// <summary>
    /// So sánh 2 ItemScript theo chỉ số tăng dần
    /// </summary>
    public static int CompareItemPowerSmall(ItemScript item1, ItemScript item2)
    {
        return item1.meta_power.CompareTo(item2.meta_power);
    }

    /// <summary>
    /// So sánh 2 ItemScript theo nâng cấp tăng dần
    /// </summary>
    public static int CompareItemUpgrade(ItemScript item1, ItemScript item2)
    {
        return item1.level_upgrade.CompareTo(item2.level_upgrade);
    }

    /// <summary>
    /// Every key is negated, so higher quality comes first, then higher level, then higher
    /// meta_power, then higher parent_id.
    /// </summary>
    public static int CompareItemQualityLevel(ItemScript item1, ItemScript item2)
    {
        int qualityResult;
        int value;
        value = item1.qualityNum;
        qualityResult = value.CompareTo(item2.qualityNum);
        if (qualityResult != 0)
        {
            return -qualityResult;
        }
        int levelResult;
        value = item1.level;
        levelResult = value.CompareTo(item2.level);
        if (levelResult != 0)
        {
            return -levelResult;
        }
        int powerResult = item1.meta_power.CompareTo(item2.meta_power);
        if (powerResult != 0)
        {
            return -powerResult;
        }

        int parentResult = item1.parent_id.CompareTo(item2.parent_id);
        return -parentResult;
    }

    /// <summary>
	/// So sánh 2 BattleOrderHero theo tốc độ đánh
	/// </summary>
	public static int CompareBattleOrderHeroByAttackSpeed(BattleOrderHero bt1, BattleOrderHero bt2)
	{
		return bt1.attack_speed.CompareTo(bt2.attack_speed);
	}

	/// <summary>
	/// So sánh 2 BattleOrderHero theo tốc độ đánh giảm dần
	/// </summary>
	public static int CompareBattleOrderHeroByAttackSpeedDe(BattleOrderHero bt1, BattleOrderHero bt2)
	{
		// Descending order, so the fastest hero comes first.
		return -bt1.attack_speed.CompareTo(bt2.attack_speed);
	}

    /// <summary>
    /// So sánh 2 VipInfo theo Vip
    /// </summary>
    public static int CompareVip(VipInfo v1, VipInfo v2)
    {
        return v1.vip.CompareTo(v2.vip);
    }

    /// <summary>
    /// So sánh 2 RewardQuestData theo milestone
    /// </summary>
    public static int CompareRewardQuestData(RewardQuestData v1, RewardQuestData v2)
    {
        return v1.milestone.CompareTo(v2.milestone);
    }

    public static int CompareCharacterScriptByMainDe(CharacterScript c1, CharacterScript c2)
    {
        // Descending order on main, so entries with the larger main value come first.
        return -c1.main.CompareTo(c2.main);
    }

    /// <summary>
    /// Most recent login first; ties are broken by the number after the first character of
    /// server_code, highest first.
    /// </summary>
    public static int CompareServerInfoByLastLoginTimeDe(ServerInfo s1, ServerInfo s2)
    {
        int loginResult = s1.lastLoginTime.CompareTo(s2.lastLoginTime);
        if (loginResult != 0)
        {
            return -loginResult;
        }

        // Substring(1) throws on a null or empty server_code; a one-character code gives an empty
        // string to the converter.
        int serverNumber1 = MzConverter.SafeConvertStringToInt(s1.server_code.Substring(1));
        int serverNumber2 = MzConverter.SafeConvertStringToInt(s2.server_code.Substring(1));
        int serverResult = serverNumber1.CompareTo(serverNumber2);
        return -serverResult;
    }

    public static int CompareAchievementProcessByPasDe(AchievementProcess a1, AchievementProcess a2)
    {
        // Descending order on is_pass, so when it is a bool, passed entries (true) come before
        // unpassed ones.
        return -a1.is_pass.CompareTo(a2.is_pass);
    }

    #endregion

    #region Battle
    /// <summary>
	/// So sánh 2 ItemScript theo cấp độ vật phẩm tăng dần
	/// </summary>
	public static int CompareItemByLevel(ItemScript item1, ItemScript item2)
	{
		return item1.level.CompareTo(item2.level);
	}
    #endregion

    #region Character

    /// <summary>
    /// So sánh 2 SkillScript theo level_unlock tăng dần
    /// </summary>
    public static int CompareSkillScriptByLevelUnlock(SkillScript s1, SkillScript s2)
    {
        return s1.level_unlock.CompareTo(s2.level_unlock);
    }
    #endregion

    #region VatPham
    /// <summary>
    /// Compare TradeItemScript
    /// </summary>
    public static int CompareTradeItemScript(TradeItemScript item1, TradeItemScript item2)
    {
        // Higher priority first; within the same priority, the later enddate comes first.
        int priorityResult = item1.priority.CompareTo(item2.priority);
        if (priorityResult != 0)
        {
            return -priorityResult;
        }

        int endDateResult = item1.enddate.CompareTo(item2.enddate);
        return -endDateResult;
    }
    #endregion
    #endregion

    #region Convert đơn vị

    public static string ConverSilverToString(int silver)
    {
        // Values below 10, including every negative value, skip the thousands format.
        if (silver < 10)
        {
            return silver.ToString();
        }
        else
        {
            // Example: 1234567 becomes "1,234,567" when the separator is a comma; the separator
            // follows the current culture.
            return silver.ToString("#,0");
        }
    }  
    #endregion


    #region Các hàm trả về tên mặc định của các trang bị

    /// <summary>
    /// Item types without a listed case return an empty name rather than a default icon.
    /// </summary>
    public static string GetIconDefaultByItemType(ItemScript.ItemType type)
    {
        switch (type)
        {
            case ItemScript.ItemType.HELM:
                return "bg_dinhmao";
            case ItemScript.ItemType.ARMOR:
                return "bg_yphuc";
            case ItemScript.ItemType.WEAPON:
                return "bg_vukhi";
            case ItemScript.ItemType.GLOVE:
                return "bg_houyen";
            case ItemScript.ItemType.BELT:
                return "bg_yeudai";
            case ItemScript.ItemType.BOOTS:
                return "bg_haitu";
            case ItemScript.ItemType.MOUNT:
                return "bg_ngua";
            case ItemScript.ItemType.NECKLACE:
                return "bg_hanglien";
            case ItemScript.ItemType.JEWELRY:
                return "bg_ngocboi";
            case ItemScript.ItemType.RING:
                return "bg_nhan";
            default:
                return string.Empty;
        }
    }
    #endregion
}

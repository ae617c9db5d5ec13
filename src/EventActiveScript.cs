/*
 * Holds one event entry from the event list reply and turns its raw strings and numbers into
 * client values. event_type is matched against fixed literals to choose a SuKienManager.EventMenu,
 * and thumb is matched to choose a TrungTruThumb. The two long stamps become DateTime values
 * through MzConverter. SuKienManager reads these derived properties to decide which event buttons
 * to show, which end time to print and which icon the TrungThu button gets.
 */
using System;

/// <summary>
/// EventActive Object
/// </summary>
public class EventActiveScript
{

    #region Attr
    public string event_type
    {
        // GetTypeMenu matches this string exactly; null or any string outside its list gives
        // EventMenu.None, and SuKienManager then skips the entry.
        get;
        set;
    }

    public string thumb
    {
        get;
        set;
    }

    public string description
    {
        get;
        set;
    }

    public long time_end
    {
        get;
        set;
    }

    public long create_time
    {
        get;
        set;
    }

    /// <summary>
    /// Co Hien Thi hay Khong
    /// </summary>
    public bool maintain
    {
        get;
        set;
    }
    #endregion

    #region enum and prop

    public enum TrungTruThumb
    {
        /// <summary>
        /// SuKienManager gives MID_AUTUMN, NOEL and TET their own icon names and falls back to a
        /// default icon for every other value.
        /// </summary>
        DEFAULT,
        MID_AUTUMN,
        NOEL,
        TET,
        WOMEN_DAY,
        NATION_DAY
    }
    /// <summary>
    /// Lay loai thumb
    /// </summary>
    public TrungTruThumb GetThumb
    {
        get
        {
            // A null thumb, or one that is not an exact case-sensitive match (such as "tet"),
            // falls through to DEFAULT.
            if (thumb != null)
            {
                switch (thumb)
                {
                    case "MID_AUTUMN":
                        return TrungTruThumb.MID_AUTUMN;
                    case "NOEL":
                        return TrungTruThumb.NOEL;
                    case "TET":
                        return TrungTruThumb.TET;
                    default:
                        break;
                }
            }
            return TrungTruThumb.DEFAULT;
        }
    }
    /// <summary>
    /// Lay typeMenu
    /// </summary>
    public SuKienManager.EventMenu GetTypeMenu
    {
        get
        {
            // Matching is exact and case-sensitive: "COIN_HOARD" gives NapXuNhanQua, while
            // "coin_hoard" gives None. Several strings map to members with different names, so
            // Enum parsing of event_type would not give the same result.
            if (event_type != null)
            {
                switch (event_type)
                {
                    case "COIN_HOARD":
                        return SuKienManager.EventMenu.NapXuNhanQua;
                    case "TANGLONGCOC":
                        return SuKienManager.EventMenu.TANGLONGCOC;
                    case "RUONGTHANTAI":
                        return SuKienManager.EventMenu.RUONGTHANTAI;
                    case "LUCKY_ROTATION":
                        return SuKienManager.EventMenu.LUCKY_ROTATION;
                    case "COIN_HOARD_DAILY":
                        return SuKienManager.EventMenu.NapTichLuy;
                    case "PBOX":
                        return SuKienManager.EventMenu.PBOX;
                    case "EXCHANGE":
                        return SuKienManager.EventMenu.EXCHANGE;
                    case "GROUPON":
                        return SuKienManager.EventMenu.MuaChung;
                    case "TREE_ITEM":
                        return SuKienManager.EventMenu.MatDo;
                    case "COIN_USE":
                        return SuKienManager.EventMenu.TieuXuNhanQua;
                    case "MIDAUTUMN":
                        return SuKienManager.EventMenu.TrungThu;
                    case "GOLDEN_PIG":
                        return SuKienManager.EventMenu.GoldenPig;
                    case "PLANT":
                        return SuKienManager.EventMenu.TrongCay;
                    case "DOIQUA_NHUY":
                        return SuKienManager.EventMenu.DOIQUA_NHUY;
                    case "TIEUPHI_LIENSERVER":
                        return SuKienManager.EventMenu.TIEUPHI_LIENSERVER;
                    case "TRUNGTHU_2018":
                        return SuKienManager.EventMenu.TRUNGTHU_2018;
                    default:
                        break;
                }
            }
            return SuKienManager.EventMenu.None;
        }
    }

    /// <summary>
    /// Thoi gian ket thuc
    /// </summary>
    public DateTime TimeEnd
    {
        get
        {
            // Recomputed on every read, so a change to time_end shows up at once. SuKienManager
            // prints the hour, minute, day and month of this value on the event button.
            return MzConverter.TimeStampMillisecondsToDateTimeLocalTime(time_end);
        }
    }
    /// <summary>
    /// Thoi gian bat dau
    /// </summary>
    public DateTime TimeStart
    {
        get
        {
            // create_time serves as the start time. SuKienManager.GetTimeStartEvent returns this
            // value for the first list entry that maps to the requested menu.
            return MzConverter.TimeStampMillisecondsToDateTimeLocalTime(create_time);
        }
    }
    #endregion

}

/*
 * Represents one chat or notification message as received, with string fields for kind, sender,
 * room, action and shared item, and derives display values from them on every read. The kind
 * string maps to ChatKind. The action, clan flag, sender id and room decide the
 * ChatManager.ChatType. That type then decides whether the name shows as the system label and
 * whether the message text is escaped. GetShowUser and GetShowMessage build NGUI markup lines from
 * the format constants, and GetNotifyMessage joins the shown name with the formatted message.
 */
using System;
using UnityEngine;

public class ChatMessage
{
    /// <summary>
    /// Argument 0 becomes the url payload, so a clicked link carries the player id or item id after
    /// the prefix; every format ends in a newline.
    /// </summary>
    public const string ChatUsernameFormat = "[url=playerId|{0}][u]{1}:[/u][/url]     {2} \n";
    public const string ChatShareItemFormat = "[url=item|{0}]{1}[/url]\n";
    public const string ChatReplayFormat = "[url=replay|{0}]{1}[/url]\n";
    public const string ChatMessageFormat = "[FFCC9E]{0}[-]\n";

    public enum ChatKind
    {
        System, Join, Quit, Talk, Notify, History, Warning, Replay, ShareItem, Popup
    }

    public ChatMessage.ChatKind chatKind
    {
        get
        {
            // Matching is exact and case-sensitive; null or any unlisted string falls to
            // ChatKind.System.
            switch (kind)
            {
                case "share_item":
                    return ChatKind.ShareItem;
                case "join":
                    return ChatKind.Join;
                case "quit":
                    return ChatKind.Quit;
                case "talk":
                    return ChatKind.Talk;
                case "notify":
                    return ChatKind.Notify;
                case "history":
                    return ChatKind.History;
                case "warning":
                    return ChatKind.Warning;
                case "replay":
                    return ChatKind.Replay;
                case "popup":
                    return ChatKind.Popup;
                default:
                    return ChatKind.System;
            }
        }
    }

    public ChatManager.ChatType chatType
    {
        // Checks run in priority order: any non-empty action wins over the clan flag, so a clan
        // message with an action still counts as System. pid and toRoom are trimmed but compared
        // case-sensitively, so " system " matches and "Public" does not. Anything else without the
        // clan flag is Local.
        get
        {
            if (!string.IsNullOrEmpty(action))
            {
                return ChatManager.ChatType.System;
            }
            else if (toClan)
            {
                return ChatManager.ChatType.Clan;
            }
            else if (!string.IsNullOrEmpty(pid) && pid.Trim().Equals("system"))
            {
                return ChatManager.ChatType.System;
            }
            else if (!string.IsNullOrEmpty(toRoom) && toRoom.Trim().Equals("PUBLIC"))
            {
                return ChatManager.ChatType.Public;
            }
            return ChatManager.ChatType.Local;
        }
    }

    public bool toClan { get; set; }
    public string toRoom { get; set; }

    //chat
    public string kind { get; set; }
    public string user { get; set; }
    public string userNameShowed
    {
        get
        {
            // System messages show the localized system label in yellow instead of the sender;
            // other names are escaped so bracket markup in a user name is not applied.
            if (chatType == ChatManager.ChatType.System)
            {
                return "[ffff00] " + GameText.LBL_SYSTEM + "[-]";
            }
            else
            {
                return NGUIText.EscapeSymbols(user);
            }
        }
    }
    public long time { get; set; }
    public string strTime
    {
        // time is handed to MzConverter, and the resulting local DateTime is formatted as a
        // 24-hour hour and minute, with markup tags around the minutes.
        get { return MzConverter.TimeStampMillisecondsToDateTimeLocalTime(time).ToString("HH:[c]mm[/c]"); }
    }
    public string message { get; set; }
    public string url { get; set; }
    public string pid { get; set; }
    public string cid { get; set; }
    public string map_id { get; set; }



    public string GetShowUser
    {
        get
        {
            // Without a pid the link payload is empty, but the layout is the same. For pid p1 and
            // user Ann, the line starts [url=playerId|p1][u]Ann:[/u][/url] and ends with the time
            // colored 999999.
            if (!string.IsNullOrEmpty(pid))
            {
                return string.Format(ChatUsernameFormat,
                                pid,
                                ChatManager.RemoveEmoFromString(userNameShowed),
                                MzUtilities.ColorLabel(strTime, "999999")
                            );
            }
            else
            {
                return string.Format(ChatUsernameFormat,
                                string.Empty,
                                ChatManager.RemoveEmoFromString(userNameShowed),
                                MzUtilities.ColorLabel(strTime, "999999")
                            );
            }
        }
    }

    public string GetShowMessage
    {
        get
        {
            // System text stays raw so its markup renders; player text is escaped first.
            string text = chatType == ChatManager.ChatType.System ? message : NGUIText.EscapeSymbols(message);
            switch (chatKind)
            {                
                // A shared item becomes a link on itemId that shows the bracketed item name,
                // colored by quality, followed by the text; every other kind uses the FFCC9E line.
                case ChatKind.ShareItem:
                    return string.Format(ChatShareItemFormat,
                            itemId,
                            Common.StrColorQuality("[" + itemName + "]", qualityNum) + " " + text
                        );
                
                default:
                    return string.Format(ChatMessageFormat, text);
            }
        }
    }


    public string itemId;
    public string itemName;
    public string quality;
    /// <summary>
    /// Maps quality names to ranks 0 to 6 for Common.StrColorQuality; null, lowercase and unknown
    /// names give 0, the same as WHITE.
    /// </summary>
    public int qualityNum
    {
        get
        {
            switch (quality)
            {
                case "WHITE":
                    return 0;
                case "GREEN":
                    return 1;
                case "BLUE":
                    return 2;
                case "PURPLE":
                    return 3;
                case "YELLOW":
                    return 4;
                case "RED":
                    return 5;
                case "PLATINUM":
                    return 6;
                default:
                    return 0;
            }
        }
    }

    public string action
    {
        get;
        set;
    }

    /// <summary>
    /// INVENTORY_FULL, null and any unlisted action all give UNKNOWN.
    /// </summary>
    public VLNotificationType notifyType
    {
        get
        {
            switch (action)
            {
                case "SILVER_PURCHASE":
                    return VLNotificationType.SILVER_BUY;
                case "ACHIEVEMENT":
                    return VLNotificationType.ACHIEVEMENT;
                case "QUEST":
                    return VLNotificationType.QUEST;
                case "MESSAGE_INBOX":
                    return VLNotificationType.MAIL;
                case "TONG_KIM":
                    return VLNotificationType.TONG_KIM;
                case "QUEST_DAILY":
                    return VLNotificationType.DAILY_QUEST;
                case "FRIEND_REQUEST":
                    return VLNotificationType.FRIEND;
                case "LOG_FIGHTING":
                    return VLNotificationType.PVP;
                case "INVENTORY_FULL":
                    return VLNotificationType.UNKNOWN;
                case "EXCHANGE_SERVICE":
                    return VLNotificationType.EXCHANGE_SERVICE;
                case "BOSS_ASSASSIN":
                    return VLNotificationType.BOSS_ASSASSIN;
            }
            return VLNotificationType.UNKNOWN;
        }
    }


    public int number
    {
        get;
        set;
    }

    public string baseId
    {
        get;
        set;
    }
    public string GetNotifyMessage
    {
        get
        {
            // Inherits the escaping of userNameShowed and GetShowMessage; the message's trailing
            // newline ends up inside the white color span.
            return string.Format("[ffffff][u]{0}[/u]:  {1}[-]",
                userNameShowed,
                GetShowMessage);
        }
    }
}

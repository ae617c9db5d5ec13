/*
 * One row of a quest list: progress have against target require, whether its reward was claimed,
 * and the reward.
 */
using System;

public class Event7DayQuestItemDetail
{
    public string id { get; set; }
    public string type { get; set; }
    public bool is_rewarded { get; set; }
    public int require { get; set; }
    public int have { get; set; }
    public RewardScript reward { get; set; }
    /// <summary>
    /// Parses type like the other event classes; unmatched or null strings give UNKNOWN instead of
    /// throwing.
    /// </summary>
    public Event7DayTypeQuest Type
    {
        get
        {
            try
            {
                return (Event7DayTypeQuest)Enum.Parse(typeof(Event7DayTypeQuest), type);
            }
            catch (ArgumentException)
            {
                return Event7DayTypeQuest.UNKNOWN;
            }
        }
    }
}

class Event7DayDetailDescription
{
    public Event7DayTypeQuest type { get; set; }
    public string detail { get; set; }
    public string bonus { get; set; }
    public string special { get; set; }
}

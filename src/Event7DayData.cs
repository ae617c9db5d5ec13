/*
 * Data shapes for a seven-day event. Each day has a bonus reward, coin-spend thresholds paired by
 * position with rewards, an item with a price and a discounted price, and quests whose milestones
 * are paired by position with rewards.
 */
using System.Collections.Generic;

public class Event7DayData
{
    public int index { get; set; }
    public RewardScript reward_bonus { get; set; }
    public List<int> coin_used_require { get; set; }
    public List<RewardScript> list_reward_coin_used { get; set; }
    public ItemScript item { get; set; }
    public int price { get; set; }
    public int price_discount { get; set; }
    public List<Event7DayQuestData> list_quest { get; set; }
}

public class Event7DayQuestData
{
    public string type { get; set; }
    public string name { get; set; }
    public List<int> list_milestone { get; set; }
    public List<RewardScript> list_reward { get; set; }
    /// <summary>
    /// Parses type case-sensitively into Event7DayTypeQuest. An unmatched or null string gives
    /// UNKNOWN instead of throwing.
    /// </summary>
    public Event7DayTypeQuest Type
    {
        get
        {
            try
            {
                return (Event7DayTypeQuest)System.Enum.Parse(typeof(Event7DayTypeQuest), type);
            }
            catch (System.ArgumentException)
            {
                return Event7DayTypeQuest.UNKNOWN;
            }
        }
    }
}

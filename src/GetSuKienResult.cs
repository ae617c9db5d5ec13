using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Response of the event-list request; only list_event is read by the events screen.
/// </summary>
public class GetSuKienResult
{
    /// <summary>
    /// Danh sách sự kiện
    /// </summary>
    public List<EventActiveScript> list_event
    {
        get;
        set;
    }

    /// <summary>
    /// Point_Exchange_item và top người chơi
    /// </summary>
    public TlcResult tanglongcoc_item
    {
        get;
        set;
    }

    /// <summary>
    /// Reward
    /// </summary>
    public CnkdScript luckyrotation_reward
    {
        get;
        set;
    }

    /// <summary>
    /// reward 
    /// </summary>
    public RttScript ruongthantai_reward
    {
        get;
        set;
    }
}

/*
 * Holds the invite configuration (milestone rewards, VIP rewards and the level limit) and the
 * per-entry state that the reward list shows.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendshipData
{
    public List<FriendshipDetailData> reward_milestone{get;set;}
    public int min_level { get; set; }
    public List<RewardScript> reward_vip { get; set; }
}

public class FriendshipDetailData
{
    public int milestone { get; set; }
    public RewardScript reward { get; set; }


    /**
     * 0: can accept
     * 1: is rewarded
     * 2: not enough memeber
     */
    public int canAccept {
        get {
            // Rewarded is checked first, so a claimed milestone reports 1 even when countMem is
            // below milestone.
            if(is_rewarded)
                return 1;
            if (countMem < milestone)
                return 2;
            return 0;
        }
    }

    public bool is_rewarded {get; set;}

    public int countMem { get; set; }

    public bool isVip { get; set; }
}

/*
 * Holds one reward row: its reward, description and two claim flags.
 */
using UnityEngine;

public class RewardListData
{
    public RewardScript reward;
    public string description;
    public bool activeBtnClaim;
    public bool canClaim;
}

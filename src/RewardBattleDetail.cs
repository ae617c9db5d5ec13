/// <summary>
/// What a boss fight gave: the reward kept and the drops that were sold automatically.
/// </summary>
public class RewardBattleDetail
{
    public RewardScript rewardReceive { get; set; }

    public RewardScript rewardAutoSell { get; set; }

    public RewardBattleDetail()
    {
    }

    /// <summary>
    /// A missing part becomes an empty reward, so callers can read its items without a check.
    /// </summary>
    public RewardBattleDetail(RewardScript rewardReceive, RewardScript rewardAutoSell)
    {
        this.rewardReceive = rewardReceive ?? new RewardScript();
        this.rewardAutoSell = rewardAutoSell ?? new RewardScript();
    }
}

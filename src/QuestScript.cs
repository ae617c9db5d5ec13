/// <summary>
/// Plain data holder for one quest: name, code, target, progress, completion and reward flags,
/// description and reward.
/// </summary>
public class QuestScript
{
    public QuestScript()
    {
    }

    public string name { get; set; }
    public string code { get; set; }
    public int require { get; set; }
    public int progress { get; set; }
    public bool isComplete { get; set; }
    public bool isRewarded { get; set; }
    public string description { get; set; }
    public RewardScript reward { get; set; }
}

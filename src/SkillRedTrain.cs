/// <summary>
/// The follower red-skill training in progress: which skill, when it ends (Unix seconds) and the
/// turns used.
/// </summary>
public class SkillRedTrain
{
	public string skill_id;
	public long end_time;
	public int turn;

	/// <summary>
	/// A skill is being trained, or its reward is still to be claimed; claiming clears skill_id.
	/// </summary>
	public bool IsOnTraining
	{
		get { return !string.IsNullOrEmpty(skill_id); }
	}
}

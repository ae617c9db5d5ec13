/// <summary>
/// The player's tutorial progress as saved on the server: the name of the last checkpoint reached.
/// </summary>
public class TutorialData
{
	/// <summary>
	/// Steps in the order the newbie tutorial saves them.
	/// </summary>
	public enum CheckPoint
	{
		NewUser,
		Intro,
		CompleteFirstQuest,
		ClaimRewardQuest,
		ClaimSword,
		EquipedItem,
		FinishBoss2,
		UpgradeItem,
		FastFighting,
		ThoRen,
		DailyQuest,
		SkillSelect,
		AddSkillPoint,
		PassiveSelect,
		AddPassivePoint,
		ChieuMoDeTu,
		CompleteDaTau2,
		ClaimRewardDaTau2,
		QuickEquipItem,
		Event7Day,
		Clan,
		Activity,
		PvP,
		AcceptMail,
		EndTutorial
	}

	public string check_point;

	/// <summary>
	/// No checkpoint saved yet reads as NewUser; a name that is not a step reads as EndTutorial, so
	/// the tutorial does not restart. Setting it rewrites check_point.
	/// </summary>
	public CheckPoint TutCheckPoint
	{
		get
		{
			if (string.IsNullOrEmpty(check_point))
			{
				return CheckPoint.NewUser;
			}
			try
			{
				return MzUtilities.ToEnum<CheckPoint>(check_point, true);
			}
			catch
			{
				return CheckPoint.EndTutorial;
			}
		}
		set
		{
			check_point = value.ToString();
		}
	}
}

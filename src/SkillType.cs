/// <summary>
/// Kind of skill, in the order of SkillData.type.
/// </summary>
public enum SkillType
{
	DAMAGE,
	BUFF,
	PASSIVE
}

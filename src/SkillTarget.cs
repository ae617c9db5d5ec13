/// <summary>
/// Who a skill is cast on; Enemys hits every enemy.
/// </summary>
public enum SkillTarget
{
	Enemy,
	Self,
	Team,
	Enemys
}

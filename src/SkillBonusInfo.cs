/// <summary>
/// Holds a character id, a skill id and a level, all set by the constructor.
/// </summary>
public class SkillBonusInfo{
	public string skillId;
	public string characterId;
	public int level;

	public SkillBonusInfo (string characterId, string skillId, int level){
		this.characterId = characterId;
		this.skillId = skillId;
		this.level = level;
	}
}

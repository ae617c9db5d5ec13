using UnityEngine;

/// <summary>
/// Icon of a skill, on the object's UISprite; greyed out while the character's level is below the
/// skill's.
/// </summary>
public class SkillObjectScript : MonoBehaviour
{
	public SkillScript skillScript;

	public void LoadIcon(SkillScript skill)
	{
		skillScript = skill;
		SetColor(Color.white);
		if (skill != null)
		{
			AtlasManager.LoadSprite(gameObject, skill.code);
		}
	}

	public void SetNotEnoughLevel()
	{
		SetColor(new Color(0.35f, 0.35f, 0.35f, 1f));
	}

	void SetColor(Color color)
	{
		UISprite sprite = GetComponent<UISprite>();
		if (sprite != null)
		{
			sprite.color = color;
		}
	}
}

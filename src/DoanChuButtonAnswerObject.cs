using UnityEngine;

/// <summary>
/// Letter button of the word game; its label is its first child.
/// </summary>
public class DoanChuButtonAnswerObject : MonoBehaviour
{
	public void LoadWord(char word)
	{
		transform.GetChild(0).GetComponent<UILabel>().text = word.ToString();
	}
}

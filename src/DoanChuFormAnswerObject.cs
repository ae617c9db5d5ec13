using UnityEngine;

/// <summary>
/// Answer slot of the word game; its label is its first child.
/// </summary>
public class DoanChuFormAnswerObject : MonoBehaviour
{
	/// <summary>
	/// Index of the letter button that filled this slot, so clearing the slot can show that button
	/// again; -1 while the slot is empty.
	/// </summary>
	public int indexAnswer = -1;

	/// <summary>
	/// A letter revealed by the server, which the player cannot clear.
	/// </summary>
	public bool isLock;

	public void LoadWord(char word, int indexAnswer, bool isLock)
	{
		this.indexAnswer = indexAnswer;
		this.isLock = isLock;
		transform.GetChild(0).GetComponent<UILabel>().text = word.ToString();
	}
}

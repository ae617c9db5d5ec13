/*
 * Plays a one-shot upgrade success animation: it shows the group, shrinks a success marker down
 * from triple size, fades and grows two glows, then hides the group.
 */
using UnityEngine;
using System.Collections;

public class UpgradeEffectScript : MonoBehaviour {

	public GameObject EffectGroup;
	public GameObject Effect1;
	public GameObject Effect2;
	public GameObject Success;
	public float duration = 0.3f;

	// Use this for initialization
	void Start () {
		
	}

	public void ShowEffect() {
		EffectGroup.SetActive(true);
		StopCoroutine(StartEffect());
		StartCoroutine(StartEffect());
	}

	/// <summary>
	/// With duration 0.3, the group hides 1.2 s after start, when Effect1's scale-up has ended at
	/// 0.9 s and Effect2's 1.2 s fade finishes.
	/// </summary>
	IEnumerator StartEffect() {
		// Resets Effect1's scale, since an earlier run leaves it at triple size.
		Effect1.transform.localScale = new Vector3(1f, 1f, 1f);
		TweenScale.Begin(Success, duration, new Vector3(1f, 1f, 1f)).from = new Vector3(3f, 3f, 3f);
		TweenAlpha.Begin(Effect2, duration * 4, 0f).from = 2f;
		TweenAlpha.Begin(Effect1, duration * 3, 0f).from = 2f;
		TweenScale.Begin(Effect2, duration * 3, new Vector3(3f, 3f, 3f)).from = new Vector3(0f, 0f, 0f);
		yield return new WaitForSeconds(duration * 1);
		TweenScale.Begin(Effect1, duration * 2, new Vector3(3f, 3f, 3f));
		yield return new WaitForSeconds(duration * 3);
		EffectGroup.SetActive(false);
	}
}

/*
 * Shows a skill name sprite as a short pop-up. ShowText loads the sprite through AtlasManager and
 * resets it at the target's start position. It then runs RunEffect, which scales the sprite in,
 * lifts it and hides it about 0.53 seconds later.
 */
using UnityEngine;
using System.Collections;

public class BattleTextSkillDetail : MonoBehaviour {
	public GameObject target;
	UISprite sprite;
	bool init = false;
	void InitData() {
		// Runs only once, so posStart is captured from target only on the first call.
		if(init == false) {
			if(sprite == null) {
				sprite = GetComponent<UISprite>();
			}
			if(target != null)
				posStart = target.transform.localPosition;
			init = true;
		}
	}
	float Scale = 0.625f;
	Vector3 posStart = Vector3.zero;
	public void ShowText(string codeSkill) {
		InitData();
		if(!AtlasManager.LoadSprite(gameObject, codeSkill)) {
			return;
		}
		sprite.alpha = 1f;
		transform.localPosition = posStart;
		sprite.MakePixelPerfect();
		transform.localScale = new Vector3(0.01f,0.01f,0.01f);
		gameObject.SetActive(true);
		// The string-based Stop and Start calls restart the effect; the object is activated first
		// because Unity cannot start a coroutine on an inactive object.
		StopCoroutine("RunEffect");
		StartCoroutine("RunEffect");
	}

	IEnumerator RunEffect() {
		TweenScale.Begin(gameObject, 0.125f, new Vector3(Scale,Scale,Scale));
		yield return new WaitForSeconds(0.125f);
		TweenPosition.Begin(gameObject, 0.375f, posStart + new Vector3(0f,10f));
		yield return new WaitForSeconds(0.375f);
		TweenPosition.Begin(gameObject, 0.03f, posStart + new Vector3(0,35f));
		yield return new WaitForSeconds(0.03f);
		gameObject.SetActive(false);
	}

	public void DisableTextSkill() {
		gameObject.SetActive(false);
	}
}

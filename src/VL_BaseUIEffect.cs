/*
 * Base for timed UI pop-up effects that animate their child UITweeners. Show activates the object,
 * collects the child tweeners, replays them from the start and starts a coroutine that calls Hide
 * after timeAutoHide seconds. Subclasses set that delay and the onDisappear callback. Hide
 * deactivates the object and then fires onDisappear. OnEnable replays the tweeners and wires an
 * optional black_bg child's button to Hide, while OnDisable switches the tweeners off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
public class VL_BaseUIEffect : MonoBehaviour {

	public bool playOnAwake = true;
	public bool autoDestruct = true;
	protected float timeAutoHide = 2f;
	/// <summary>
	/// Null until the first Show, so ResetToBeginning, PlayForward and PlayReserve need Show to
	/// have run first.
	/// </summary>
	private UITweener[] childTweeners;
    public delegate void OnDisappear();
    protected OnDisappear onDisappear;

	void OnEnable ()
	{
        if (childTweeners != null)
        {
			for (int i = 0; i < childTweeners.Length; i++) {
				childTweeners [i].ResetToBeginning ();
				if (playOnAwake) {
					childTweeners [i].PlayForward ();
				}
			}
        }
        Transform blackBg = this.transform.Find("black_bg");
		if (blackBg != null) {
			EventDelegate.Set(blackBg.GetComponent<UIButton>().onClick, new EventDelegate.Callback(this.OnClickDisableEffect));
		}
	}

	private void OnClickDisableEffect ()
	{
		Hide ();
	}

	protected void ResetToBeginning(){
		for (int i = 0; i < childTweeners.Length; i++) {
			childTweeners [i].ResetToBeginning ();
		}
	}

	protected void PlayForward(){
		for (int i = 0; i < childTweeners.Length; i++) {
			childTweeners [i].PlayForward ();
		}
	}

	protected void PlayReserve(){
		for (int i = 0; i < childTweeners.Length; i++) {
			childTweeners [i].PlayReverse ();
		}
	}

    public void Hide()
	{
		gameObject.SetActive(false);
        if (onDisappear != null)
        {
            onDisappear();
        }
	}

	void OnDisable(){
        if (childTweeners != null)
        {
			for (int i = 0; i < childTweeners.Length; i++) {
				childTweeners [i].enabled = false;
			}
        }
	}

	public virtual void Show(){
		gameObject.SetActive (true);
		childTweeners = this.transform.GetComponentsInChildren<UITweener>();
		for (int i = 0; i < childTweeners.Length; i++) {
			childTweeners [i].enabled = false;
		}
		if (gameObject.activeInHierarchy) {
			// Stopping by name cancels a pending auto-hide, so calling Show again restarts the
			// countdown instead of running two timers.
			this.StopCoroutine ("AutoHideEffect");
			ResetToBeginning ();
			PlayForward ();
		} else {
			gameObject.SetActive (true);
		}
		StartCoroutine ("AutoHideEffect");
	}

	IEnumerator AutoHideEffect(){
		yield return new WaitForSeconds (timeAutoHide);
		Hide ();
	}
}

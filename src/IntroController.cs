/*
 * Plays a paged intro on an Animator, one page at a time, with the camera moved away while pages
 * show. Each mouse click either skips the current page's animation or moves on to the next page.
 * After page index 3 it hands off to a battle cinematic, and that cinematic's callback resumes the
 * intro. After the last page it saves the intro checkpoint, restores the camera and HUD, calls the
 * caller's callback and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class IntroController : MonoBehaviour {
	public delegate void OnCompletedImtro ();
	public static IntroController StaticScript;
	public OnCompletedImtro onCompletedIntro;		
	Animator animator;
	public List<GameObject> listIntro;
	/// <summary>
	/// -1 means no page has been shown yet; NextPage increments it before use, so the first page
	/// shown is index 0.
	/// </summary>
	int currentPage = -1;
	bool introFinished;
	bool isPlaying;
	bool enableSkipClick;
	/// <summary>
	/// Animator state names, one per page, indexed in step with listIntro, so listIntro needs at
	/// least seven entries.
	/// </summary>
	List<string> listNamePage = new List<string>{
		"1","2",
		"1.1","2.1","3.1",
		"4","5"};

	// Use this for initialization
	void Awake () {
		StaticScript = this;
	}
	
	// Use this for initialization
	void Start () {
		animator = GetComponent<Animator> ();
	}

	public void SkipIntro () {
	}

	//callback = luc an toan gan cac controller khac neu co
	public void ShowIntro(OnCompletedImtro callback){		
		animator.enabled = true;
		onCompletedIntro = callback;
		
		// The camera moves to y 2000 while pages show and returns to the origin when each phase
		// ends.
		CameraManager.staticScript.CameraObj.transform.localPosition = new Vector3(0,2000,0);
		
		currentPage = -1;		
		PlayNextPage ();
		enableSkipClick = true;		
	}

	// Update is called once per frame
	void Update () {
		// A click while a page animates skips it; the next click advances.
		if (enableSkipClick && Input.GetMouseButtonDown (0)) {
			if(isPlaying){				
				SkipThisPage();
			}else{
				PlayNextPage ();				
			}
		}
	}

	void SkipThisPage(){
		isPlaying = false;			
		listIntro [currentPage].SetActive (true);		
		animator.Play ("FadeOut");
		animator.Update (0);		
	}

	public void CompletePage () {
		SkipThisPage ();
	}
	

	void PlayNextPage () {
		// Index 3 (the fourth page) pauses for the cinematic; index 6, the last, ends the intro.
		if (currentPage == 3) {
			FinishPhase1 ();
		} else if(currentPage == listNamePage.Count - 1){
			FinishPhase2 ();		
		}else{
			NextPage ();			
		}
	}

	void NextPage(){
		if (currentPage < listNamePage.Count - 1) {
			isPlaying = true;
			currentPage++;
			listIntro [currentPage].SetActive (true);
			animator.Play (listNamePage [currentPage]);
			if(currentPage >0){
				listIntro [currentPage - 1].SetActive (false);
			}	
		}
	}

	void FinishPhase1(){		
		enableSkipClick = false;
		CameraManager.staticScript.CameraObj.transform.localPosition = new Vector3(0,0,0);
		HudController.staticScript.SetHudVisible(false);
		// BeginPhase2 re-enables clicks and resumes at index 4 when the cinematic reports
		// completion.
		BattleCinematicController.StaticScript.ShowBattleCinematic (BeginPhase2);
	}

	void FinishPhase2(){
		this.gameObject.SetActive(false); ;
		enableSkipClick = false;
		introFinished = false;

		TutorialManager.staticScript.SaveCheckPoint (TutorialData.CheckPoint.Intro);
		CameraManager.staticScript.CameraObj.transform.localPosition = new Vector3(0,0,0);
		HudController.staticScript.SetHudVisible (true);
		HudController.staticScript.SwitchToBattleView (false);
		// The callback is called without a null check, so passing null to ShowIntro throws here.
		onCompletedIntro ();
		DestroyIntro ();		
	}

	public void BeginPhase2(object sender, object data){
		enableSkipClick = true;
		CameraManager.staticScript.CameraObj.transform.localPosition = new Vector3(0,2000,0);
		NextPage ();
	}

	public void DestroyIntro () {		
		Destroy (this.gameObject);
		Resources.UnloadUnusedAssets ();		
	}
}

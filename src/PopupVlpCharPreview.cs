/*
 * Loads a character's sprites from an asset bundle by code and animates them on a SpriteRenderer.
 * LoadBySect starts TryLoadCharacter, which sorts the sprites of one direction into idle, attack
 * and running frame lists. Update then plays the current list and switches states at random
 * intervals. UnloadSect clears the frames and hides the renderer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupVlpCharPreview : MonoBehaviour
{
	public SpriteRenderer spriteRenderer;
	public Camera previewCamera;

	private const string DEFAULT_PATH = "SDA/Sect/";
	private Texture2D tempTex;
	private Sprite[] tempSprs;

	private const int STATE_IDLE = 1;
	private const int STATE_RUNNING = 2;
	private const int STATE_ATTACK = 3;

	private int currentState;
	private float realFrame;
	private int frameId;
	private float counter;

	public float framesPerSecond = 10;
	private string currentChar = string.Empty;

	private List<Sprite> frmsIdle = new List<Sprite>();
	private List<Sprite> frmsAttack = new List<Sprite>();
	private List<Sprite> frmsRunning = new List<Sprite>();

	public string codeDisplay = string.Empty;
	private float nextWaitTime = 1.75f;

	void Awake()
	{
		// The camera assigned in the inspector is replaced by the parent's Camera component.
		previewCamera = transform.parent.GetComponent<Camera>();
	}

	public bool Visible
	{
		set
		{
			spriteRenderer.enabled = value;
		}
		get { return spriteRenderer.enabled; }
	}

	/// <summary>
	/// Frame list for currentState. It is null before any load, while currentState is still 0,
	/// which keeps Update idle.
	/// </summary>
	private List<Sprite> currentFrames
	{
		get
		{
			switch(currentState)
			{
				case STATE_IDLE:
					return frmsIdle;
				case STATE_ATTACK:
					return frmsAttack;
				case STATE_RUNNING:
					return frmsRunning;
				default:
					return null;
			}
		}
	}

	/// <summary>
	/// Returns false and leaves the sprite unchanged when frameId is outside the list.
	/// </summary>
	private bool refreshRenderer()
	{
		var listFrms = currentFrames;
		if(listFrms != null)
		{
			if (frameId >= 0 && frameId < listFrms.Count)
			{
				spriteRenderer.sprite = listFrms [frameId];
				return true;
			}
		}

		return false;
	}

	public void LoadBySect(string code)
	{
		codeDisplay = code;
		// A load still in progress is stopped so it cannot overwrite this one.
		StopAllCoroutines ();
		spriteRenderer.gameObject.SetActive (true);
		Visible = false;
		// A coroutine can start only on an active object; when this one is inactive, only
		// codeDisplay changes.
		if (gameObject.activeInHierarchy)
			StartCoroutine (TryLoadCharacter (code));
	}

	private IEnumerator TryLoadCharacter(string code)
	{
		SystemManager.staticScript.LoadingScreen.SetActive (true);

		yield return StartCoroutine (AssetBundleManager.staticScript.LoadBundle (code, VLAssetBundleType.Character));
		tempTex = AssetBundleManager.staticScript.LoadTexture (code);
		tempSprs = AssetBundleManager.staticScript.LoadArraySprite (code);

		// With no sprites for the code, the frames and renderer are cleared and the loading screen
		// is closed.
		if (tempSprs == null)
		{
			UnloadSect ();
			SystemManager.staticScript.LoadingScreen.SetActive (false);
			yield break;
		}

		for (int i = 0; i < tempSprs.Length; i++)
		{
			string spriteName = tempSprs [i].name;
			// Sprite names need an underscore, or Substring gets a length of -1 and throws.
			if (spriteName.Substring (0, spriteName.IndexOf ("_")).Equals ("04")) 				// only fetch frames belonged to chinh direction
			{
				if (spriteName.IndexOf ("dung") >= 0)											// idle
					frmsIdle.Add (tempSprs [i]);
				else if (spriteName.IndexOf ("danhthuong") >= 0)								// attack
					frmsAttack.Add (tempSprs [i]);
				else if (spriteName.IndexOf ("chay") >= 0)										// run
					frmsRunning.Add (tempSprs [i]);
			}
		}

		counter = .0f;
		realFrame = frameId = 0;
		// Every load starts on the attack animation, which drops to idle once its frames end.
		currentState = STATE_ATTACK;
		refreshRenderer ();

		// The previous bundle is released only after the new one has loaded, so a failed load
		// keeps it.
		if(!string.IsNullOrEmpty(currentChar))
			AssetBundleManager.staticScript.UnloadBundle (currentChar, VLAssetBundleType.Character, true);						// unload

		currentChar = code;

		// The loading screen stays up until a frame has been assigned.
		while(spriteRenderer.sprite == null)
			yield return 0;

		SystemManager.staticScript.LoadingScreen.SetActive (false);
		Visible = true;
	}

	public void UnloadSect()
	{
		spriteRenderer.sprite = null;
		Visible = false;
		tempSprs = null;
		frmsIdle.Clear ();
		frmsAttack.Clear ();
		frmsRunning.Clear ();
		codeDisplay = string.Empty;
	}

	private void Update()
	{
		if (currentFrames == null) return;

		// Running always turns into idle or attack at even odds, and idle and attack always turn
		// into running. Running lasts 0.5 to 1.75 s; the other states last 0.75 to 2.5 s.
		if (counter >= nextWaitTime) 
		{
			counter = .0f;
			currentState = currentState == STATE_RUNNING ? currentState + (Random.value > .5f ? 1 : -1) : STATE_RUNNING;
			currentState = Mathf.Clamp (currentState, STATE_IDLE, STATE_ATTACK);								// idle - running - attack
			realFrame = frameId = 0;
			nextWaitTime = currentState == STATE_RUNNING ? .5f + Random.value * 1.25f : .75f + Random.value * 1.75f;
		} 
		else counter += Time.deltaTime;

		realFrame += Time.deltaTime * framesPerSecond;

		// After the last frame the list restarts; attack plays once and then becomes idle.
		if (realFrame >= currentFrames.Count)
		{
			if (currentState == STATE_ATTACK) currentState = STATE_IDLE;
			realFrame = frameId = 0;
			refreshRenderer ();
		}
		else
		if (realFrame > frameId + 1)
		{
			frameId++;
			refreshRenderer ();
		}
	}
}

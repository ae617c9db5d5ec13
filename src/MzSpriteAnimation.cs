/*
 * Animates a UISprite by swapping its sprite name through a list of frame names at FrameRate
 * frames per second. Unless the list is set in the inspector, Start builds it from Prefix and
 * zero-padded suffixes. Update then advances one frame each interval and wraps to the first frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MzSpriteAnimation : MonoBehaviour
{
	public string Prefix = string.Empty;
	public int StartSuffix = 1;
	public int EndSuffix = 10;
	public int FrameRate = 30;
	public int padding = 1;
	public bool isLoop = true;
	public bool PixelSnap = true;

	public int startFrameIndex;

	public List<string> listSprite;

	bool isInit = false;
	bool isPlaying = true;
	int index;
	float deltaTime = 0;

	private float timePerFrame
	{
		get { return 1f / FrameRate; }
	}

	[ContextMenu("GenerateListSprite")]
	public void GenerateListSprite()
	{
		var padstr = string.Empty;
		for ( int i = 0; i < padding; i++ ) {
			padstr += "0";
		}

		listSprite = new List<string>();
		for ( int i = StartSuffix; i <= EndSuffix; i++ ) {
			// With padding 2 the format is "00", so Prefix "run" and suffix 5 give "run05".
			listSprite.Add( Prefix + i.ToString( padstr ) );
		}
	}

	void Start()
	{
		if ( !isInit ) {
			if ( MzUtilities.IsNullOrEmpty( listSprite ) ) {
				GenerateListSprite();
			}
			isInit = true;
			index = startFrameIndex;
			deltaTime = 0;
			GetComponent<UISprite>().spriteName = listSprite[0];
		}

	}

	void Update()
	{
		if ( isInit && isPlaying ) {
			deltaTime += Time.deltaTime;
			// Time is reset to zero rather than reduced, so leftover time is dropped; at 30 fps
			// each frame lasts about 0.033 s.
			if ( deltaTime > timePerFrame ) {
				deltaTime = 0;
				index++;
				if ( index >= listSprite.Count ) {
					index = 0;
				}
				GetComponent<UISprite>().spriteName = listSprite[index];
			}
		}
	}

	void OnEnable()
	{
		ResetToBeginning();
	}

	public void ResetToBeginning()
	{
		index = 0;
	}

}

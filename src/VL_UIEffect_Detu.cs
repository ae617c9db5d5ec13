/*
 * Loads a named sprite into charThumbnail, resizes it to its pixel size and shows the effect for
 * two seconds.
 */
using UnityEngine;

public class VL_UIEffect_Detu : VL_BaseUIEffect {

	public UISprite charThumbnail;

	void Awake(){
		timeAutoHide = 2.75f;
	}

	public void ShowByName(string spriteName){
		AtlasManager.LoadSprite (charThumbnail.gameObject, spriteName);
		charThumbnail.MakePixelPerfect ();
		timeAutoHide = 2.0f;
		base.Show ();
	}

}

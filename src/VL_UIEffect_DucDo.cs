/*
 * Shows an item's icon and quality border: ShowByName loads both sprites from the item, shows the
 * effect for three seconds and then stores the disappear callback.
 */
using UnityEngine;

public class VL_UIEffect_DucDo : VL_BaseUIEffect {

	public UISprite itemIcon;
	public UISprite itemBorder;

	void Awake(){
		timeAutoHide = 3.5f;
	}

	protected string thumbnailSpriteName{
		get {
			return itemIcon.spriteName;
		}
		set{
            AtlasManager.LoadSprite(itemIcon.gameObject, value);
		}
	}

	protected string borderSpriteName{
		get {
			return itemBorder.spriteName;
		}
		set {
            AtlasManager.LoadSprite(itemBorder.gameObject, value);
		}
	}

	public void ShowByName(ItemScript item, OnDisappear callback = null){
        LoadItem(item);
        timeAutoHide = 3.0f;
		base.Show ();
        // Set after Show, so it replaces any earlier callback and is the one the coming Hide will
        // call.
        this.onDisappear = callback;
	}

	public void LoadItem(ItemScript item){
		thumbnailSpriteName = item.code;
		borderSpriteName = Common.StrBorderByQuality(item.qualityNum);
	}

}

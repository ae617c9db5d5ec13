/*
 * Switches a car row between its active and disable sprites, building each sprite name from the
 * GameObject's own name. A row named 2 shown enabled loads vt_map_2_active, vt_text_2_active and
 * vt_xe_2_active.
 */
using UnityEngine;

public class XeVanTieuObject : MonoBehaviour {

	public GameObject Background;
	public GameObject Name;
	public GameObject Xe;
	public GameObject BtnReward;

	string strBackground = "vt_map_{0}_{1}";
	string strName = "vt_text_{0}_{1}";
	string strXe = "vt_xe_{0}_{1}";

	public void SetEnable(bool isEnable) {
		string strEnable = isEnable ? "active" : "disable";
		AtlasManager.LoadSprite(Background, string.Format(strBackground, this.gameObject.name, strEnable));
		AtlasManager.LoadSprite(Name, string.Format(strName, this.gameObject.name, strEnable));
		AtlasManager.LoadSprite(Xe, string.Format(strXe, this.gameObject.name, strEnable));
        BtnReward.GetComponent<UIButton>().normalSprite = string.Format("vt_bt_thuong_{0}", strEnable);
	}
}

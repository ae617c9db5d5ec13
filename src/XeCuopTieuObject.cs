/*
 * Shows one steal target car, taking its sprite and coloured name from the player's level; level 3
 * uses vt_xe_03_active.
 */
using UnityEngine;

public class XeCuopTieuObject : MonoBehaviour {

	public CuopTieuPlayer player;

	string strXe = "vt_xe_0{0}_active";

	public void LoadPlayer(CuopTieuPlayer _player) {
		player = _player;
		GetComponent<UIButton>().normalSprite = string.Format(strXe, player.level);

		transform.GetChild(0).GetComponent<UILabel>().text = Common.StrColorQuality(player.name, player.level - 1);
	}
}

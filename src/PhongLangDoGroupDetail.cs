/*
 * Shows one group's entry requirements: the level criterion and how many of the required item the
 * player holds, compared against the group's criteria. The join button is disabled whenever Stt is
 * assigned. LoadInfoGroup turns it back on only in the Ready state when both the item count and
 * the level requirement are met. Reload repeats the last load with the same data.
 */
using UnityEngine;

public class PhongLangDoGroupDetail : MonoBehaviour {

	public int Group;

	public GameObject LblLevelRequired;
	public GameObject LblProgress;
	public GameObject BtnThamGia;
	public GameObject Icon;
	public GameObject LblName;

	private PldGroupDetailScript _data;
	private string _itemMaterialCode = string.Empty;

	public PldStatus Stt{
		get{ return _stt; }
		set{
			_stt = value;
			// Every assignment disables the button, whatever the new status; it is enabled again
			// only by a later LoadInfoGroup.
			BtnThamGia.GetComponent<UIButton> ().isEnabled = false;
		}
	}
	private PldStatus _stt = PldStatus.Waiting;

	public void LoadInfoGroup(PldGroupDetailScript data)
	{
		_data = data;
		LblName.GetComponent<UILabel> ().text = data.name;
		LblLevelRequired.GetComponent<UILabel> ().text = data.criteria.level;
		int itemMaterialCount = 0;
		ItemData itemData = GameManager.gameData.GetItemData(GameManager.gameData.smithy_config.lenhbai_phonglangdo_id);
		AtlasManager.LoadSprite (Icon, itemData.code);
		ItemScript item = GameManager.playerUser.GetItemByParentId (GameManager.gameData.smithy_config.lenhbai_phonglangdo_id);
		// With no such item in the inventory, the count stays 0.
		if(item!=null)
			itemMaterialCount = item.quantity;
		// The held count is red when below criteria.LenhBai and green otherwise, e.g. 2 of 3 shows
		// red.
		LblProgress.GetComponent<UILabel> ().text = (itemMaterialCount < data.criteria.LenhBai ? "[ff0000]" : "[00ff00]")
			+ itemMaterialCount + "[-]/" + data.criteria.lenhbai_phonglangdo;

		if(Stt == PldStatus.Ready )
			if( itemMaterialCount >= data.criteria.LenhBai && data.criteria.Level<=GameManager.playerUser.mainChar.level)
				BtnThamGia.GetComponent <UIButton>().isEnabled = true;
	}

	public void Reload()
	{
		// Needs an earlier LoadInfoGroup; before that _data is null.
		LoadInfoGroup (_data);
	}

	public void OnBtnJoinClick()
	{
		PhongLangDoManager.StaticScript.JoinGroup (Group);
	}
}

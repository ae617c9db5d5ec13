/*
 * Shows one floor of a tower in an expandable scroll list. The floor name, icon and position come
 * from the floor's index and from progress state on GodTowerMenuController. Even floors sit to the
 * left and odd floors to the right, with the connector sprite flipped to match. The Arrow object
 * marks the expanded state, and tapping selects the floor only while it is not expanded.
 */
using UnityEngine;

public class PartyTowerDetail : InfiniteExpandObject {
	public GameObject LblName;
	public Transform IconTower;
	public GameObject SpThang;
	public GameObject Arrow;

	public PartyTowerData _data = new PartyTowerData ();

	private enum Direction
	{
		Left,
		Right
	};

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll (obj);
		if (obj.GetType () == typeof(PartyTowerData))
			LoadData (obj as PartyTowerData);
	}

	private void LoadData(PartyTowerData data)
	{
		_data = data;

		ReloadData ();
		// Every newly loaded floor starts collapsed with its arrow hidden.
		UnExpandObject ();
	}

	public void ReloadData()
	{
		// The connector is hidden only for the floor whose index equals LastIndexTowerDisplay.
		SpThang.SetActive ((_data.index == GodTowerMenuController.StaticScript.LastIndexTowerDisplay) ? false : true);
		_dir = (_data.index % 2 == 0) ? Direction.Left : Direction.Right;

		LblName.GetComponent<UILabel> ().text = GameText.God_Floor + " " + _data.index;
		string spName = "vuotai_tang_";
		// Floors more than one past the last cleared floor show the lock sprite; for example, with
		// indexTowerSuccess 3, floor 5 is locked and floor 4 shows boss or none.
		if (_data.index > GodTowerMenuController.StaticScript.indexTowerSuccess + 1) {
			spName += "lock";
		} else {
			spName += _data.is_boss ? "boss" : "none";
		}

		IconTower.GetComponent<UIButton> ().normalSprite = spName;
		AtlasManager.LoadSprite (IconTower.gameObject, spName);
		IconTower.GetComponent<UISprite> ().MakePixelPerfect ();
	}

	/// <summary>
	/// Write-only: setting it moves the icon to x = -100 (Left) or +100 (Right) and mirrors the
	/// connector for Right.
	/// </summary>
	private Direction _dir {
		set { 
			IconTower.localPosition = new Vector3 (value == Direction.Left ? -100 : 100, 0, 0);
			SpThang.GetComponent<UISprite> ().flip = value == Direction.Left ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
		}
	}

	public void OnSelectTower()
	{
		// An active arrow means the item is already expanded, so a repeat tap does nothing.
		if (!Arrow.activeSelf) {
			GodTowerMenuController.StaticScript.SelectTower (_data.id);
		}
	}

	public override void ExpandObject ()
	{
		Arrow.SetActive (true);
	}

	public override void UnExpandObject ()
	{
		Arrow.SetActive (false);
	}
}

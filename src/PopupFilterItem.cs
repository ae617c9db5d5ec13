/*
 * Popup that shows a title and a grid of labelled choice buttons, then reports the picked index
 * through a callback and closes. Buttons in ListBtn are reused, extra ones are cloned from its
 * first entry, and unused ones are hidden. Height grows with the number of three-button rows.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupFilterItem : MzPopupController
{
	public GameObject LbTitle;
	public Transform GridButton;
	public List<Transform> ListBtn;
	private OnResponClick onRespon;
	public delegate void OnResponClick (int index);

	public void ShowPopup (string title, List<string> listStr, OnResponClick onRes)
	{
		onRespon = onRes;
		LbTitle.GetComponent<UILabel> ().text = title;
		for (int i = 0; i < listStr.Count; i++) {
			Transform btn = GetBtnByIndex (i);
			btn.gameObject.SetActive (true);
			btn.GetChild (0).GetComponent<UILabel> ().text = listStr [i];
		}
		if (listStr.Count < ListBtn.Count) {
			for (int i = listStr.Count; i < ListBtn.Count; i++) {
				ListBtn [i].gameObject.SetActive (false);
			}
		}
		gameObject.SetActive (true);
		GridButton.GetComponent<UIGrid> ().Reposition ();
		// Rows of three are rounded up: 7 items give 2 + 1 = 3 rows, so the height is 180 + 2 * 52
		// = 284.
		int line = listStr.Count / 3 + ((listStr.Count % 3 == 0) ? 0 : 1);
		GetComponent<UIWidget> ().height = 180 + (line - 1) * 52;
	}

	private Transform GetBtnByIndex (int index)
	{
		if (index >= ListBtn.Count) {
			// Clones are named with a two-digit index such as "03", because OnBtnItemClick parses
			// the button name back into the index passed to the callback.
			Transform obj = Transform.Instantiate (ListBtn [0]);
			obj.name = index.ToString ("00");
			obj.SetParent (GridButton);
			obj.localScale = new Vector3 (1f, 1f, 1f);
			ListBtn.Add (obj);
			return obj;
		}
		return ListBtn [index];
	}

	public void OnBtnItemClick (GameObject obj)
	{
		int index = int.Parse (obj.name);
		if (onRespon != null) {
			onRespon (index);
		}
		ClosePopup ();
	}

	public override void ClosePopup ()
	{
		base.ClosePopup ();
		gameObject.SetActive (false);
	}

}

/*
 * Builds a popup of labelled buttons from parallel lists of names and callbacks, reusing button
 * objects from a pool. Idle buttons are parked under Hidden and listed in listHiddenBtn. Each
 * shown button is named after its index, and OnClickButton parses that name to find its callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupQuickButtonController : MzPopupController
{
	public delegate void OnClickButtonGroup();

	public GameObject BackGround;

	public GameObject GridButton;

	public GameObject BtnPrefab;

	public GameObject Hidden;

	private List<string> listBtnname;

	private List<OnClickButtonGroup> listFunction;

	private bool isInit;

	public List<GameObject> listButton = new List<GameObject>();

	public List<GameObject> listHiddenBtn = new List<GameObject>();

	/// <summary>
	/// Height given to each button when sizing the background.
	/// </summary>
	private int fixHeight = 44;

	private GameObject GetAvailableButton()
	{
		// A new instance is added to the pool, so it is always at index 0 and the caller's
		// RemoveAt(0) removes it.
		if (listHiddenBtn.Count == 0)
		{
			GameObject gameObject = Object.Instantiate(BtnPrefab);
			gameObject.transform.parent = Hidden.transform;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			listHiddenBtn.Add(gameObject);
			return gameObject;
		}
		return listHiddenBtn[0];
	}

	private void ClearAllButton()
	{
		// On the first show the lists are still unset, so clearing is skipped until InitPopup has
		// run.
		if (!isInit)
		{
			return;
		}
		for (int i = 0; i < listButton.Count; i++)
		{
			listHiddenBtn.Add(listButton[i]);
			listButton[i].transform.parent = Hidden.transform;
		}
		listButton.Clear();
		listBtnname.Clear();
		listFunction.Clear();
	}

	public override void InitPopup()
	{
		if (!isInit)
		{
			// The prefab itself becomes the first pooled button.
			listHiddenBtn.Add(BtnPrefab);
			isInit = true;
		}
	}

	public void ShowGroupButton(List<string> listBtnname, List<OnClickButtonGroup> listFunction)
	{
		OnShowPopup();
		ClearAllButton();
		InitPopup();
		base.gameObject.SetActive(value: true);
		this.listBtnname = new List<string>(listBtnname);
		this.listFunction = new List<OnClickButtonGroup>(listFunction);
		// Each name needs a callback at the same index in listFunction, or OnClickButton indexes
		// past the end.
		for (int i = 0; i < listBtnname.Count; i++)
		{
			GameObject availableButton = GetAvailableButton();
			availableButton.transform.parent = GridButton.transform;
			availableButton.transform.localScale = new Vector3(1f, 1f, 1f);
			availableButton.name = i.ToString();
			availableButton.transform.Find("Label").GetComponent<UILabel>().text = listBtnname[i];
			listButton.Add(availableButton);
			listHiddenBtn.RemoveAt(0);
		}
		GridButton.GetComponent<UIGrid>().Reposition();
		// For example, 3 buttons give 3 * 44 + 30 = 162.
		BackGround.GetComponent<UISprite>().height = listBtnname.Count * fixHeight + 30;
	}

	public override void ClosePopup()
	{
		base.ClosePopup();
		base.gameObject.SetActive(value: false);
	}

	public void SetPosition(Vector3 pos)
	{
		base.transform.position = pos;
	}

	public void OnClickButton(GameObject sender)
	{
		int num = MzConverter.SafeConvertStringToInt(sender.name);
		// Null callbacks are skipped, but the popup still closes.
		if (listFunction[num] != null)
		{
			listFunction[num]();
		}
		ClosePopup();
	}
}

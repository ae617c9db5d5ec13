/*
 * Stores the given PvP history list and shows it in an infinite scroll view inside a popup that
 * can be opened and closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupPvpHistoryController : MonoBehaviour
{
	public GameObject HistoryScroll;

	public List<PvpHistory> listHistory;

	public void ShowPopup(List<PvpHistory> listHistory)
	{
		this.listHistory = listHistory;
		base.gameObject.SetActive(value: true);
		HistoryScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(this.listHistory);
	}

	public void ClosePopup()
	{
		base.gameObject.SetActive(value: false);
	}
}

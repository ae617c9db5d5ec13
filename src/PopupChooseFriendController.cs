/*
 * Popup for picking friends by school, sorted by meta power. The caller passes the candidates, a
 * choose callback, an optional refresh callback and how many friends to pick. Picks are tracked by
 * pid across filter changes, and the choose callback fires when the picked count reaches that
 * number. Giving a refresh callback also shows the refresh button and moves the list's bottom
 * anchor.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PopupChooseFriendController : MzPopupController {
	/// <summary>
	/// The order must match the menu built in OnBtnFilterClick, which maps a picked index straight
	/// back to this enum.
	/// </summary>
	public enum FilterType{
		All,ThieuLam,DuongMon,NgaMy,VoDang,CaiBang,NguDoc,ThienNhan,ThuyYen
	}

	public GameObject LblTitle;
	public GameObject BtnRefresh;
	public GameObject ScrollChooseFriend; 
	public GameObject LblFilter;
	private OnBossHkRespon RefreshEvent, ChooseEvent;
	private FilterType _Filter;
	private List<PartyFriendResult> _listFriend = new List<PartyFriendResult>();
	private int maxMem = 1;
	private List<PartyFriendResult> listFriendChoosed = new List<PartyFriendResult>();
	public bool isNormal
	{
		get{
			return RefreshEvent == null;
		}
	}
	public void ShowPopup(string title,List<FriendHelperResult> listFriend,OnBossHkRespon eventChoose, OnBossHkRespon eventRefresh=null,int maxMember = 1)
	{
		// Copies pid, code, name, level and meta_power from each helper entry; other fields keep
		// their defaults.
		var temp = new List<PartyFriendResult> ();
		for (int i = 0; i < listFriend.Count; i++)
			temp.Add (new PartyFriendResult (){ pid = listFriend [i].pid, code = listFriend [i].code, name = listFriend [i].name, level = listFriend [i].level, meta_power = listFriend [i].meta_power});
		
		ShowPopup (title, temp, eventChoose, eventRefresh, maxMember);
	}

	public void ShowPopup(string title,List<PartyFriendResult> listFriend,OnBossHkRespon eventChoose, OnBossHkRespon eventRefresh=null,int maxMember = 1)
	{		
		this.gameObject.SetActive(true);
		_Filter = FilterType.All;
		// Each open starts with no picks and the All filter.
		listFriendChoosed = new List<PartyFriendResult>();

		this._listFriend = listFriend;
		this.RefreshEvent = eventRefresh;
		this.ChooseEvent = eventChoose;
		this.maxMem = maxMember;

		// The bottom anchor is 26 without a refresh callback and 85 with one, when the refresh
		// button is shown.
		ScrollChooseFriend.GetComponent<UIPanel> ().SetAnchorBottom (this.gameObject, isNormal ? 26 : 85);
		BtnRefresh.SetActive (!isNormal);

		LblTitle.GetComponent<UILabel>().text = title;
		RefreshFilter ();
	}

	public void OnChooseFriendClick(GameObject obj){
		var partyObj = obj.GetComponent<PartyFriendHelpObjectt> ();

		// The row's pick flag decides whether to add or remove; matching by pid keeps one entry
		// per friend.
		if (partyObj.pick) {
			if (listFriendChoosed.FindIndex (x => x.pid.Equals (partyObj.partyFriendDetail.pid)) == -1) 
				listFriendChoosed.Add (partyObj.partyFriendDetail);
		} else {
			var index = listFriendChoosed.FindIndex (x => x.pid.Equals (partyObj.partyFriendDetail.pid));
			if(index >= 0)
				listFriendChoosed.RemoveAt (index);
		}

		// Fires only on an exact match: with maxMember 3 the callback gets the list on the third
		// pick, and unpicking then picking again fires it again.
		if (listFriendChoosed.Count == maxMem)
		{
			if (ChooseEvent != null)
				ChooseEvent (listFriendChoosed,null);
		}
	}

	#region FuntionPopup
	public override void ClosePopup ()
	{
		base.ClosePopup ();
		this.gameObject.SetActive(false);
	}
	public void OnBtnRefreshClick(){
		// The refresh callback gets null for both arguments.
		if(RefreshEvent!=null)
			RefreshEvent (null,null);
	}
	#endregion

	#region Filter
	public void OnBtnFilterClick()
	{
		List<string> list = new List<string>();
		for (int i = 0; i < System.Enum.GetNames(typeof(FilterType)).Length; i++) {
			list.Add (GetStrDetailByFilter((FilterType)i));
		}
		PopupMenuController.staticScript.PopupFilterItemTrade.ShowPopup(GameText.MENUPU_FILTER,list,OnResponClick);
	}
	private void OnResponClick(int index)
	{
		_Filter = (FilterType)index;
		RefreshFilter ();
	}
	private void RefreshFilter(){
		LblFilter.GetComponent<UILabel> ().text = GetStrDetailByFilter (_Filter);
		string keySchool = GetStrKeyByFilter (_Filter);
		var listByFilter = new List<PartyFriendResult> ();

		// A friend matches when its code contains the school key. The All key is "_", so a code
		// with no underscore is hidden even under All.
		for (int i = 0; i < _listFriend.Count; i++) 
			if (_listFriend [i].code.Contains (keySchool)) 
				listByFilter.Add (_listFriend [i]);
		
		Comparison<PartyFriendResult> comparison = new Comparison<PartyFriendResult>(CompareMetaPower);
		listByFilter.Sort(comparison);

		// OnUpdateObj is handed each row object so it can set that row's pick mark.
		ScrollChooseFriend.GetComponent<InfiniteScroll>().LoadInfiniteScroll<PartyFriendResult>(listByFilter, OnUpdateObj);
	}
	private void OnUpdateObj(GameObject obj){
		var partyObj = obj.GetComponent<PartyFriendHelpObjectt> ();

		// Pick marks come from listFriendChoosed rather than the row, so they survive a filter
		// change.
		if (listFriendChoosed.FindIndex (x => x.pid.Equals (partyObj.partyFriendDetail.pid)) == -1)
			partyObj.SetPick (false);
		else
			partyObj.SetPick (true);
	}
	private int CompareMetaPower(PartyFriendResult f1, PartyFriendResult f2)
	{
		// Negating CompareTo sorts the highest meta power first, so 900 comes before 500.
		return -f1.meta_power.CompareTo(f2.meta_power);
	}
	private string GetStrDetailByFilter(FilterType type)
	{
		switch (type) {
		case FilterType.All:
			return GameText.CLASS_ALL;
		case FilterType.ThieuLam:
			return GameText.CLASS_THIEULAM;
		case FilterType.CaiBang:
			return GameText.CLASS_CAIBANG;
		case FilterType.DuongMon:
			return GameText.CLASS_DUONGMON;
		case FilterType.NgaMy:
			return GameText.CLASS_NGAMY;
		case FilterType.VoDang:
			return GameText.CLASS_VODANG;
		case FilterType.NguDoc:
			return GameText.CLASS_NGUDOC;
		case FilterType.ThienNhan:
			return GameText.CLASS_THIENNHAN;
		case FilterType.ThuyYen:
			return GameText.CLASS_THUYYEN;
		}

		// Values outside the cases fall back to the All label.
		return GameText.CLASS_ALL;
	}
	private string GetStrKeyByFilter(FilterType type)
	{
		switch (type) {
		case FilterType.All:
			return "_";
		case FilterType.ThieuLam:
			return "thieulam";
		case FilterType.CaiBang:
			return "caibang";
		case FilterType.DuongMon:
			return "duongmon";
		case FilterType.NgaMy:
			return "ngamy";
		case FilterType.VoDang:
			return "vodang";
		case FilterType.NguDoc:
			return "ngudoc";
		case FilterType.ThienNhan:
			return "thiennhan";
		case FilterType.ThuyYen:
			return "thuyyen";
		}
		return "_";
	}
	#endregion

}

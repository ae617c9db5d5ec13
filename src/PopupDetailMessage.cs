/*
 * Detail popup that shows a titled text message, or a battle report with an optional list of PvP
 * opponents. ShowBattleReport turns the report into NGUI colour-tagged lines and fills GroupPk's
 * infinite scroll with DetailMessageUserPk rows. Clicking a row stores it in _logBattleSelect and
 * opens a quick menu. The view, add-friend and fight handlers then read that row's log, and a
 * fight posts a revenge request whose success callback opens the PvP battle.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PopupDetailMessage : MzPopupController
{

	public GameObject BtnUyThac;
	public GameObject BtnPk;
	public GameObject GroupPk;
	public GameObject LblTitle;
	public GameObject LblMessage;
	private GameObject _logBattleSelect;
	/// <summary>
	/// Names are indexed by quality from 0 to 4, and both reward loops use the same index for the
	/// name and for Common.ColorCodeByQuality.
	/// </summary>
	private string[] listEquipmentName = new[] {
		GameText.MENUPU_ITEM_WHITE,
		GameText.MENUPU_ITEM_GREEN,
		GameText.MENUPU_ITEM_BLUE,
		GameText.MENUPU_ITEM_VIOLET,
		GameText.MENUPU_ITEM_GOLD
	};

	public void ShowBattleReport (BattleReport report, bool showTabPk = true)
	{
		StringBuilder detail = new StringBuilder ();
		detail.AppendLine (GameText.MENUPU_INTIME + " [F6931D]" + MzConverter.TimeSpanToStringRemain2 (TimeSpan.FromSeconds (report.time_fighting)) + "[-]");
		detail.AppendLine (GameText.MENUPU_AT + " [F6931D]" + report.map_name + "[-] " + GameText.MENUPU_HAS_FIGHT + " [F6931D]" + report.battle_total + "[-] " + GameText.EVT_MCTB_TURN);
		detail.AppendLine (GameText.MENUPU_WIN + ": [F6931D]" + report.battle_win + "[-]");
		detail.AppendLine (GameText.MENUPU_LOOSE + ": [F6931D]" + report.battle_lose + "[-]");
		detail.AppendLine (GameText.MENUPU_GETEXP + ": [F6931D]" + report.reward.exp + "[-]");
		detail.AppendLine (GameText.MENUPU_GETSILVERCOIN + ": [F6931D]" + report.reward.silver_change.change + "[-]");
		//thêm các vật phẩm nhận dc
		ListEquipmentAnalysis list_equipment_drop = new ListEquipmentAnalysis (report.reward.items, false);
		// Each index of filterQuality is a quality and its value is a count. For example, 3 at
		// index 2 adds a MENUPU_DROP line for MENUPU_ITEM_BLUE x3, and zero counts are skipped.
		for (int i = 0; i < list_equipment_drop.filterQuality.Count; i++) {
			if (list_equipment_drop.filterQuality [i] > 0) {
				detail.AppendLine (GameText.MENUPU_DROP + ": " + Common.ColorCodeByQuality (i) + listEquipmentName [i] + " x" + list_equipment_drop.filterQuality [i] + "[-]");
			}
		}
		//thêm các vật phẩm bị auto bán
		for (int i = 0; i < report.quantity_auto_sell.Count; i++) {
			if (report.quantity_auto_sell [i] > 0) {
				detail.AppendLine (GameText.MENUPU_AUTOSELL + " " + Common.ColorCodeByQuality (i) + listEquipmentName [i] + " x" + report.quantity_auto_sell [i] + "[-]");
			}
		}
		ShowDetailMessage (detail.ToString (), GameText.MENUPU_REPORT_FIGHT);
		BtnPk.GetComponent<UIButton> ().isEnabled = showTabPk;
		// With no opponent list, or with the tab disabled, the BtnUyThac toggle is set at once.
		// Otherwise OnLoadedScroll sets it after the scroll loads, so both paths end with it on.
		if (report.list_player_pk != null && showTabPk != false) {
			GroupPk.SetActive (true);
			GroupPk.GetComponent<InfiniteScroll> ().LoadInfiniteScroll (report.list_player_pk, new InfiniteScrollLoadOption () {
				onUpdateObject = OnUpdateObj, onLoadScrollDone = new List<EventDelegate> () { new EventDelegate (OnLoadedScroll) }
			});
		} else {
			BtnUyThac.GetComponent<UIToggle> ().value = true;
		}
	}

	private void OnUpdateObj (GameObject obj)
	{
		// EventDelegate.Set replaces the click list instead of adding to it, so a reused scroll
		// row keeps a single handler bound to its current object.
		EventDelegate.Set (obj.GetComponent<UIButton> ().onClick, () => {
			OnClickViewInfoLogPk (obj);
		});
	}

	private void OnClickViewInfoLogPk (GameObject obj)
	{
		_logBattleSelect = obj;
		BattleLogPk data = obj.GetComponent<DetailMessageUserPk> ()._logPk;
		// Friendship is found by comparing each friend_id with the log's id.
		bool isMyFriend = GameManager.playerUser.friendData.friends.Exists ((FriendScript x) => {
			return x.friend_id.Equals (data.id);
		});
		// Labels and callbacks are parallel lists and must be appended in the same order. Watch is
		// always added, add-friend only for non-friends, and a fight entry only when IsWin is
		// false, labelled as a friendly match for friends and as revenge for others.
		List<string> listStr = new List<string> () { GameText.MENUPU_WATCH };
		List<PopupQuickButtonController.OnClickButtonGroup> listFunc = new List<PopupQuickButtonController.OnClickButtonGroup> () { OnClickViewInfo };
		if (!isMyFriend) {
			listStr.Add (GameText.MENUPU_ADDFRIEND);
			listFunc.Add (OnClickAddFriend);
		}
		if (!data.IsWin) {
			listStr.Add (isMyFriend ? GameText.MENUPU_FRIENDLY_MATCH : GameText.MENUPU_REVENGE);
			listFunc.Add (OnClickFight);
		}
		PopupMenuController.staticScript.PopupQuick.ShowGroupButton (listStr, listFunc);
		// The menu is placed 50 units right of the row in the row's local space, converted to
		// world space.
		PopupMenuController.staticScript.PopupQuick.SetPosition (obj.transform.TransformPoint (new Vector3 (50, 0, 0)));
	}

	private void OnClickViewInfo ()
	{
		BattleLogPk data = _logBattleSelect.GetComponent<DetailMessageUserPk> ()._logPk;
		HomeMenuController.staticScript.ViewOtherPlayerInfo (data.id);
		ClosePopup ();
	}

	private void OnClickAddFriend ()
	{
		BattleLogPk data = _logBattleSelect.GetComponent<DetailMessageUserPk> ()._logPk;
		HomeMenuController.staticScript.AddFriend (data.id, data.name);
	}

	private void OnClickFight ()
	{
		BattleLogPk data = _logBattleSelect.GetComponent<DetailMessageUserPk> ()._logPk;
		JSONObject postData = new JSONObject ();
		// The request body is a JSON object with one foe_id field holding the log's id.
		postData.AddField ("foe_id", data.id);
		string api = postData.ToString ();
		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlFoeRevenge, api, RevengePlayerSucceed));
	}

	private void RevengePlayerSucceed (string result)
	{
		// _logBattleSelect is read when the response arrives, so the message names the row
		// selected at that moment.
		BattleLogPk data = _logBattleSelect.GetComponent<DetailMessageUserPk> ()._logPk;
		BattleFinishResult battleResult = MzConverter.JsonToObject<BattleFinishResult> (result);
		BattlePvpController.StaticScript.ShowBattlePvp (battleResult.battle, 0, GameText.MENUPU_FRIEND);
		SystemManager.staticScript.DialogMessage.ShowMessage (GameText.MENUPU_CHALLENGER + " " + data.name + " " + GameText.MENUPU_SUCCESS);
		HomeMenuController.staticScript.OnClickCloseMenu ();
		HudController.staticScript.SwitchToBattleView (true);
	}

	private void OnLoadedScroll ()
	{
		BtnUyThac.GetComponent<UIToggle> ().value = true;
	}

	public void ShowDetailMessage (string message)
	{
		ShowDetailMessage (message, GameText.LBL_DETAIL);
	}

	public void ShowDetailMessage (string message, string title)
	{
		OnShowPopup ();
		gameObject.SetActive (true);
		LblTitle.GetComponent<UILabel> ().text = title;
		LblMessage.GetComponent<UILabel> ().text = message;
	}

	public override void ClosePopup ()
	{
		base.ClosePopup ();
		gameObject.SetActive (false);
	}

	public void SetSize (int width, int height)
	{
		GetComponent<UIWidget> ().width = width;
		GetComponent<UIWidget> ().height = height;
	}
}

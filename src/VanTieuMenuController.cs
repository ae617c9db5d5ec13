/*
 * Drives a menu with two panels: SelectVanTieu, which shows the current VanTieu state with up to
 * three action buttons, and SelectCuopTieu, which searches for other players' cars and lets the
 * player attack one. Upgrade, start and fast-complete replies patch the cached vanTieuData and
 * then call LoadSelectView, which rebuilds the select panel, the button texts and callbacks, and
 * the free-turn flags. Both panels reuse the three entries of listButton, so whichever view loads
 * last decides what they do. Update counts down a running session in milliseconds and times the
 * search spinner.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class VanTieuMenuController : MzMenuController {
	public List<GameObject> listXe;
	public List<GameObject> listButton;

	public GameObject IdleView;
	public GameObject DoingView;

	public GameObject BtnHistory;

	public GameObject Button1;
	public GameObject Button2;

	public GameObject LblFastCost;
	public GameObject LblTimeRemain;
	public GameObject LblSearching;
	public GameObject IconSearching;

	public UITable tableButton;

	public GameObject SelectVanTieu;
	public GameObject SelectCuopTieu;

	public List<GameObject> listXeCuopTieu;

	bool isInit = false;

	private VanTieuData vanTieuData;
	private List<string> listText;

	/// <summary>
	/// Read from the global price table on every access, so a price change there appears the next
	/// time the buttons are rebuilt.
	/// </summary>
	int fastCost {
		get {
			return GameManager.gameData.prices.vantieu_fast;
		}
	}

	/// <summary>
	/// Indexed like the turn arrays: 0 upgrade, 1 VT_Escort start, 2 VT_Rob steal. Each entry is
	/// the coin cost used once that action's free turns are gone.
	/// </summary>
	List<int> listCost {
		get {
			return GameManager.gameData.prices.config_vantieu;
		}
	}

	/// <summary>
	/// True while the steal count turn[2] is below its cap; with max_turn[2] 5 and turn[2] 5 it is
	/// false and blocks every steal.
	/// </summary>
	bool canCuopTieu {
		get {
			return vanTieuData.turn[2] < vanTieuData.config.max_turn[2];
		}
	}

	float countDown;
	bool onGoing = false;

	bool onSearching = false;
	float timeSearching;

	/// <summary>
	/// Holds one flag per action, filled by LoadSelectView and true while turn[i] is below
	/// free_turn[i]. The click handlers read it to choose between a free request and a coin check.
	/// </summary>
	List<bool> listFreeAvailable = new List<bool>();

	/// <summary>
	/// Local positions under SelectCuopTieu. The clones made in EnableMenu take entries 1 to 9, so
	/// they never use entry 0.
	/// </summary>
	List<Vector3> listCuopTieuPos = new List<Vector3>(){
		new Vector3(324, -41, 0),
		new Vector3(167, -94, 0),
		new Vector3(37, -7, 0),
		new Vector3(-83, -94, 0),
		new Vector3(-225, -9, 0),
		new Vector3(-117, 92, 0),
		new Vector3(94, 120, 0),
		new Vector3(-345, 120, 0),
		new Vector3(-345, -78, 0),

		new Vector3(324, 92, 0)
	};

	void Update() {

		// countDown is in milliseconds, so deltaTime is scaled by 1000 before subtracting; a 0.016
		// s frame removes 16.
		if (countDown > 0) {
			countDown -= Time.deltaTime * 1000;
			LblTimeRemain.GetComponent<UILabel>().text = MzConverter.TimeSpanToStringRemain2(TimeSpan.FromMilliseconds(countDown));
		} else if (onGoing) {
			vanTieuData.log.time_remain = 0;
			onGoing = false;
			LoadSelectView();
		}

		// Measures how long the current search request has been pending; SearchingXeTieuSuccess
		// uses it to stretch the spinner.
		if (onSearching) {
			timeSearching += Time.deltaTime;
		}
	}

	public override void EnableMenu (int subMenu = 0) {
		// The clone step runs once per controller, so reopening the menu does not keep adding
		// cars.
		if (!isInit) {
			for (int i = 0; i < 9; i++) {
				GameObject obj = Instantiate(listXeCuopTieu[0]) as GameObject;
				obj.transform.parent = SelectCuopTieu.transform;
				obj.transform.localScale = new Vector3(1, 1, 1);
				// Clone i goes to position i + 1, so the nine clones fill positions 1 to 9.
				obj.transform.localPosition = listCuopTieuPos[i + 1];
				obj.SetActive(false);
				listXeCuopTieu.Add(obj);
			}

			isInit = true;
		}

		base.EnableMenu (subMenu);
		// Every opening refetches the data, so the panel is rebuilt from the server reply rather
		// than from the earlier cache.
		GetDataVanTieu();
	}

	private void GetDataVanTieu() {
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieu, GetVanTieuDataSuccess));
	}

	public override void DisableMenu () {
		base.DisableMenu ();
	}

	void GetVanTieuDataSuccess(string result) {
		vanTieuData = MzConverter.JsonToObject<VanTieuData>(result);

		LoadSelectView();
	}

	/// <summary>
	/// Rebuilds the whole select panel from vanTieuData. With no cached data the menu is closed
	/// instead.
	/// </summary>
	void LoadSelectView() {
		if (vanTieuData != null) {
			SelectVanTieu.SetActive (true);
			SelectCuopTieu.SetActive (false);

			// Restarts the countdown from the cached log's remaining time on every redraw.
			countDown = vanTieuData.log.timeRemain;

			// Only the car whose 1-based position matches log.level is drawn active; level 3
			// lights listXe[2].
			for (int i = 0; i < listXe.Count; i++) {
				if (i + 1 == vanTieuData.log.level) {
					listXe [i].GetComponent<XeVanTieuObject> ().SetEnable (true);
				} else {
					listXe [i].GetComponent<XeVanTieuObject> ().SetEnable (false);
				}
			}

			listText = new List<string>();
			listFreeAvailable.Clear();
			// Builds the free-turn label for each action. Remaining turns are free_turn minus
			// turn, clamped at zero, so free_turn 3 with turn 5 shows 0/3 in red rather than -2/3.
			for (int i = 0; i < 3; i++) {
				listFreeAvailable.Add(vanTieuData.turn[i] < vanTieuData.config.free_turn[i]);

				listText.Add(string.Format(GameText.Lbl_Free + " {0}{1}/{2}[-]", listFreeAvailable[i] ? "[00ff00]" : "[ff0000]",
					Mathf.Clamp(vanTieuData.config.free_turn[i] - vanTieuData.turn[i], 0, int.MaxValue), vanTieuData.config.free_turn[i]));
			}

			// The badge on the history button shows the battle log count and is hidden when the
			// log is empty.
			BtnHistory.transform.GetChild(0).GetComponent<UILabel>().text = vanTieuData.log_battle.Count.ToString();
			BtnHistory.transform.GetChild(0).gameObject.SetActive(vanTieuData.log_battle.Count > 0);

			if (vanTieuData.log.state == VanTieuState.NOT_STARTED) {
				IdleView.SetActive(true);
				DoingView.SetActive(false);

				// While free upgrade turns remain, the free label is shown without a coin icon;
				// otherwise the button shows the price and the coin icon.
				if (listFreeAvailable[0]) {
					SetButton (0, Color.blue, GameText.VT_Upgrade, listText[0], false);
				}
				else {
					SetButton (0, Color.blue, GameText.VT_Upgrade, listCost[0].ToString(), true);
				}
				SetButton (0, OnClickBtnUpgrade);
				SetButton (0, true);

				SetButton(1, Color.blue, GameText.VT_Escort, listText[1], false);
				SetButton (1, OnClickBtnVanTieu);
				SetButton (1, true);

				SetButton(2, Color.blue, GameText.VT_Rob, listText[2], false);
				SetButton (2, OnClickBtnCuopTieu);
				SetButton (2, true);
				tableButton.Reposition();
			} else if (vanTieuData.log.state == VanTieuState.STARTED) {
				IdleView.SetActive(false);
				DoingView.SetActive(true);

				// A started session with time left offers paid instant completion. Once the time
				// is out, the same button becomes the claim button.
				if (vanTieuData.log.timeRemain > 0) {
					LblTimeRemain.transform.GetChild(0).GetComponent<UILabel>().text = GameText.VT_TimeRemain;
					SetButton (0, Color.green, GameText.VT_CompleteNow, fastCost.ToString(), true);
					SetButton (0, OnClickFastCompleteVanTieu);
					SetButton (0, true);
					onGoing = true;
				} else {
					LblTimeRemain.transform.GetChild(0).GetComponent<UILabel>().text = "[00ff00]" + GameText.LBL_COMPLETED + "[-]";
					LblTimeRemain.GetComponent<UILabel>().text = string.Empty;
					SetButton (0, Color.green, GameText.LBL_CLAIM, string.Empty, false);
					SetButton (0, OnClickRewardVanTieu);
					SetButton (0, true);
				}

				// The start button is hidden while a session is running.
				SetButton (1, false);

				SetButton(2, Color.blue, GameText.VT_Rob, listText[2], false);
				SetButton (2, OnClickBtnCuopTieu);
				SetButton (2, true);
				tableButton.Reposition();
			}

		} else {
			HomeMenuController.staticScript.OnClickCloseMenu ();
		}
	}

	void SetButton(int i, bool active) {
		listButton[i].SetActive(active);
	}

	/// <summary>
	/// The old handlers are cleared first, so a reused button never fires a callback from the
	/// previous view.
	/// </summary>
	void SetButton(int i, EventDelegate.Callback callback) {
		listButton[i].GetComponent<UIButton>().onClick.Clear();
		EventDelegate.Set(listButton[i].GetComponent<UIButton>().onClick, callback);
	}

	/// <summary>
	/// Any colour other than Color.green gets the blue sprites. The button must keep its label,
	/// description and coin icon as children 0, 1 and 2.
	/// </summary>
	void SetButton(int index, Color color, string label, string description = "", bool showCoin = false) {
		listButton[index].GetComponent<UIButton>().normalSprite = color == Color.green ? "bt_green_none" : "bt_blue_none";
		listButton[index].GetComponent<UIButton>().hoverSprite = color == Color.green ? "bt_green_active" : "bt_blue_active";
		listButton[index].GetComponent<UIButton>().pressedSprite = color == Color.green ? "bt_green_active" : "bt_blue_active";

		listButton[index].transform.GetChild(0).GetComponent<UILabel>().text = label;
		listButton[index].transform.GetChild(1).GetComponent<UILabel>().text = description;
		listButton[index].transform.GetChild(2).gameObject.SetActive(showCoin);
	}

	public void OnClickBtnReviewRewardVanTieu(GameObject obj) {
		// The parent's name is read as a 1-based level number, so a parent named 3 shows
		// rewards[2].
		int index = MzConverter.SafeConvertStringToInt(obj.transform.parent.name);
		PopupMenuController.staticScript.PopupReward.ShowPopup(vanTieuData.config.rewards[index - 1]
			,GameText.Lbl_Reward
			, GameText.Lbl_Close);
	}

	public void OnClickBtnUpgrade() {

		// Level 5 is the cap. Below it, a free upgrade turn skips the coin check, and both paths
		// call the same endpoint.
		if (vanTieuData.log.level >= 5) {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.Lbl_MaxLv);
		} else if (listFreeAvailable[0]) {
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuUpgrade, UpgradeVanTieuSuccess));
		} else if (HomeMenuController.staticScript.CheckingEnoughCoin(listCost[0])) {
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuUpgrade, UpgradeVanTieuSuccess));
		}
	}

	void UpgradeVanTieuSuccess(string result) {
		VanTieuUpgradeResult upgradeResult = MzConverter.JsonToObject<VanTieuUpgradeResult>(result);
		// The coin change is applied whether or not the upgrade worked.
		GameManager.playerUser.SetCoinChange(upgradeResult.coin_change);
		if (upgradeResult.is_success) {
			vanTieuData.log.level += 1;

			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VT_UpgradeSuccess);
		} else {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VT_UpgradeFail);
		}

		// The turn is counted locally for both outcomes, so the free label and costs update on the
		// redraw without another fetch.
		vanTieuData.turn[0] += 1;
		LoadSelectView();
	}

	public void OnClickBtnVanTieu() {
		// Free starts go straight to the server, while paid starts need both enough coins and a
		// confirmation.
		if (listFreeAvailable[1]) {
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuStart, StartVanTieuSuccess));
		} else if (HomeMenuController.staticScript.CheckingEnoughCoin(listCost[1])) {
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.VT_ConfirmVanTieu, listCost[1]), () => {
				StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuStart, StartVanTieuSuccess));
			});
		}
	}

	void StartVanTieuSuccess(string result) {
		VanTieuData resultData = MzConverter.JsonToObject<VanTieuData>(result);
		// Only the log is replaced, so level, turn counts and config stay as cached.
		// FastVanTieuSuccess reuses this path.
		vanTieuData.log = resultData.log;
		GameManager.playerUser.SetCoinChange(resultData.coin_change);

		LoadSelectView();
	}

	public void OnClickBtnCuopTieu() {
		LoadViewCuopTieu ();
	}

	void LoadViewCuopTieu() {
		// Remaining steals are max_turn[2] minus turn[2], shown green while a steal is still
		// allowed and red otherwise.
		string strTurn = string.Format("{0}{1}", canCuopTieu ? "[00ff00]" : "[ff0000]", vanTieuData.config.max_turn[2] - vanTieuData.turn[2]);
		SelectCuopTieu.SetActive(true);
		SelectVanTieu.SetActive(false);
		SetButton(0, Color.blue, GameText.Lbl_Back);
		// The back button refetches the data, and the fetch callback redraws the select panel.
		SetButton(0, GetDataVanTieu);
		SetButton(0, true);
		SetButton(1, Color.green, GameText.Lbl_Refresh, string.Format(GameText.VT_MesDaily, strTurn, vanTieuData.config.max_turn[2]));
		SetButton(1, OnClickSearching);
		SetButton(1, true);
		SetButton(2, false);
		tableButton.Reposition();

		// A search starts as soon as the panel opens, without waiting for the refresh button.
		OnClickSearching();
	}

	void OnClickSearching() {
		// All car slots are hidden and clicks are blocked until the reply is shown, so no car from
		// the previous result can be attacked.
		for (int i = 0; i < listXeCuopTieu.Count; i++) {
			listXeCuopTieu[i].SetActive(false);
		}

		IdleView.SetActive(false);
		DoingView.SetActive(false);
		LblSearching.SetActive(true);
		IconSearching.SetActive(true);
		SystemManager.staticScript.BlockNGUIClick.SetActive(true);
		LblSearching.GetComponent<UILabel>().text = GameText.VT_Searching;
		onSearching = true;
		// Reset here so the next reply measures only this request.
		timeSearching = 0;
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuSearch, SearchingXeTieuSuccess, SearchingXeTieuFailure));
	}

	void SearchingXeTieuSuccess(string result) {
		// Keeps the spinner up for at least a random 3 to 6 seconds. A reply after 1.2 s with a
		// draw of 4.5 s waits 3.3 s more, and a reply slower than the draw is shown at once.
		float timeWaiting = UnityEngine.Random.Range(3f, 6f);
		if (timeSearching < timeWaiting) {
			StartCoroutine(FoundAfter(timeWaiting - timeSearching, result));
		} else {
			StartCoroutine(FoundAfter(0, result));
		}
	}

	IEnumerator FoundAfter(float time, string result) {
		yield return new WaitForSeconds(time);
		onSearching = false;

		JSONObject json = new JSONObject(result);
		// A reply without a tieu_xa field gives no player list, which leaves _list2 empty, so no
		// car is shown.
		List<CuopTieuPlayer> listPlayer = !json.HasField("tieu_xa") ? null : MzConverter.JsonToObject<List<CuopTieuPlayer>>(json.GetField("tieu_xa").ToString());

		List<int> _list = new List<int>();
		List<int> _list2 = new List<int>();

		for (int i = 0; i < listXeCuopTieu.Count; i++) {
			_list.Add(i);
			listXeCuopTieu[i].SetActive(false);
		}

		// RandomList draws listPlayer.Count slot indices from _list, and player i is loaded into
		// slot _list2[i].
		_list2 = listPlayer == null ? _list2 : MzUtilities.RandomList(_list, listPlayer.Count);

		for (int i = 0; i < _list2.Count; i++) {
			listXeCuopTieu[_list2[i]].SetActive(true);
			listXeCuopTieu[_list2[i]].GetComponent<XeCuopTieuObject>().LoadPlayer(listPlayer[i]);
		}

		LblSearching.SetActive(false);
		IconSearching.SetActive(false);
		SystemManager.staticScript.BlockNGUIClick.SetActive(false);

		// This runs after clicks are unblocked, so an empty or missing list still leaves the panel
		// usable, with the not-found text shown.
		if (MzUtilities.IsNullOrEmpty(listPlayer)) {
			LblSearching.SetActive(true);
			LblSearching.GetComponent<UILabel>().text = GameText.VT_NotFound;
		}
	}

	/// <summary>
	/// Clears the spinner and the click block so the panel can be used again, and leaves the search
	/// label up with the not-found text.
	/// </summary>
	void SearchingXeTieuFailure(RequestResult result) {
		IconSearching.SetActive(false);
		SystemManager.staticScript.BlockNGUIClick.SetActive(false);
		LblSearching.GetComponent<UILabel>().text = GameText.VT_NotFound;
	}

	public void OnClickFastCompleteVanTieu() {
		// The coin check runs before the confirm dialog, so a player without enough coins never
		// sees the dialog.
		if (HomeMenuController.staticScript.CheckingEnoughCoin(fastCost)) {
			SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.VT_FastComplete, fastCost), () => {
				StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuFast, FastVanTieuSuccess));
			});
		}
	}

	void FastVanTieuSuccess(string result) {
		// The reply is handled like a start reply: its log replaces the cached one and the panel
		// is redrawn.
		StartVanTieuSuccess(result);
	}

	public void OnClickRewardVanTieu() {
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlVanTieuReward, RewardVanTieuSuccess));
	}

	/// <summary>
	/// The reply's reward field is added to the player and shown in a popup. The data is then
	/// refetched so the panel leaves the finished session.
	/// </summary>
	void RewardVanTieuSuccess(string result) {
		JSONObject json = new JSONObject(result);
		RewardScript reward = MzConverter.JsonToObject<RewardScript>(json.GetField("reward").ToString());
		GameManager.playerUser.AddReward(reward);
		PopupMenuController.staticScript.PopupReward.ShowPopup(reward, string.Empty, string.Empty);

		GetDataVanTieu();
	}

	/// <summary>
	/// Holds the steal reply: the fight to replay and the reward the player gets on winning.
	/// </summary>
	public class CuopTieuResult {
		public BattleDetailScript battle;
		public RewardScript reward;
	}

	public void OnClickCuopXeTieu(GameObject obj) {
		// With no steal turns left, a message is shown and no request is sent. Otherwise free
		// turns go straight through, and paid turns need coins and a confirmation.
		if (canCuopTieu) {
			// The target id is read from the car's loaded player before any dialog opens, so the
			// confirm callback sends that id.
			string id = obj.GetComponent<XeCuopTieuObject>().player.id;

			if (listFreeAvailable[2]) {
				CuopTieu(id);
			} else if (HomeMenuController.staticScript.CheckingEnoughCoin(listCost[2])) {
				SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.VT_ConfirmCuopTieu, listCost[2]), () => {
					CuopTieu(id);
				});
			}
		} else {
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VT_OutOfTurn);
		}
	}

	void CuopTieu(string id) {
		JSONObject json = new JSONObject();
		// The target is sent as a JSON body of the form {"id": id} in a POST.
		json.AddField("id", id);

		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlVanTieuSteal, json.ToString(), CuopXeTieuSuccess));
	}

	void CuopXeTieuSuccess(string result) {
		CuopTieuResult cuopTieu = MzConverter.JsonToObject<CuopTieuResult>(result);
		// The battle replay gets a callback that shows the reward popup when the replay ends.
		BattlePvpController.StaticScript.ShowBattlePvp(cuopTieu.battle
			, 0
			, GameText.VT_Rob
			, () => {
				ShowCuopTieuReward(cuopTieu);
			});

		// When the player's id is the winner, the reward is credited right away, before the replay
		// is watched.
		if (cuopTieu.battle.winner.Equals(GameManager.playerUser.player.id)) {
			GameManager.playerUser.AddReward(cuopTieu.reward);
		}

		// All menus close and the HUD switches to the battle view so the replay can be shown.
		HomeMenuController.staticScript.DisableAllMenu ();
		HudController.staticScript.SwitchToBattleView (true);
	}

	CuopTieuResult _lastCuopTieu;

	void ShowCuopTieuReward(CuopTieuResult _lastCuopTieu) {
		// The popup appears only for a win; a loss shows nothing after the replay.
		if (_lastCuopTieu.battle.winner.Equals(GameManager.playerUser.player.id)) {
			PopupMenuController.staticScript.PopupReward.ShowPopup(_lastCuopTieu.reward
				, GameText.Lbl_Reward
				, string.Empty);
		}
	}

	public void OnBtnHelperClick(){
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.VANTIEU));
	}

	public void OnClickBtnHistory() {
		// The popup receives the battle log cached by the last data fetch.
		PopupMenuController.staticScript.PopupVanTieuHistory.ShowPopup(vanTieuData.log_battle);
	}
}

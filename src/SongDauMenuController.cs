/*
 * Drives the SongDau PvP lobby: it loads rank, rating, turns and logs over HTTP, then holds a
 * websocket on which matchmaking runs. EnableMenu keeps the buttons disabled until the HTTP load
 * succeeds, and that success is what opens the socket. Clicking Start sends a start command. The
 * server's start reply sets the Finding state and a countdown, end returns to Idle, and battle
 * carries a Base64 battle record that is decoded and shown. If the countdown runs out first,
 * Update cancels the search; DisableMenu stops the countdown and closes the socket.
 */
using System;
using System.Collections.Generic;

using BestHTTP.WebSocket;


using UnityEngine;

public class SongDauMenuController : MzMenuController
{
	/// <summary>
	/// Selects the find-match button's caption and enable state and whether the searching
	/// indicators show; see SwitchState.
	/// </summary>
	public enum SongDauMenuState
	{
		Idle = 1,

		Finding,

		OnBattle,
	}

	/// <summary>
	/// Deserialized from the index-view response.
	/// </summary>
	public class SongDauData
	{
		public int rank;

		public int sd_rating;

		public int turn_remain;

		public List<PvpHistory> logs { get; set; }
	}

	public class SongDauMessage
	{
		public string cmd;
	}

	/// <summary>
	/// Server start reply; the code divides end_looking minus start_looking by 1000 to get the
	/// countdown in seconds.
	/// </summary>
	private class StartCommand
	{
		public string cmd;

		public long start_looking;

		public long end_looking;
	}

	/// <summary>
	/// battle holds the battle record as Base64 text.
	/// </summary>
	private class BattleCommand
	{
		public string cmd;

		public string battle;
	}

	public UILabel LblRating;

	public UILabel LblRank;

	public UILabel LblName;

	public GameObject Avatar;

	public GameObject IconSearching;

	public UILabel LblFindingOpppnent;

	public UILabel LblEstimatedTime;

	public UILabel LblTurnRemain;

	[SerializeField]
	private UIButton BtnBuyTurn;

	[SerializeField]
	private UIButton BtnFindMatch;

	[SerializeField]
	private UIButton BtnRanking;

	[SerializeField]
	private UIButton BtnLog;

	[SerializeField]
	private UIButton BtnShop;

	private SongDauMenuState currentState = SongDauMenuState.Idle;

	private SongDauData pvpData;

	/// <summary>
	/// Seconds left in the search; onFinding must also be true for its expiry to count.
	/// </summary>
	private float countdownFinding = 0f;

	private bool onFinding = false;

	/// <summary>
	/// Carries the session token; urlForLog leaves it off, so the logged URL omits it.
	/// </summary>
	private string url => GameAPI.websocket + "/songdau/join/" + ServerManager.token;

	private string urlForLog => GameAPI.websocket + "/songdau/join/";

	private WebSocket websocket { get; set; }

	public override void EnableMenu(int subMenu = 0)
	{
		base.EnableMenu(0);
		SetEnableView(false);
		// Without a follower, the menu closes at once and no request or socket is started.
		if (GameManager.playerUser.followerChar == null)
		{
			HomeMenuController.staticScript.OnClickCloseMenu();
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SongDau_MustHaveFollower, null);
		}
		else
		{
			SwitchState(SongDauMenuState.Idle);
			// SwitchState(Idle) re-enables the find button, so the view is disabled again until
			// the index view loads.
			SetEnableView(false);
			LoadSongDauIndexView();
		}
	}

	public override void InitMenu()
	{
		base.InitMenu();
		EventDelegate.Set(BtnBuyTurn.onClick, OnClickBtnBuyTurn);
		EventDelegate.Set(BtnFindMatch.onClick, OnClickBtnFindMatch);
		EventDelegate.Set(BtnRanking.onClick, OnClickBtnRanking);
		EventDelegate.Set(BtnLog.onClick, OnClickBtnLog);
		EventDelegate.Set(BtnShop.onClick, OnClickBtnShop);
	}

	public override void ReopenMenu()
	{
		EnableMenu(0);
	}

	public override void DisableMenu()
	{
		base.DisableMenu();
		StopCountdownFindingMatch();
		CloseConnection();
	}

	private void SetEnableView(bool active)
	{
		BtnBuyTurn.isEnabled = active;
		BtnFindMatch.isEnabled = active;
		BtnRanking.isEnabled = active;
		BtnLog.isEnabled = active;
		BtnShop.isEnabled = active;
	}

	private void StopCountdownFindingMatch()
	{
		onFinding = false;
		countdownFinding = 0f;
	}

	private void LoadSongDauIndexView()
	{
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlSongDauIndexView, LoadSongDauIndexViewSuccess, LoadSongDauIndexViewFailed));
	}

	private void LoadSongDauIndexViewSuccess(string result)
	{
		pvpData = MzConverter.JsonToObject<SongDauData>(result);
		// The socket opens only after pvpData is set, and the buttons are enabled last.
		JoinSongDauSocket();
		RefreshInfo();
		SetEnableView(true);
	}

	private void LoadSongDauIndexViewFailed(RequestResult result)
	{
		SystemManager.staticScript.ConfirmMessage.ShowMessage(result.errorMessage.message, null);
		SetEnableView(false);
		HomeMenuController.staticScript.OnClickCloseMenu();
	}

	private void RefreshInfo()
	{
		AtlasManager.LoadSprite(Avatar.transform.Find("Icon").gameObject, Common.StrAvatar(GameManager.playerUser.mainChar.characterData.code));
		Avatar.transform.Find("LblLevel").GetComponent<UILabel>().text = GameManager.playerUser.mainChar.level.ToString();
		LblRank.text = pvpData.rank.ToString();
		LblRating.text = pvpData.sd_rating.ToString();
		LblName.text = GameManager.playerUser.player.name + "\n" + GameText.METAPOWER + ": [D7801A]" + GameManager.playerUser.mainChar.numMetaPower;
		// A zero or negative count shows a red 0; the buy button appears only at exactly 0.
		LblTurnRemain.text = GameText.Pvp_TurnRemain + ((pvpData.turn_remain <= 0) ? "[ff0000] 0[-]" : ("[00ff00] " + pvpData.turn_remain + "[-]"));
		BtnBuyTurn.gameObject.SetActive(pvpData.turn_remain == 0);
	}

	private void SwitchState(SongDauMenuState state)
	{
		currentState = state;
		switch (currentState)
		{
		case SongDauMenuState.Idle:
			BtnFindMatch.transform.GetChild(0).GetComponent<UILabel>().text = GameText.Lbl_Start;
			BtnFindMatch.GetComponent<UIButton>().isEnabled = true;
			IconSearching.SetActive(false);
			LblFindingOpppnent.gameObject.SetActive(false);
			LblEstimatedTime.gameObject.SetActive(false);
			break;
		case SongDauMenuState.Finding:
			BtnFindMatch.transform.GetChild(0).GetComponent<UILabel>().text = GameText.Lbl_Cancel;
			BtnFindMatch.GetComponent<UIButton>().isEnabled = true;
			IconSearching.SetActive(true);
			LblFindingOpppnent.gameObject.SetActive(true);
			LblEstimatedTime.gameObject.SetActive(true);
			break;
		// During a battle the button stays disabled; only the Idle and Finding cases re-enable it.
		case SongDauMenuState.OnBattle:
			BtnFindMatch.transform.GetChild(0).GetComponent<UILabel>().text = GameText.Lbl_Start;
			BtnFindMatch.GetComponent<UIButton>().isEnabled = false;
			IconSearching.SetActive(false);
			LblFindingOpppnent.gameObject.SetActive(false);
			LblEstimatedTime.gameObject.SetActive(false);
			break;
		}
	}

	private void OnClickBtnRanking()
	{
		PopupMenuController.staticScript.PopupRanking.ShowPopupSongDau();
	}

	private void OnClickBtnLog()
	{
		PopupMenuController.staticScript.PopupPvpHistory.ShowPopup(pvpData.logs);
	}

	private void OnClickBtnShop()
	{
		HomeMenuController.staticScript.OpenShopSubMenu(ShopMenu.SongDau);
	}

	private void OnClickBtnBuyTurn()
	{
		// The literal 5 and the configured turn price fill the format's first two slots. The
		// request runs only if the player confirms, and it has no failure callback.
		SystemManager.staticScript.ConfirmMessage.ShowMessage(string.Format(GameText.Pvp_ConfirmPvpBuyTurn, 5, GameManager.gameData.prices.turn_songdau), delegate
		{
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlSongDauBuyTurn, BuyTurnSuccess, null));
		}, null);
	}

	private void OnClickBtnFindMatch()
	{
		// With no turns left, the out-of-turn notice shows even while searching; in the OnBattle
		// state a click does nothing.
		if (pvpData.turn_remain > 0)
		{
			switch (currentState)
			{
			case SongDauMenuState.Idle:
				StartFindingMatch();
				break;
			case SongDauMenuState.Finding:
				StopCountdownFindingMatch();
				// Cancelling stops the local countdown first, so Update won't also report that no
				// match was found.
				EndFindingMatch();
				break;
			}
		}
		else
		{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.Pvp_OutOfTurn, null);
		}
	}

	private void BuyTurnSuccess(string result)
	{
		PvpBuyTurn pvpBuyTurn = MzConverter.JsonToObject<PvpBuyTurn>(result);
		// The server's coin change and new turn count are applied locally without reloading the
		// index view.
		GameManager.playerUser.SetCoinChange(pvpBuyTurn.coin_change, true);
		pvpData.turn_remain = pvpBuyTurn.turn_remain;
		RefreshInfo();
	}

	private void Update()
	{
		if (countdownFinding > 0f)
		{
			countdownFinding -= Time.deltaTime;
		}
		// Expiry is handled once: StopCountdownFindingMatch clears onFinding before the cancel is
		// sent.
		if (countdownFinding <= 0f && onFinding)
		{
			StopCountdownFindingMatch();
			EndFindingMatch();
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.SongDau_MatchNotFound);
		}
	}

	private void JoinSongDauSocket()
	{
		websocket = new WebSocket(new Uri(url));
		websocket.OnOpen += OnOpen;
		websocket.OnMessage += OnMessageReceived;
		websocket.OnClosed += OnClosed;
		websocket.OnError += OnError;
		// Turns on BestHTTP's periodic pings for this connection.
		websocket.StartPingThread = true;
		websocket.Open();
	}

	private void CloseConnection()
	{
		SwitchState(SongDauMenuState.Idle);
		// StopAllCoroutines also ends any index-view or buy-turn request still running on this
		// component.
		StopAllCoroutines();
		if (websocket != null)
		{
			websocket.Close();
			// Nulling the socket makes StartFindingMatch and EndFindingMatch no-ops until the menu
			// loads again.
			websocket = null;
		}
	}

	private void OnOpen(WebSocket ws)
	{
		DebugManager.staticScript.DebugLog("Connect SongDau: " + urlForLog);
	}

	private void OnMessageReceived(WebSocket ws, string message)
	{
		DebugManager.staticScript.DebugLog("SongDau Message: " + message);
		OnReceiveMessage(message);
	}

	private void OnClosed(WebSocket ws, ushort code, string message)
	{
		DebugManager.staticScript.DebugLog("Close connection SongDau");
	}

	private void OnError(WebSocket ws, Exception ex)
	{
		DebugManager.staticScript.DebugLog($"WS SongDau :{urlForLog}\nError: {ex}\nMessage: {ex.Message}");
		// Any socket error closes the whole menu.
		HomeMenuController.staticScript.OnClickCloseMenu();
	}

	private void OnReceiveMessage(string message)
	{
		SongDauMessage songDauMessage = MzConverter.JsonToObject<SongDauMessage>(message);
		switch (songDauMessage.cmd)
		{
		case "start":
		{
			SwitchState(SongDauMenuState.Finding);
			StartCommand startCommand = MzConverter.JsonToObject<StartCommand>(message);
			// The subtraction is long and /1000 is integer division, so fractions are cut before
			// the float: 15500 ms becomes 15, shown as "15".
			float num = (startCommand.end_looking - startCommand.start_looking) / 1000;
			LblEstimatedTime.text = string.Format(GameText.SongDau_LblEstimatedTime, num.ToString("0.#"));
			countdownFinding = num;
			onFinding = true;
			break;
		}
		case "end":
			SwitchState(SongDauMenuState.Idle);
			break;
		case "battle":
		{
			// A found match ends the local countdown so Update won't cancel the search.
			StopCountdownFindingMatch();
			BattleCommand battleCommand = MzConverter.JsonToObject<BattleCommand>(message);
			string data = MzUtilities.Base64Decode(battleCommand.battle);
			ShowBattle(data);
			SwitchState(SongDauMenuState.OnBattle);
			break;
		}
		}
	}

	private void StartFindingMatch()
	{
		if (websocket != null)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("cmd", "start");
			websocket.Send(jSONObject.ToString());
			DebugManager.staticScript.DebugLog("SongDau Send: " + jSONObject.ToString());
		}
	}

	private void EndFindingMatch()
	{
		if (websocket != null)
		{
			JSONObject jSONObject = new JSONObject();
			jSONObject.AddField("cmd", "end");
			websocket.Send(jSONObject.ToString());
			DebugManager.staticScript.DebugLog("SongDau Send: " + jSONObject.ToString());
			// The state goes back to Idle right away, without waiting for the server's end reply,
			// and only when a socket exists.
			SwitchState(SongDauMenuState.Idle);
		}
	}

	private void ShowBattle(string result)
	{
		BattleDetailScript battleDetailScript = MzConverter.JsonToObject<BattleDetailScript>(result);
		if (battleDetailScript == null)
		{
			return;
		}
		// Marks the local player by matching ids so the sort below can move that entry first.
		for (int i = 0; i < battleDetailScript.players.Count; i++)
		{
			if (battleDetailScript.players[i].id.Equals(GameManager.playerUser.player.id))
			{
				battleDetailScript.players[i].isPlayer = true;
			}
		}
		Comparison<BattlePlayerDetail> comparison = CompareIsPlayer;
		battleDetailScript.players.Sort(comparison);
		BattlePvpController.StaticScript.ShowBattleSongDau(battleDetailScript);
	}

	private int CompareIsPlayer(BattlePlayerDetail p1, BattlePlayerDetail p2)
	{
		// false sorts before true and the negation flips it, so the flagged player comes first;
		// List.Sort is unstable, so the others' order may change.
		int num = p1.isPlayer.CompareTo(p2.isPlayer);
		return -num;
	}
}

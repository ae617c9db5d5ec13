/*
 * Runs a one-versus-one match against a matched opponent over a WebSocket, and keeps the local
 * coin balance in step with the match. Enabling the menu fetches the bet and level settings over
 * HTTP and fills the local player's card. If the player's level is high enough, it then opens the
 * socket. The play button sends a "start" command. Server messages are routed by their cmd field:
 * "start" begins the search, "end" shows the opponent and both hands, and "time_out" refunds the
 * bet. The findingMatch flag is shared between the message handler and the timeout coroutine.
 * DisableMenu closes the socket and stops every coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using System;

public class OneTwoThreeMenuController : MzMenuController {

	/// <summary>
	/// Created only by OpenConnection, and set to null by CloseConnection; OnClickBtnPlay and
	/// CheckTimeOut send on it without a null check.
	/// </summary>
	BestHTTP.WebSocket.WebSocket websocket;

	public GameObject View1;
	public GameObject View2;

	public List<GameObject> ListToggleBet;
	public List<GameObject> List123;
	public GameObject BtnStart;

	public GameObject LblError;
	public GameObject GroupPlayer;
	public GameObject GroupHand;

	public GameObject LblFindingOpponent;

	public GameObject LblCurrentBet;

	public GameObject OTTScroll;
	public GameObject BtnNextGame;

	public GameObject Player1;
	public GameObject PlayerEnemy;

	public GameObject Hand1;
	public GameObject Hand2;

	/// <summary>
	/// Seconds CheckTimeOut waits before giving up on finding an opponent.
	/// </summary>
	private float timeout = 15f;
	/// <summary>
	/// Name of the chosen Select123 member, sent as "select"; it keeps its last value if no choice
	/// toggle is on.
	/// </summary>
	private string selectOTT = string.Empty;
	/// <summary>
	/// Stake of the current search, deducted locally on start and refunded locally on time_out.
	/// </summary>
	private int betValue;

	/// <summary>
	/// True from the moment a search starts until an "end" arrives or the timeout fires;
	/// CheckTimeOut sends time_out only while it is set.
	/// </summary>
	private bool findingMatch = false;

	private Coroutine timeOutRoutine;

	private string url {
		// Rebuilt on every read, so it uses whatever token ServerManager holds at that moment.
		get{ return GameAPI.websocket + "/oantuti/join/" + ServerManager.token; }
	}

	private OTTSetting setting;
	/// <summary>
	/// The last "end" payload; MatchFound, PlayHandJob and EndGame all read it after the tweens
	/// finish.
	/// </summary>
	private OneTwoThreeMenuController.EndCommand lastEndCommand;

	public override void EnableMenu (int subMenu = 0)
	{
		base.EnableMenu (subMenu);
		// The settings load asynchronously; the bet labels and the socket are set up only when
		// GetViewSuccess runs.
		LoadViewSetting ();

		AtlasManager.LoadSprite (Player1.transform.Find ("Avatar/Icon").gameObject, Common.StrAvatar (GameManager.playerUser.mainChar.characterData.code));
		Player1.transform.Find ("Avatar/LblLevel").GetComponent<UILabel> ().text = GameManager.playerUser.mainChar.level.ToString ();
		Player1.transform.Find ("Label").GetComponent<UILabel> ().text = GameManager.playerUser.player.name;
	}

	public override void DisableMenu()
	{
		base.DisableMenu ();
		HudController.staticScript.RequestRefreshPlayerInfo ();
		CloseConnection ();
	}

	void Update () {

	}

	private void LoadViewSetting()
	{
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlGetView123, GetViewSuccess));
	}

	private void GetViewSuccess(string result)
	{
		JSONObject json = new JSONObject (result);

		// Only the "configs" field of the response is mapped onto OTTSetting.
		setting = MzConverter.JsonToObject<OTTSetting> (json.GetField ("configs").ToString ());
		LoadInitView ();
	}

	private void LoadInitView()
	{
		View1.SetActive (true);
		View2.SetActive (false);

		for (int i = 0; i < ListToggleBet.Count; i++)
		{
			// Toggle i shows setting.bet[i], so bet needs at least as many entries as there are
			// toggles; OnClickBtnPlay uses the same indexes.
			ListToggleBet [i].transform.Find ("Label").GetComponent<UILabel> ().text = setting.bet [i].ToString();

		}

		// Below level_limited no socket is opened and the start button is disabled, so the play
		// path cannot be used.
		if (GameManager.playerUser.mainChar.level >= setting.level_limited)
		{
			OpenConnection ();

			LblError.SetActive (false);
			BtnStart.GetComponent<UIButton> ().enabled = true;
		} 
		else
		{
			LblError.SetActive (true);
			LblError.GetComponent<UILabel> ().text = string.Format(GameText.OTT_LevelLimit, setting.level_limited);
			BtnStart.GetComponent<UIButton> ().enabled = false;
		}
	}

	private void ResetView()
	{
		View1.SetActive (true);
		View2.SetActive (false);
	}

	private void OpenConnection()
	{
		websocket = new BestHTTP.WebSocket.WebSocket (new Uri(url));

		websocket.OnOpen += OnOpen;
		websocket.OnMessage += OnMessageReceived;
		websocket.OnClosed += OnClosed;
		websocket.OnError += OnError;

		// BestHTTP sends periodic pings on a background thread to keep the idle connection alive
		// while waiting for an opponent.
		websocket.StartPingThread = true;
		websocket.Open ();
	}

	private void CloseConnection()
	{
		findingMatch = false;
		// Stops the timeout and EndGame coroutines too, so no time_out is sent and no reward is
		// credited after closing.
		StopAllCoroutines ();

		if (websocket != null)
		{
			websocket.Close ();
			websocket = null;
		}

		OTTScroll.GetComponent<NhSpringScrollToDie>().StopSpring ();
	}

	void OnOpen(WebSocket ws)
	{
		DebugManager.staticScript.DebugLog ("Connect 123: " + url);
	}

	void OnMessageReceived(WebSocket ws, string message)
	{
		DebugManager.staticScript.DebugLog("123 Message: " + message);
		OnReceiveMessage (message);
	}

	void OnClosed(WebSocket ws, UInt16 code, string message)
	{
		DebugManager.staticScript.DebugLog ("Close connection 123 - Hẹn gặp lại lần sau :3");
	}

	void OnError(WebSocket ws, System.Exception ex)
	{
		DebugManager.staticScript.DebugLog ("WS 123 error: " + ex);
		// Any socket error closes the whole menu instead of trying to reconnect.
		HomeMenuController.staticScript.OnClickCloseMenu ();
	}

	void OnReceiveMessage(string message)
	{
		// Only cmd is read here; the "end" branch parses the same text a second time as
		// EndCommand.
		OTTMessage oTTMessage = MzConverter.JsonToObject<OTTMessage> (message);

		switch (oTTMessage.cmd)
		{
		case "start":
			PlayFindingOpppnent ();

			// The stake is taken from the local balance at once; EndGame adds the reward for a win
			// or "HOA", and "time_out" returns the stake.
			GameManager.playerUser.player.coin -= betValue;

			findingMatch = true;
			break;

		case "end":
			// If "end" arrives without a prior "start", the same setup runs first, so the
			// searching view is shown and the stake deducted before the result.
			if (!findingMatch)
			{
				PlayFindingOpppnent ();

				GameManager.playerUser.player.coin -= betValue;

				findingMatch = true;
			}
				
			findingMatch = false;

			lastEndCommand = MzConverter.JsonToObject<OneTwoThreeMenuController.EndCommand>(message);

			// When winner is "HOA", both players get OTT_EVEN; otherwise the player whose id
			// equals winner gets OTT_WIN and every other player gets OTT_LOSE.
			if (lastEndCommand.winner.Equals ("HOA"))
			{
				lastEndCommand.players [0].result = GameText.OTT_EVEN;
				lastEndCommand.players [1].result = GameText.OTT_EVEN;
			} 
			else
			{
				for (int i = 0; i < lastEndCommand.players.Count; i++)
				{
					if (lastEndCommand.players [i].id.Equals (lastEndCommand.winner))
						lastEndCommand.players [i].result = GameText.OTT_WIN;
					else
						lastEndCommand.players [i].result = GameText.OTT_LOSE;
				}
			}

			MatchFound ();
			break;

		case "time_out":
			// Undoes the deduction made on "start", e.g. a balance of 1000 with bet 100 goes 900
			// and back to 1000.
			GameManager.playerUser.player.coin += betValue;
			ResetView ();
			break;
		}
	}

	private void PlayFindingOpppnent()
	{
		PlayerEnemy.transform.Find ("Avatar/LblLevel").GetComponent<UILabel> ().text = "?";
		PlayerEnemy.transform.Find ("Label").GetComponent<UILabel> ().text = string.Empty;

		View1.SetActive (false);
		View2.SetActive (true);

		LblFindingOpponent.SetActive(true);
		LblCurrentBet.GetComponent<UILabel> ().text = betValue.ToString();
		OTTScroll.GetComponent<NhSpringScrollToDie>().StartSpring ();

		GroupPlayer.SetActive (true);
		// MatchFound tweens GroupPlayer away, so each new search puts it back at the origin.
		GroupPlayer.transform.localPosition = new Vector3(0,0,0);
		GroupHand.SetActive (false);

		BtnNextGame.SetActive (false);

		// Every search starts its own timeout coroutine, stopping the previous one;
		// CloseConnection's StopAllCoroutines also cancels it.
		if (timeOutRoutine != null)
			StopCoroutine (timeOutRoutine);
		timeOutRoutine = StartCoroutine (CheckTimeOut ());
	}

	private IEnumerator CheckTimeOut()
	{
		// Waits the full timeout even when a match ends early; the findingMatch check then makes
		// it do nothing.
		yield return new WaitForSeconds (timeout);

		if (findingMatch)
		{
			findingMatch = false;
			JSONObject json = new JSONObject ();
			json.AddField ("cmd", "time_out");
			// Asks the server to cancel the search; the refund happens only when the server
			// answers with "time_out".
			websocket.Send (json.ToString ());

			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.OTT_CANTFIND);
			OTTScroll.GetComponent<NhSpringScrollToDie>().StopSpring ();
		}
	}

	private void MatchFound()
	{
		LblFindingOpponent.SetActive (false);

		// If every player's id matches the local id, the opponent card shows a default OTTPlayer
		// with level 0.
		OTTPlayer oppponent = new OTTPlayer();

		for (int i = 0; i < lastEndCommand.players.Count; i++)
		{
			if (!lastEndCommand.players [i].id.Equals (GameManager.playerUser.player.id))
				oppponent = lastEndCommand.players [i];
		}

		AtlasManager.LoadSprite (PlayerEnemy.transform.Find ("Avatar/Icon").gameObject, Common.StrAvatar (oppponent.code));
		PlayerEnemy.transform.Find ("Avatar/LblLevel").GetComponent<UILabel> ().text = oppponent.level.ToString();
		PlayerEnemy.transform.Find ("Label").GetComponent<UILabel> ().text = oppponent.name;

		OTTScroll.GetComponent<NhSpringScrollToDie>().StopSpring ();

		GroupPlayer.GetComponent<TweenPosition> ().ResetToBeginning ();
		GroupPlayer.GetComponent<TweenPosition> ().PlayForward ();

		GroupHand.GetComponent<TweenAlpha> ().ResetToBeginning ();
		GroupHand.GetComponent<TweenAlpha> ().PlayForward ();

		GroupHand.SetActive (true);

		// Set replaces any earlier delegate, so PlayHandJob runs exactly once per fade-in, not
		// once per match played.
		EventDelegate.Set (GroupHand.GetComponent<TweenAlpha> ().onFinished, PlayHandJob);
	}

	private void PlayHandJob()
	{
		for (int i = 0; i < lastEndCommand.players.Count; i++)
		{
			if (lastEndCommand.players [i].id.Equals (GameManager.playerUser.player.id))
				Hand1.GetComponent<HandJob123> ().PlayAnimation (lastEndCommand.players [i].select, lastEndCommand.players [i].result);
			else
				Hand2.GetComponent<HandJob123> ().PlayAnimation (lastEndCommand.players [i].select, lastEndCommand.players [i].result);
		}

		StartCoroutine (EndGame ());
	}

	private IEnumerator EndGame()
	{
		// Gives the hand animations two seconds before the reward is credited and the next-game
		// button appears.
		yield return new WaitForSeconds (2f);

		// A draw also credits reward, as the "end" payload gives it.
		if (lastEndCommand.winner.Equals(GameManager.playerUser.player.id) || lastEndCommand.winner.Equals("HOA"))
			GameManager.playerUser.player.coin += lastEndCommand.reward;

		BtnNextGame.SetActive (true);
	}

	private bool CheckConditionBeforePlay()
	{
		return true;
	}

	public void OnClickBtnPlay()
	{
		if (CheckConditionBeforePlay ())
		{
			// The first toggle that is on sets the stake; if none is on, betValue keeps its
			// previous value.
			for (int i = 0; i < ListToggleBet.Count; i++)
			{
				if(ListToggleBet[i].GetComponent<UIToggle>().value)
				{
					betValue = setting.bet [i];
					break;
				}
			}

			for (int i = 0; i < List123.Count; i++)
			{
				if(List123[i].GetComponent<UIToggle>().value)
				{
					// Index i is cast to Select123, so the toggle order must match DAM, LA, KEO;
					// for example, toggle 2 sends "KEO".
					selectOTT = ((Select123)i).ToString();
					break;
				}
			}

			JSONObject json = new JSONObject ();
			json.AddField ("cmd", "start");
			json.AddField ("bet", betValue);
			json.AddField ("select", selectOTT);

			websocket.Send (json.ToString ());

			DebugManager.staticScript.DebugLog ("123 Send: " + json.ToString ());
		}
	}

	public void OnBtnHelperClick()
	{
		PopupMenuController.staticScript.PopupHelper.ShowPopup (GameHelper.GetDesHelperByType (HelpsDetail.TypeHelp.OANTUTI));
	}

	public void OnClickBtnNextGame()
	{
		// Only swaps the views back; the socket stays open for the next "start".
		ResetView ();
	}

	public enum Select123
	{
		DAM,
		LA,
		KEO
	}

	public class OTTSetting
	{
		public int level_limited;
		public string type;
		public List<int> bet;
	}

	private class OTTMessage
	{
		public string cmd;
	}

	private class StartCommand
	{
		public string cmd;
		public long start_looking;
		public long end_looking;
	}

	private class EndCommand
	{
		public string cmd;
		public List<OTTPlayer> players;
		public string winner;
		public int reward;
	}

	private class OTTPlayer
	{
		public string id;
		public string name;
		public string code;
		public int level;
		public string server;
		public string select;
		public string result;
	}
}

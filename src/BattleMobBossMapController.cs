/*
 * Drives mob and boss fights on the field map. A start request returns the whole scripted battle,
 * which is kept in battleDisplay and replayed once the character reaches the enemy and the server
 * has answered. When playback ends, rewards are applied and mobs respawn. The flow then either
 * reloads the field for another fight or calls BattleManager.ShowNextBattle. Before that it may
 * move the player up one map after a boss win, or three maps down after a lost battle_pk. Stt
 * follows the fight through the find, attack and finish stages, and _sendRqStartSuccess holds
 * playback until the start response is in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattleMobBossMapController : BattleInterfaceController
{
	/// <summary>
	/// Holds the start response, which the playback, finish and destroy paths all read. It must
	/// only be replaced by a new start response.
	/// </summary>
	private BattleFinishResult battleDisplay = new BattleFinishResult();

	/// <summary>
	/// Kept so that a failed or empty start response can be resent with the same mob ids.
	/// </summary>
	private System.Collections.Generic.List<string> listIdMob = new System.Collections.Generic.List<string>();

	public static BattleMobBossMapController StaticScript;

	public bool boss;

	public bool normal = true;

	/// <summary>
	/// Tracks the fight stage. The enum order lets OnStartBattle and OnFinishBattle step it with +=
	/// 2, e.g. FindBoss (1) becomes AttackBoss (3) and then FinishBoss (5).
	/// </summary>
	public BattleMobBossMapController.StatusController Stt = BattleMobBossMapController.StatusController.None;

	/// <summary>
	/// Time.time when playback began, set in WaitForSendRqSuccess.
	/// </summary>
	private float timeStart;

	/// <summary>
	/// Counts start failures, including responses without a battle, and is reset to zero by a
	/// response that carries one. Once it exceeds 6, OnRequestStartBattleResultFail stops retrying.
	/// </summary>
	private int countError;

	public enum StatusController
	{
		None = -1,
		FindMob,
		FindBoss,
		AtackMob,
		AttackBoss,
		FinishMob,
		FinishBoss
	}

	public BattleMobBossMapController()
	{
	}

	/// <summary>
	/// Publishes this instance as the static accessor that other scripts use.
	/// </summary>
	private void Awake()
	{
		BattleMobBossMapController.StaticScript = this;
	}

	/// <summary>
	/// After the map loads, starts the enemy search and sets Stt to FindMob on a neutral map or to
	/// FindBoss otherwise. The cast relies on FindMob being 0 and FindBoss being 1.
	/// </summary>
	public override void OnLoadSuccess(object sender, object data)
	{
		BattleManager.isLoadSuccess = true;
		BattleManager.StaticScript.FindMob(0f);
		BattleMobBossMapController battleMobBossMapController = this;
		int index;
		if (BattleMapManager._typeBattle == TypeBattle.Neutral)
		{
			index = 0;
		}
		else
		{
			index = 1;
		}
		battleMobBossMapController.Stt = (BattleMobBossMapController.StatusController)index;
	}

	/// <summary>
	/// Waits for the characters on the map to reload, then searches for the next enemy and resets
	/// Stt to a find stage the same way OnLoadSuccess does. It is started by name, so
	/// StopAllCoroutines or StopCoroutine("ReloadData") can cancel it.
	/// </summary>
	private IEnumerator ReloadData()
	{
		yield return base.StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
		BattleManager.StaticScript.FindMob(0f);
		BattleMobBossMapController battleMobBossMapController = this;
		int index;
		if (BattleMapManager._typeBattle == TypeBattle.Neutral)
		{
			index = 0;
		}
		else
		{
			index = 1;
		}
		battleMobBossMapController.Stt = (BattleMobBossMapController.StatusController)index;
	}

	/// <summary>
	/// Clears _sendRqStartSuccess so that playback waits for this request. It then asks for the
	/// battle in BOSS mode on a boss map and MOB mode otherwise, and shows the start banner while
	/// the request runs.
	/// </summary>
	public override void OnStartBattle(System.Collections.Generic.List<string> listId, string name = "")
	{
		this.listIdMob = listId;
		this._sendRqStartSuccess = false;
		this.nameMob = name;
		base.RequestStartBattle(listId, BattleMapManager.staticScript.mapdata.id, (BattleMapManager._typeBattle != TypeBattle.Boss) ? CombatMode.MOB : CombatMode.BOSS, GameAPI.UrlBattleMapResult, string.Empty);
		// Moves Stt from a find stage to the matching attack stage.
		this.Stt += 2;
		BattleLog battleLog = new BattleLog
		{
			monsterName = name,
			logType = BattleLog.LogBattleType.Normal
		};
		HudController.staticScript.ShowBeginBattle(battleLog);
	}

	/// <summary>
	/// A response without a battle counts as a failure and is retried after four seconds. Only a
	/// response that carries a battle releases playback.
	/// </summary>
	public override void OnRequestStartBattleResultSuccess(string result)
	{
		this.battleDisplay = MzConverter.JsonToObject<BattleFinishResult>(result);
		if (this.battleDisplay != null && this.battleDisplay.battle != null)
		{
			this.countError = 0;
			this._sendRqStartSuccess = true;
		}
		else
		{
			base.StartCoroutine(this.WaitForReSendBattle());
			this.countError++;
		}
	}

	/// <summary>
	/// Repeats the start request with the stored mob ids after four seconds, using the same mode
	/// choice as OnStartBattle.
	/// </summary>
	private IEnumerator WaitForReSendBattle()
	{
		yield return new WaitForSeconds(4f);
		base.RequestStartBattle(this.listIdMob, BattleMapManager.staticScript.mapdata.id, (BattleMapManager._typeBattle != TypeBattle.Boss) ? CombatMode.MOB : CombatMode.BOSS, GameAPI.UrlBattleMapResult, string.Empty);
	}

	/// <summary>
	/// On a boss map a single failure moves straight on to the next battle. On other maps the fight
	/// is restarted through OnStartBattle until countError exceeds 6.
	/// </summary>
	public override void OnRequestStartBattleResultFail(RequestResult result)
	{
		this.countError++;
		DebugManager.staticScript.DebugLog(result.errorMessage);
		SystemManager.staticScript.DialogMessage.ShowMessage(result.errorMessage.message);
		if (BattleMapManager._typeBattle == TypeBattle.Boss)
		{
			BattleManager.StaticScript.ShowNextBattle();
		}
		else if (this.countError > 6)
		{
			BattleManager.StaticScript.ShowNextBattle();
		}
		else
		{
			this.OnStartBattle(this.listIdMob, this.nameMob);
		}
	}

	/// <summary>
	/// Does nothing for any code listed in RequestManager.endGameErrorCode. Of the other codes,
	/// only error.10091 moves on to the next battle.
	/// </summary>
	private void OnRequestBattleStartFail(RequestResult result)
	{
		for (int i = 0; i < RequestManager.endGameErrorCode.Count; i++)
		{
			if (result.errorMessage.code.Equals(RequestManager.endGameErrorCode[i]))
				return;
		}
		if (result.errorMessage.code.Equals("error.10091"))
		{
			BattleManager.StaticScript.ShowNextBattle();
		}
	}

	/// <summary>
	/// Marks the start request as answered, which lets WaitForSendRqSuccess proceed.
	/// </summary>
	private void OnRequestBattleStartSuccess(string result)
	{
		BattleActionScript battleActionScript = MzConverter.JsonToObject<BattleActionScript>(result);
		this._sendRqStartSuccess = true;
	}

	/// <summary>
	/// Starts the wait before calling the base, so that playback needs both the approach to be
	/// finished and the start response to have arrived.
	/// </summary>
	public override void RunToEnemySuccess()
	{
		base.StartCoroutine(this.WaitForSendRqSuccess());
		base.RunToEnemySuccess();
	}

	/// <summary>
	/// Polls once a frame until the start response is in. It then loads that response's rewards (an
	/// empty RewardScript when none came), replays the stored battle, and flags playback as running
	/// so that OnDestroyObj can settle it.
	/// </summary>
	private IEnumerator WaitForSendRqSuccess()
	{
		while (!this._sendRqStartSuccess)
		{
			yield return null;
		}
		BattleManager.StaticScript.LoadRewardOfBattle((this.battleDisplay.reward != null) ? this.battleDisplay.reward : new RewardScript(), this.battleDisplay.equipment_sell);
		BattleManager.StaticScript.ShowBattleResultNew(this.battleDisplay.battle, BattleResultType.TRAIN);
		this.timeStart = Time.time;
		this.isBattlePlaying = true;
		yield break;
	}

	/// <summary>
	/// Ends playback, starts WaitForGetItemSuccess by name and moves Stt on to the finish stage.
	/// </summary>
	public override void OnFinishBattle(string winner, float time)
	{
		this.isBattlePlaying = false;
		float num = Time.time - this.timeStart;
		double num2 = 0.0;
		for (int i = 0; i < this.battleDisplay.battle.action.Count; i++)
		{
			if (this.battleDisplay.battle.action[i].action.Equals("SLEEP"))
			{
				num2 += this.battleDisplay.battle.action[i].time_sleep;
			}
		}
		base.StartCoroutine("WaitForGetItemSuccess");
		this.Stt += 2;
	}

	/// <summary>
	/// Settles the finished fight from the stored start response: it logs and adds the reward,
	/// respawns mobs, then picks the next step by map type.
	/// </summary>
	private IEnumerator WaitForGetItemSuccess()
	{
		BattleManager.StaticScript.AddRewardFinishBattle(this.battleDisplay, this.battleDisplay.battle, this.nameMob, BattleLog.LogBattleType.Normal);
		if (this.battleDisplay.reward != null)
		{
			GameManager.playerUser.AddReward(this.battleDisplay.reward);
		}
		BattleMapManager.staticScript.ReCreateMob();
		if (BattleMapManager._typeBattle == TypeBattle.Boss)
		{
			// A boss win looks up the map after the battle map, or stays on the last map when
			// there is none. Only a map further along than the player's current map is joined, and
			// the join callbacks then call ShowNextBattle. For example, with the battle map at
			// index 4 and the current map at index 4, the player joins map 5.
			if (this.battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id))
			{
				int num = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleMapManager.staticScript.mapdata.id));
				if (GameManager.gameData.maps.Count - 1 > num)
				{
					num++;
				}
				int num2 = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleManager.StaticScript.GetCurrentMap.id));
				if (num > num2)
				{
					JSONObject jsonobject = new JSONObject();
					jsonobject.AddField("map_id", GameManager.gameData.maps[num].id);
					string data = jsonobject.ToString();
					base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlJoinMap, data, new RequestResponseSuccess(this.OnRequestJoinMapSuccess), new RequestResponseFailure(this.OnRequestJoinMapFail), -1));
					yield break;
				}
			}
			BattleManager.StaticScript.ShowNextBattle();
		}
		else
		{
			// The battle_pk battle is replayed. If the player did not win it, they drop three maps
			// back, clamped at the first map: index 5 becomes 2 and index 1 becomes 0. The server
			// is told through a post that has no callbacks.
			if (this.battleDisplay.battle_pk != null)
			{
				MapData mapdata = BattleMapManager.staticScript.mapdata;
				BattlePvpController.StaticScript.ShowBattlePvp(this.battleDisplay.battle_pk, 0, mapdata.name, null);
				if (!this.battleDisplay.battle_pk.winner.Equals(GameManager.playerUser.player.id))
				{
					int num3 = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleMapManager.staticScript.mapdata.id));
					num3 -= 3;
					if (num3 < 0)
					{
						num3 = 0;
					}
					MapData failMap = GameManager.gameData.maps[num3];
					BattleManager.StaticScript.LoadMap(failMap);
					GameManager.playerUser.userMapInfo.current_map_id = failMap.id;
					JSONObject jsonobject = new JSONObject();
					jsonobject.AddField("map_id", failMap.id);
					string data = jsonobject.ToString();
					base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlJoinMap, data, null, null, -1));
				}
			}
			// A neutral map whose battle list check passes moves on to the next battle. Otherwise
			// a dead character is returned to the teleport point and the field is reloaded.
			if (BattleMapManager._typeBattle == TypeBattle.Neutral && BattleManager.StaticScript.CheckListBattleResult())
			{
				BattleManager.StaticScript.ShowNextBattle();
			}
			else
			{
				if (!BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().Alive)
				{
					BattleManager.StaticScript.ResetCharToTelePoint();
				}
				float timeGetItem = 0f;
				// isWin is the inherited field and is not set here. On a win the cube pickup runs
				// and its returned duration delays the reload; on a loss the cubes are disabled
				// and the wait is zero seconds.
				if (this.isWin)
				{
					timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
				}
				else
				{
					BattleCubeManager.staticScript.DisableAllCube();
				}
				yield return new WaitForSeconds(timeGetItem);
				base.StartCoroutine("ReloadData");
			}
		}
		yield break;
	}

	/// <summary>
	/// Waits for the start response, then posts the result without a loading screen. is_win tells
	/// whether the winner id is the player's id, and time_combat is the time followed by ms, e.g.
	/// 12.5 gives "12.5ms".
	/// </summary>
	private IEnumerator WaitForSendRequestFinish(string winner, float time)
	{
		while (!this._sendRqStartSuccess)
		{
			yield return null;
		}
		this.isWin = winner.Equals(GameManager.playerUser.player.id);
		JSONObject json = new JSONObject();
		json.AddField("is_win", this.isWin);
		json.AddField("time_combat", string.Concat(new object[]
		{
			time,
			"ms"
		}));
		base.StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(GameAPI.UrlBattleFinish, json.ToString(), new RequestResponseSuccess(this.OnRequestBattleFinishSuccess), new RequestResponseFailure(this.OnRequestBattleFinshFail), false, -1));
		yield break;
	}

	/// <summary>
	/// Ignores end-game error codes. For any other failure it restores a dead character, clears the
	/// cubes, respawns mobs and reloads the field, so play goes on without the server's result.
	/// </summary>
	private void OnRequestBattleFinshFail(RequestResult result)
	{
		for (int i = 0; i < RequestManager.endGameErrorCode.Count; i++)
		{
			if (result.errorMessage.code.Equals(RequestManager.endGameErrorCode[i]))
				return;
		}

		if (!BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().Alive)
		{
			BattleManager.StaticScript.ResetCharToTelePoint();
		}
		BattleCubeManager.staticScript.DisableAllCube();
		BattleMapManager.staticScript.ReCreateMob();
		base.StartCoroutine("ReloadData");
	}

	/// <summary>
	/// Adds the response's reward. If the response carries a battle, that battle is replayed, and a
	/// loss drops the player three maps back in the same way as in WaitForGetItemSuccess.
	/// </summary>
	private void OnRequestBattleFinishSuccess(string result)
	{
		BattleFinishResult battleFinishResult = MzConverter.JsonToObject<BattleFinishResult>(result);
		if (battleFinishResult.reward != null)
		{
			GameManager.playerUser.AddReward(battleFinishResult.reward);
		}
		if (battleFinishResult.battle != null)
		{
			MapData mapdata = BattleMapManager.staticScript.mapdata;
			BattlePvpController.StaticScript.ShowBattlePvp(battleFinishResult.battle, 0, mapdata.name, null);
			if (!battleFinishResult.battle.winner.Equals(GameManager.playerUser.player.id))
			{
				int num = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleMapManager.staticScript.mapdata.id));
				num -= 3;
				if (num < 0)
				{
					num = 0;
				}
				MapData failMap = GameManager.gameData.maps[num];
				BattleManager.StaticScript.LoadMap(failMap);
				GameManager.playerUser.userMapInfo.current_map_id = failMap.id;
				JSONObject jsonobject = new JSONObject();
				jsonobject.AddField("map_id", failMap.id);
				string data = jsonobject.ToString();
				base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlJoinMap, data, null, null, -1));
			}
		}
		if (!BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().Alive)
		{
			BattleManager.StaticScript.ResetCharToTelePoint();
		}
		float timeGetItem = 0f;
		if (this.isWin)
		{
			timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
		}
		else
		{
			BattleCubeManager.staticScript.DisableAllCube();
		}
		// WaitBeforeContinue yields before doing anything, so ReCreateMob below runs before it
		// continues, even when timeGetItem is 0.
		base.StartCoroutine(this.WaitBeforeContinue(timeGetItem));
		BattleMapManager.staticScript.ReCreateMob();
	}

	/// <summary>
	/// Once the pickup time has passed, a finished neutral list or any boss map ends this field
	/// session; every other case reloads the field.
	/// </summary>
	private IEnumerator WaitBeforeContinue(float time)
	{
		yield return new WaitForSeconds(time);
		if ((BattleMapManager._typeBattle == TypeBattle.Neutral && BattleManager.StaticScript.CheckListBattleResult()) || BattleMapManager._typeBattle == TypeBattle.Boss)
		{
			// Only a boss win can advance the map, using the same next-map rule as
			// WaitForGetItemSuccess. A loss, or a finished neutral list, goes straight to the next
			// battle.
			if (!this.isWin || BattleMapManager._typeBattle != TypeBattle.Boss)
			{
				BattleManager.StaticScript.ShowNextBattle();
			}
			else
			{
				int num = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleMapManager.staticScript.mapdata.id));
				if (GameManager.gameData.maps.Count - 1 > num)
				{
					num++;
				}
				int num2 = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleManager.StaticScript.GetCurrentMap.id));
				if (num > num2)
				{
					JSONObject jsonobject = new JSONObject();
					jsonobject.AddField("map_id", GameManager.gameData.maps[num].id);
					string data = jsonobject.ToString();
					base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlJoinMap, data, new RequestResponseSuccess(this.OnRequestJoinMapSuccess), new RequestResponseFailure(this.OnRequestJoinMapFail), -1));
				}
				else
				{
					BattleManager.StaticScript.ShowNextBattle();
				}
			}
		}
		else
		{
			base.StartCoroutine("ReloadData");
		}
		yield break;
	}

	/// <summary>
	/// Recomputes the next map from the battle map, loads it and stores it as the current map. It
	/// also raises map_completed to that index when the index is higher, e.g. 3 becomes 5 while 7
	/// stays 7.
	/// </summary>
	private void OnRequestJoinMapSuccess(string result)
	{
		int num = GameManager.gameData.maps.FindIndex((MapData x) => x.id.Equals(BattleMapManager.staticScript.mapdata.id));
		if (GameManager.gameData.maps.Count - 1 > num)
		{
			num++;
		}
		BattleManager.StaticScript.LoadMap(GameManager.gameData.maps[num]);
		GameManager.playerUser.userMapInfo.current_map_id = GameManager.gameData.maps[num].id;
		if (GameManager.playerUser.userMapInfo.map_completed < num)
		{
			GameManager.playerUser.userMapInfo.map_completed = num;
		}
		BattleManager.StaticScript.ShowNextBattle();
	}

	/// <summary>
	/// A failed join leaves the player on the current map but still moves on.
	/// </summary>
	private void OnRequestJoinMapFail(RequestResult result)
	{
		BattleManager.StaticScript.ShowNextBattle();
	}

	/// <summary>
	/// Stops every pending wait and reload. If playback was cut short, the stored reward is still
	/// logged and added and the cubes are disabled.
	/// </summary>
	public override void OnDestroyObj(object sender, object data)
	{
		base.OnDestroyObj(sender, data);
		base.StopAllCoroutines();
		if (this.isBattlePlaying)
		{
			this.isBattlePlaying = false;
			BattleManager.StaticScript.AddRewardFinishBattle(this.battleDisplay, this.battleDisplay.battle, this.nameMob, BattleLog.LogBattleType.Normal);
			if (this.battleDisplay.reward != null)
			{
				GameManager.playerUser.AddReward(this.battleDisplay.reward);
			}
			BattleCubeManager.staticScript.DisableAllCube();
		}
	}

	public override void OnResendHit(object sender, object data)
	{
		base.OnResendHit(sender, data);
	}
}

/*
 * Runs fights in the Phong Lang Do event, which go ahead only while PhongLangDoManager reports
 * InTimeFighting; outside that window a start or finish just moves on to the next battle. A start
 * request sent with no map id returns the scripted battle, which is kept in battleDisplay and
 * replayed after the character reaches the enemy and _sendRqStartSuccess is set. On a win the kill
 * count goes to PhongLangDoManager. A boss win or a loss ends in ShowNextBattle; other wins reload
 * the field, first loading the queued battle's map when AttackBoss is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BattlePldController : BattleInterfaceController
{
	/// <summary>
	/// Mob ids of the current fight, reused for resends and as the kill count passed to KillEnemy.
	/// </summary>
	private System.Collections.Generic.List<string> listMob = new System.Collections.Generic.List<string>();

	private BattleFinishResult battleDisplay = new BattleFinishResult();

	public static BattlePldController StaticScript;

	private void Awake()
	{
		BattlePldController.StaticScript = this;
	}

	/// <summary>
	/// Only starts the enemy search; unlike the field controller it keeps no stage.
	/// </summary>
	public override void OnLoadSuccess(object sender, object data)
	{
		BattleManager.StaticScript.FindMob(0f);
	}

	private IEnumerator ReloadData()
	{
		yield return base.StartCoroutine(BattleMapManager.staticScript.ReloadCharInBattle());
		BattleManager.StaticScript.FindMob(0f);
		yield break;
	}

	/// <summary>
	/// Outside the event time no request is sent. Otherwise it clears _sendRqStartSuccess, requests
	/// PHONG_LANG_DO_BOSS mode on the event boss map and PHONG_LANG_DO otherwise, and shows the
	/// start banner.
	/// </summary>
	public override void OnStartBattle(System.Collections.Generic.List<string> listId, string name)
	{
		if (!PhongLangDoManager.StaticScript.InTimeFighting)
		{
			BattleManager.StaticScript.ShowNextBattle();
		}
		else
		{
			this.nameMob = name;
			this._sendRqStartSuccess = false;
			this.listMob = listId;
			base.RequestStartBattle(listId, string.Empty, (BattleMapManager._typeBattle != TypeBattle.PhongLangDoBoss) ? CombatMode.PHONG_LANG_DO : CombatMode.PHONG_LANG_DO_BOSS, GameAPI.UrlBattlePldResult, string.Empty);
			BattleLog battleLog = new BattleLog
			{
				monsterName = name,
				logType = BattleLog.LogBattleType.Normal
			};
			HudController.staticScript.ShowBeginBattle(battleLog);
		}
	}

	/// <summary>
	/// Calls the base first, then keeps the response. A response without a battle is resent after
	/// four seconds, with no limit on the number of retries.
	/// </summary>
	public override void OnRequestStartBattleResultSuccess(string result)
	{
		base.OnRequestStartBattleResultSuccess(result);
		this.battleDisplay = MzConverter.JsonToObject<BattleFinishResult>(result);
		if (this.battleDisplay != null && this.battleDisplay.battle != null)
		{
			this._sendRqStartSuccess = true;
		}
		else
		{
			base.StartCoroutine(this.ResendBattle());
		}
	}

	private IEnumerator ResendBattle()
	{
		yield return new WaitForSeconds(4f);
		base.RequestStartBattle(this.listMob, string.Empty, (BattleMapManager._typeBattle != TypeBattle.PhongLangDoBoss) ? CombatMode.PHONG_LANG_DO : CombatMode.PHONG_LANG_DO_BOSS, GameAPI.UrlBattlePldResult, string.Empty);
	}

	/// <summary>
	/// A failed start shows the server's message and gives up on this fight.
	/// </summary>
	public override void OnRequestStartBattleResultFail(RequestResult result)
	{
		base.OnRequestStartBattleResultFail(result);
		SystemManager.staticScript.DialogMessage.ShowMessage(result.errorMessage.message);
		BattleManager.StaticScript.ShowNextBattle();
	}

	public override void RunToEnemySuccess()
	{
		base.StartCoroutine(this.WaitForSendRqSuccess());
		base.RunToEnemySuccess();
	}

	/// <summary>
	/// Waits a frame at a time for the start response, then loads its rewards (empty when none
	/// came), replays the battle and flags playback as running for OnDestroyObj.
	/// </summary>
	private IEnumerator WaitForSendRqSuccess()
	{
		while (!this._sendRqStartSuccess)
		{
			yield return null;
		}
		BattleManager.StaticScript.LoadRewardOfBattle((this.battleDisplay.reward != null) ? this.battleDisplay.reward : new RewardScript(), this.battleDisplay.equipment_sell);
		BattleManager.StaticScript.ShowBattleResultNew(this.battleDisplay.battle, BattleResultType.TRAIN);
		this.isBattlePlaying = true;
		yield break;
	}

	private void OnRequestBattleStartFail(RequestResult result)
	{
	}

	private void OnRequestBattleStartSuccess(string result)
	{
		BattleActionScript battleActionScript = MzConverter.JsonToObject<BattleActionScript>(result);
		this._sendRqStartSuccess = true;
	}

	/// <summary>
	/// If the event time ran out during the fight, settlement is skipped and play moves on.
	/// </summary>
	public override void OnFinishBattle(string winner, float time)
	{
		if (!PhongLangDoManager.StaticScript.InTimeFighting)
		{
			BattleManager.StaticScript.ShowNextBattle();
		}
		else
		{
			base.StartCoroutine(this.WaitForEndBattle());
		}
	}

	/// <summary>
	/// The winner is taken from the stored battle, not from the arguments of OnFinishBattle. The
	/// reward is logged and added before the result is branched on.
	/// </summary>
	private IEnumerator WaitForEndBattle()
	{
		bool isWin = this.battleDisplay.battle.winner.Equals(GameManager.playerUser.player.id);
		BattleManager.StaticScript.AddRewardFinishBattle(this.battleDisplay, this.battleDisplay.battle, this.nameMob, BattleLog.LogBattleType.Normal);
		if (this.battleDisplay.reward != null)
		{
			GameManager.playerUser.AddReward(this.battleDisplay.reward);
		}
		float timeGetItem = 0f;
		this.isBattlePlaying = false;
		if (isWin)
		{
			timeGetItem = BattleCubeManager.staticScript.ComeAndGetYourLove();
			// The number of mob ids counts as kills, e.g. three ids count three kills.
			PhongLangDoManager.StaticScript.KillEnemy(this.listMob.Count);
			BattleCubeManager.staticScript.DisableAllCube();
			if (BattleMapManager._typeBattle == TypeBattle.PhongLangDoBoss)
			{
				base.StartCoroutine(this.ShowBattleNextWhenSuccess(timeGetItem));
				yield break;
			}
			else
			{
				// Reads the first queued battle, so ListBattleWillDisplay must not be empty when
				// AttackBoss is set. The character is reset only when LoadMap returns true.
				if (PhongLangDoManager.StaticScript.AttackBoss && BattleMapManager.staticScript.LoadMap(BattleManager.StaticScript.ListBattleWillDisplay[0].Map, 5))
				{
					BattleManager.StaticScript.ResetCharToTelePoint();
				}
				base.StartCoroutine(this.WaitBeforeContinue(timeGetItem));
				BattleMapManager.staticScript.ReCreateMob();
			}
		}
		else
		{
			// A loss disables the cubes and moves on after a zero-second wait.
			BattleCubeManager.staticScript.DisableAllCube();
			base.StartCoroutine(this.ShowBattleNextWhenSuccess(0f));
		}
		yield return null;
		yield break;
	}

	/// <summary>
	/// A win here also needs the main character to be alive: a matching winner id with a dead
	/// character counts as a loss. The result goes to the event finish URL without a loading
	/// screen.
	/// </summary>
	private IEnumerator WaitForSendRqFinish(string winner, float time)
	{
		while (!this._sendRqStartSuccess)
		{
			yield return null;
		}
		this.isWin = (winner.Equals(GameManager.playerUser.player.id) && BattleManager.StaticScript.CharacterMain.GetComponent<BattleCharacterManager>().Alive);
		JSONObject json = new JSONObject();
		json.AddField("is_win", this.isWin);
		json.AddField("time_combat", string.Concat(new object[]
		{
			time,
			"ms"
		}));
		base.StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(GameAPI.UrlJoinFinishPld, json.ToString(), new RequestResponseSuccess(this.OnRequestBattleFinishSuccess), new RequestResponseFailure(this.OnRequestBattleFinishFail), false, -1));
		yield break;
	}

	private void OnRequestBattleFinishFail(RequestResult result)
	{
	}

	/// <summary>
	/// Clears _sendRqStartSuccess so that the next playback waits for a new start response. It then
	/// adds the reward and follows the same win branches as WaitForEndBattle, while a loss moves on
	/// at once.
	/// </summary>
	private void OnRequestBattleFinishSuccess(string result)
	{
		BattleFinishResult battleFinishResult = MzConverter.JsonToObject<BattleFinishResult>(result);
		this._sendRqStartSuccess = false;
		if (battleFinishResult.reward != null)
		{
			GameManager.playerUser.AddReward(battleFinishResult.reward);
		}
		float time = 0f;
		if (this.isWin)
		{
			time = BattleCubeManager.staticScript.ComeAndGetYourLove();
			PhongLangDoManager.StaticScript.KillEnemy(this.listMob.Count);
		}
		else
		{
			BattleCubeManager.staticScript.DisableAllCube();
		}
		if (this.isWin)
		{
			if (BattleMapManager._typeBattle == TypeBattle.PhongLangDoBoss)
			{
				base.StartCoroutine(this.ShowBattleNextWhenSuccess(time));
			}
			else
			{
				if (PhongLangDoManager.StaticScript.AttackBoss && BattleMapManager.staticScript.LoadMap(BattleManager.StaticScript.ListBattleWillDisplay[0].Map, 5))
				{
					BattleManager.StaticScript.ResetCharToTelePoint();
				}
				base.StartCoroutine(this.WaitBeforeContinue(time));
				BattleMapManager.staticScript.ReCreateMob();
			}
		}
		else
		{
			BattleManager.StaticScript.ShowNextBattle();
		}
	}

	/// <summary>
	/// Moves on after the given delay, letting the cube pickup finish first.
	/// </summary>
	private IEnumerator ShowBattleNextWhenSuccess(float time)
	{
		yield return new WaitForSeconds(time);
		BattleManager.StaticScript.ShowNextBattle();
		yield break;
	}

	private IEnumerator WaitBeforeContinue(float time)
	{
		yield return new WaitForSeconds(time);
		base.StartCoroutine(this.ReloadData());
		yield break;
	}

	/// <summary>
	/// Resets the event manager's status to None and stops pending waits. If playback was cut
	/// short, its reward is still logged and added.
	/// </summary>
	public override void OnDestroyObj(object sender, object data)
	{
		base.OnDestroyObj(sender, data);
		PhongLangDoManager.StaticScript.Stt = PldStatus.None;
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

	/// <summary>
	/// Hands the mob and boss ids to BattleManager with this controller as handler, then calls
	/// ShowBattleImportant.
	/// </summary>
	public void ShowBattlePld(System.Collections.Generic.List<string> mobId, System.Collections.Generic.List<string> bossId)
	{
		BattleManager.StaticScript.ShowBattlePhongLangDo(mobId, bossId, this);
		BattleManager.StaticScript.ShowBattleImportant();
	}
}

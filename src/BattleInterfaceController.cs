/*
 * Base for battle controllers. It holds empty virtual hooks for subclasses to override, plus
 * RequestStartBattle, which posts a JSON start request and sends the reply to the success or
 * failure hook. The protected fields, such as isBattlePlaying, are shared state for subclasses.
 */
using System.Collections.Generic;
using UnityEngine;

public class BattleInterfaceController : MonoBehaviour
{
	protected bool isWin;

	protected bool _sendRqStartSuccess;

	protected bool isBattlePlaying;

	protected string nameMob = string.Empty;

	public virtual void OnLoadSuccess(object sender, object data)
	{
	}

	public virtual void OnStartBattle(List<string> listId, string name)
	{
	}

	public virtual void OnFinishBattle(string winner, float time)
	{
	}

	public virtual void OnRequestStartBattleResultSuccess(string result)
	{
	}

	public virtual void OnRequestStartBattleResultFail(RequestResult result)
	{
	}

	public virtual void RunToEnemySuccess()
	{
	}

	public virtual void OnDestroyObj(object sender, object data)
	{
	}

	public virtual void OnResendHit(object sender, object data)
	{
	}

	/// <summary>
	/// Builds the JSON body by concatenation: mob_ids is the list as MzConverter.ToJson writes it,
	/// mode is the enum's name and map_id is the given id. added is inserted unchanged before the
	/// closing brace, so it must be empty or begin with a comma followed by valid JSON members.
	/// </summary>
	public void RequestStartBattle(List<string> listMod, string mapId, CombatMode mode, string url, string added = "")
	{
		string str =string.Concat(new object[] { "{\"mob_ids\":", MzConverter.ToJson(listMod), ",\"mode\":\"", mode, "\",\"map_id\":\"", mapId, "\"", added, "}" });
		// Posts without a loading screen; the reply goes through the private adapters below to the
		// virtual hooks.
		base.StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(url, str, new RequestResponseSuccess(this.OnRequestSuccess), new RequestResponseFailure(this.OnRequestFail), false, -1));
	}

	/// <summary>
	/// Adapter that hands the failure result to the overridable hook.
	/// </summary>
	private void OnRequestFail(RequestResult result)
	{
		this.OnRequestStartBattleResultFail(result);
	}

	private void OnRequestSuccess(string result)
	{
		this.OnRequestStartBattleResultSuccess(result);
	}
}

/*
 * Posts a damage value to the clan boss fight endpoint and passes the raw response string to the
 * caller's callback.
 */
using UnityEngine;

public class ClanBossController : MonoBehaviour {
	public static ClanBossController StaticScript;

	private RequestResponseSuccess _onRequestFightBossSuccess;

	void Awake(){
		StaticScript = this;
	}
	public void SendDmgAtkBoss(int dmg,RequestResponseSuccess onRequestFightBossSuccess ){
		// One field holds the callback, so a second call before the first reply arrives sends that
		// reply to the newer callback.
		_onRequestFightBossSuccess = onRequestFightBossSuccess;

		JSONObject value = new JSONObject ();
		value.AddField ("damage", dmg);
		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlClanBossFight, value.ToString (), OnRequestSuccess));
	}

	void OnRequestSuccess(string result)
	{
		if (_onRequestFightBossSuccess != null)
			_onRequestFightBossSuccess (result);
	}

}

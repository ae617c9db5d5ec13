/*
 * Sends a hand-typed request to the in-game API, with the path appended to GameAPI.inGameUrl. It
 * is a POST when the body box has text, otherwise a GET, and it logs the response text or the
 * failure's raw data.
 */
using UnityEngine;

public class DebugConsole : MonoBehaviour
{
	public UIInput txtUrl;

	public UIInput txtBody;

	public void OnClickSend()
	{
		string url = GameAPI.inGameUrl + txtUrl.value;
		string text = txtBody.value;
		if (!string.IsNullOrEmpty(txtBody.value))
		{
			StartCoroutine(RequestManager.staticScript.RequestPost(url, text, OnSuccess));
		}
		else
		{
			StartCoroutine(RequestManager.staticScript.RequestGet(url, OnSuccess, OnFailure));
		}
	}

	private void OnSuccess(string result)
	{
		Debug.Log(result);
	}

	private void OnFailure(RequestResult result)
	{
		Debug.Log(result.RawData);
	}
}

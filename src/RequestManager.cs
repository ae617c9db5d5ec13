using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public delegate void RequestResponseSuccess(string result);
public delegate void RequestResponseFailure(RequestResult result);

/// <summary>
/// Calls the game API through RequestTool. An answer is the envelope
/// {"status","error","data":Base64}: on status true the success callback gets the decoded data;
/// otherwise the failure callback gets the envelope, or, where none was given, its message is shown.
/// </summary>
public class RequestManager : MonoBehaviour
{
    public static RequestManager staticScript;

    /// <summary>
    /// Codes after which the session is over (the server no longer knows the token): the player is
    /// asked to sign in again, and battle loops stop instead of retrying.
    /// </summary>
    public static List<string> endGameErrorCode = new List<string>
    {
        "error.401"
    };

    public const int NoResponseCode = 666;
    const string NoConnectionMessage = "Không thể kết nối tới máy chủ, vui lòng kiểm tra kết nối mạng và thử lại!";
    const string BadAnswerMessage = "Máy chủ trả lời không hợp lệ (mã {0}), vui lòng thử lại sau!";
    const string UnknownErrorMessage = "Có lỗi xảy ra (mã {0}), vui lòng thử lại sau!";

    /// <summary>
    /// Requests that hold the loading screen; it hides when the last one ends.
    /// </summary>
    private int loadingCount;

    void Awake()
    {
        staticScript = this;
    }

    #region REQUESTS

    public IEnumerator RequestGet(string url, RequestResponseSuccess onSuccess, RequestResponseFailure onFailure = null, int timeOut = -1)
    {
        yield return StartCoroutine(Send(HTTPMethods.Get, url, string.Empty, onSuccess, onFailure, true, true, timeOut));
    }

    public IEnumerator RequestPost(string url, string data, RequestResponseSuccess onSuccess, RequestResponseFailure onFailure = null, int timeOut = -1)
    {
        yield return StartCoroutine(Send(HTTPMethods.Post, url, data, onSuccess, onFailure, true, true, timeOut));
    }

    /// <summary>
    /// A failure callback of the success type gets the error's message. The long time-out keeps a
    /// call with two nulls on the form above.
    /// </summary>
    public IEnumerator RequestPost(string url, string data, RequestResponseSuccess onSuccess, RequestResponseSuccess onFailureMessage, long timeOut)
    {
        RequestResponseFailure onFailure = null;
        if (onFailureMessage != null)
            onFailure = (RequestResult result) => { onFailureMessage(ReadError(result).message); };
        yield return StartCoroutine(Send(HTTPMethods.Post, url, data, onSuccess, onFailure, true, true, (int)timeOut));
    }

    /// <summary>
    /// For background calls: no loading screen, and a failure without a failure callback is only
    /// logged unless showError is set.
    /// </summary>
    public IEnumerator RequestGetWithoutLoadingScreen(string url, RequestResponseSuccess onSuccess, RequestResponseFailure onFailure = null, bool showError = false, int timeOut = -1)
    {
        yield return StartCoroutine(Send(HTTPMethods.Get, url, string.Empty, onSuccess, onFailure, false, showError, timeOut));
    }

    public IEnumerator RequestPostWithoutLoadingScreen(string url, string data, RequestResponseSuccess onSuccess, RequestResponseFailure onFailure = null, bool showError = false, int timeOut = -1)
    {
        yield return StartCoroutine(Send(HTTPMethods.Post, url, data, onSuccess, onFailure, false, showError, timeOut));
    }

    /// <summary>
    /// For an address that answers plain JSON, not the envelope: the text goes to the callback as
    /// it came. Nothing is called when there is no answer.
    /// </summary>
    public IEnumerator MakeARequestNonDecode(HTTPMethods method, string url, string data, RequestResponseSuccess onSuccess)
    {
        yield return StartCoroutine(SendNonDecode(method, url, data, onSuccess));
    }

    #endregion

    #region HANDLING

    /// <summary>
    /// Runs on this object, so a caller that is closed meanwhile cannot leave the loading screen
    /// on.
    /// </summary>
    IEnumerator Send(HTTPMethods method, string url, string data, RequestResponseSuccess onSuccess, RequestResponseFailure onFailure, bool withLoadingScreen, bool showError, int timeOut)
    {
        if (withLoadingScreen)
            BeginLoading(url);
        RequestTool tool = new RequestTool();
        yield return StartCoroutine(tool.RequestServer(method, url, data, timeOut));
        if (withLoadingScreen)
            EndLoading();

        RequestResult result = ReadResult(tool);
        if (result.status)
        {
            if (onSuccess != null)
                onSuccess(result.GetDataDecoded);
        }
        else
        {
            HandleFailure(url, result, onFailure, showError);
        }
    }

    IEnumerator SendNonDecode(HTTPMethods method, string url, string data, RequestResponseSuccess onSuccess)
    {
        BeginLoading(url);
        RequestTool tool = new RequestTool();
        yield return StartCoroutine(tool.RequestServer(method, url, data));
        EndLoading();
        if (tool.statusCode != NoResponseCode && tool.result != null && onSuccess != null)
            onSuccess(tool.result);
    }

    /// <summary>
    /// The envelope of the answer; no answer, or one that is not an envelope, gives a failure
    /// whose message can be shown.
    /// </summary>
    static RequestResult ReadResult(RequestTool tool)
    {
        if (tool.statusCode == NoResponseCode || string.IsNullOrEmpty(tool.result))
            return MakeFailure(NoResponseCode, NoConnectionMessage);

        RequestResult result = null;
        try
        {
            result = MzConverter.JsonToObject<RequestResult>(tool.result);
        }
        catch (Exception e)
        {
            DebugManager.staticScript.DebugLogError("Answer is not an envelope: " + e.Message + "\n" + tool.result);
        }
        if (result == null)
            return MakeFailure(tool.statusCode, string.Format(BadAnswerMessage, tool.statusCode));
        return result;
    }

    /// <summary>
    /// A failure envelope built on the client, in the server's form.
    /// </summary>
    public static RequestResult MakeFailure(int error, string message)
    {
        RequestDataError dataError = new RequestDataError
        {
            error = new RequestErrorMessage { code = "error." + error, message = message }
        };
        string json = MzConverter.ToJson(dataError);
        return new RequestResult
        {
            status = false,
            error = error,
            data = Convert.ToBase64String(Encoding.UTF8.GetBytes(json))
        };
    }

    void HandleFailure(string url, RequestResult result, RequestResponseFailure onFailure, bool showError)
    {
        RequestErrorMessage error = ReadError(result);
        DebugManager.staticScript.DebugLogError(string.Format("Request failed: {0}\nError: {1} {2} {3}", url, result.error, error.code, error.message));

        bool endGame = endGameErrorCode.Contains(error.code) && !string.IsNullOrEmpty(ServerManager.token);
        if (endGame)
        {
            SystemManager.staticScript.ConfirmMessage.ShowMessage(error.message, ServerManager.staticScript.LogoutImmidiately);
        }

        if (onFailure != null)
            onFailure(result);
        else if (showError && !endGame)
            ShowErrorMessage(result);
    }

    /// <summary>
    /// The error object of a failure; one that cannot be read gets a message made from the code.
    /// </summary>
    static RequestErrorMessage ReadError(RequestResult result)
    {
        RequestErrorMessage error = null;
        try
        {
            error = result.errorMessage;
        }
        catch (Exception)
        {
        }
        if (error == null)
            error = new RequestErrorMessage();
        if (string.IsNullOrEmpty(error.code))
            error.code = "error." + result.error;
        if (string.IsNullOrEmpty(error.message))
            error.message = string.Format(UnknownErrorMessage, result.error);
        return error;
    }

    public static void ShowErrorMessage(RequestResult result)
    {
        SystemManager.staticScript.DialogMessage.ShowMessage(ReadError(result).message);
    }

    void BeginLoading(string url)
    {
        loadingCount++;
        if (loadingCount == 1 && SystemManager.staticScript != null && SystemManager.staticScript.LoadingScreen != null)
            SystemManager.staticScript.LoadingScreen.SetActive(true, url);
    }

    void EndLoading()
    {
        loadingCount = Mathf.Max(0, loadingCount - 1);
        if (loadingCount == 0 && SystemManager.staticScript != null && SystemManager.staticScript.LoadingScreen != null)
            SystemManager.staticScript.LoadingScreen.SetActive(false);
    }

    #endregion
}

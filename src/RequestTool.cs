/*
 * Wraps one BestHTTP request as a Unity coroutine. RequestServer builds a GET or POST with JSON
 * content type, user-agent and optional token headers, sends it, then yields once per frame until
 * the callback sets requestDone. HandleRequest passes the listed request states to
 * OnRequestFinished, which stores the response and status code, using
 * RequestManager.NoResponseCode when there is no response. Callers read result and statusCode
 * after the coroutine ends. requestDone and dataResponse are shared fields, so one instance should
 * run one request at a time.
 */
using BestHTTP;
using System;
using System.Collections;
using UnityEngine;

public class RequestTool
{
    public string result;
    public enum HttpRequestType { Get = 1, Post = 2 }

    private bool requestDone;
    public int statusCode;
    private HTTPResponse dataResponse;

    /// <summary>
    /// Timeout in seconds, used when RequestServer gets a timeOut of zero or less.
    /// </summary>
    private int connectionTimeOut = 60;

    public HTTPMethods httpMethods { get; set; }

    public string requestUrl { get; set; }

    public string requestData { get; set; }

    private void OnRequestFinished(HTTPRequest request, HTTPResponse response)
    {
        dataResponse = response;

        if (response != null)
        {
            statusCode = response.StatusCode;
        }
        else
        {
            statusCode = RequestManager.NoResponseCode;
        }
        requestDone = true;
    }

    public IEnumerator RequestServer(HTTPMethods type, string url, string body, int timeOut = -1)
    {
        httpMethods = type;
        requestUrl = url;
        requestData = body;

        // Cleared before sending so the wait loop does not end at once on a flag left set by a
        // previous request.
        requestDone = false;

        HTTPRequest request;

        if (type == HTTPMethods.Get)
        {
            request = new HTTPRequest(new Uri(url), HTTPMethods.Get, (req, resp) =>
            {
                HandleRequest(req, resp);
            });
        }
        else
        {
            request = new HTTPRequest(new Uri(url), HTTPMethods.Post, (req, resp) =>
            {
                HandleRequest(req, resp);
            });
            // POST bodies go out as a field named "data", not as the raw request body.
            request.AddField("data", requestData);
        }

        request.AddHeader("Content-Type", "application/json");

        request.AddHeader("User-Agent", ServerManager.username + "_" + MzUtilities.Base64Encode(ServerManager.operatingSystem));
        if (!string.IsNullOrEmpty(ServerManager.token))
        {
            request.AddHeader("token", ServerManager.token);
        }

        // A timeOut of 10 gives a 10 second timeout, while the default -1 falls back to 60
        // seconds.
        if (timeOut > 0)
        {
            request.Timeout = TimeSpan.FromSeconds(timeOut);
        }
        else
        {
            request.Timeout = TimeSpan.FromSeconds(connectionTimeOut);
        }

        request.Send();

        // The wait ends only when HandleRequest reaches OnRequestFinished.
        while (!requestDone)
        {
            yield return null;
        }

        // When there is no response, result keeps whatever value it had before and only an error
        // is logged.
        if (dataResponse != null)
        {
            result = dataResponse.DataAsText;
        }
        else
        {
            if (type == HTTPMethods.Get)
            {
                DebugManager.staticScript.DebugLogError(string.Format("RequestGet has failed! \nUrl: {0}\nStatusCode: {1}", url, statusCode));
            }
            else
            {
                DebugManager.staticScript.DebugLogError(string.Format("RequestPost has failed!\nUrl: {0} \nBody: {1} \nStatusCode: {2}", url, body, statusCode));
            }
        }
    }

    private void HandleRequest(HTTPRequest req, HTTPResponse resp)
    {
        // Both timeout states log a message first, and then every listed state calls
        // OnRequestFinished.
        switch (req.State)
        {
            case HTTPRequestStates.Finished:
                OnRequestFinished(req, resp);
                break;

            case HTTPRequestStates.Error:
                OnRequestFinished(req, resp);
                break;

            case HTTPRequestStates.Aborted:
                OnRequestFinished(req, resp);
                break;

            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                OnRequestFinished(req, resp);
                break;

            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                OnRequestFinished(req, resp);
                break;
        }
    }
}

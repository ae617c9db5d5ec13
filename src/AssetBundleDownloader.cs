using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// Where asset bundles come from: the address and version that the version check gives
/// (CheckingVersionData.asset), and the download of one file under that address.
/// </summary>
public static class AssetBundleDownloader
{
    public static string baseAssetBundleUrl;

    public static string version;

    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

    /// <summary>
    /// Gets baseAssetBundleUrl/path and hands over its JSON (taken out of the server's envelope
    /// when it comes in one), or null when there is no address, no such file or no answer.
    /// </summary>
    public static IEnumerator Download(string path, Action<string> onDone)
    {
        if (string.IsNullOrEmpty(baseAssetBundleUrl))
        {
            onDone(null);
            yield break;
        }
        string url = baseAssetBundleUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        bool finished = false;
        string answer = null;
        MainThread.BeginPending();
        Get(url).ContinueWith(task =>
        {
            string text = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
            MainThread.Post(() =>
            {
                answer = text;
                finished = true;
            });
            MainThread.EndPending();
        });
        while (!finished)
        {
            yield return null;
        }
        onDone(Unwrap(answer));
    }

    static async Task<string> Get(string url)
    {
        try
        {
            using (HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false))
            {
                if (!response.IsSuccessStatusCode)
                {
                    return null;
                }
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    // {"status":true,"data":"<Base64>"} gives the decoded data, a failure envelope null, and any
    // other JSON itself.
    static string Unwrap(string answer)
    {
        if (string.IsNullOrEmpty(answer))
        {
            return null;
        }
        JToken token;
        try
        {
            token = JToken.Parse(answer);
        }
        catch (Exception)
        {
            return null;
        }
        JObject envelope = token as JObject;
        if (envelope != null && envelope["status"] != null && envelope["data"] != null && envelope["data"].Type == JTokenType.String)
        {
            if (envelope["status"].Type != JTokenType.Boolean || !(bool)envelope["status"])
            {
                return null;
            }
            return MzUtilities.Base64Decode((string)envelope["data"]);
        }
        return answer;
    }
}

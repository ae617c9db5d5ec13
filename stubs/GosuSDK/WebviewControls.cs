// Stand-in for the publisher SDK's web view panel (WebviewControls): a social sign-in "loads" the
// provider's page by POSTing this device's id to it; a payment page answers that nothing was paid.
using System;
using com.gosu.gosuSDK;
using UnityEngine;

public class WebviewControls : MonoBehaviour
{
    public void OauthLogin(string url, Action<bool, PROFILE> result, string name)
    {
        GosuSDK.Call(url, answer => GosuSDK.DeliverProfile(answer, result), "device_id", SystemInfo.deviceUniqueIdentifier);
    }

    /// <summary>rect is the game's Anchor_Rec (screen insets of the page), a type of the game's
    /// own scripts, which this assembly cannot name.</summary>
    public void payment(string url, object rect, Action<CODE_ERROS> result)
    {
        MainThread.Post(() => result(GosuSDK.PaymentAnswer()));
    }
}

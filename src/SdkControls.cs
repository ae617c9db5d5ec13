/*
 * Central controller for the account popups. Start registers the instance as It, initialises
 * GosuSDK with the config text and restores the quick-account flag. Each show method destroys the
 * popup in obActive and instantiates a prefab as a child, so at most one popup exists at a time.
 * login restores a saved session through a token refresh and profile fetch. vaogame saves the
 * profile as JSON and raises onLoginComplete, and showPayment fetches the balance before opening
 * the purchase popup.
 */
using com.gosu.gosuSDK;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raised by vaogame with the username, user id, payment flag and current access token.
/// </summary>
public delegate void OnLoginComplete(BackProfile profile);
public delegate void OnPaymentComplete(CODE_ERROS code);

public class SdkControls : MonoBehaviour
{
    public static event OnLoginComplete onLoginComplete;
    public static event OnPaymentComplete onPayment;

    public TextAsset txtConfig;

    public static SdkControls It;

    /// <summary>
    /// The single popup currently shown; every show method and closePop destroy it before replacing
    /// or clearing it.
    /// </summary>
    GameObject obActive;

    public GameObject obMessage;
    public GameObject obLogin;

    public GameObject obWebview;

    public GameObject obTaikhoan;

    public GameObject obNhapSdt;

    public GameObject obNhapCode;

    public GameObject obLienkettaikhoan;

    public GameObject obPayment;

    public GameObject obNapThe;

    /// <summary>
    /// Looked up through CameraManager on every access; the purchase popup uses it to convert its
    /// corner sprites to screen coordinates.
    /// </summary>
    public Camera cmr { get { return CameraManager.staticScript.CameraObj.GetComponent<Camera>(); } }

    /// <summary>
    /// Filled by login, registration, OAuth or token refresh; the other panels read and update it
    /// through It.
    /// </summary>
    public PROFILE _profile;

    public bool isRegFastAccount;
    /// <summary>
    /// Phone number accepted by the phone panel and read by the code panel.
    /// </summary>
    public string sdt;

    public Sprite iconGame;
    public string gameName;

    public float scale;
    private void Awake()
    {
    }
    // Use this for initialization
    void Start()
    {
        It = this;
        GosuSDK.Init(this, txtConfig.text.ToString());
        if (PlayerPrefs.HasKey("RegFastAcount"))
        {
            // bool.Parse ignores case. LoginControls and NhapCodeControls write only "true" and
            // "false" to this key.
            isRegFastAccount = bool.Parse(PlayerPrefs.GetString("RegFastAcount"));
        }
        else
        {
            isRegFastAccount = false;
        }
    }

    public void login()
    {
        Debug.Log(PlayerPrefs.HasKey("profile"));
        // An empty string counts as no session, because logoOut clears the key to empty rather
        // than deleting it.
        if (!PlayerPrefs.HasKey("profile") || PlayerPrefs.GetString("profile") == string.Empty)
        {
            showLogin();
        }
        else
        {
            string profileback = PlayerPrefs.GetString("profile");
            var profile = SimpleJSON.JSONNode.Parse(profileback);
            // Rebuilds the four fields that vaogame saves. Only the token is sent for refresh; the
            // username is used here just for logging.
            BackProfile pro = new BackProfile { userID = profile["userID"], username = profile["username"], enablePayment = profile["enablePayment"].AsInt, accecstoken = profile["accecstoken"] };
            if (DebugManager.staticScript.DebugModeEnabled)
            {
                Debug.Log(pro.username);
            }

            // A refreshed session opens the account panel with the new profile; any failure falls
            // back to the login panel.
            StartCoroutine(refertoken(pro.accecstoken, (result)
                =>
            {
                if (result)
                {
                    showTaikhoan();
                }
                else
                {
                    showLogin();
                }
            }));
        }
    }

    public void onPaymentDone(CODE_ERROS _code)
    {
        onPayment(_code);
    }

    public void shownapThe()
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obNapThe);
    }

    public void closePop()
    {
        NGUITools.Destroy(obActive);
    }
    public void logoOut()
    {
        PlayerPrefs.SetString("profile", string.Empty);
        NGUITools.Destroy(obActive);
    }

    /// <summary>
    /// Posts the stored token and reports false on a network error, on a missing token or when the
    /// profile request fails. It reports true only after the new token and profile are stored.
    /// </summary>
    IEnumerator refertoken(string token, System.Action<bool> result)
    {
        WWWForm wform = new WWWForm();
        wform.AddField("access_token", token);
        wform.AddField("AllowCheck", 1);

        string apiUrl = "https://id.gosu.vn/auth/FreshToken";
        WWW wrequest = new WWW(apiUrl, wform);
        yield return wrequest;

        if (wrequest.error == null)
        {
            if (DebugManager.staticScript.DebugModeEnabled)
            {
                Debug.Log("FreshToken response received");
            }
            var data = SimpleJSON.JSONNode.Parse(wrequest.text);
            // A token equal to the text "null" is treated the same as an empty or missing one.
            if (data["access_token"] == "null" || string.IsNullOrEmpty((string)data["access_token"]))
            {
                result(false);
            }
            else
            {
                if (DebugManager.staticScript.DebugModeEnabled)
                {
                    Debug.Log("access_token received");
                }

                // Nested coroutine: result is called from inside its callback, so the caller waits
                // for both requests.
                StartCoroutine(GosuSDK.requestProfile((string)data["access_token"], (res, Prof)
                    =>
                    {
                        if (res)
                        {

                            // The new token goes into GosuSDK only after the profile arrived, so
                            // vaogame later saves a token that matches _profile.
                            GosuSDK.accecstoken = data["access_token"];
                            _profile = Prof;
                            if (DebugManager.staticScript.DebugModeEnabled)
                            {
                                Debug.Log("access_token updated");
                            }
                            result(true);
                        }
                        else
                        {

                            result(false);
                        }
                    }));
            }
        }
        else
        {
            result(false);
        }
    }

    public void showLienkettaikhoan()
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obLienkettaikhoan);
    }
    /// <summary>
    /// Replaces the current popup with the webview for the provider URL. On failure the webview
    /// stays open and nothing else changes.
    /// </summary>
    public void loginOuth(string url, string name)
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obWebview);
        obActive.GetComponent<WebviewControls>().OauthLogin(url, (result, profile) =>
        {

            if (result)
            {
                _profile = profile;
                showTaikhoan();
            }
        }, name);
    }

    public void showTaikhoan()
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obTaikhoan);
    }

    public void showLogin()
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obLogin);
    }

    public void showNhapSdt()
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obNhapSdt);
    }


    public void showNhapCode()
    {
        NGUITools.Destroy(obActive);
        obActive = NGUITools.AddChild(gameObject, obNhapCode);
    }

    /// <summary>
    /// The purchase popup is created only inside the balance callback, with amout passed both as
    /// price and as amount. When the purchase finishes, the popup closes, its message is shown and
    /// result receives the code.
    /// </summary>
    public void showPayment(string orderID, string oderInfo, int amout, System.Action<CODE_ERROS> result)
    {
        StartCoroutine(GosuSDK.requesGosu(_profile.UserName, (code) =>
        {
            Debug.Log(code.Balance);
            NGUITools.Destroy(obActive);
            obActive = NGUITools.AddChild(gameObject, obPayment);
            obActive.GetComponent<ThongBaoMuaVatPhamControls>().Init(code.Balance, amout, orderID, oderInfo, amout,
                (CODE_ERROS res) =>
            {
                closePop();
                showMessage(res.message);
                result(res);
            });
        }));

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showMessage(string message)
    {
        SystemManager.staticScript.ConfirmMessage.ShowMessage(message);
    }

    public void ValtenoLogout()
    {
        logoOut();
    }

    public void vaogame()
    {

        NGUITools.Destroy(obActive);
        // The same four fields go to listeners as pros and to PlayerPrefs as JSON, which login
        // later parses back.
        BackProfile pros = new BackProfile { username = _profile.UserName, userID = _profile.UserID, enablePayment = _profile.EnablePayment, accecstoken = GosuSDK.accecstoken };
        SimpleJSON.JSONClass profile = new SimpleJSON.JSONClass();
        profile["username"] = _profile.UserName;
        profile["userID"] = _profile.UserID;
        profile["enablePayment"].AsInt = _profile.EnablePayment;
        profile["accecstoken"] = GosuSDK.accecstoken;
        if (DebugManager.staticScript.DebugModeEnabled)
        {
            Debug.Log(_profile.UserName);
        }
        PlayerPrefs.SetString("profile", profile.ToString());
        // Called after the profile is saved and before listeners are notified.
        GosuSDK.send_provide_id();
        onLoginComplete(pros);
    }
}

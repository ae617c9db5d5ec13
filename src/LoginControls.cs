/*
 * Drives the login and registration panel. It reads the id and password inputs and calls the
 * matching GosuSDK entry point: login, registration, quick account or OAuth. The result goes to
 * the shared SdkControls instance, which stores the profile and opens the account panel, or shows
 * a message. LoginControls.It is set in Start, and any call through It before Start has run finds
 * it null.
 */
using UnityEngine;

public class LoginControls : MonoBehaviour
{

    public UIInput lblId;
    public UIInput lblPass;

    /// <summary>
    /// Static handle to the most recently started instance; myButtonToge calls login, regAcount and
    /// change_type through it.
    /// </summary>
    public static LoginControls It;

    public UILabel lblHead;

    // Use this for initialization
    void Start()
    {
        It = this;
    }

    public void login()
    {
        // Clears the quick-account flag before validation, so a normal login attempt never keeps a
        // stale quick-account state, even when it stops at the empty-field check.
        SdkControls.It.isRegFastAccount = false;
        if (lblId.value == string.Empty || lblPass.value == string.Empty)
        {
            SdkControls.It.showMessage("Tài khoản hoặc mật khẩu không được để trống!");
            return;
        }

        // The callback runs when the SDK replies. On success the profile is stored on SdkControls
        // before showTaikhoan, because the account panel reads it in its own Start.
        com.gosu.gosuSDK.GosuSDK.login(lblId.value, lblPass.value, (result, profile)
                    =>
        {
            if (result)
            {
                SdkControls.It._profile = profile;
                SdkControls.It.showTaikhoan();
            }
            else {
                SdkControls.It.showMessage("Tài khoản hoặc mật khẩu không đúng, vui lòng nhập lại!");
            }
        });
    }

    /// <summary>
    /// Only 1 (login) and 2 (register) change the heading; any other value leaves it unchanged.
    /// </summary>
    public void change_type(int value)
    {
        if (value == 1)
        {
            lblHead.text = "Đăng nhập tài khoản";
        }
        else if (value == 2) {
            lblHead.text = "Đăng ký tài khoản";
        }
    }
    public void regAcount()
    {
        SdkControls.It.isRegFastAccount = false;
        if (lblId.value == string.Empty || lblPass.value == string.Empty)
        {
            SdkControls.It.showMessage("Tài khoản hoặc mật khẩu không được để trống!");
            return;
        }

        // Only the exact string "123456" is rejected here; every other password goes on to the
        // SDK.
        if (lblPass.value == "123456") {
            SdkControls.It.showMessage("Mật khẩu đơn giản, vui lòng đặt lại");
            return;
        }

        com.gosu.gosuSDK.GosuSDK.regAcount(lblId.value, lblPass.value, (result, profile)
                    =>
        {
            if (result)
            {
                SdkControls.It._profile = profile;
                SdkControls.It.showTaikhoan();
            }
            else {
                SdkControls.It.showMessage("Tài khoản đã được sử dụng, vui lòng tạo tài khoản mới!");
            }
        });
    }

    /// <summary>
    /// Picks the provider by the clicked GameObject's name, so a button renamed in the scene
    /// matches no branch and does nothing.
    /// </summary>
    public void loginOuth(GameObject _gobClick)
    {
        SdkControls.It.isRegFastAccount = false;
        if (_gobClick.name == "btnFacebook")
        {
            SdkControls.It.loginOuth(com.gosu.gosuSDK.GosuSDK.oauFacebook(), "Facebook");
        }
        else if (_gobClick.name == "btnGoogle")
        {
            SdkControls.It.loginOuth(com.gosu.gosuSDK.GosuSDK.oauGoogle(), "Google");

        }else if(_gobClick.name == "btnDuo")
        {
            SdkControls.It.loginOuth(com.gosu.gosuSDK.GosuSDK.oauthDuo(), "Duo");
        }
    }

    public void CallSuport()
    {
        Application.OpenURL("tel:19000000");
    }

    public void fastlogin()
    {
        // Written before the SDK replies, whatever the result. SdkControls.Start parses this key
        // into isRegFastAccount on the next launch, and NhapCodeControls writes "false" after OTP
        // verification.
        PlayerPrefs.SetString("RegFastAcount", "true");
        com.gosu.gosuSDK.GosuSDK.reg_fast_account((result, Proile)
                    =>
        {
            if (result)
            {
                // Set only on success, so TaiKhoanControls.baovetaikhoan later routes this account
                // to linking rather than phone entry.
                SdkControls.It.isRegFastAccount = true;
                SdkControls.It._profile = Proile;
                SdkControls.It.showTaikhoan();
            }
            else {
                SdkControls.It.showMessage("Có sự cố, vui lòng tạo lại!.");
            }
        });
    }

    public void support()
    {
        Application.OpenURL("http://support.example");
    }
}

/*
 * Holds the session record passed to onLoginComplete, and the account panel that shows the name
 * and the account protection button from the profile held by SdkControls.
 */
using UnityEngine;

public class BackProfile
{
    public string username{get;set;}
    public string userID {get;set;}
    public string accecstoken{get;set;} 
    public int enablePayment {get;set;}
}
public class TaiKhoanControls : MonoBehaviour {

    public UILabel lblNameTaiKhoan;
    public UIButton btnBaovetaikhoan;
    public Sprite UILockTaiKhoan;

    // Use this for initialization
    void Start()
    {
        // Only these two provider ids hide the protection button when payment is not enabled.
        if (com.gosu.gosuSDK.GosuSDK._config.providerid == "1002" || com.gosu.gosuSDK.GosuSDK._config.providerid == "2003")
        {
            btnBaovetaikhoan.gameObject.SetActive(SdkControls.It._profile.EnablePayment == 1);
        }
        // A Status of -9 shows the user id instead of the username.
        lblNameTaiKhoan.text = SdkControls.It._profile.Status != -9 ? SdkControls.It._profile.UserName : SdkControls.It._profile.UserID;
        if(SdkControls.It._profile.SmsStatus == 1)
        {
            // For an SMS-verified account the button stays visible, but it is disabled and shows
            // the lock sprite.
            btnBaovetaikhoan.enabled = false;
            btnBaovetaikhoan.GetComponentInChildren<UI2DSprite>().sprite2D = UILockTaiKhoan;
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void vaogame()
    {
        SdkControls.It.vaogame();
    }

    public void handleDoitaikhoan() {
        SdkControls.It.showLogin();
    }

    public void baovetaikhoan() {
        // Quick accounts go to account linking; all others go to phone verification.
        if (!SdkControls.It.isRegFastAccount)
        {
            SdkControls.It.showNhapSdt();
        }
        else {
            SdkControls.It.showLienkettaikhoan();
        }
    }

   
}

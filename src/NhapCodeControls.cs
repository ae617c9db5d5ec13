/*
 * OTP entry panel. It shows the phone number that the phone panel stored in SdkControls.sdt and
 * can request a code again. It submits the typed code together with the current username and that
 * number.
 */
using UnityEngine;

public class NhapCodeControls : MonoBehaviour
{

    public UILabel lblSDT;
    public UIInput txtCode;

    // Use this for initialization
    void Start()
    {
        lblSDT.text = SdkControls.It.sdt;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void handle_activeCode()
    {
        // On success the account is marked SMS-verified and no longer a quick account, both in
        // memory and in the stored "RegFastAcount" key. On false nothing changes and the panel
        // stays open.
        com.gosu.gosuSDK.GosuSDK.VerifyOTP(txtCode.value, SdkControls.It._profile.UserName, SdkControls.It.sdt, (result)=>{
            if (result) {
                PlayerPrefs.SetString("RegFastAcount", "false");
                SdkControls.It._profile.SmsStatus  = 1;
                SdkControls.It._profile.Status = 0;
                SdkControls.It.isRegFastAccount = false;
                SdkControls.It.showTaikhoan();
            }
        });
    }

    public void back() {
        SdkControls.It.showTaikhoan();
    }

    public void handle_getCode()
    {

        // Requests a code again for the same number; success only sets SmsStatus and keeps this
        // panel open.
        com.gosu.gosuSDK.GosuSDK.reg_codeactive(SdkControls.It._profile.UserName, SdkControls.It.sdt, (result)=>
        {
            if (result)
            {
                SdkControls.It._profile.SmsStatus = 1;
                Debug.Log( SdkControls.It._profile.SmsStatus);
                //active code success
            }
            else
            {
                SdkControls.It.showMessage("Có lỗi trong phần nhập tài khoản, vui lòng thử lại!");
            }
        });
    }

}

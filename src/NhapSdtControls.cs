/*
 * Phone entry panel: requests an activation code for the current username and, once the SDK
 * accepts the number, stores it and opens the code entry panel.
 */
using UnityEngine;

public class NhapSdtControls : MonoBehaviour {

    public UIInput lblsdt;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void handle_back()
    {
        {
            SdkControls.It.showTaikhoan();
        }
    }

    public void get_activeCode() {
        // Null and empty input both stop here with a prompt, before any request is made.
        if (lblsdt.value == null || lblsdt.value == string.Empty) {
            SdkControls.It.showMessage("Nhập số điện thoại!");
            return;
        }
        com.gosu.gosuSDK.GosuSDK.reg_codeactive(SdkControls.It._profile.UserName,lblsdt.value, (result)=>{

            if (result)
            {
                // Stored only after success, because NhapCodeControls reads sdt in Start to
                // display it and to resend a code.
                SdkControls.It.sdt = lblsdt.value;
                SdkControls.It.showNhapCode();
                //active code success
            }
            else
            {
                SdkControls.It.showMessage("Có lỗi, vui lòng nhập lại sđt");
            }
        });
        
    }
   
    
}

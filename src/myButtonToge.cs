/*
 * Login and register tab switch, plus a show/hide password toggle. A click on the inactive tab
 * moves the highlight sprite onto it and changes the heading through LoginControls.It. A click on
 * the active tab submits login or registration. Start sets both state fields to 1, so btnDangNhap
 * submits on the first click.
 */
using UnityEngine;

public class myButtonToge : MonoBehaviour
{

    public UIButton btnDangKy;
    public UIButton btnDangNhap;
    public UISprite backgroundActive;

    public UIInput inputAnhien;
    public UILabel lblAnhien;

    /// <summary>
    /// 1 while the login tab is active, 2 while the register tab is active.
    /// </summary>
    int OnButtonActive;
    /// <summary>
    /// 1 while the input masks its text, 2 while it shows it.
    /// </summary>
    int anHien;

    void Start()
    {
        anHien = 1;
        OnButtonActive = 1;
    }

    public void changeAnhien()
    {
        if (anHien == 1)
        {
            lblAnhien.text = "Hiện";
            // UpdateLabel redraws the already typed text in the new input mode.
            inputAnhien.inputType = UIInput.InputType.Standard;
            inputAnhien.UpdateLabel();
            anHien = 2;
        }
        else if (anHien == 2)
        {
            lblAnhien.text = "Ẩn";
            inputAnhien.inputType = UIInput.InputType.Password;
            inputAnhien.UpdateLabel();
            anHien = 1;
        }
    }

    void Update()
    {

    }

    public void OnClick(GameObject _btn)
    {
        if (_btn.name == "btnDangNhap")
        {
            if (OnButtonActive == 1)
            {
                //this is login
                LoginControls.It.login();
            }
            else
            {

                OnButtonActive = 1;
                // Re-parenting and zeroing localPosition centres the highlight on the chosen tab.
                backgroundActive.transform.parent = btnDangNhap.transform;
                backgroundActive.transform.localPosition = new Vector3(0, 0);

                LoginControls.It.change_type(1);
            }

        }
        else if (_btn.name == "btnDangKy")
        {
            if (OnButtonActive == 2)
            {
                //this is register
                LoginControls.It.regAcount();
            }
            else
            {

                OnButtonActive = 2;
                backgroundActive.transform.parent = btnDangKy.transform;
                backgroundActive.transform.localPosition = new Vector3(0, 0);
                LoginControls.It.change_type(2);
            }
        }
        else
        {
            // Any other sender is only logged.
            Debug.Log(_btn.name);
        }


    }
}

/*
 * Purchase confirmation popup. Init shows the balance and game info, then creates the order
 * through GosuSDK. When the order code is positive it opens a payment webview inside the rectangle
 * marked by two corner sprites. The webview result goes back to the callback from
 * SdkControls.showPayment, and Anchor_Rec carries the edge insets.
 */
using UnityEngine;

public class ThongBaoMuaVatPhamControls : MonoBehaviour {

    [Header("UI")]
    //ui
    public UILabel lblName;
    public UILabel lblCoint;
    public UILabel lblGoi;

    public UI2DSprite iconGame;
    public UILabel lblNamegame;
    public UILabel lblGosu;

    public UILabel lblMessage;

    public UISprite point_leftbottom;
    public UISprite point_rightTop;

    public GameObject obWebview;

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {
    }

    public void Init(int gosuCurrent, int lblPrice,  string orderId, string orderInfo, int amout, System.Action<CODE_ERROS> result)
    {
        // A balance of -1 is shown as 0.
        lblGosu.text = string.Format("{0} Gosu", gosuCurrent == -1 ? 0 : gosuCurrent);
        iconGame.sprite2D = SdkControls.It.iconGame;
        lblNamegame.text = SdkControls.It.gameName;

        StartCoroutine(com.gosu.gosuSDK.GosuSDK.handle_Order(orderId, orderInfo, amout, (resu)=>{
            // A zero or negative order code leaves the popup open without a webview.
            if (resu.code > 0)
            {
                obWebview.GetComponent<WebviewControls>().payment(resu.message, rect_webview(), (resulod)
                    =>
                {
                    result(resulod);
                });
            }
        }));
    }

    public void Payment(string url)
    {
       
    }

    /// <summary>
    /// Converts the two corner sprites to screen pixels and returns their distances from each
    /// screen edge. Screen y grows upward, so top is the height minus the right-top y, while bottom
    /// is the left-bottom y. Example: on a 1080-high screen, corners at y 900 and 200 give top 180
    /// and bottom 200.
    /// </summary>
    public Anchor_Rec rect_webview() {
        
        Vector3 p_rt = SdkControls.It.cmr.WorldToScreenPoint(point_rightTop.transform.position);
        Vector3 p_lb = SdkControls.It.cmr.WorldToScreenPoint(point_leftbottom.transform.position);

        Anchor_Rec anchos = new Anchor_Rec{ top = UniWebViewHelper.screenHeight - p_rt.y, bottom = p_lb.y, left = p_lb.x,right = UniWebViewHelper.screenWidth - p_rt.x};

        return anchos;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Close()
    {
        SdkControls.It.closePop();
    }
    public void NapThe()
    {
        SdkControls.It.shownapThe();
    }
}
public class Anchor_Rec { 
    public float top { get; set; }
    public float bottom { get; set; }
    public float left { get; set; }
    public float right { get; set; }
}

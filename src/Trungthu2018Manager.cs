/*
 * Owns the staged crafting event menu and wires the current-tier and next-tier panels to the tier
 * list from the server config. Opening the menu requests the config, stores it in the game data
 * and, unless a countdown or finished claim is in progress, resets the chain to the first tier.
 * Reset loads tier n into the current panel and tier n+1 into the next panel, hiding the next
 * panel on the last tier. Closing the menu moves it off screen instead of disabling it, and
 * reopening restores the cached position. The static me reference lets the step panels restart the
 * chain.
 */
using UnityEngine;

public class Trungthu2018Manager : MzMenuController
{
    public enum QuytrinhLambanh
    {
        BANH_THUONG,
        BANH_DAUXANH,
        BANH_THAPCAP,
        BANH_HAOHANG,
        BANH_CHITON
    }

    /// <summary>
    /// Set in Awake; the step panels call Reset through it.
    /// </summary>
    public static Trungthu2018Manager me;

    public GameObject lblMotaSukien;

    //cache position
    private Vector3 hidePosition = new Vector3(-2000, 0, 0);
    private bool hasEnablePosition;
    private Vector3 enablePosition;

    private Trungthu2018Config eventConfig;

    public GameObject objectBuocHientai;
    public GameObject objectBuocKetiep;

    private void Awake()
    {
        me = this;

        // While needEnable is true, DisableMenu hides by moving rather than by deactivating.
        needEnable = true;
    }

    private void Start()
    {
        // The object starts deactivated after Awake has already stored the instance.
        if (gameObject.activeInHierarchy)
        {
            gameObject.SetActive(false);
        }
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);

        if (hasEnablePosition)
        {
            transform.localPosition = enablePosition;
        }

        // request config
        StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlEventTrungthu2018Config, RequestConfigSuccess));
    }

    public override void DisableMenu()
    {
        if (!needEnable)
        {
            base.DisableMenu();
        }
        else
        {
            // Caches the visible position so EnableMenu can bring the menu back to it.
            enablePosition = transform.localPosition;
            hasEnablePosition = true;

            //off
            transform.position = hidePosition;
        }
    }

    private void RequestConfigSuccess(string result)
    {
        JSONObject jssconfig = new JSONObject(result);
        eventConfig = MzConverter.JsonToObject<Trungthu2018Config>(jssconfig.GetField("config").ToString());


        // config
        GameManager.gameData.event_trungthu_2018 = eventConfig;
        UpdateTopBanner();

        Trungthu2018CurrentStep scStepCurrent = objectBuocHientai.GetComponent<Trungthu2018CurrentStep>();
        // A current panel that is counting down or holding an unclaimed result keeps its state
        // across config reloads; only NONE or BAT_DAU triggers a reset.
        bool isNewState = (scStepCurrent.trangthai != Trungthu2018CurrentStep.QuytrinhNaubanh.CHO_DOI &&
                            scStepCurrent.trangthai != Trungthu2018CurrentStep.QuytrinhNaubanh.HOAN_TAT &&
                            scStepCurrent.trangthai != Trungthu2018CurrentStep.QuytrinhNaubanh.HOAN_TAT_NGAY);
        if(isNewState)
        {
            Reset(QuytrinhLambanh.BANH_THUONG);
        }
    }

    private void UpdateTopBanner()
    {
        System.DateTime dtStart = SuKienManager.StaticScript.GetTimeStartEvent(SuKienManager.EventMenu.TRUNGTHU_2018);
        System.DateTime dtEnd = SuKienManager.StaticScript.GetTimeEndEvent(SuKienManager.EventMenu.TRUNGTHU_2018);
        lblMotaSukien.GetComponent<UILabel>().text = string.Format("{0}: {1} {2} {3} \n {4}",
                GameText.EVT_MULTI_EVENT_TIMEOPEN, MzConverter.EventTimeToString(dtStart), GameText.EVT_MULTI_EVENT_TO, MzConverter.EventTimeToString(dtEnd), GameText.EVT_MULTI_EVENT_COLLEC_TO_GETREWARD);
    }

    public void Reset(QuytrinhLambanh buocHientai)
    {
        int currentIndex = (int)buocHientai;
        // The enum value is used directly as a position in item_exchange, e.g. BANH_DAUXANH picks
        // entry 1.
        Trungthu2018ExchangeConfig exConfig = eventConfig.item_exchange.ToArray()[currentIndex];

        objectBuocHientai.GetComponent<Trungthu2018CurrentStep>().Reset(exConfig);


        // BANH_CHITON is the last tier, so there is no next tier to show.
        if ((int)buocHientai >= (int)QuytrinhLambanh.BANH_CHITON)
        {
            objectBuocKetiep.SetActive(false);
        }
        else
        {
            objectBuocKetiep.SetActive(true);

            // GetListItemExchange also stamps every entry's index, which the panels' sprite switch
            // and requests read; the next tier is paired with the current one as its previous
            // config.
            Trungthu2018ExchangeConfig exConfig2 = eventConfig.GetListItemExchange().ToArray()[currentIndex + 1];
            objectBuocKetiep.GetComponent<Trungthu2018NextStep>().Reset(exConfig2, exConfig);
        }
    }
}

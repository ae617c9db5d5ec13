/*
 * Runs the current tier of the crafting chain as a small state machine that is reset, waits,
 * completes and pays out. Reset receives a tier config, fills the material and product displays
 * and enters BAT_DAU, where the action button is enabled only when the player holds enough
 * materials. Pressing it moves to CHO_DOI, which consumes the materials locally and starts a
 * per-second countdown in Update; reaching zero moves to HOAN_TAT, while pressing again moves
 * straight to HOAN_TAT_NGAY for gold. Both finished states post a claim, after which the manager
 * resets the chain to the first tier. The linked Trungthu2018NextStep panel is refreshed and its
 * upgrade button shown or hidden alongside this panel's info labels.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trungthu2018CurrentStep : MonoBehaviour
{
    /// <summary>
    /// NONE before any tier is loaded, BAT_DAU ready, CHO_DOI counting down, HOAN_TAT_NGAY finished
    /// early for gold, HOAN_TAT finished by the timer.
    /// </summary>
    public enum QuytrinhNaubanh
    {
        NONE,
        BAT_DAU,
        CHO_DOI,
        HOAN_TAT_NGAY,
        HOAN_TAT
    }

    public List<GameObject> listMaterialItem = new List<GameObject>();
    public GameObject itemBanh;
    public GameObject lblThoigian;
	public GameObject lblKNB;
    public GameObject lblBanh;
    public GameObject btnThuchien;
    /// <summary>
    /// Seconds left in the countdown, loaded from timeToComplete.
    /// </summary>
    public long thoigianDem;
    /// <summary>
    /// Fractional time accumulated since the last whole-second tick.
    /// </summary>
    public float thoigian1Giay;

    public GameObject buocKetiep;

    public QuytrinhNaubanh trangthai;

    private Trungthu2018ExchangeConfig config;

    private void Start()
    {
        trangthai = QuytrinhNaubanh.NONE;

        AnThongtin();
    }

    public void Reset(Trungthu2018ExchangeConfig _config)
    {
        config = _config;
        CapnhatThongtin();

        SetTrangthai(QuytrinhNaubanh.BAT_DAU);
    }

    public void CapnhatThongtin()
    {
        // All slots are hidden first so slots beyond the tier's material count stay hidden.
        for (int i = 0; i < listMaterialItem.Count; i++)
        {
            listMaterialItem[i].SetActive(false);
        }

        for (int i = 0; i < config.materials.Count; i++)
        {
            listMaterialItem[i].SetActive(true);
            GameObject item = listMaterialItem[i].transform.Find("Item").gameObject;
            ItemScript itemTemp;
            {
                ItemScript inew = new ItemScript();
                inew.parent_id = config.materials[i];
                itemTemp = inew;
            }
            item.GetComponent<ItemObjectScript>().LoadItem(itemTemp, false, string.Empty);

            GameObject lblQuantity = listMaterialItem[i].transform.Find("Label").gameObject;
            {
                ItemScript userItem = GameManager.playerUser.GetItemByParentId(config.materials[i]);

                int quantity = 0;
                if (userItem != null)
                {
                    quantity = userItem.quantity;
                }

                // Held count turns red when below the requirement, e.g. 2 held of 5 required shows
                // red 2 then green /5.
                lblQuantity.GetComponent<UILabel>().text = "[00ff00] " + ((quantity >= config.quantity[i]) ? string.Empty : "[ff0000]") + quantity + "[-][00ff00]/" + config.quantity[i] + "[-]";
            }
        }

        GameObject imgBanh = itemBanh.transform.Find("Image").gameObject;
        lblBanh.GetComponent<UILabel>().text = "Thu thập nguyên liệu chế tạo ";
        // Tier index picks the product sprite and a colour-coded name; indexes outside 0 to 4 keep
        // only the leading text.
        switch (config.index)
        {
            case 0:
                imgBanh.GetComponent<UISprite>().spriteName = "item_event_goiquacap1";
                lblBanh.GetComponent<UILabel>().text += string.Format("[ffffff] {0} [-]", GameText.EVT_DOIQUA_GOIQUA1);
                break;
            case 1:
                imgBanh.GetComponent<UISprite>().spriteName = "item_event_goiquacap2";
                lblBanh.GetComponent<UILabel>().text += string.Format("[00ff00] {0} [-]", GameText.EVT_DOIQUA_GOIQUA2);
                break;
            case 2:
                imgBanh.GetComponent<UISprite>().spriteName = "item_event_goiquacap3";
                lblBanh.GetComponent<UILabel>().text += string.Format("[ff8c00] {0} [-]", GameText.EVT_DOIQUA_GOIQUA3);
                break;
            case 3:
                imgBanh.GetComponent<UISprite>().spriteName = "item_event_goiquacap4";
                lblBanh.GetComponent<UILabel>().text += string.Format("[ffff00] {0} [-]", GameText.EVT_DOIQUA_GOIQUA4);
                break;
            case 4:
                imgBanh.GetComponent<UISprite>().spriteName = "item_event_goiquacap5";
                lblBanh.GetComponent<UILabel>().text += string.Format("[ff0000] {0} [-]", GameText.EVT_DOIQUA_GOIQUA5);
                break;
        }
    }

    public void SetTrangthai(QuytrinhNaubanh tt)
    {
        trangthai = tt;
        switch (trangthai)
        {
            case QuytrinhNaubanh.BAT_DAU:
                {
                    AnThongtin();
                    bool isEnoughMaterial = KiemtraNguyenlieu();
                    if (isEnoughMaterial)
                    {
                        btnThuchien.GetComponent<UIButton>().isEnabled = true;
                        // Caption reads "Đổi quà" when every checked material is held in full,
                        // otherwise the button is disabled with "Không đủ NL".
                        btnThuchien.transform.Find("Label").gameObject.GetComponent<UILabel>().text = "Đổi quà";
                    }
                    else
                    {
                        btnThuchien.GetComponent<UIButton>().isEnabled = false;
                        btnThuchien.transform.Find("Label").gameObject.GetComponent<UILabel>().text = "Không đủ NL";
                    }
                }
                break;
            case QuytrinhNaubanh.CHO_DOI:
                {
                    btnThuchien.GetComponent<UIButton>().isEnabled = true;
                    btnThuchien.transform.Find("Label").gameObject.GetComponent<UILabel>().text = "Hoàn tất";
                    // Materials are deducted locally first, then the displays are redrawn so the
                    // counts reflect the deduction.
                    CapnhatTuido();
                    CapnhatThongtin();

                    thoigianDem = config.timeToComplete;
                    thoigian1Giay = 0;

                    Trungthu2018NextStep scStep = buocKetiep.GetComponent<Trungthu2018NextStep>();
                    // Redraws the next tier with its current configs so its held counts match the
                    // deducted inventory, and disables its upgrade button.
                    scStep.Reset(scStep.config, scStep.prevConfig);

                    // Shows the timer and price, and lets the next tier's upgrade button enable if
                    // its materials are held.
                    HienthiThongtin();
                }
                break;
            case QuytrinhNaubanh.HOAN_TAT_NGAY:
            case QuytrinhNaubanh.HOAN_TAT:
                {
                    HoantatNaubanh();
                    AnThongtin();
                }
                break;
        }
    }

    private void AnThongtin()
    {
        lblThoigian.SetActive(false);
        lblKNB.SetActive(false);

        buocKetiep.GetComponent<Trungthu2018NextStep>().AnThongtin();
    }

    private void HienthiThongtin()
    {
        // Remaining seconds are multiplied by 1000 before formatting.
        string scThoigian = MzConverter.TicksToString(thoigianDem * 1000);
        lblThoigian.SetActive(true);
        lblThoigian.GetComponent<UILabel>().text = string.Format("Thời gian:[ffff00]{0}[-]", scThoigian);

        lblKNB.SetActive(true);
        lblKNB.GetComponent<UILabel>().text = string.Format("[ffff00]({0} KNB)[-]", config.goldToComplete);

        buocKetiep.GetComponent<Trungthu2018NextStep>().HienthiThongtin();
    }

    private bool KiemtraNguyenlieu()
    {
        // Checks at most the first three materials, e.g. a tier with four materials only tests
        // indexes 0 to 2; a missing item or a short count fails.
        int iLen = 3;
        if (config.materials.Count < 3)
        {
            iLen = config.materials.Count;
        }
        for (int i = 0; i < iLen; i++)
        {
            ItemScript item = GameManager.playerUser.GetItemByParentId(config.materials[i]);
            if (item != null)
            {
                int required = config.quantity[i];
                int hold = item.quantity;
                bool ok = hold >= required;
                if (!ok)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        return true;
    }

    public void BtnThuchienOnClick()
    {
        string sp = btnThuchien.GetComponent<UISprite>().spriteName;
        // Clicks are ignored unless the button sprite name contains "active".
        if (!sp.Contains("active"))
        {
            return;
        }

        switch (trangthai)
        {
            // Each press advances one state: BAT_DAU starts the countdown, CHO_DOI pays to finish
            // now, and both finished states claim through the normal or quick endpoint.
            case QuytrinhNaubanh.BAT_DAU:
                {
                    SetTrangthai(QuytrinhNaubanh.CHO_DOI);
                }
                break;
            case QuytrinhNaubanh.CHO_DOI:
                {
                    SetTrangthai(QuytrinhNaubanh.HOAN_TAT_NGAY);
                }
                break;
            case QuytrinhNaubanh.HOAN_TAT:
                {
                    JSONObject jo = new JSONObject();
                    jo.AddField("index", config.index);
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEventTrungthu2018Exchange, jo.ToString(), NhanthuongThanhCong));
                }
                break;
            case QuytrinhNaubanh.HOAN_TAT_NGAY:
                {
                    JSONObject jo = new JSONObject();
                    jo.AddField("index", config.index);
                    StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEventTrungthu2018ExchangeQuickly, jo.ToString(), NhanthuongThanhCong));
                }
                break;
        }
    }

    private void Update()
    {
        if (trangthai == QuytrinhNaubanh.CHO_DOI)
        {
            // Accumulates frame time and ticks once per full second, keeping the remainder, e.g.
            // three 0.4 s frames give one tick and 0.2 s carried over.
            thoigian1Giay += Time.deltaTime;
            if (thoigian1Giay >= 1)
            {
                thoigianDem--;
                thoigian1Giay -= 1;

                HienthiThongtin();
            }

            // The zero check runs each frame while counting, so the tier finishes on the frame the
            // counter reaches zero.
            if (thoigianDem <= 0)
            {
                SetTrangthai(QuytrinhNaubanh.HOAN_TAT);
            }
        }
    }

    public void CapnhatTuido()
    {
        for (int i = 0; i < config.materials.Count; i++)
        {
            // Consumes quantity[i] of each material once, with no scaling.
            GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(config.materials[i]), config.quantity[i]);
        }
    }

    private void HoantatNaubanh()
    {
        btnThuchien.GetComponent<UIButton>().isEnabled = true;
        btnThuchien.transform.Find("Label").gameObject.GetComponent<UILabel>().text = "Nhận thưởng";
    }

    private void NhanthuongThanhCong(string result)
    {
        RewardScript rw = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(rw);
        PopupMenuController.staticScript.PopupReward.ShowPopup(rw, string.Empty, string.Empty);

        if (trangthai == QuytrinhNaubanh.HOAN_TAT_NGAY)
        {
            // A quick finish deducts the tier's gold price locally after the claim succeeds.
            CoinChange coins = new CoinChange() { change = -config.goldToComplete, remain = -1 };
            GameManager.playerUser.SetCoinChange(coins, true);
        }

        // Every successful claim restarts the chain from the first tier.
        Trungthu2018Manager.me.Reset(Trungthu2018Manager.QuytrinhLambanh.BANH_THUONG);
    }
}

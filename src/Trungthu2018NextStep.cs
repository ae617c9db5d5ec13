/*
 * Shows the next tier of the crafting chain with its material counts, and offers an upgrade into
 * it while the current tier is counting down. The current panel calls HienthiThongtin each second
 * during its countdown, which enables the upgrade button only when the next tier's materials are
 * held, and AnThongtin to disable it. A successful upgrade makes this tier current through the
 * manager and puts the current panel straight into its countdown. A failed upgrade still consumes
 * the materials locally and redraws both panels.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trungthu2018NextStep : MonoBehaviour
{
    public List<GameObject> listMaterialItem = new List<GameObject>();
    public GameObject itemBanh;
    public GameObject btnNangcap;
    public GameObject lblBanh;
    public GameObject buocHientai;

    /// <summary>
    /// Tier shown here; its index is sent with the upgrade request.
    /// </summary>
    public Trungthu2018ExchangeConfig config;
    /// <summary>
    /// Tier currently being crafted, kept so the panel can be redrawn with both configs.
    /// </summary>
    public Trungthu2018ExchangeConfig prevConfig;

    public void Reset(Trungthu2018ExchangeConfig _config, Trungthu2018ExchangeConfig _prevConfig)
    {
        config = _config;
        prevConfig = _prevConfig;

        CapnhatThongtin();

        // A reset always leaves the upgrade button disabled until HienthiThongtin enables it.
        AnThongtin();
    }

    private void CapnhatThongtin()
    {
        for (int i = 0; i < listMaterialItem.Count; i++)
        {
            listMaterialItem[i].SetActive(false);
        }

        // Each material fills one slot in order, with the held count shown red when short of the
        // requirement.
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

                lblQuantity.GetComponent<UILabel>().text = "[00ff00] " + ((quantity >= config.quantity[i]) ? string.Empty : "[ff0000]") + quantity + "[-][00ff00]/" + config.quantity[i] + "[-]";
            }
        }

        GameObject imgBanh = itemBanh.transform.Find("Image").gameObject;
        lblBanh.GetComponent<UILabel>().text = "Thêm nguyên liệu để nâng cấp ";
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

    private bool KiemtraNguyenlieu()
    {
        // Only the first three materials are checked; a missing item or a short count fails.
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

    public void BtnNangcapOnClick()
    {
        JSONObject jo = new JSONObject();
        jo.AddField("index", config.index);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlEventTrungthu2018Upgrade, jo.ToString(), KetquaNangcap));
    }

    private void KetquaNangcap(string result)
    {
        Trungthu2018UpgradeResult res = MzConverter.JsonToObject<Trungthu2018UpgradeResult>(result);
        // On success the manager makes this tier current, then the current panel enters CHO_DOI,
        // which deducts this tier's materials and starts its timer.
        if (res.success)
        {
            Trungthu2018Manager.me.Reset((Trungthu2018Manager.QuytrinhLambanh)config.index);
            buocHientai.GetComponent<Trungthu2018CurrentStep>().SetTrangthai(Trungthu2018CurrentStep.QuytrinhNaubanh.CHO_DOI);
        }
        else
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.VT_UpgradeFail);
            // On failure each material is still consumed at its full quantity before both panels
            // are redrawn.
            for (int i = 0; i < config.materials.Count; i++)
            {
                GameManager.playerUser.UsingItem(GameManager.playerUser.GetItemByParentId(config.materials[i]), config.quantity[i]);
            }

            buocHientai.GetComponent<Trungthu2018CurrentStep>().CapnhatThongtin();
            CapnhatThongtin();
        }
    }

    public void AnThongtin()
    {
        btnNangcap.GetComponent<UIButton>().isEnabled = false;
    }

    public void HienthiThongtin()
    {
        // The button is only ever enabled here; when materials fall short it keeps its previous
        // state.
        if (KiemtraNguyenlieu())
        {
            btnNangcap.GetComponent<UIButton>().isEnabled = true;
        }
    }
}

/// <summary>
/// Server reply to an upgrade request; only success is read.
/// </summary>
public class Trungthu2018UpgradeResult
{
    public bool success;
    public string description;
}

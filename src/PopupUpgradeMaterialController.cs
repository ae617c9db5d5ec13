/*
 * Confirmation popup for a batch upgrade. It shows the resulting item with a quantity, the total
 * material needed and a cost, and it runs the stored onConfirm or onCancel callback after closing.
 * ShowPopup draws the cost row with the silver icon. ShowPopupTkcUpgrade calls it first and then
 * repaints that row with a book item's icon and border.
 */
using UnityEngine;

public class PopupUpgradeMaterialController : MzPopupController
{
    public delegate void OnConfirm();

    public UILabel LblTitle;
    public PopupUpgradeMaterialController.OnConfirm onConfirm;
    public PopupUpgradeMaterialController.OnConfirm onCancel;
    public GameObject LblName;
    public GameObject LblQuantity;
    public GameObject ItemNew;
    public GameObject LblSilver;
    public GameObject LblMaterial;

    /// <summary>
    /// silver: chi phí nâng cấp
    /// </summary>
    /// 
    public void ShowPopup(ItemScript itemNew, ItemScript material, long silver, long quantity, int require, OnConfirm onConfirm)
    {
        OnShowPopup();
        gameObject.SetActive(true);
        // This replaces any earlier confirm callback; onCancel is not set here, so any value
        // assigned earlier stays.
        this.onConfirm = onConfirm;

        AtlasManager.LoadSprite(ItemNew, itemNew.code);
        AtlasManager.LoadSprite(ItemNew.transform.parent.gameObject, Common.StrBorderByQuality(itemNew.itemData.qualityNum));
        LblName.GetComponent<UILabel>().text = itemNew.GetItemName;
        LblQuantity.GetComponent<UILabel>().text = "x" + quantity;
        LblSilver.GetComponent<UILabel>().text = silver.ToString();
        // The total material is quantity times require, for example 2 upgrades at 3 each shows 6.
        LblMaterial.GetComponent<UILabel>().text = (quantity * require).ToString();
        AtlasManager.LoadSprite(LblMaterial.transform.Find("Icon").gameObject, material.code);
        AtlasManager.LoadSprite(LblMaterial.transform.Find("Border").gameObject, Common.StrBorderByQuality(material.itemData.qualityNum));
        AtlasManager.LoadSprite(LblSilver.transform.Find("Icon").gameObject, "icon_bac");
        LblSilver.transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
        // The silver cost has no quality border, so the border is hidden; ShowPopupTkcUpgrade
        // shows it again.
        LblSilver.transform.Find("Border").gameObject.SetActive(false);
        LblSilver.transform.Find("Icon").localScale = new Vector3(1f, 1f);
        LblTitle.text = GameText.MENUPU_UPGRADE_ALL;
    }

    public void ShowPopupTkcUpgrade(ItemScript itemNew, ItemScript material, ItemScript book, int quantity, int require, OnConfirm onConfirm)
    {
        // The cost is three books per upgrade, so quantity 2 shows 6 in the cost label.
        ShowPopup(itemNew, material, quantity * 3, quantity, require, onConfirm);

        // Chi phí nâng cấp là sách tẩy
        AtlasManager.LoadSprite(LblSilver.transform.Find("Icon").gameObject, book.code);
        AtlasManager.LoadSprite(LblSilver.transform.Find("Border").gameObject, Common.StrBorderByQuality(book.itemData.qualityNum));
        LblSilver.transform.Find("Icon").GetComponent<UISprite>().MakePixelPerfect();
        LblSilver.transform.Find("Border").gameObject.SetActive(true);
        // The book icon is shrunk to 0.35, where the silver path uses 1.
        LblSilver.transform.Find("Icon").localScale = new Vector3(0.35f, 0.35f
            );

        LblTitle.text = GameText.MENUPU_UPGRADE_ALL;
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    public void OnClickCancel()
    {
        ClosePopup();
        if (onCancel != null) onCancel();
    }

    public void OnClickOk()
    {
        // The popup closes before the callback runs, so a callback that reopens it is not undone
        // by the close.
        ClosePopup();
        if (onConfirm != null) onConfirm();
    }

}

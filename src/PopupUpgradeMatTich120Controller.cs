/*
 * Shows one row per entry in listMatTichCuongHoa and sends upgrade requests from them. Row i shows
 * ListMatTich entry i as the input and entry i+1 as the result. RefreshView fills every row from
 * the player's inventory. The single and all buttons read the row index from their GameObject
 * name, and the all path first asks for confirmation through PopupUpgradeMaterial. UpgradeMatTich
 * posts to the server; on the response it deducts the spent items locally, adds the returned
 * reward and redraws every row.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUpgradeMatTich120Controller : MzPopupController
{
    [SerializeField]
    List<GameObject> listMatTichCuongHoa;

    public void ShowPopupUpgradeMatTich()
    {
        OnShowPopup();
        gameObject.SetActive(true);
        RefreshView();
    }

    void RefreshView()
    {
        for (int i = 0; i < listMatTichCuongHoa.Count; i++)
        {
            LoadSingleMatTich(i);
        }
    }

    public override void ClosePopup()
    {
        base.ClosePopup();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The index must also be valid for index + 1, because the next entry is the product.
    /// </summary>
    void LoadSingleMatTich(int index)
    {
        Transform container = listMatTichCuongHoa[index].transform;

        ItemData itemDataDown = GameManager.gameData.skill_120_config.ListMatTich[index];
        ItemData itemDataUp = GameManager.gameData.skill_120_config.ListMatTich[index + 1];

        ItemScript itemMatTichDown = GameManager.playerUser.GetItemByParentId(itemDataDown.id);
        ItemScript itemMatTichUp = GameManager.playerUser.GetItemByParentId(itemDataUp.id);

        container.Find("LblName").GetComponent<UILabel>().text = itemDataUp.GetItemDataName;
        
        container.Find("ItemRequire").GetComponent<ItemObjectScript>().LoadItemData(itemDataDown);

        // If the player owns none of the upgraded item, the row shows its catalogue data;
        // otherwise it shows the owned item.
        if (itemMatTichUp == null)
        {
            container.Find("ItemMain").GetComponent<ItemObjectScript>().LoadItemData(itemDataUp);
        }
        else
        {
            container.Find("ItemMain").GetComponent<ItemObjectScript>().LoadItem(itemMatTichUp, true, string.Empty);
        }

        // For example, holding 7 with upgrade_material_qtt 3 shows "7/3" and enables both buttons;
        // holding none counts as 0.
        int stack = itemMatTichDown == null ? 0 : itemMatTichDown.quantity;
        bool btnInteractable = stack >= GameManager.gameData.skill_120_config.upgrade_material_qtt;
        container.Find("LblItemRequire").GetComponent<UILabel>().text = string.Format("{0}/{1}", stack, GameManager.gameData.skill_120_config.upgrade_material_qtt);
        container.Find("BtnUpgrade").GetComponent<UIButton>().isEnabled = btnInteractable;
        container.Find("BtnUpgradeAll").GetComponent<UIButton>().isEnabled = btnInteractable;
    }

    public void OnClickBtnUpgrade(GameObject obj)
    {
        // The row index comes from the button's name, so buttons must be named "0", "1" and so on.
        int index = MzConverter.SafeConvertStringToInt(obj.name);
        UpgradeMatTich(index,false);
    }

    public void OnClickBtnUpgradeAll(GameObject obj)
    {
        int index = MzConverter.SafeConvertStringToInt(obj.name);

        // Kiểm tra xem vật phẩm có mở khoá hay không
        ItemScript itemMatTichDown = GameManager.playerUser.GetItemByParentId(GameManager.gameData.skill_120_config.ListMatTich[index].id);
        ItemData itemDataUp = GameManager.gameData.GetItemData(GameManager.gameData.skill_120_config.ListMatTich[index + 1].id);

        if (itemMatTichDown != null)
        {
            int require = GameManager.gameData.skill_120_config.upgrade_material_qtt;
            // This is the number of upgrades the stack allows, by integer division: 7 held with 3
            // required gives 2. It is passed as the quantity, with 0 as the silver cost.
            int stack = itemMatTichDown.quantity / GameManager.gameData.skill_120_config.upgrade_material_qtt;
            PopupMenuController.staticScript.PopupUpgradeMaterial.ShowPopup(new ItemScript(itemDataUp), itemMatTichDown, 0, stack, require, delegate()
            {
                UpgradeMatTich(index, true);
            });
        }
    }

    void UpgradeMatTich(int index, bool all)
    {
        // upgrade MatTich
        ItemScript _lowerItem = GameManager.playerUser.GetItemByParentId(GameManager.gameData.skill_120_config.ListMatTich[index].id);
        if (_lowerItem != null)
        {
            int _require = GameManager.gameData.skill_120_config.upgrade_material_qtt;
            // These values are read before sending, so the deduction on response uses the quantity
            // held when the request was sent.
            int stack = _lowerItem.quantity / GameManager.gameData.skill_120_config.upgrade_material_qtt;

            JSONObject data = new JSONObject();
            data.AddField("item_id", _lowerItem.id);
            // max tells the server whether to upgrade once or as many times as the stack allows.
            data.AddField("max", all);
            StartCoroutine(RequestManager.staticScript.RequestPost(
                GameAPI.UrlUpgradeMatTich120, data.ToString(),
                delegate(string result)
                {
                    // This mirrors the server's deduction: require * stack for all (3 * 2 = 6 of
                    // 7), otherwise just require.
                    if (all)
                    {
                        GameManager.playerUser.UsingItem(_lowerItem, _require * stack);
                    }
                    else
                    {
                        GameManager.playerUser.UsingItem(_lowerItem, _require);

                    }
                    RewardScript reward = MzConverter.JsonToObject<RewardScript>(result);
                    GameManager.playerUser.AddReward(reward);
                    // The redraw comes after the reward is added, so the new counts and button
                    // states appear.
                    RefreshView();
                }
            ));
        }
    }

}

/*
 * Drives a four-tab popup. Each tab button shows its container and loads game data into the
 * matching tab controller, and btnFilter opens the shared filter popup. Tabs 0 and 1 both use the
 * item controller, told apart by the index passed as its type. Hiding or disabling the menu first
 * unloads the character tab's data.
 */
using UnityEngine;

/// <summary>
/// Vo Lam Pho Popup.
/// </summary>

public class PopupVoLamPho : MzMenuController
{
    public UILabel lblTitle;
    public UIButton btnClose;
    public UIButton btnFilter;
    public PopupVlpFilter popFilter;
    public Popup_VLP_Tab_Items tabItems;
    public Popup_VLP_Tab_Skills tabSkills;
    public Popup_VLP_Tab_Characters tabChars;
    public UIButton[] btnTabs = new UIButton[4];
    public Transform[] ctnTabs = new Transform[4];

    int selectedTab = -1;

    void Awake()
    {
        lblTitle.text = GameText.Title_VoLamPho;

        string[] btnTextArr = { GameText.MENUPU_VLP_ITEM, GameText.MENUPU_VLP_MATERIAL, GameText.MENUPUP_VLP_SKILL, GameText.MENUPU_VLP_CHARACTER};
        for (int i = 0; i < btnTabs.Length; i++)
        {
            UIButton tempBtn = btnTabs[i];
            tempBtn.transform.Find("lbl_text").GetComponent<UILabel>().text = btnTextArr[i];
            // The tab index is the button's sibling index, so the buttons must be ordered as
            // siblings to match btnTextArr and ctnTabs.
            EventDelegate.Set(tempBtn.onClick, delegate () { onBtnTabClick(tempBtn.transform.GetSiblingIndex()); });
            ctnTabs[i].gameObject.SetActive(false);
        }

        EventDelegate.Set(btnFilter.onClick, popFilter.ShowMe);
    }

    void OnEnable()
    { 
        // selectedTab survives deactivation. If tab 0 was selected when the popup closed, this
        // call returns without reloading.
        onBtnTabClick(0);
    }

    public void onBtnTabClick(int index)
    {
        if (selectedTab != index)
            selectedTab = index;
        else
            return;
        for (int i = 0; i < btnTabs.Length; i++)
        {
            bool tmpBool = i == index;
            // The selected tab uses the red sprites and the others the brown ones.
            btnTabs[i].normalSprite = !tmpBool ? "bt_brown_none" : "bt_red_none";
            btnTabs[i].pressedSprite = !tmpBool ? "bt_brown_active" : "bt_red_active";
            ctnTabs[i].gameObject.SetActive(false);
        }

        ctnTabs[index].gameObject.SetActive(true);

        switch (index)
        { 
            case 0:
            case 1:
                // Index 0 lists equipment and index 1 the non-equipment items.
                tabItems.LoadItemsData(GameManager.gameData.items, popFilter, index);
                break;
            case 2:
                tabSkills.LoadSkillsData(GameManager.gameData.skills, popFilter);
                break;
            case 3:
                tabChars.LoadCharsData(GameManager.gameData.characters, popFilter);
                break;
        }
    }

    public void ShowMe()
    {
        gameObject.SetActive(true);
    }

    public void HideMe()
    {
        tabChars.UnloadData();
        gameObject.SetActive(false);        
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu(subMenu);
        gameObject.SetActive(true);        
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
        tabChars.UnloadData();
        gameObject.SetActive(false);               
    }
}

/*
 * Registers itself with the tutorial manager as the PvP menu's tutorial. When run, it shows one
 * message, puts the click marker on the message box and highlights every rival button. The
 * tutorial ends on the next press of the marker button.
 */
using System.Collections.Generic;
using UnityEngine;

public class PvpMenuTutorial : TutorialSingleMenu
{
    public List<GameObject> listBtnRival;

    public override void Init()
    {
        base.Init();
        gameMenu = HomeMenuController.GameMenu.PvpMenu;
        manager.RegistryTutorial(this);
    }

    public override void BeginTutorial()
    {
        base.BeginTutorial();
        manager.CuGiaMessage("Khiêu chiến với người chơi khác để thể hiện sức mạnh của mình, đánh cho chúng nó nể!", TutorialAvatar.ThanY);
        manager.ClickMe.transform.position = manager.MessageClickPoint.transform.position;
        manager.ClickMe.SetAnchor(manager.MessageClickPoint);
        for (int i = 0; i < listBtnRival.Count; i++)
        {
            manager.HighlightAtObject(listBtnRival[i]);
        }
        EventDelegate.Set(manager.BtnClickMe.onClick, EndTutorial);
    }
}

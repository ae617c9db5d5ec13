/*
 * Guides the player through equipping and upgrading a skill as a chain of steps. Each step points
 * the click marker at one control through FakeAButton and names the following step as its
 * callback, so presses advance Step1 through Step7 in order.
 */
using UnityEngine;

public class SkillMenuTutorial : TutorialSingleMenu
{
    public GameObject SkillSlot1;
    public GameObject BtnSelectSkill;
    public GameObject BtnSkillFirst;
    public GameObject BtnUpgradeSkill;
    public GameObject BtnAddSkillPoint;

    public override void Init()
    {
        base.Init();
        gameMenu = HomeMenuController.GameMenu.SkillMenu;
        manager.RegistryTutorial(this);
    }

    public override bool CheckConditionTutorial()
    {
        // num counts the non-empty left_frame entries among the first left_skill.Count indices.
        // The tutorial runs only at level 10 or more, with that count at zero, and with the saved
        // checkpoint equal to ThoRen.
        int num = 0;
        for (int i = 0; i < GameManager.playerUser.mainChar.left_skill.Count; i++)
        {
            if (!string.IsNullOrEmpty(GameManager.playerUser.mainChar.left_frame[i]))
                num++;
        }
        return GameManager.playerUser.mainChar.level >= 10 && num == 0 && GameManager.playerUser.tutorial.TutCheckPoint == TutorialData.CheckPoint.ThoRen;
    }

    public override void BeginTutorial()
    {
        if (CheckConditionTutorial())
        {
            base.BeginTutorial();
            manager.CuGiaMessage("Xem ra thương thế của ngươi đã hoàn toàn bình phục, có thể thi triển tuyệt kỹ bổn môn rồi, để ta chỉ giáo cho", TutorialAvatar.ThanY);
            // The first target is the message box itself; false keeps the press from also firing a
            // target button's own click.
            FakeAButton(manager.MessageClickPoint, Step1, false);
        }
        else
        {
            EndTutorial();
        }
    }

    public void Step1()
    {
        NextStep();
        manager.CuGiaMessage("Chọn ô kỹ năng", TutorialAvatar.ThanY);
        // SkillSlot1 is targeted twice: here to pick a skill, and in Step4 to reach the upgrade
        // controls.
        FakeAButton(SkillSlot1, Step2);
        // Saves the SkillSelect checkpoint to the server and to local player data once the first
        // real step is reached.
        SaveCheckPoint(TutorialData.CheckPoint.SkillSelect);
    }

    public void Step2()
    {
        NextStep();
        FakeAButton(BtnSelectSkill, Step3);
    }

    public void Step3()
    {
        NextStep();
        manager.CuGiaMessage("Chọn kỹ năng muốn sử dụng", TutorialAvatar.CaoNhan, true);
        FakeAButton(BtnSkillFirst, Step4);
    }

    public void Step4()
    {
        NextStep();
        manager.CuGiaMessage("Tiếp theo cần cộng điểm kỹ năng", TutorialAvatar.CaoNhan);
        FakeAButton(SkillSlot1, Step5);
    }

    public void Step5()
    {
        NextStep();
        FakeAButton(BtnUpgradeSkill, Step6);
    }

    public void Step6()
    {
        NextStep();
        FakeAButton(BtnAddSkillPoint, Step7);
    }

    public void Step7()
    {
        NextStep();
        manager.CuGiaMessage("Quả nhiên bản lĩnh hơn người, không còn việc của ta nữa. Xin cáo lui.", TutorialAvatar.ThanY);
        manager.ClickMe.transform.position = manager.MessageClickPoint.transform.position;
        manager.ClickMe.SetAnchor(manager.MessageClickPoint);
        // The last press ends the tutorial directly instead of going through FakeAButton.
        EventDelegate.Set(manager.BtnClickMe.onClick, EndTutorial);
    }
}

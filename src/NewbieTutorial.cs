/*
 * Runs a first-time player tutorial as a chain of step methods. Each step shows a character line
 * and a voice clip through manager, then passes FakeAButton a target object and the step to run
 * next, so the chain moves only when that callback fires. SaveCheckPoint records progress at
 * chosen steps, and BeginTutorial maps the saved checkpoint back to the step that resumes it. Boss
 * fights and the recruit effect break the click chain: coroutines poll scene state each frame and
 * pick the chain up again once the fight or effect, and any loading screen after it, has finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
    
/// <summary>
/// Registers itself with the shared tutorial manager. The saved checkpoint, not a condition check,
/// decides where it starts or whether it ends at once.
/// </summary>
public class NewbieTutorial:TutorialSingleMenu
{
    /// <summary>
    /// Scene targets that steps hand to FakeAButton. BtnSlotWeapon, BtnRenDo and BtnTabMailReward
    /// also have components fetched with GetComponent, so those three must be assigned before their
    /// steps run or the call throws.
    /// </summary>
    public GameObject BtnBattleView;
    public GameObject BtnQuest;
    public GameObject BtnDaTau;
    public GameObject BtnDoing;
    public GameObject BtnComplete;
    public GameObject BtnRewardQuest;
    public GameObject BtnCharacterMenu;
    public GameObject BtnQuickEquipItem;
    public GameObject BtnSlotWeapon;
    public GameObject BtnItemInSelectView;
    public GameObject BtnSelectThisItem;
    public GameObject BtnChangeMap;
    public GameObject BtnMap001;
    public GameObject BtnBossIcon;
    public GameObject BtnConfirmMessage;
    public GameObject BtnFastFight;
    public GameObject BtnUpgrade;
    public GameObject BtnEnhanceItem;
    public GameObject BtnCompleteQuest;
    public GameObject BtnReportBattle;
    public GameObject BtnConfirmPopupReward;
    public GameObject BtnThoRen;
    public GameObject BtnRenDo;
    public GameObject BtnDailyQuest;
    /// <summary>
    /// Targeted twice: Step36 points at it to open a skill slot, and Step39 points at it again to
    /// move on to upgrading.
    /// </summary>
    public GameObject SkillSlot1;
    public GameObject BtnSelectSkill;
    public GameObject BtnSkillFirst;
    public GameObject BtnUpgradeSkill;
    public GameObject BtnAddSkillPoint;
    public GameObject BtnPassiveTab;
    public GameObject BtnSelectPassive;
    public GameObject BtnPassiveSlot;
    public GameObject BtnFollower;
    public GameObject BtnRecruit;
    public GameObject BtnChieuMoThuong;
    public GameObject BtnSelect;
    public GameObject BtnEvent7Day;
    public GameObject BtnClan;
    public GameObject BtnActivity;
    public GameObject BtnPvp;
    public GameObject BtnMail;
    public GameObject BtnTabMailReward;
    public GameObject BtnClaimMail;


    public override void Init()
    {
        base.Init();
        // With None, this tutorial is not tied to one home menu before it registers with manager.
        gameMenu = HomeMenuController.GameMenu.None;
        manager.RegistryTutorial(this);
    }

    /// <summary>
    /// Always true, so the checkpoint switch in BeginTutorial is the only gate.
    /// </summary>
    public override bool CheckConditionTutorial()
    {
        return true;
    }

    /// <summary>
    /// Resumes at the step that follows the last saved checkpoint. For example, RewardItem1Success
    /// saves ClaimSword while arming Step11_4, and the ClaimSword case here calls Step11_4. A
    /// restart after the reward was granted therefore skips the reward request.
    /// </summary>
    public override void BeginTutorial()
    {
        base.BeginTutorial();

        DebugManager.staticScript.DebugLog("Load tutorial step: "+GameManager.playerUser.tutorial.TutCheckPoint);

        // A main character above level 20 skips everything. The checkpoint is overwritten with
        // EndTutorial, which falls to the default case. At exactly level 20 the saved checkpoint
        // still applies. This write goes to the in-memory player data only, not through
        // SaveCheckPoint.
        if (GameManager.playerUser.mainChar.level > 20)
        {
            GameManager.playerUser.tutorial.TutCheckPoint = TutorialData.CheckPoint.EndTutorial;
        }
        switch (GameManager.playerUser.tutorial.TutCheckPoint)
        {
            case TutorialData.CheckPoint.Intro:
                Step0();
                break;
            case TutorialData.CheckPoint.CompleteFirstQuest:
                Step8();
                break;
            case TutorialData.CheckPoint.ClaimRewardQuest:
                Step11();
                break;
            case TutorialData.CheckPoint.ClaimSword:
                Step11_4();
                break;
            case TutorialData.CheckPoint.EquipedItem:
                Step15();
                break;
            case TutorialData.CheckPoint.FinishBoss2:
                Step20_1();
                break;
            case TutorialData.CheckPoint.UpgradeItem:
                Step24();
                break;
            case TutorialData.CheckPoint.FastFighting:
                Step28();
                break;
            // ThoRen resumes at Step28, the same entry as FastFighting, so the forge steps up to
            // Step31 play again before the chain reaches Step32.
            case TutorialData.CheckPoint.ThoRen:
                Step28();
                break;
            case TutorialData.CheckPoint.DailyQuest:
                Step34();
                break;
            // The skill checkpoints open the skill menu before their resume step, because the
            // targets of that step sit inside it. Tab 0 serves the steps before Step42_1 opens the
            // passive tab, and tab 1 serves PassiveSelect, which is saved after it.
            case TutorialData.CheckPoint.SkillSelect:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.SkillMenu, 0);
                Step39();
                break;
            case TutorialData.CheckPoint.AddSkillPoint:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.SkillMenu, 0);
                Step42_1();
                break;
            case TutorialData.CheckPoint.PassiveSelect:
                HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.SkillMenu, 1);
                Step42_5();
                break;
            // No menu is opened here; Step43 closes all menus itself after arming BtnFollower.
            case TutorialData.CheckPoint.AddPassivePoint:
                Step43();
                break;
            case TutorialData.CheckPoint.ChieuMoDeTu:
                Step50();
                break;
            case TutorialData.CheckPoint.CompleteDaTau2:
                Step54();
                break;
            case TutorialData.CheckPoint.ClaimRewardDaTau2:
                Step58();
                break;
            case TutorialData.CheckPoint.QuickEquipItem:
                Step62();
                break;
            case TutorialData.CheckPoint.Event7Day:
                Step64();
                break;
            case TutorialData.CheckPoint.Clan:
                Step66();
                break;
            case TutorialData.CheckPoint.Activity:
                Step68();
                break;
            case TutorialData.CheckPoint.PvP:
                Step70();
                break;
            // AcceptMail is saved by LastStep, so resuming there ends the tutorial, the same as
            // any checkpoint without a case.
            case TutorialData.CheckPoint.AcceptMail:
                EndTutorial();
                break;
            default:
                EndTutorial();
                break;
        }

    }

    /// <summary>
    /// Hides ClickMe and starts the eye effect, then makes Step0_1 the finish callback of the
    /// effect's TweenAlpha, so the first dialog waits for the fade. EventDelegate.Set replaces
    /// whatever listeners that list held before.
    /// </summary>
    public void Step0()
    {
        HudEffectController.staticScript.PlayEyeEffect();
        EventDelegate.Set(HudEffectController.staticScript.EyeEffect.GetComponent<TweenAlpha>().onFinished, new EventDelegate.Callback(Step0_1));
        manager.ClickMe.gameObject.SetActive(false);
        SystemManager.staticScript.BlackScreen.SetActive(false);
    }

    public void Step0_1()
    {
        // ClickMe was hidden in Step0, so it must be shown again before the first message can be
        // clicked through.
        manager.ClickMe.gameObject.SetActive(true);
        manager.CuGiaMessage(GameText.TUT_Step0_1,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_01");
        FakeAButton(manager.MessageClickPoint, Step1);
    }

    public void Step1()
    {
        manager.CuGiaMessage(GameText.TUT_Step1,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_02");
        FakeAButton(manager.MessageClickPoint, Step4);
    }

    public void Step4()
    {
        // Clears the dialog before pointing at a menu button, so only the highlighted target is
        // shown.
        DisableAllMessage();
        FakeAButton(BtnDaTau, Step5, true);
    }
    public void Step5()
    {
        manager.CuGiaMessage(GameText.TUT_Step5,TutorialAvatar.ThanY, true);
        manager.PlayTutorialSound("than_y_03");
        FakeAButton(BtnDoing, Step6, true);
    }
    public void Step6()
    {
        DisableAllMessage();
        FakeAButton(BtnBossIcon, Step7, true);
    }
    public void Step7()
    {
        DisableAllMessage();
        // The continuation is a lambda, so the wait coroutine starts only when the confirm target
        // fires. Running it on this component ties its life to this object.
        FakeAButton(BtnConfirmMessage, () => base.StartCoroutine(WaitForRapeBoss()), true);
    }

    /// <summary>
    /// Hides ClickMe during the fight, then waits in four phases: until the boss controller enters
    /// AttackBoss, until it leaves AttackBoss, until the background loading screen appears, and
    /// until it hides again. There is no timeout, so each phase keeps polling until its state
    /// change happens.
    /// </summary>
    System.Collections.IEnumerator WaitForRapeBoss()
    {
        manager.ClickMe.gameObject.SetActive(false);
        while (BattleMobBossMapController.StaticScript.Stt != BattleMobBossMapController.StatusController.AttackBoss)
        {
            // Yielding 0 waits one frame, the same as yielding null.
            yield return 0;
        }
        while (BattleMobBossMapController.StaticScript.Stt == BattleMobBossMapController.StatusController.AttackBoss)
        {
            yield return 0;
        }
        // Saved before the loading screen, so a restart during loading resumes at Step8 instead of
        // replaying the fight.
        SaveCheckPoint(TutorialData.CheckPoint.CompleteFirstQuest);
        while (!SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        while (SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        Step8();
    }

    /// <summary>
    /// Entered both from the fight coroutine and from a CompleteFirstQuest resume. It therefore
    /// shows ClickMe again, which the coroutine hid, and saves the same checkpoint the coroutine
    /// already wrote.
    /// </summary>
    public void Step8()
    {
        manager.ClickMe.gameObject.SetActive(true);
        HudController.staticScript.SwitchToBattleView(false);
        PopupMenuController.staticScript.PopupNotificationComplete.ShowPopup(VLNotificationType.QUEST, string.Empty, true);
        FakeAButton(BtnCompleteQuest, Step9, true);
        SaveCheckPoint(TutorialData.CheckPoint.CompleteFirstQuest);
    }

    public void Step9()
    {
        FakeAButton(BtnComplete, Step10, true);
    }

    public void Step10()
    {
        FakeAButton(BtnRewardQuest, Step10_1, true);
    }

    public void Step10_1()
    {
        FakeAButton(BtnConfirmPopupReward, Step11, true);
        // Saved as the last reward popup is armed, so a resume enters at Step11 and skips the
        // quest completion clicks.
        SaveCheckPoint(TutorialData.CheckPoint.ClaimRewardQuest);
    }

    public void Step11()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        manager.CuGiaMessage(GameText.TUT_Step11,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_04");
        FakeAButton(manager.MessageClickPoint, Step11_1);
    }

    public void Step11_1()
    {
        manager.CuGiaMessage(GameText.TUT_Step11_1,TutorialAvatar.CaoNhan,true);
        manager.PlayTutorialSound("tieu_dau_01");
        FakeAButton(manager.MessageClickPoint, Step11_2);
    }

    public void Step11_2()
    {
        manager.CuGiaMessage(GameText.TUT_Step11_2,TutorialAvatar.CaoNhan,true);
        manager.PlayTutorialSound("tieu_dau_02");
        FakeAButton(manager.MessageClickPoint, Step11_3);
    }

    /// <summary>
    /// Requests the tutorial reward with a JSON body of tut_point set to 1. Only the success
    /// callback is given, so RewardItem1Success is the sole way the chain continues from here.
    /// </summary>
    public void Step11_3()
    {
        DisableAllMessage();
        JSONObject jsonObject = new JSONObject();
        jsonObject.AddField("tut_point", 1);
        base.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlTutorialReward, jsonObject.ToString(), RewardItem1Success, null));
    }

    /// <summary>
    /// Parses the reply into a RewardScript and adds it to the player data before showing the
    /// popup, so the granted items are held before the equip steps that follow.
    /// </summary>
    private void RewardItem1Success ( string result )
    {
        RewardScript rew = MzConverter.JsonToObject<RewardScript>(result);
        GameManager.playerUser.AddReward(rew);
	    PopupMenuController.staticScript.PopupReward.ShowPopup(rew);
        FakeAButton(BtnConfirmPopupReward, Step11_4, true);
        // Saving ClaimSword only after the reward is applied means a restart before this point
        // asks the server again from Step11_3, while a restart after it resumes at Step11_4.
        SaveCheckPoint(TutorialData.CheckPoint.ClaimSword);
    }

    public void Step11_4()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        manager.CuGiaMessage(GameText.TUT_Step11_4,TutorialAvatar.CaoNhan,true);
        manager.PlayTutorialSound("tieu_dau_03");
        FakeAButton(BtnCharacterMenu, Step12, true);
    }

    public void Step12()
    {
        DisableAllMessage();
        FakeAButton(BtnSlotWeapon, Step13, true);
        // Also appends the slot's own OnClick to BtnClickMe's onClick, so pressing the tutorial
        // click button opens the slot just as a direct press on it would.
        EventDelegate.Add(manager.BtnClickMe.onClick, new EventDelegate.Callback(BtnSlotWeapon.GetComponent<CharacterSlotObject>().OnClick));
    }

    public void Step13()
    {
        FakeAButton(BtnItemInSelectView, Step14, true);
    }

    public void Step14()
    {
        FakeAButton(BtnSelectThisItem, Step15, true);
    }

    public void Step15()
    {
        // Saved first, so resuming at EquipedItem re-enters here; the battle view is then shown so
        // that BtnChangeMap can be reached.
        SaveCheckPoint(TutorialData.CheckPoint.EquipedItem);
        HomeMenuController.staticScript.OnClickCloseMenu();
        HudController.staticScript.SwitchToBattleView(true);
        FakeAButton(BtnChangeMap, Step16, true);
    }

    public void Step16()
    {
        FakeAButton(BtnMap001, Step17, true);
    }

    public void Step17()
    {
        FakeAButton(BtnBossIcon, Step18, true);
    }

    public void Step18()
    {
        DisableAllMessage();
        FakeAButton(BtnConfirmMessage, () => base.StartCoroutine(WaitForRapeBoss1()), true);
    }

    public void Step18_1()
    {
    }
    
    /// <summary>
    /// Follows the same four-phase wait as the first fight, but saves FinishBoss2 and continues at
    /// Step20_1.
    /// </summary>
    System.Collections.IEnumerator WaitForRapeBoss1()
    {
        manager.ClickMe.gameObject.SetActive(false);
        while (BattleMobBossMapController.StaticScript.Stt != BattleMobBossMapController.StatusController.AttackBoss)
        {
            yield return 0;
        }
        while (BattleMobBossMapController.StaticScript.Stt == BattleMobBossMapController.StatusController.AttackBoss)
        {
            yield return 0;
        }
        SaveCheckPoint(TutorialData.CheckPoint.FinishBoss2);
        while (!SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        while (SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        Step20_1();
    }

    public void Step20_1()
    {
        // ClickMe was hidden by the fight coroutine, so it is shown again here, which also serves
        // a FinishBoss2 resume.
        manager.ClickMe.gameObject.SetActive(true);
        HudController.staticScript.SwitchToBattleView(false);
        manager.CuGiaMessage(GameText.TUT_Step20_1, TutorialAvatar.ThoRen);
        manager.PlayTutorialSound("tho_ren_01");
        FakeAButton(manager.MessageClickPoint, Step20_2);
    }

    public void Step20_2()
    {
        manager.CuGiaMessage(GameText.TUT_Step20_2,TutorialAvatar.ThoRen);
        manager.PlayTutorialSound("tho_ren_02");
        FakeAButton(BtnCharacterMenu, Step21, true);
    }

    public void Step21()
    {
        DisableAllMessage();
        // Opens character info on tab 0 explicitly, then repeats the slot click forwarding used in
        // Step12.
        HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.CharacterInfo, 0);
        FakeAButton(BtnSlotWeapon, Step22, true);
        EventDelegate.Add(manager.BtnClickMe.onClick, new EventDelegate.Callback(BtnSlotWeapon.GetComponent<CharacterSlotObject>().OnClick));
    }

    public void Step22()
    {
        FakeAButton(BtnUpgrade, Step23, true);
    }

    public void Step23()
    {
        FakeAButton(BtnEnhanceItem, Step24, true);
        // Saved while the enhance target is armed, so a resume starts at Step24 with the menu
        // closed.
        SaveCheckPoint(TutorialData.CheckPoint.UpgradeItem);
    }

    public void Step24()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        manager.CuGiaMessage(GameText.TUT_Step24,TutorialAvatar.ThoRen);
        manager.PlayTutorialSound("tho_ren_03"); 
        FakeAButton(manager.MessageClickPoint, Step25);
    }

    public void Step25()
    {
        DisableAllMessage();
        HudController.staticScript.SwitchToBattleView(true);
        FakeAButton(BtnFastFight, Step26, true);
    }

    public void Step26()
    {
        FakeAButton(BtnConfirmMessage, Step27, true);
    }

    public void Step27()
    {
        FakeAButton(BtnReportBattle, Step28, true);
        // Saving FastFighting here makes a resume start at Step28, which switches back out of the
        // battle view.
        SaveCheckPoint(TutorialData.CheckPoint.FastFighting);
    }
    

    public void Step28()
    {
        HudController.staticScript.SwitchToBattleView(false);
        manager.CuGiaMessage(GameText.TUT_Step28,TutorialAvatar.ThoRen);
        manager.PlayTutorialSound("tho_ren_04");
        FakeAButton(BtnThoRen, Step29, true);
    }

    public void Step29()
    {
        manager.CuGiaMessage(GameText.TUT_Step29,TutorialAvatar.ThoRen);
        manager.PlayTutorialSound("tho_ren_05"); 
        FakeAButton(manager.MessageClickPoint, Step30);
    }

    public void Step30()
    {
        DisableAllMessage();
        FakeAButton(BtnRenDo, Step31, true);
        // BtnRenDo is a UIToggle. The extra listener sets it on when the tutorial click button is
        // pressed, so the tab switches as a direct click would.
        EventDelegate.Add(manager.BtnClickMe.onClick, new EventDelegate.Callback(() => BtnRenDo.GetComponent<UIToggle>().Set(true)));
    }

    public void Step31()
    {
        manager.CuGiaMessage(GameText.TUT_Step31,TutorialAvatar.ThoRen);
        manager.PlayTutorialSound("tho_ren_06");
        FakeAButton(manager.MessageClickPoint, Step32);
        SaveCheckPoint(TutorialData.CheckPoint.ThoRen);
    }
    
   

    public void Step32()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        manager.CuGiaMessage(GameText.TUT_Step32,TutorialAvatar.CaoNhan);
        manager.PlayTutorialSound("tieu_dau_04");
        FakeAButton(manager.MessageClickPoint, Step32_1);
    }

    public void Step32_1()
    {
        DisableAllMessage();
        FakeAButton(BtnDailyQuest, Step33, true);
    }

    public void Step33()
    {
        manager.CuGiaMessage(GameText.TUT_Step33,TutorialAvatar.CaoNhan);
        manager.PlayTutorialSound("tieu_dau_05");
        FakeAButton(manager.MessageClickPoint, Step34);
        SaveCheckPoint(TutorialData.CheckPoint.DailyQuest);
    }

    public void Step34()
    {
        HomeMenuController.staticScript.OnClickCloseMenu();
        manager.CuGiaMessage(GameText.TUT_Step34,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_05");
        FakeAButton(manager.MessageClickPoint, Step35);
    }

    public void Step35()
    {
        // Opens the skill menu on tab 0 before Step36 points at SkillSlot1 inside it.
        HomeMenuController.staticScript.TryEnableMenu(HomeMenuController.GameMenu.SkillMenu, 0);
        manager.CuGiaMessage(GameText.TUT_Step35,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_06");
        FakeAButton(manager.MessageClickPoint, Step36);
    }

    public void Step36()
    {
        manager.CuGiaMessage(GameText.TUT_Step36,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_07");
        FakeAButton(SkillSlot1, Step37, true);
    }

    public void Step37()
    {
        DisableAllMessage();
        FakeAButton(BtnSelectSkill, Step38, true);
    }

    public void Step38()
    {
        manager.CuGiaMessage(GameText.TUT_Step38,TutorialAvatar.ThanY, true);
        manager.PlayTutorialSound("than_y_08");
        FakeAButton(BtnSkillFirst, Step39, true);
    }

    public void Step39()
    {
        DisableAllMessage();
        FakeAButton(SkillSlot1, Step40, true);
        // Saved after a skill has been picked in Step38. On resume, BeginTutorial reopens the
        // skill menu before calling here.
        SaveCheckPoint(TutorialData.CheckPoint.SkillSelect);
    }

    public void Step40()
    {
        manager.CuGiaMessage(GameText.TUT_Step40,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_09");
        FakeAButton(BtnUpgradeSkill, Step41, true);
    }

    public void Step41()
    {
        DisableAllMessage();
        FakeAButton(BtnAddSkillPoint, Step42, true);
    }

    public void Step42()
    {
        manager.CuGiaMessage(GameText.TUT_Step42,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_10");
        FakeAButton(manager.MessageClickPoint, Step42_1);
        SaveCheckPoint(TutorialData.CheckPoint.AddSkillPoint);
    }

    public void Step42_1()
    {
        // Closes the upgrade popup opened during Step41 and Step42 before the passive tab is
        // targeted. This also runs on an AddSkillPoint resume, after the skill menu is reopened.
        PopupMenuController.staticScript.PopupSkillUpgrade.ClosePopup();
        DisableAllMessage();
        FakeAButton(BtnPassiveTab, Step42_2, true);
    }

    public void Step42_2()
    {
        manager.CuGiaMessage(GameText.TUT_Step42_2,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_11");
        FakeAButton(BtnPassiveSlot, Step42_3, true);
    }

    public void Step42_3()
    {
        DisableAllMessage();
        FakeAButton(BtnSelectPassive, Step42_4, true);
    }

    public void Step42_4()
    {
        manager.CuGiaMessage(GameText.TUT_Step42_4,TutorialAvatar.ThanY, true);
        manager.PlayTutorialSound("than_y_12");
        FakeAButton(BtnSkillFirst, Step42_5, true);
    }

    public void Step42_5()
    {
        DisableAllMessage();
        FakeAButton(BtnPassiveSlot, Step42_6, true);
        // Saved after a passive has been picked. A resume reopens the skill menu on tab 1, then
        // returns here.
        SaveCheckPoint(TutorialData.CheckPoint.PassiveSelect);
    }

    public void Step42_6()
    {
        manager.CuGiaMessage(GameText.TUT_Step42_6,TutorialAvatar.ThanY);
        manager.PlayTutorialSound("than_y_13");
        FakeAButton(BtnUpgradeSkill, Step42_7, true);
    }

    public void Step42_7()
    {
        DisableAllMessage();
        FakeAButton(BtnAddSkillPoint, Step42_8, true);
    }

    public void Step42_8()
    {
        manager.CuGiaMessage(GameText.TUT_Step42_8,TutorialAvatar.ThanY);
        FakeAButton(manager.MessageClickPoint, Step43);
        manager.PlayTutorialSound("than_y_14");
        SaveCheckPoint(TutorialData.CheckPoint.AddPassivePoint);
    }

    public void Step43()
    {
        manager.CuGiaMessage(GameText.TUT_Step43,TutorialAvatar.CaoNhan, true);
        manager.PlayTutorialSound("tieu_dau_06");
        FakeAButton(BtnFollower, Step44, true);
        // Closes all menus after BtnFollower has already been armed as the next target.
        HomeMenuController.staticScript.DisableAllMenu();
    }

    public void Step44()
    {
        manager.CuGiaMessage(GameText.TUT_Step44,TutorialAvatar.CaoNhan);
        manager.PlayTutorialSound("tieu_dau_07");
        FakeAButton(manager.MessageClickPoint, Step45);
    }

    public void Step45()
    {
        FakeAButton(BtnRecruit, Step46, true);
    }

    public void Step46()
    {
        DisableAllMessage();
        FakeAButton(BtnChieuMoThuong, Step47, true);
    }

    public void Step47()
    {
        // Saves ChieuMoDeTu at once, and the coroutine saves it again once the effect ends. A
        // resume at ChieuMoDeTu goes to Step50, skipping BtnSelect and the Step48 and Step49
        // messages.
        base.StartCoroutine(WaitEffectDone());
        SaveCheckPoint(TutorialData.CheckPoint.ChieuMoDeTu);
    }

    /// <summary>
    /// Hides ClickMe, waits for the recruit effect object to become active and then inactive, and
    /// only then arms BtnSelect. This keeps the next target from being shown over the effect.
    /// </summary>
    System.Collections.IEnumerator WaitEffectDone()
    {
        manager.ClickMe.gameObject.SetActive(false);
        while (!HudEffectController.staticScript.RecruitFollowerEffect.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        while (HudEffectController.staticScript.RecruitFollowerEffect.gameObject.activeInHierarchy)
        {
            yield return null;
        }
        SaveCheckPoint(TutorialData.CheckPoint.ChieuMoDeTu);
        FakeAButton(BtnSelect, Step48, true);
    }

    public void Step48()
    {
        manager.CuGiaMessage(GameText.TUT_Step48,TutorialAvatar.CaoNhan);
        FakeAButton(manager.MessageClickPoint, Step49);
        manager.PlayTutorialSound("tieu_dau_08");
    }

    public void Step49()
    {
        manager.CuGiaMessage(GameText.TUT_Step49,TutorialAvatar.CaoNhan);
        manager.PlayTutorialSound("tieu_dau_09");
        FakeAButton(manager.MessageClickPoint, Step50);
    }

    public void Step50()
    {
        // Also the ChieuMoDeTu resume entry, so every menu and message is closed first, before
        // BtnDaTau on the home view is pointed at.
        HomeMenuController.staticScript.DisableAllMenu();
        DisableAllMessage();
        FakeAButton(BtnDaTau, Step51, true);
    }

    public void Step51()
    {
        DisableAllMessage();
        FakeAButton(BtnDoing, Step52, true);
    }

    public void Step52()
    {
        FakeAButton(BtnBossIcon, Step53, true);
    }

    public void Step53()
    {
        FakeAButton(BtnConfirmMessage, () => base.StartCoroutine(WaitForRapeBoss2()), true);
    }

    /// <summary>
    /// Third fight, same four-phase wait; it saves CompleteDaTau2 and continues at Step54.
    /// </summary>
    System.Collections.IEnumerator WaitForRapeBoss2()
    {
        manager.ClickMe.gameObject.SetActive(false);
        while (BattleMobBossMapController.StaticScript.Stt != BattleMobBossMapController.StatusController.AttackBoss)
        {
            yield return 0;
        }
        while (BattleMobBossMapController.StaticScript.Stt == BattleMobBossMapController.StatusController.AttackBoss)
        {
            yield return 0;
        }
        SaveCheckPoint(TutorialData.CheckPoint.CompleteDaTau2);
        while (!SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        while (SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy)
        {
            yield return 0;
        }
        Step54();
    }

    /// <summary>
    /// Mirrors Step8 for the second quest: it shows ClickMe again, shows the quest complete popup,
    /// and repeats the save done by the coroutine.
    /// </summary>
    public void Step54()
    {
        manager.ClickMe.gameObject.SetActive(true);
        HudController.staticScript.SwitchToBattleView(false);
        PopupMenuController.staticScript.PopupNotificationComplete.ShowPopup(VLNotificationType.QUEST, string.Empty, true);
        FakeAButton(BtnCompleteQuest, Step55, true);
        SaveCheckPoint(TutorialData.CheckPoint.CompleteDaTau2);
    }

    public void Step55()
    {
        FakeAButton(BtnComplete, Step56, true);
    }

    public void Step56()
    {
        FakeAButton(BtnRewardQuest, Step57, true);
    }

    public void Step57()
    {
        FakeAButton(BtnConfirmPopupReward, Step58, true);
        // Saved as the reward confirm is armed, so a resume starts at Step58's dialog.
        SaveCheckPoint(TutorialData.CheckPoint.ClaimRewardDaTau2);
    }

    public void Step58()
    {
        manager.CuGiaMessage(GameText.TUT_Step58,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_01");
        FakeAButton(manager.MessageClickPoint, Step59);
    }

    public void Step59()
    {
        HomeMenuController.staticScript.DisableAllMenu();
        manager.CuGiaMessage(GameText.TUT_Step59,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_02");
        FakeAButton(BtnCharacterMenu, Step60, true);
    }

    public void Step60()
    {
        DisableAllMessage();
        FakeAButton(BtnQuickEquipItem, Step61, true);
        // Saving QuickEquipItem here makes a resume go to Step62, which skips the Step61 message.
        SaveCheckPoint(TutorialData.CheckPoint.QuickEquipItem);
    }

    public void Step61()
    {
        manager.CuGiaMessage(GameText.TUT_Step61,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_03");
        FakeAButton(manager.MessageClickPoint, Step62);
    }

    public void Step62()
    {
        // Closes every menu and message first, so this step works both inside the chain and as the
        // QuickEquipItem resume entry. Step64 through Step70 repeat this pattern for their own
        // checkpoints.
        HomeMenuController.staticScript.DisableAllMenu();
        DisableAllMessage();
        FakeAButton(BtnEvent7Day, Step63, true);
    }

    public void Step63()
    {
        manager.CuGiaMessage(GameText.TUT_Step63,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_04");
        FakeAButton(manager.MessageClickPoint, Step64);
        // Each message step from here on saves a checkpoint whose resume target is the next step,
        // the one that closes menus and points at the next feature button.
        SaveCheckPoint(TutorialData.CheckPoint.Event7Day);
    }

    public void Step64()
    {
        HomeMenuController.staticScript.DisableAllMenu();
        DisableAllMessage();
        FakeAButton(BtnClan, Step65, true);
    }

    public void Step65()
    {
        manager.CuGiaMessage(GameText.TUT_Step65,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_05");
        FakeAButton(manager.MessageClickPoint, Step66);
        SaveCheckPoint(TutorialData.CheckPoint.Clan);
    }

    public void Step66()
    {
        HomeMenuController.staticScript.DisableAllMenu();
        DisableAllMessage();
        FakeAButton(BtnActivity, Step67, true);
    }

    public void Step67()
    {
        manager.CuGiaMessage(GameText.TUT_Step67,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_06");
        FakeAButton(manager.MessageClickPoint, Step68);
        SaveCheckPoint(TutorialData.CheckPoint.Activity);
    }

    public void Step68()
    {
        HomeMenuController.staticScript.DisableAllMenu();
        DisableAllMessage();
        FakeAButton(BtnPvp, Step69, true);
    }

    public void Step69()
    {
        manager.CuGiaMessage(GameText.TUT_Step69,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_07");
        FakeAButton(manager.MessageClickPoint, Step70);
        SaveCheckPoint(TutorialData.CheckPoint.PvP);
    }

    public void Step70()
    {
        HomeMenuController.staticScript.DisableAllMenu();
        DisableAllMessage();
        FakeAButton(BtnMail, Step71, true);
    }

    public void Step71()
    {
        manager.CuGiaMessage(GameText.TUT_Step71,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_08");
        FakeAButton(BtnTabMailReward, Step72, true);
        // Same toggle forwarding as Step30: pressing the tutorial click button also switches the
        // mail reward tab on.
        EventDelegate.Add(manager.BtnClickMe.onClick, new EventDelegate.Callback(() => BtnTabMailReward.GetComponent<UIToggle>().Set(true)));
    }

    public void Step72()
    {
        DisableAllMessage();
        FakeAButton(BtnClaimMail, LastStep, true);
    }

    /// <summary>
    /// Saves AcceptMail, which BeginTutorial treats as finished. EndTutorial itself runs only when
    /// this final message is clicked.
    /// </summary>
    public void LastStep()
    {
        manager.CuGiaMessage(GameText.TUT_LastStep,TutorialAvatar.CoGai);
        manager.PlayTutorialSound("em_gai_09");
        FakeAButton(manager.MessageClickPoint, EndTutorial);
        SaveCheckPoint(TutorialData.CheckPoint.AcceptMail);
    }
}

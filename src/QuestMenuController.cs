/*
 * Lists the player's quests in an infinite scroll and shows details of the tapped one. focusQuest
 * and focusObj track the current selection. The scroll callback highlights the row holding
 * focusQuest again, and a tap clears the previous row's highlight before selecting the new one. If
 * the player has no quest list, a generated list is filled in first.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestMenuController : MzMenuController
{
    public enum MenuType
    {
        DailyQuest = 1,
        Achievement,
    }

    public GameObject QuestScroll;
    public GameObject DetailQuestGroup;
    public GameObject LblDescription;
    public GameObject LblProgress;
    public GameObject Reward;
    public GameObject BtnReward;

    private QuestScript focusQuest;
    private GameObject focusObj;

    private List<QuestScript> listQuest
    {
        get { return GameManager.playerUser.listQuest; }
    }

    public override void EnableMenu(int subMenu = 0)
    {
        base.EnableMenu();

        if (GameManager.playerUser.listQuest == null)
        {
            InitTestQuest();
        }

        LoadListQuest();
        ClearDetailQuest();

    }

    /// <summary>
    /// Use only for test.
    /// </summary>
    private void InitTestQuest()
    {
        GameManager.playerUser.listQuest = new List<QuestScript>();
        for (int i = 0; i < 50; i++)
        {
            QuestScript quest = new QuestScript();
            quest.name = "Đột nhập ký túc xá Nga My lần " + i;
            quest.description = "Trò chuyện với Trưởng Lão để biết thêm chi tiết";
            // Int Random.Range excludes the upper bound, so require is 3 to 10 and progress is 0
            // to require. E.g. require 7 gives progress 0 to 7, and the quest is complete only at
            // 7.
            quest.require = Random.Range(3, 11);
            quest.progress = Random.Range(0, quest.require + 1);
            quest.isComplete = quest.progress >= quest.require;
            GameManager.playerUser.listQuest.Add(quest);
        }
    }

    public override void DisableMenu()
    {
        base.DisableMenu();
        focusQuest = null;
        focusObj = null;
    }

    private void ClearDetailQuest()
    {
        DetailQuestGroup.SetActive(false);
        LblDescription.GetComponent<UILabel>().text = string.Empty;
        LblProgress.GetComponent<UILabel>().text = string.Empty;
        focusQuest = null;
    }

    private void LoadDetailQuest()
    {
        DetailQuestGroup.SetActive(true);
        LblDescription.GetComponent<UILabel>().text = focusQuest.description;
        // The color comes from progress against require rather than from isComplete: 4/6 shows
        // red, 6/6 green.
        LblProgress.GetComponent<UILabel>().text = (focusQuest.progress < focusQuest.require ? "[ff0000]" : "[00ff00]") +  GameText.LBL_PROGRESS + ": " + focusQuest.progress + "/" + focusQuest.require + "[-]";
    }

    private void CheckSelectedObject(GameObject obj)
    {
        // Called for each row the scroll loads. It compares the row's quest with the focused one
        // by reference, so the row holding the focused quest is highlighted again.
        if (obj.GetComponent<QuestItemObject>().questScript == focusQuest)
        {
            obj.GetComponent<QuestItemObject>().SetOnSelected(true);
        }
    }
    private void LoadListQuest()
    {
        QuestScroll.GetComponent<InfiniteScroll>().LoadInfiniteScroll(listQuest, CheckSelectedObject);
    }

    public void OnClickQuestItem(GameObject sender)
    {
        // focusObj is set together with focusQuest, so the old highlight is cleared only when a
        // quest is focused.
        if (focusQuest != null)
        {
            focusObj.GetComponent<QuestItemObject>().SetOnSelected(false);
        }
        focusQuest = sender.GetComponent<QuestItemObject>().questScript;
        focusObj = sender;
        sender.GetComponent<QuestItemObject>().SetOnSelected(true);
        LoadDetailQuest();
    }
}

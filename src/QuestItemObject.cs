/*
 * Draws one quest row in an infinite scroll list. Only objects whose exact runtime type is
 * QuestScript are drawn, and the quest is kept so the menu can match the row to its selection. The
 * box sprite marks the selected row, and the progress line is green once the quest is complete,
 * red otherwise.
 */
using UnityEngine;

public class QuestItemObject : InfiniteObject
{
    public GameObject Box;
    public GameObject Icon;
    public GameObject LblDescription;
    public QuestScript questScript;

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(QuestScript))
        {
            QuestScript quest = (QuestScript)obj;
            LoadQuest(quest);
        }
    }

    private void LoadQuest(QuestScript quest)
    {
        questScript = quest;
        Box.GetComponent<UISprite>().spriteName = "skill_list";

        string des = string.Empty;
        des += quest.name + "\n";
        des +=  (!quest.isComplete?"[ff0000]": "[00ff00]") +GameText.LBL_PROGRESS + ": " + quest.progress + "/" + quest.require + "[-]";
        LblDescription.GetComponent<UILabel>().text = des;
    }

    public void SetOnSelected(bool active)
    {
        if (active)
        {
            Box.GetComponent<UISprite>().spriteName = "map_box_3";
        }
        else
        {
            Box.GetComponent<UISprite>().spriteName = "skill_list";
        }
    }
}

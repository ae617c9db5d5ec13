/*
 * Fills one quest row from a TuongPhungQuestProgress. For null data the row's content is hidden;
 * otherwise it shows the description, a coloured progress/milestone text and, when needed, a quick
 * button.
 */
using UnityEngine;

public class TuongPhungBoxQuestObject : MonoBehaviour
{
    [SerializeField]
    private GameObject content;

    [SerializeField]
    private UILabel lblDescription;

    /// <summary>
    /// Tiến độ trong dạng chữ
    /// </summary>
    [SerializeField]
    private UILabel lblProgress;

    [SerializeField]
    private UIButton btnQuick;

    /// <summary>
    /// Dữ liệu nhiệm vụ tương phùng
    /// </summary>
    public TuongPhungMenuController.TuongPhungQuestProgress tpQuest = null;

    public void LoadQuestData(TuongPhungMenuController.TuongPhungQuestProgress data)
    {
        // The data is stored before the null check, so a null call also clears tpQuest.
        tpQuest = data;
        content.SetActive(data != null);
        if (data == null)
            return;
        lblDescription.text = tpQuest.quest.des;

        bool isCompleted = tpQuest.IsCompleted();
        // Example: with progress 3, milestone 5 and the quest not complete, the text is the
        // incomplete colour tag followed by 3/5; [-] closes the colour.
        lblProgress.text = string.Format("{0}{1}/{2}[-]", 
            isCompleted ? "[00ff00]" : "[ff0000]", 
            tpQuest.progress, 
            tpQuest.quest.milestone);
        // The quick button shows only for an unfinished quest that names a quick_item.
        btnQuick.gameObject.SetActive(!isCompleted && !string.IsNullOrEmpty(tpQuest.quest.quick_item));
    }
}

/*
 * Renders one private message in the conversation scroll. The player's own messages show the time
 * in lblTimeMine with right-aligned text and one box color; the partner's use lblTimeFriend, left
 * alignment and a black box. The box is then resized to fit the content.
 */
using UnityEngine;

public class PrivateMessageObject : InfiniteObject
{
    [SerializeField]
    private UILabel lblTimeFriend;
    [SerializeField]
    private UILabel lblTimeMine;
    [SerializeField]
    private UILabel lblContent;
    [SerializeField]
    private UISprite box;

    public override void ClearDataObject()
    {
        base.ClearDataObject();

        this.lblTimeFriend.text = string.Empty;
        this.lblTimeMine.text = string.Empty;
        this.lblContent.text = string.Empty;
    }

    public override void LoadItemInScroll(object obj)
    {
        base.LoadItemInScroll(obj);
        if (obj.GetType() == typeof(PrivateMessage))
        {
            LoadItem((PrivateMessage)obj);
        }
    }

    public void LoadItem(PrivateMessage message)
    {
        // A null message only blanks the labels; the box size, color and label visibility keep
        // their last values.
        if (message == null)
        {
            this.lblTimeFriend.text = string.Empty;
            this.lblTimeMine.text = string.Empty;
            this.lblContent.text = string.Empty;
            return;
        }

        this.lblContent.text = message.content;
        if (message.is_own)
        {
            this.lblTimeMine.gameObject.SetActive(true);
            this.lblTimeFriend.gameObject.SetActive(false);
            this.lblTimeMine.text = MzUtilities.ColorLabel(message.strTime, "999999");
            // Both time labels get the text and only visibility differs, so either label is
            // current whichever one is shown.
            this.lblTimeFriend.text = MzUtilities.ColorLabel(message.strTime, "999999");
            this.lblContent.alignment = NGUIText.Alignment.Right;
            this.box.color = new Color32(105, 59, 14, 255);
        }
        else
        {
            this.lblTimeMine.gameObject.SetActive(false);
            this.lblTimeFriend.gameObject.SetActive(true);
            this.lblTimeMine.text = MzUtilities.ColorLabel(message.strTime, "999999");
            this.lblTimeFriend.text = MzUtilities.ColorLabel(message.strTime, "999999");
            this.lblContent.alignment = NGUIText.Alignment.Left;
            this.box.color = new Color32(0, 0, 0, 255);
        }

        // localSize is read as a value, so the box is sized through its width and height.
        this.box.width = 600;
        // Height follows the content label plus 12: a label 40.4 high gives a box 52 high.
        this.box.height = Mathf.RoundToInt(this.lblContent.localSize.y + 12);
    }
}

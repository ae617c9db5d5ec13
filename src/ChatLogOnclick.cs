/*
 * Turns a click on a chat label into an action: it reads the link under the last touch position,
 * keeps the text before the first ";", splits that on "|", and passes the second part to
 * ChatManager as a player id or an item id, depending on the first part.
 */
using UnityEngine;

public class ChatLogOnClick : MonoBehaviour
{
    public ChatManager chatManager;

    private void OnClick()
    {
        UILabel label = this.GetComponent<UILabel>();
        if (label != null)
        {
            string urlAtPos = label.GetUrlAtPosition(UICamera.lastWorldPosition);
            if (!string.IsNullOrEmpty(urlAtPos))
            {
                string[] urlInfo = urlAtPos.Split(';');
                if (urlInfo.Length > 0)
                {
                    string[] infoSplit = urlInfo[0].Split('|');
                    if (infoSplit[0].Equals("playerId"))
                    {
                        chatManager.ActionOnClickPlayer(infoSplit[1]);
                    }
                    else if (infoSplit[0].Equals("item"))
                    {
                        chatManager.ActionOnClickItem(infoSplit[1]);
                    }
                }
            }
        }
    }
}

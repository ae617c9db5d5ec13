/*
 * Fills a popup with one button per entry of ChatManager.emoDict on the first ShowPopup, naming
 * each button and setting its sprite from the entry key, and lets callers show or hide the popup.
 */
using UnityEngine;

public class PopupChatEmotionController : MonoBehaviour
{
    public GameObject ListEmotion;
    public GameObject BtnEmoPrefab;
    /// <summary>
    /// Set after the first build so later ShowPopup calls don't add a duplicate set of buttons.
    /// </summary>
    bool isInit;

    #region Popup Action
    #region Show Popup

    private void InitListEmo()
    {
        foreach (var emo in ChatManager.emoDict)
        {
            GameObject emoSprite = (GameObject)Instantiate(BtnEmoPrefab);
            emoSprite.name = "Emo_" + emo.Key;
            emoSprite.GetComponent<UISprite>().spriteName = emo.Key;
            emoSprite.transform.parent = ListEmotion.transform;
            emoSprite.transform.localScale = new Vector3(1, 1, 1);
            emoSprite.SetActive(true);
        }

        // Runs after every button is parented so the grid lays out the full set at once.
        ListEmotion.GetComponent<UIGrid>().Reposition();
    }

    public void ShowPopup()
    {
        this.gameObject.SetActive(true);

        if (!isInit)
        {
            InitListEmo();
            isInit = true;
        }

    }

    #endregion


    #region Close Popup
    public void ClosePopup()
    {
        this.gameObject.SetActive(false);

    }
    #endregion

    #endregion
}

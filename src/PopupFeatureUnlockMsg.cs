/*
 * Notification listing newly unlocked features, with one row per entry in contents, each holding a
 * label and a thumbnail sprite. ShowMe resizes the panel for the row count and clones the hidden
 * template into a chain, where each row is a child of the previous one and sits 126 units below
 * it. Then it fades in the children. Only the first clone is kept in tmpRootField; destroying it
 * removes the whole chain because the other rows are its descendants.
 */
using UnityEngine;

public class PopupFeatureUnlockMsg : MonoBehaviour
{
    public UILabel lblTitle;
    public UIButton btnClose;

    public Transform tempUnlockedField;
    public UILabel dispTryIt;
    public UIButton btnAccept;

    const float ABSOLUTE_DISTANCE = 126;
    const float ABSLOUTE_WIDTH = 510;
    const float ORIGIN_HEIGHT = 350;
    Transform tmpRootField;

    void Awake()
    {
        lblTitle.text = GameText.MENUPU_NOTIFICATION;
        EventDelegate.Set(btnClose.onClick, HideMe);
        dispTryIt.text = GameText.MENUPU_FINDOUT;
        btnAccept.transform.Find("lbl_text").GetComponent<UILabel>().text = GameText.Lbl_Confirm;
        EventDelegate.Set(btnAccept.onClick, HideMe);
        tempUnlockedField.gameObject.SetActive(false);
    }

    public bool isVisible
    {
        get { return gameObject.activeInHierarchy; }
    }

    public void ShowMe(string[, ] contents)
    {
        int noOfLines = contents.GetLength(0);
        // The height grows with the rows: one row gives 350, two give 476, and three give 350 +
        // 252 - 25 = 577.
        GetComponent<UIWidget>().SetRect(0, 0, ABSLOUTE_WIDTH, ORIGIN_HEIGHT + ABSOLUTE_DISTANCE * (noOfLines-1) - (noOfLines < 3 ? 0 : 25));
        transform.localPosition = Vector3.zero;
        tempUnlockedField.GetComponent<UIWidget>().ResetAndUpdateAnchors();
        if (tmpRootField != null)
        {
            Destroy(tmpRootField.gameObject);
        }

        Transform prevField = null;
        for (int i = 0; i < noOfLines; i++)
        {
            // The template is hidden in Awake, so each clone starts inactive and is turned on once
            // it has been filled.
            var rootField = Instantiate(tempUnlockedField);
            if (i > 0)
            {
                rootField.parent = prevField;
                // The anchor is cleared so that the fixed downward offset from the parent row is
                // not overridden by anchoring.
                rootField.GetComponent<UIWidget>().SetAnchor(null, 0, 0, 0, 0);
                rootField.localPosition = Vector3.down*ABSOLUTE_DISTANCE;
            }
            else
            {
                rootField.parent = transform;
                tmpRootField = rootField;
            }
            rootField.localScale = Vector3.one;
            rootField.Find("Unlocked Feature").GetComponent<UILabel>().text = GameText.MENUPU_FEATURE_UNLOCKED;
            // Column 0 of each row is the feature text and column 1 is the sprite name for its
            // thumbnail.
            rootField.Find("lbl_feature").GetComponent<UILabel>().text = contents[i, 0];
            AtlasManager.LoadSprite(rootField.Find("spr_thumb").gameObject, contents[i, 1]);
            rootField.gameObject.SetActive(true);
            prevField = rootField;
        }

		gameObject.SetActive(true);
        TweenAlpha[] listTween = transform.GetComponentsInChildren<TweenAlpha>();
        for (int i = 0; i < listTween.Length; i++)
        {
            // The fades are staggered: the first starts after 1.05 s, the second after 1.10 s, and
            // so on.
            listTween[i].delay = (i+1)*0.05f + 1;
            listTween[i].duration = 0.55f;
            listTween[i].enabled = true;
            listTween[i].PlayForward();
        }

    }

    public void HideMe()
    {
        if (tmpRootField != null)
        {
            Destroy(tmpRootField.gameObject);
        }
        gameObject.SetActive(false);
    }
}

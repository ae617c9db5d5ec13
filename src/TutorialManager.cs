/*
 * Scene-wide tutorial hub reached through staticScript. Menu tutorials register here, and
 * RunTutorialMenu starts the one registered for a given menu. It owns the shared overlay every
 * TutorialSingleMenu drives: the click blocker, the click marker and its button, the left and
 * right message boxes, and the highlight sprites. It tracks which message side is showing so
 * MessageClickPoint follows the visible box. Checkpoints are posted to the server and copied into
 * the local player data.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
    public enum MessageState
    {
        None,
        Left,
        Right
    }

    /// <summary>
    /// Side of the message last shown; CuGiaMessage hides the other side before showing a new one.
    /// </summary>
    public MessageState messageState = MessageState.None;

    public static TutorialManager staticScript;
    public GameObject HiddenObj;
    public GameObject HighlightSprite;
    public TutorialMessager MessageLeft;
    public TutorialMessager MessageRight;
    public GameObject BlockClick;
    public UIWidget ClickMe;
    public UIButton BtnClickMe;

    public GameObject MessageClickPoint
    {
        get
        {
            if (messageState == MessageState.Right)
                return MessageRight.ClickPoint;
            else
                return MessageLeft.ClickPoint;
        }
    }

    /// <summary>
    /// Raised by BeginTutorial, cleared by EndTutorial or SkipTutorial.
    /// </summary>
    public bool onRunning;

    private TutorialAvatar lastTalker;

    public List<TutorialSingleMenu> listMenuTutorial = new List<TutorialSingleMenu>();
    public List<GameObject> listHighlight = new List<GameObject>();

    private void Awake()
    {
        // Set in Awake so tutorials reading it from Init, called in their Start, find it assigned.
        staticScript = this;
    }

    // Use this for initialization
    void Start()
    {
        // The template sprite is the first pool entry, so it is reused before any clone is made.
        listHighlight.Add(HighlightSprite);
    }

    public void HighlightAtObject(GameObject obj)
    {
        // Reuses the first inactive pooled highlight; if none is free, it clones the template
        // under this object and adds the clone. For example, three requests after
        // TurnOffAllHighlight on a pool of two reuse both and create one.
        for (int i = 0; i < listHighlight.Count; i++)
        {
            if (!listHighlight[i].gameObject.activeInHierarchy)
            {
                listHighlight[i].gameObject.SetActive(true);
                listHighlight[i].transform.position = obj.transform.position;
                listHighlight[i].GetComponent<UIWidget>().SetAnchor(obj);

                return;
            }
        }

        var go = Instantiate(HighlightSprite.gameObject);
        go.SetActive(true);
        go.transform.parent = transform;
        go.transform.localScale = new Vector3(1, 1, 1);
        go.transform.position = obj.transform.position;
        go.GetComponent<UIWidget>().SetAnchor(obj);
        listHighlight.Add(go);
    }

    public void TurnOffAllHighlight()
    {
        // Hides every pooled highlight without destroying any, so the pool only grows.
        for (int i = 0; i < listHighlight.Count; i++)
        {
            listHighlight[i].gameObject.SetActive(false);
        }
    }

    public void CuGiaMessage(string message, TutorialAvatar avatar, bool isRight = false)
    {
        // Switching sides hides the other box first; a message on the same side goes straight to
        // that box's ShowMessage.
        if (isRight)
        {
            if (messageState == MessageState.Left)
                MessageLeft.DisableMessage();
            messageState = MessageState.Right;
            MessageRight.ShowMessage(message, avatar);
        }
        else
        {
            if (messageState == MessageState.Right)
                MessageRight.DisableMessage();

            messageState = MessageState.Left;
            MessageLeft.ShowMessage(message, avatar);
        }
    }

    public void PlayTutorialSound(string name)
    {
        // Loads from the Resources folder under Sound/Tutorial; an unknown name gives a null clip,
        // which is still passed on to the sound manager.
        var clip = Resources.Load("Sound/Tutorial/" + name) as AudioClip;

        SoundManager.staticScript.PlayTutorialOneShot(clip);
    }

    public void RunTutorialMenu(HomeMenuController.GameMenu menu)
    {
        // Only the first tutorial registered for the menu runs; a menu with none does nothing.
        var t = listMenuTutorial.Find(x => x.gameMenu == menu);
        if (t != null)
        {
            t.BeginTutorial();
        }
    }

    public void RegistryTutorial(TutorialSingleMenu menu)
    {
        listMenuTutorial.Add(menu);
    }

    public void SaveCheckPoint(TutorialData.CheckPoint checkPoint)
    {
        var data = new JSONObject();
        data.AddField("check_point", checkPoint.ToString());
        // Posted without a loading screen or callbacks, and local data is updated at once whatever
        // the request's outcome.
        StartCoroutine(RequestManager.staticScript.RequestPostWithoutLoadingScreen(GameAPI.UrlTutorialUpdateCheckPoint, data.Print(), null, null));
        GameManager.playerUser.tutorial.check_point = checkPoint.ToString();
    }

    public void EndTutorial()
    {
        // Control returns to the tutorial registered under GameMenu.None; its GameObject must
        // carry a NewbieTutorial, whose LastStep is called.
        var t = listMenuTutorial.Find(x => x.gameMenu == HomeMenuController.GameMenu.None);
        if (t != null)
        {
            t.GetComponent<NewbieTutorial>().LastStep();
        }
    }
}

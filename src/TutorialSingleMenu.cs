/*
 * Base class for per-menu tutorials. Start calls Init, which fetches the shared TutorialManager,
 * and subclasses then set gameMenu and register. BeginTutorial raises the click blocker and
 * marker, and EndTutorial lowers them and clears highlights and messages. FakeAButton chains the
 * steps: it rebuilds the marker's button and waits a frame. It then moves the marker onto a target
 * and queues highlight clearing, the target's own click and the next step. The marker is shown
 * once the target is active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialSingleMenu : MonoBehaviour
{
    public HomeMenuController.GameMenu gameMenu;
    
    public TutorialManager manager;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    public virtual void Init()
    {
        manager = TutorialManager.staticScript;
    }

    public virtual bool CheckConditionTutorial()
    {
        // By default no condition is met; subclasses override this to gate their tutorial.
        return false;
    }

    public virtual void BeginTutorial()
    {
        manager.onRunning = true;
        manager.BlockClick.SetActive(true);
        manager.ClickMe.gameObject.SetActive(true); 
    }

    public virtual void SkipTutorial()
    {
        // Unlike EndTutorial, this leaves the marker, highlights and messages as they are.
        manager.onRunning = false;
        manager.BlockClick.SetActive(false);
    }

    public virtual void EndTutorial()
    {
        NextStep();
        DisableAllMessage();
        manager.onRunning = false;
        manager.BlockClick.SetActive(false);
        manager.ClickMe.gameObject.SetActive(false);
    }

    public virtual void NextStep()
    {
        manager.TurnOffAllHighlight();
    }

    public virtual void DisableAllMessage()
    {
        manager.MessageLeft.DisableMessage();
        manager.MessageRight.DisableMessage();
    }

    public virtual void ResetButton()
    {
        // Destroying and re-adding the UIButton drops the previous step's handlers and button
        // state, so the new step's callbacks land on a fresh button.
        var bgo = manager.BtnClickMe.gameObject;
        DestroyImmediate(manager.BtnClickMe);
        manager.BtnClickMe = bgo.AddComponent<UIButton>();
    }

    public virtual void FakeAButton(GameObject button, EventDelegate.Callback nextStep, bool addOnClickOfThisButton = true)
    {

        ResetButton();
        manager.BtnClickMe.onClick.Clear();

        StartCoroutine(WaitFakeButton(button, nextStep, addOnClickOfThisButton));
    }

    IEnumerator WaitFakeButton(GameObject button, EventDelegate.Callback nextStep, bool addOnClickOfThisButton = true)
    {
        // Waiting until the end of the frame lets layout settle before the marker copies the
        // target's position.
        yield return new WaitForEndOfFrame();

        manager.ClickMe.transform.position = button.transform.position;
        manager.ClickMe.SetAnchor(button);

        // Callbacks run in the order added: clear highlights, optionally forward to the target's
        // own onClick, then advance to nextStep.
        EventDelegate.Add(manager.BtnClickMe.onClick, NextStep);
        if (addOnClickOfThisButton)
        {
            EventDelegate.Add(manager.BtnClickMe.onClick, delegate ()
            {
                EventDelegate.Execute(button.GetComponent<UIButton>().onClick);
            });
            EventDelegate.Add(manager.BtnClickMe.onClick, nextStep);
        }
        else
        {
            EventDelegate.Add(manager.BtnClickMe.onClick, nextStep);
        }

        // The marker stays hidden until the target is active in the hierarchy, which
        // WaittingButtonEnable checks once per frame.
        manager.ClickMe.gameObject.SetActive(false);
        StartCoroutine(WaittingButtonEnable(button));
    }

    IEnumerator WaittingButtonEnable(GameObject obj)
    {
        while (!obj.activeInHierarchy)
        {
            yield return null;
        }

        manager.ClickMe.gameObject.SetActive(true);
        manager.ClickMe.GetComponent<TutorialClickMe>().ShowPoint();
    }

    public void SaveCheckPoint(TutorialData.CheckPoint checkPoint)
    {
        // Lets step methods save checkpoints without reaching into the manager.
        manager.SaveCheckPoint(checkPoint);
    }
}

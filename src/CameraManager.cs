/*
 * Keeps a scene-wide camera helper. Awake publishes the instance through staticScript and collects
 * every transform under ListGroupViewPort that carries a PopupVlpCharPreview, so later visibility
 * switches reach those previews without searching again. Start raises the UIRoot manual height on
 * taller screens. CameraShake arms a timer that Update spends jittering CameraObj, and
 * EnableViewPort and DisableViewPort turn the collected previews on or off.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour
{
    public static CameraManager staticScript;

    /// <summary>
    /// Radius of the random offset per frame, in the camera's local units; 4 puts each frame
    /// anywhere within 4 units of the rest position.
    /// </summary>
    public float shakeAmount = 4.0f; // Control ammount

    /*to control how quickly ArrrgggHHH! Stops*/
    public float decreaseFactor = 1.0f;
    /// <summary>
    /// Shake length for the parameterless CameraShake; with decreaseFactor 1 the timer drains one
    /// unit per second, so 1 lasts about one second.
    /// </summary>
    public float duration = 1;
    public GameObject Template;
    public GameObject CameraObj;
    Transform camTransform
    {
        get
        {
            return CameraObj.transform;
        }
    }
    public List<Transform> ListGroupViewPort;
    void Awake()
    {
        staticScript = this;
        LoadListViewPort();
    }

    List<Transform> listViewPort = new List<Transform>();
    void LoadListViewPort()
    {
        // Clearing first lets a repeat call rebuild the list instead of adding duplicates.
        listViewPort.Clear();
        for (int i = 0; i < ListGroupViewPort.Count; i++)
        {
            FindObjViewPort(ListGroupViewPort[i]);
        }
    }

    /// <summary>
    /// Depth-first walk: the transform itself is checked, then every descendant, so previews nested
    /// at any depth are collected.
    /// </summary>
    void FindObjViewPort(Transform tranchil)
    {
        if (tranchil.GetComponent<PopupVlpCharPreview>() != null)
        {
            listViewPort.Add(tranchil);
        }
        foreach (Transform item in tranchil)
        {
            FindObjViewPort(item);
        }

    }
    void Start()
    {

        int wid = Screen.width;
        int het = Screen.height;
    
        DebugManager.staticScript.DebugLog("Screensize: " + wid + " : " + het);
        // A height-to-width ratio above 0.67 picks the taller layout: 1024x768 gives 0.75 and sets
        // 768, while 1920x1080 gives 0.5625 and keeps the scene value.
        if ((float)het / (float)wid > 0.67f)
        {
            GetComponent<UIRoot>().manualHeight = 768;
            DebugManager.staticScript.DebugLog("Ipad size");
        }
    }

    public void CameraShake()
    {
        // The rest position is saved only when no shake is running; re-triggering mid-shake just
        // resets the timer, so the camera never returns to a displaced spot.
        if (!onShake) originalPos = camTransform.localPosition;
        shake = duration;
        onShake = true;

    }

    public void CameraShake(float time)
    {
        if (!onShake) originalPos = camTransform.localPosition;
        shake = time;
        onShake = true;

    }

    private float shake = 0f;
    private bool onShake = false;
    private Vector3 originalPos;
    void Update()
    {
        if (onShake)
        {
            if (shake > 0)
            {
                camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                shake -= Time.deltaTime * decreaseFactor;
            }
            else
            {
                shake = 0f;
                onShake = false;
                // Restoring the saved position cancels the last random offset.
                camTransform.localPosition = originalPos;

            }
        }

    }


    public void DisableViewPort()
    {
        for (int i = 0; i < listViewPort.Count; i++)
        {
            listViewPort[i].GetComponent<PopupVlpCharPreview>().Visible = false;
        }

    }

    public void EnableViewPort()
    {

        // Previews stay hidden while a loading screen, one of the listed popups or the confirm
        // message is showing; the call does nothing in those cases.
        if (SystemManager.staticScript.LoadingScreen.gameObject.activeInHierarchy ||
            SystemManager.staticScript.LoadingScreenWithBackground.gameObject.activeInHierarchy
            || (PopupMenuController.staticScript != null && (PopupMenuController.staticScript.PopupTopDamage.gameObject.activeSelf
            || PopupMenuController.staticScript.PopupReward.gameObject.activeSelf
            || PopupMenuController.staticScript.PopupPvp.gameObject.activeSelf
            || PopupMenuController.staticScript.PopupHelper.gameObject.activeSelf
            ))
            || (SystemManager.staticScript != null && SystemManager.staticScript.ConfirmMessage.gameObject.activeSelf))
            return;
        for (int i = 0; i < listViewPort.Count; i++)
        {
            listViewPort[i].GetComponent<PopupVlpCharPreview>().Visible = true;
        }

    }
}

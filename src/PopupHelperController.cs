/*
 * Shows a scrollable help message while the camera viewport is disabled and re-enables the
 * viewport on close, so ShowPopup and ClosePopup need to be called as a pair.
 */
using UnityEngine;

public class PopupHelperController : MonoBehaviour
{
    public GameObject LblInfo;

    public void ShowPopup(string message)
    {
        gameObject.SetActive(true);
        CameraManager.staticScript.DisableViewPort();
        LblInfo.GetComponent<UILabel>().text = message;
        LblInfo.transform.parent.GetComponent<UIScrollView>().ResetPosition();
    }

    public void ClosePopup()
    {
        gameObject.SetActive(false);
        CameraManager.staticScript.EnableViewPort();
    }
}

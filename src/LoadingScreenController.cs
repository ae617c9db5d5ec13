/*
 * Shows a loading overlay whose Icon and Blur appear only after delayTime seconds, so a load
 * shorter than that shows neither.
 */
using UnityEngine;

public class LoadingScreenController : MonoBehaviour
{
	public GameObject Icon;

	public GameObject Blur;

	private float time;

	public float delayTime = 1f;

	public bool initGameLoading = true;

	public string currentUrlLoading = string.Empty;

	private void Start()
	{
	}

	private void Update()
	{
		// While hidden, time is held at 10; the countdown runs only for values between 0 and 10,
		// so hiding freezes it.
		if (time > 0f && time < 10f)
		{
			time -= Time.deltaTime;
		}
		if (time <= 0f)
		{
			if (Icon != null)
			{
				Icon.SetActive(value: true);
			}
			if (Blur != null)
			{
				Blur.SetActive(value: true);
			}
		}
	}

	public void SetActive(bool value, string url = "")
	{
		if (value)
		{
			base.gameObject.SetActive(value: true);
			time = delayTime;
			CameraManager.staticScript.DisableViewPort();
			currentUrlLoading = url;
			DebugManager.staticScript.DebugLogLoadingScreen(url);
		}
		else if (initGameLoading)
		{
			time = 10f;
			if (Icon != null)
			{
				Icon.SetActive(value: false);
			}
			if (Blur != null)
			{
				Blur.SetActive(value: false);
			}
			base.gameObject.SetActive(value: false);
			CameraManager.staticScript.EnableViewPort();
			currentUrlLoading = string.Empty;
		}
	}
}

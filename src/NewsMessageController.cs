/*
 * Runs a scrolling news ticker. The first message widens the background with a tween, then its
 * text scrolls leftwards across viewPanel until it has left. Finish then either starts the next
 * queued message from the right edge or fades the ticker out and deactivates it. Messages arriving
 * while one plays are appended to listNewsMessage.
 */
using System.Collections.Generic;

using UnityEngine;

public class NewsMessageController : MonoBehaviour
{
	public GameObject Bg;

	public UILabel LblNews;

	public UIPanel viewPanel;

	public List<string> listNewsMessage = new List<string>();

	public float charPerSecond = 8f;

	public float pixelPerChar = 6f;

	private bool onPlaying = false;

	private bool onScroll = false;

	private float timeShow = 0f;

	private List<string> listNews = new List<string>();

	private TweenPosition labelTween => LblNews.GetComponent<TweenPosition>();

	private void Update()
	{
		if (onScroll)
		{
			timeShow += Time.deltaTime;
			Vector3 localPosition = LblNews.transform.localPosition;
			// The text is done once x falls to -(panel width)/2 - label width; with a 400-wide
			// panel and a 300-wide label, that is x=-500.
			if (localPosition.x > (0f - viewPanel.width) / 2f - (float)LblNews.width)
			{
				// timeShow counts from ShowMessage, including the background tween, and is not
				// reset for later messages, so only the first one waits out this one-second hold.
				if (timeShow > 1f)
				{
					// Speed is charPerSecond*pixelPerChar pixels per second, which is 48 with the
					// defaults.
					float x = LblNews.transform.localPosition.x - charPerSecond * pixelPerChar * Time.deltaTime;
					LblNews.transform.localPosition = new Vector3(x, 0f, 0f);
				}
			}
			else
			{
				Finish();
			}
		}
	}

	public void ShowMessage(string message, int count = 1)
	{
		if (!onPlaying)
		{
			onPlaying = true;
			timeShow = 0f;
			GetComponent<UIWidget>().alpha = 1f;
			// A fade-out still running from the last message would close the ticker under this one.
			GetComponent<TweenAlpha>().enabled = false;
			base.gameObject.SetActive(value: true);
			Bg.GetComponent<TweenWidth>().ResetToBeginning();
			Bg.GetComponent<TweenWidth>().PlayForward();
			// EventDelegate.Set replaces the handler list, so repeated shows don't stack ShowText
			// calls.
			EventDelegate.Set(Bg.GetComponent<TweenWidth>().onFinished, delegate
			{
				ShowText(message);
			});
			// Starts at 1 because this call shows the first copy itself.
			for (int i = 1; i < count; i++)
			{
				listNewsMessage.Add(message);
			}
		}
		else
		{
			for (int j = 0; j < count; j++)
			{
				listNewsMessage.Add(message);
			}
		}
	}

	private void ShowText(string message)
	{
		LblNews.text = "[000000]" + message;
		// The first message starts just inside the left edge, while NextText starts later ones
		// just past the right edge so they scroll in.
		LblNews.transform.localPosition = new Vector3((0f - viewPanel.width) / 2f + 10f, 0f, 0f);
		onScroll = true;
	}

	private void NextText(string message)
	{
		LblNews.text = "[000000]" + message;
		LblNews.transform.localPosition = new Vector3(viewPanel.width / 2f + 10f, 0f, 0f);
		onScroll = true;
	}

	private void Finish()
	{
		if (MzUtilities.IsNullOrEmpty(listNewsMessage))
		{
			onScroll = false;
			onPlaying = false;
			GetComponent<TweenAlpha>().ResetToBeginning();
			GetComponent<TweenAlpha>().PlayForward();
			EventDelegate.Set(GetComponent<TweenAlpha>().onFinished, CloseMessage);
		}
		else
		{
			NextText(listNewsMessage[0]);
			listNewsMessage.RemoveAt(0);
		}
	}

	private void CloseMessage()
	{
		base.gameObject.SetActive(value: false);
	}
}

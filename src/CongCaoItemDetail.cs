/*
 * Shows one notice row inside an infinite scroll. The scroll hands a CongCaoResult to
 * LoadItemInScroll, which fills the label with the title and body and starts an asynchronous
 * BestHTTP download of the thumbnail. ImageDownloaded later puts the picture on the texture widget
 * or logs why the download failed. The stored result supplies the link that OnClickViewLink opens.
 */
using BestHTTP;
using System;
using UnityEngine;

public class CongCaoItemDetail : InfiniteObject
{
	public GameObject TxtImage;

	public GameObject LblDetail;

	private CongCaoResult congCaoResult;

	public override void LoadItemInScroll(object obj)
	{
		base.LoadItemInScroll(obj);
		// Matches only this exact runtime type, so any other object leaves the row's previous
		// content in place.
		if (obj.GetType() == typeof(CongCaoResult))
		{
			LoadData(obj as CongCaoResult);
		}
	}

	private void LoadData(CongCaoResult cc)
	{
		congCaoResult = cc;
		LblDetail.GetComponent<UILabel>().text = "[ffff00]" + cc.title + ":[-]\n" + cc.content;
		LoadImage(congCaoResult.thumb_url);
	}

	public void OnClickViewLink()
	{
		// Nothing opens when the notice has no link or when the game data turns links off.
		if (!string.IsNullOrEmpty(congCaoResult.link) && GameManager.gameData.contact.link_enable)
		{
			Application.OpenURL(congCaoResult.link);
		}
	}

	private void ClearOldImage()
	{
		if (TxtImage.GetComponent<UITexture>().mainTexture != null)
		{
			TxtImage.GetComponent<UITexture>().mainTexture = null;
		}
	}

	private void LoadImage(string url)
	{
		// The old texture is cleared first so a reused row does not show the previous image while
		// the new one downloads, or at all when the new notice has none.
		ClearOldImage();
		if (!string.IsNullOrEmpty(url))
		{
			new HTTPRequest(new Uri(url), ImageDownloaded).Send();
		}
	}

	private void ImageDownloaded(HTTPRequest req, HTTPResponse resp)
	{
		switch (req.State)
		{
		case HTTPRequestStates.Finished:
			if (resp.IsSuccess)
			{
				// Unity's LoadImage resizes the texture to match the downloaded image, so 480x160
				// is only the starting size.
				Texture2D texture2D = new Texture2D(480, 160, TextureFormat.RGBA32, false);
				texture2D.LoadImage(resp.Data);
				TxtImage.GetComponent<UITexture>().mainTexture = texture2D;
			}
			else
			{
				Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", resp.StatusCode, resp.Message, resp.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogError("Request Finished with Error! " + ((req.Exception == null) ? "No Exception" : (req.Exception.Message + "\n" + req.Exception.StackTrace)));
			break;
		case HTTPRequestStates.Aborted:
			Debug.LogWarning("Request Aborted!");
			break;
		case HTTPRequestStates.ConnectionTimedOut:
			Debug.LogError("Connection Timed Out!");
			break;
		case HTTPRequestStates.TimedOut:
			Debug.LogError("Processing the request Timed Out!");
			break;
		}
	}
}

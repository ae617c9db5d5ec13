/*
 * Shows short floating toast messages from a pool of label copies. Callers only enqueue text;
 * Update takes one queued message every timePerMessageType2 seconds and places it in a free label.
 * A coroutine per label then fades it in, holds it, fades it out upward and returns it to the
 * pool. A label counts as free while its parent is Hidden; GroupMessage holds the labels on show
 * and FadingGroup holds those fading out. The currency helpers format a signed, colored change and
 * skip a change of zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class DialogMessageController : MonoBehaviour
{
	public GameObject Hidden;

	public GameObject FadingGroup;

	public GameObject LblMessage;

	public GameObject GroupMessage;

	public float timePoint = 0.15f;

	private float timePerMessage = 0.2f;

	private float timeOut = 0.3f;

	private float timeWait = 3f;

	private int height = 32;

	private List<GameObject> listMessage = new List<GameObject>();

	private List<GameObject> listMessageOnShow = new List<GameObject>();

	private int maxMessage = 20;

	private Vector3 beginPos = new Vector3(0f, -100f, 0f);

	private Vector3 endPos = new Vector3(0f, 100f, 0f);

	private Vector3 beginScale = new Vector3(3f, 3f, 3f);

	private bool isInit;

	private int currentIndex = 0;

	private int countShowingMessage = 0;

	private float timeRemain;

	private List<string> queueMessage = new List<string>();

	private float timePerMessageType2 = 0.2f;

	/// <summary>
	/// The pool holds LblMessage itself plus maxMessage copies, each parked under Hidden.
	/// </summary>
	private void InitListMessage()
	{
		listMessage.Add(LblMessage);
		for (int i = 0; i < maxMessage; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(LblMessage);
			gameObject.transform.parent = Hidden.transform;
			gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
			listMessage.Add(gameObject);
		}
		isInit = true;
	}

	private void Start()
	{
		if (!isInit)
		{
			InitListMessage();
		}
	}

	public void ShowSilverChangeMessage(SilverChange silvercChange)
	{
		if (silvercChange != null)
		{
			// [00ff00] and [ff0000] are NGUI color tags; only a positive value gets an explicit
			// plus, since a negative one already prints its minus.
			if (silvercChange.Change > 0)
			{
				ShowMessage(GameText.LBL_REWARDSILVER + ": [00ff00]+" + silvercChange.Change);
			}
			if (silvercChange.Change < 0)
			{
				ShowMessage(GameText.LBL_REWARDSILVER + ": [ff0000]" + silvercChange.Change);
			}
		}
	}

	public void ShowCoinChangeMessage(CoinChange coinChange)
	{
		if (coinChange != null)
		{
			if (coinChange.change > 0)
			{
				ShowMessage(GameText.LBL_REWARDCOIN + ": [00ff00]+" + coinChange.change);
			}
			if (coinChange.change < 0)
			{
				ShowMessage(GameText.LBL_REWARDCOIN + ": [ff0000]" + coinChange.change);
			}
		}
	}

	public void ShowMatDoPointChangeMessage(MatDoPointChange pointChange)
	{
		if (pointChange != null)
		{
			if (pointChange.change > 0)
			{
				ShowMessage(GameText.LBL_REWARDCOIN + ": [00ff00]+" + pointChange.change);
			}
			if (pointChange.change < 0)
			{
				ShowMessage(GameText.LBL_REWARDCOIN + ": [ff0000]" + pointChange.change);
			}
		}
	}

    public void ShowNganPhieuChangeMessage(NganPhieu_Change NganPhieuChange)
    {
        if (NganPhieuChange != null)
        {
            if (NganPhieuChange.change > 0)
            {
                ShowMessage(GameText.LBL_REWARDNP + ": [00ff00]+" + NganPhieuChange.change);
            }
            if (NganPhieuChange.change < 0)
            {
                ShowMessage(GameText.LBL_REWARDNP + ": [ff0000]" + NganPhieuChange.change);
            }
        }
    }

    public void ShowMessage(string message)
	{
		ShowMessageType2(message);
	}

	public void ShowMessage(List<string> listMessage, bool isClearOldData = true)
	{
		if (isClearOldData)
		{
			ClearAllMessage();
		}
		ShowMessageType2(listMessage);
	}

	private void ClearAllMessage()
	{
		// GetComponentsInChildren also returns GroupMessage's own transform, which must stay where
		// it is.
		Transform[] componentsInChildren = GroupMessage.GetComponentsInChildren<Transform>();
		foreach (Transform transform in componentsInChildren)
		{
			if (transform != GroupMessage.transform)
			{
				transform.parent = Hidden.transform;
				MzUtilities.ClearAllTween(transform.gameObject);
			}
		}
		// Walks backwards because moving a child to Hidden shrinks childCount and shifts the later
		// indexes.
		for (int k = FadingGroup.transform.childCount - 1; k >= 0; k--)
		{
			Transform fading = FadingGroup.transform.GetChild(k);
			fading.parent = Hidden.transform;
			MzUtilities.ClearAllTween(fading.gameObject);
		}
		// With the coroutines stopped, no label will decrement countShowingMessage again, so the
		// count is reset by hand.
		StopAllCoroutines();
		countShowingMessage = 0;
		currentIndex = 0;
		queueMessage.Clear();
		listMessageOnShow.Clear();
	}

	private IEnumerator PlayNewMessage(GameObject obj)
	{
		TweenAlpha.Begin(obj, timePerMessage, 1f).from = 0f;
		TweenScale.Begin(obj, timePerMessage, new Vector3(1f, 1f, 1f)).from = new Vector3(5f, 3f, 1f);
		// Each message stays fully visible for timeWait, 3 seconds, after its 0.2-second entry.
		yield return new WaitForSeconds(timeWait);
		listMessageOnShow.Remove(obj);
		obj.transform.parent = FadingGroup.transform;
		TweenAlpha.Begin(obj, timeOut, 0f).from = 1f;
		TweenPosition.Begin(obj, timePerMessage, obj.transform.localPosition + new Vector3(0f, 20f, 0f)).from = obj.transform.localPosition;
		yield return new WaitForSeconds(timeOut);
		obj.transform.parent = Hidden.transform;
		// Once back under Hidden, the label is free again for ShowSingleMessage.
		countShowingMessage--;
	}

	private bool isShowingMessage => !MzUtilities.IsNullOrEmpty(queueMessage);

	private void ShowSingleMessage(string message)
	{
		for (int i = 0; i < listMessageOnShow.Count; i++)
		{
			// Restacks the labels already on show around zero, half a row apart per step. With
			// height 32 and two on show, i=0 goes to y=32 and i=1 to y=0; the product is integer
			// math before it becomes a float.
			listMessageOnShow[i].transform.localPosition = new Vector3(0f, (listMessageOnShow.Count - 2 * i) * height / 2, 0f);
		}
		bool flag = false;
		// Only the first maxMessage pool entries are scanned; if none is under Hidden, the message
		// stays at the head of the queue and Update retries it on a later frame.
		for (int j = 0; j < maxMessage && !flag; j++)
		{
			if (listMessage[j].transform.parent == Hidden.transform)
			{
				listMessage[j].GetComponent<UILabel>().text = message;
				listMessage[j].transform.parent = GroupMessage.transform;
				listMessage[j].transform.localPosition = new Vector3(0f, -currentIndex * height / 2, 0f);
				countShowingMessage++;
				currentIndex++;
				// The queue head is dropped only once a label has taken it.
				queueMessage.RemoveAt(0);
				StartCoroutine(PlayNewMessage(listMessage[j]));
				flag = true;
				listMessageOnShow.Add(listMessage[j]);
			}
		}
	}

	private void Update()
	{
		if (timeRemain > 0f)
		{
			timeRemain -= Time.deltaTime;
		}
		// timeRemain spaces message starts: after one shows, the next waits 0.2 seconds even if
		// several are queued.
		if (timeRemain <= 0f && isShowingMessage)
		{
			ShowSingleMessage(queueMessage[0]);
			timeRemain = timePerMessageType2;
		}
	}

	private void ShowMessageType2(string message)
	{
		queueMessage.Add(message);
		// Placement of the new batch starts below the messages still counted as showing.
		currentIndex = countShowingMessage;
	}

	private void ShowMessageType2(List<string> listMessage)
	{
		queueMessage.AddRange(listMessage);
		currentIndex = countShowingMessage;
	}
}

/*
 * Lists the online rewards fetched from the server in an infinite scroll and claims one when its
 * button is pressed. The claim updates the local inventory, shows the reward popup and closes the
 * menu. Closing sets the notification badge from whether any entry can still be claimed. Awake
 * publishes the instance through StaticScript for other code.
 */
using UnityEngine;
using System.Collections.Generic;

public class RewardOnlineMenuController : MzMenuController {

	public static RewardOnlineMenuController StaticScript;

	public GameObject RewardScroll;

	public List<RewardOnlineData> listReward;

	void Awake()
	{
		StaticScript = this;
	}

	public override void EnableMenu (int subMenu = 0)
	{
		// The scroll stays hidden until GetListRewardSuccess has data to show.
		RewardScroll.SetActive (false);
		gameObject.SetActive (true);

		GetListReward ();
	}

	public override void DisableMenu()
	{
		gameObject.SetActive (false);

		int totalRewardOnline = 0;

		if (listReward != null && listReward.Count > 0)
		{
			for (int i = 0; i < listReward.Count; i++)
			{
				if (listReward [i].rewardStatus == RewardOnlineData.RewardOnlineStatus.CAN_RECEIVE)
				{
					// The badge is a flag, not a count: 1 if at least one entry is CAN_RECEIVE,
					// else 0.
					totalRewardOnline = 1;
					break;
				}
			}
		}
			
		NotificationController.staticScript.SetNotif (VLNotificationType.REWARD_ONLINE, totalRewardOnline);
	}

	private void GetListReward()
	{
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlRewardOnline, GetListRewardSuccess));
	}

	private void GetListRewardSuccess(string result)
	{
		RewardScroll.SetActive (true);
		JSONObject json = new JSONObject (result);

		// The list is read from the "list_reward_online" field of the response.
		listReward = MzConverter.JsonToObject<List<RewardOnlineData>> (json.GetField("list_reward_online").ToString());
		RewardScroll.GetComponent <InfiniteScroll> ().LoadInfiniteScroll <RewardOnlineData> (listReward, OnUpdateItemInScroll);
	}

	private void OnUpdateItemInScroll (GameObject obj)
	{
		// Set replaces any earlier handler, so a reused scroll item keeps a single claim handler
		// bound to its current object.
		EventDelegate.Set (obj.GetComponent<RewardOnlineObject>().BtnClaim.GetComponent <UIButton> ().onClick, delegate ()
			{
				OnClickBtnClaim (obj);
			});
	}

	private void OnClickBtnClaim(GameObject obj)
	{
		JSONObject json = new JSONObject ();
		// The entry's id is read when the button is pressed, not when it was bound.
		json.AddField ("reward_online_id", obj.GetComponent<RewardOnlineObject>().rewardOnlineData.id);

		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlRewardOnlineReceive, json.ToString (), ClaimRewardSuccess));
	}

	private void ClaimRewardSuccess(string result)
	{
		RewardScript rewardScript = MzConverter.JsonToObject<RewardScript> (result);

		GameManager.playerUser.AddReward (rewardScript);
		PopupMenuController.staticScript.PopupReward.ShowPopup (rewardScript, string.Empty, string.Empty);

		for (int i = 0; i < listReward.Count; i++)
		{
			// Every claimable entry is marked RECEIVED, not only the claimed one, so a later
			// DisableMenu finds no claimable entry.
			if (listReward [i].rewardStatus == RewardOnlineData.RewardOnlineStatus.CAN_RECEIVE)
				listReward [i].status = "RECEIVED";
		}

		HomeMenuController.staticScript.OnClickCloseMenu ();
	}
}

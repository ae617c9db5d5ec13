/*
 * Runs a two-dice guessing popup. EnablePopup shows the offered reward and the price, and each
 * guess button checks the coin balance before posting its choice string. The server's result
 * carries the dice total, a success flag, the reward and a coin change. The popup shakes two dice
 * that add up to that total, then switches to the result group. Each replay raises the price by
 * one step, and closing always goes through the server's accept-reward call, which hides the popup
 * only on success.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupChiecNonKiDieu : MonoBehaviour
{
	public enum TypeGroup
	{
		Normal,
		Active
	}

	private class DiceResult
	{
		public bool success { get; set; }

		public RewardScript reward { get; set; }

		public int point { get; set; }

		public CoinChange coin_change { get; set; }
	}

	public GameObject GroupNormal;

	public Transform GroupItemRewardNormal;

	public GameObject Dice1;

	public GameObject Dice2;

	public List<GameObject> ListLblCoinRequire;

	public GameObject GroupActive;

	public GameObject LblTitleGroupActive;

	public GameObject LblTextDetailActive;

	public Transform GroupItemRewardActive;

	public GameObject GroupChooseTrue;

	public GameObject GroupChooseFalse;

	private RewardScript _lastReward = new RewardScript();

	private bool isChooseTrue;

	private int totalShake;

	/// <summary>
	/// Round counter that starts at 1. PriceRandom multiplies the base price by it, so a base of 10
	/// costs 30 on the third round.
	/// </summary>
	private int totalPlay = 1;

	private DiceResult _lastDiceResult = new DiceResult();

	private TypeGroup _type;

	private int PriceRandom
	{
		get
		{
			return GameManager.gameData.prices.lucky_dice * totalPlay;
		}
	}

	public TypeGroup Type
	{
		get
		{
			return _type;
		}
		set
		{
			// Setting the type toggles only the result group; the normal group is left as it is.
			_type = value;
			GroupActive.SetActive(_type == TypeGroup.Active);
		}
	}

	public void EnablePopup(RewardScript reward)
	{
		_lastReward = reward;
		PopupSuKienManager.StaticScript.EnablePopup();
		base.gameObject.SetActive(true);
		Type = TypeGroup.Normal;
		// Each opening starts again at the base price.
		totalPlay = 1;
		LoadItemToGroup(GroupItemRewardNormal, _lastReward.listItemShow[0]);
		// The result group shows the same reward without the quantity text.
		LoadItemToGroup(GroupItemRewardActive, _lastReward.listItemShow[0], false);
		ReloadPrice();
	}

	public void OnBtnClosePopupClick()
	{
		DisablePopup();
	}

	public void OnBtnChoosePrevClick()
	{
		// Coins are checked locally before the request; the actual coin change comes back with the
		// result.
		if (GameManager.playerUser.player.coin < PriceRandom)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_MCTB_NOTENOUGHGOLD);
			return;
		}
		isChooseTrue = false;
		PlayDice("XIU");
	}

	public void OnBtnChooseNextClick()
	{
		if (GameManager.playerUser.player.coin < PriceRandom)
		{
			SystemManager.staticScript.DialogMessage.ShowMessage(GameText.EVT_MCTB_NOTENOUGHGOLD);
			return;
		}
		isChooseTrue = true;
		PlayDice("TAI");
	}

	private void PlayDice(string type)
	{
		JSONObject jSONObject = new JSONObject();
		jSONObject.AddField("type", type);
		StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlLuckyDice, jSONObject.ToString(), OnRequestDiceSuccess));
	}

	private void OnRequestDiceSuccess(string result)
	{
		DiceResult diceResult = MzConverter.JsonToObject<DiceResult>(result);
		_lastDiceResult = diceResult;
		StartCoroutine(PlayEffectWithResult());
	}

	private IEnumerator PlayEffectWithResult()
	{
		SuKienManager.StaticScript.Loading.SetActive(true);
		totalShake = 0;
		// Splits the server's total into two faces. The first face is random from 1 to one less
		// than the total, or from 1 to 6 when the total is above 6. The second face takes the rest
		// and is capped at 6, with the first face absorbing the excess. For example, a total of 9
		// with a first roll of 2 becomes 3 and 6.
		int min1 = UnityEngine.Random.Range(1, (_lastDiceResult.point <= 6) ? _lastDiceResult.point : 7);
		int min2 = _lastDiceResult.point - min1;
		if (min2 > 6)
		{
			min2 = 6;
			min1 = _lastDiceResult.point - min2;
		}
		Dice1.GetComponent<DiceShake>().StartShake(1f, min1, OnShakeFinish);
		Dice2.GetComponent<DiceShake>().StartShake(1.75f, min2, OnShakeFinish);
		yield break;
	}

	private void OnShakeFinish(object sender, object data)
	{
		totalShake++;
		// Both dice call back here, and the result appears only after the second one finishes.
		if (totalShake > 1)
		{
			StartCoroutine(OnShakeSuccess());
		}
	}

	private IEnumerator OnShakeSuccess()
	{
		yield return new WaitForSeconds(1f);
		LoadItemToGroup(GroupItemRewardNormal, _lastDiceResult.reward.listItemShow[0]);
		LoadItemToGroup(GroupItemRewardActive, _lastDiceResult.reward.listItemShow[0], false);
		Type = TypeGroup.Active;
		string textTitle = string.Empty;
		string textDetail = string.Empty;
		GroupChooseFalse.SetActive(!_lastDiceResult.success);
		GroupChooseTrue.SetActive(_lastDiceResult.success);
		if (_lastDiceResult.success)
		{
			textTitle = GameText.EVT_MCTB_CORRECTGUEST;
			textDetail = GameText.EVT_MCTB_CORRECTGUESTANDCONTINUE;
		}
		else
		{
			textTitle = GameText.EVT_MCTB_WRONGGUEST;
			textDetail = GameText.EVT_MCTB_WRONGANDGOODBYE;
		}
		// A missing coin change leaves the balance untouched.
		if (_lastDiceResult.coin_change != null)
		{
			GameManager.playerUser.SetCoinChange(_lastDiceResult.coin_change);
		}
		LblTitleGroupActive.GetComponent<UILabel>().text = textTitle;
		LblTextDetailActive.GetComponent<UILabel>().text = textDetail;
		// Hides the loading overlay that was shown when the shake began.
		SuKienManager.StaticScript.Loading.SetActive(false);
	}

	public void OnBtnAcceptRewardClick()
	{
		DisablePopup();
	}

	public void OnBtnChooseAgainClick()
	{
		Type = TypeGroup.Normal;
		// Playing again returns to the normal group and raises the price by one step.
		totalPlay++;
		ReloadPrice();
	}

	private void ReloadPrice()
	{
		for (int i = 0; i < ListLblCoinRequire.Count; i++)
		{
			ListLblCoinRequire[i].GetComponent<UILabel>().text = PriceRandom.ToString();
		}
	}

	public void ViewItemInfo()
	{
	}

	private void DisablePopup()
	{
		// Both close and accept claim the reward through the server; the popup is hidden in the
		// success handler.
		StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlLuckyAcceptReward, OnRequestAcceptRewardSuccess));
	}

	private void OnRequestAcceptRewardSuccess(string result)
	{
		RewardScript rewardScript = MzConverter.JsonToObject<RewardScript>(result);
		GameManager.playerUser.AddReward(rewardScript);
		PopupMenuController.staticScript.PopupReward.ShowPopup(rewardScript, string.Empty, string.Empty);
		base.gameObject.SetActive(false);
		PopupSuKienManager.StaticScript.DisablePopup();
	}

	private void LoadItemToGroup(Transform group, ItemScript itemDisplay, bool isDisplayQuantity = true)
	{
		group.Find("Form - ItemObject").GetComponent<ItemObjectScript>().LoadItem(itemDisplay);
		group.Find("LblName").GetComponent<UILabel>().text = itemDisplay.GetItemName;
		// The normal group labels the reward with a fixed x2 text, and passing false leaves the
		// label blank.
		group.Find("LblQuantity").GetComponent<UILabel>().text = ((!isDisplayQuantity) ? string.Empty : "x2");
	}
}

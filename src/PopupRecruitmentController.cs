/*
 * Offers recruiting a follower with silver or with coin. It shows both prices and reports the
 * chosen currency back through a one-shot OnSubmitPopup callback.
 */
using UnityEngine;

public class PopupRecruitmentController : MzPopupController
{
	
	public OnSubmitPopup onSubmitPopup;
	
	public GameObject LblCost1;
	public GameObject LblCost2;
	public GameObject LblDescription1;
	public GameObject LblDescription2;

	int silverCost
	{
		get{
			// The price grows with each earlier recruit and is clamped between 0 and the maximum.
			// For example, 2 earlier recruits at 100 per step give (2+1)*100 = 300 before
			// clamping.
			var value = (GameManager.playerUser.totalFollowerRecruitingSilver + 1) * GameManager.gameData.prices.recruiting_follower_use_silver;
			return Mathf.Clamp(value, 0, GameManager.gameData.prices.max_recruiment_use_silver);
		}
	}

	int coinCost
	{
		get{
			var value = (GameManager.playerUser.totalFollowerRecruitingCoin + 1) * GameManager.gameData.prices.recruiting_follower_use_coin;
			return Mathf.Clamp(value, 0, GameManager.gameData.prices.max_recruitment_use_coin);
		}
	}
	public void ShowPopup(OnSubmitPopup onSubmitPopup){
		base.OnShowPopup();
		// The "#,0" format groups thousands and shows no decimals.
		LblCost1.GetComponent<UILabel>().text = silverCost.ToString("#,0");
		LblCost2.GetComponent<UILabel>().text = coinCost.ToString("#,0");
		
		this.gameObject.SetActive(true);
		this.onSubmitPopup = onSubmitPopup;
		
	}
	public override void ClosePopup(){
		base.ClosePopup();
		this.gameObject.SetActive(false);
	}
	public void OnClickNormalRecruit(){
		if(HomeMenuController.staticScript.CheckingEnoughSilver(silverCost)){
			// The callback fires only when the currency check passes and is cleared after use, so
			// a second click cannot submit twice; the popup closes either way.
			if(onSubmitPopup != null){
				onSubmitPopup(false);//false = tuyển bằng bạc
				onSubmitPopup = null;
			}
		}
		ClosePopup();
	}
	public void OnClickCoinRecruit(){
		if(HomeMenuController.staticScript.CheckingEnoughCoin(coinCost)){
			if(onSubmitPopup != null){
				onSubmitPopup(true);//true = tuyển bằng coin
				onSubmitPopup = null;
			}
		}
		ClosePopup();
	}

	public void OnClickBtnHelper(){
		PopupMenuController.staticScript.PopupHelper.ShowPopup(GameHelper.GetDesHelperByType(HelpsDetail.TypeHelp.FOLLOWER));
	}
	
	public delegate void OnSubmitPopup(bool useCoin);
}

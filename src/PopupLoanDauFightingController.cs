/*
 * Shows a win-streak popup with a score panel that slides in and out. ShowPopup wires the toggle
 * button, fills the streak label and opens the panel. Each later button click flips the shared
 * isShow flag through SetShowScore.
 */
using UnityEngine;

public class PopupLoanDauFightingController : MzPopupController
{
	[SerializeField] UILabel LblWinstreak;
	[SerializeField] GameObject ViewScore;
	[SerializeField] GameObject BtnShow;
	bool isShow = false;
	
	public void ShowPopup(int winstreak){
		base.OnShowPopup();
		this.gameObject.SetActive(true);
		// EventDelegate.Set replaces any earlier handler, so calling ShowPopup again still leaves
		// only one click listener.
		EventDelegate.Set(BtnShow.GetComponent<UIButton>().onClick, OnClickBtnShowScore);
		LblWinstreak.text = string.Format("Bạn đang thắng [00ff00]{0}[-] trận", winstreak);
		SetShowScore(true);
	}
	
	public override void ClosePopup(){
		base.ClosePopup();
		this.gameObject.SetActive(false);
	}

	void SetShowScore(bool isShow){
		if(isShow){
			this.isShow = true;
			ViewScore.GetComponent<TweenPosition>().PlayForward();
			BtnShow.GetComponent<UIButton>().normalSprite = "bt_loandau_close";	
		}else{
			this.isShow = false;
			ViewScore.GetComponent<TweenPosition>().PlayReverse();
			BtnShow.GetComponent<UIButton>().normalSprite = "bt_loandau_open";
		}
	}

	public void OnClickBtnShowScore(){
		SetShowScore(!isShow);
	}
}

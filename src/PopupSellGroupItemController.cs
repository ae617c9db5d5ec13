/*
 * Shows how many pieces of the player's equipment fall in each quality and lets the player sell
 * all items of one quality after a confirmation. The quality name is passed to a one-shot
 * OnClickSell callback.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupSellGroupItemController : MzPopupController
{
	public List<GameObject> ItemGroup;
	public OnClickSell onClickSell;
	ListEquipmentAnalysis analysis;

	string sellQuality = string.Empty;

	public void ShowPopup(OnClickSell onSell){
		base.OnShowPopup();
		this.gameObject.SetActive(true);
		this.onClickSell = onSell;
		analysis = new ListEquipmentAnalysis(GameManager.playerUser.listEquipment, false);

		// The four quality groups, indexed 0 to 3, line up with ItemGroup entries and with
		// analysis.filterQuality. A group's sell button is disabled when its count is 0.
		for(int i = 0 ; i < 4; i ++){
			string desQuality = ItemScript.GetQualityDescription(i) + " x" + analysis.filterQuality[i];
			ItemGroup[i].transform.Find("LblQuantity").GetComponent<UILabel>().text = Common.StrColorQuality(desQuality, i);
			ItemGroup[i].transform.Find("BtnSellAll").GetComponent<UIButton>().isEnabled = analysis.filterQuality[i] > 0;
		}


	}
	public override void ClosePopup(){
		base.ClosePopup();
		this.gameObject.SetActive(false);
	}

	public void OnClickBtnSell(GameObject sender){
		// The sender's name picks the quality string; an unmatched name sends an empty string.
		switch (sender.name)
		{
		case "QualityGroup1":
			sellQuality = "WHITE";
			break;
		case "QualityGroup2":
			sellQuality = "GREEN";
			break;
		case "QualityGroup3":
			sellQuality = "BLUE";
			break;
		case "QualityGroup4":
			sellQuality = "PURPLE";
			break;
		default:
			sellQuality = string.Empty;
			break;
		}
		SellAllQuality();
	}

	void SellAllQuality(){
		// SellQuality runs only as the confirm callback, and it reads the sellQuality stored
		// above.
		SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.SellItemConfirm, SellQuality);
	}

	void SellQuality(){
		if(onClickSell != null){
			onClickSell(sellQuality);
			onClickSell = null;
		}
		ClosePopup();
	}
	
	public delegate void OnClickSell(string quality);
}

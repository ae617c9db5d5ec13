/*
 * Runs the clan worship tab, where the player dedicates silver (button 0) or coins (buttons 1–3)
 * to the clan fund. ShowMe refreshes both fund labels. It then either reuses the cached dedication
 * view or fetches it once, and only shows the tab after that data is in place. OnRunFirstTime
 * wires the four buttons and fills their fixed texts. A click checks the player's balance locally
 * before posting. onDedicateSuccess then writes the server's new clan, player, button-state and
 * price values into local data and the cache.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PopupClan_Tab_ClanWorship:PopupClan_BaseTab
{
	public UILabel labelDedicate;
	public UILabel labelClanFund;
	public UILabel labelNotice;

	/// <summary>
	/// Index 0 is the silver button and 1–3 are coin buttons; this order matches btn_status, and
	/// current_price_dedicate is read one index lower.
	/// </summary>
	public UIButton[] buttonDedicate=new UIButton[4];

	//******************************************
	//					Methods
	//******************************************

	public class ClanDedicationView
	{
		/// <summary>
		/// One enabled flag per button, read for indices 0 to 3, so four entries are expected.
		/// </summary>
		public List<bool> btn_status;
		/// <summary>
		/// Holds coin prices for buttons 1–3 only, stored at button index minus one; for example,
		/// button 3 reads element 2.
		/// </summary>
		public List<int> current_price_dedicate;
	}
	/// <summary>
	/// Null means not fetched yet. Once set, it is reused by ShowMe, updated in place after each
	/// dedication, and reset to null when the clan is dismissed.
	/// </summary>
	public ClanDedicationView tempDedicationView;
	public void ShowMe(PopupClanController controller)
	{
		this.controller=controller;
		//cal value to display
		labelClanFund.text=controller.selectedClan.dedicate.ToString();
		labelDedicate.text=GameManager.playerUser.player.dedicate.ToString();
		//get dedicatonView data (if it never get)
		if(tempDedicationView!=null)
		{
			Show();
			return;
		}
		// Show is not called on this path; the tab appears only once onDedicationViewSuccess has
		// the data.
		controller.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlClanDedicationView,onDedicationViewSuccess));
	}
	private void onDedicationViewSuccess(string result)
	{
		tempDedicationView=MzConverter.JsonToObject<ClanDedicationView>(result);
		for(int i=0;i<4;i++)
		{
			buttonDedicate[i].isEnabled=tempDedicationView.btn_status[i];
			// Only coin buttons get server prices here, because button 0's silver cost is fixed
			// from game data. The empty strings leave the button's Text and Score labels as
			// OnRunFirstTime set them.
			if(i>0)
				setBtnContent(buttonDedicate[i],string.Empty,string.Empty,tempDedicationView.current_price_dedicate[i-1].ToString());
		}
		Show();
	}
	
	//******************************************
	//						Run First
	//******************************************

	public override void OnRunFirstTime ()
	{
		// Each lambda captures a literal index, so each button reports its own position.
		EventDelegate.Set(buttonDedicate[0].onClick,()=>onDedicateBtnClick(0));
		EventDelegate.Set(buttonDedicate[1].onClick,()=>onDedicateBtnClick(1));
		EventDelegate.Set(buttonDedicate[2].onClick,()=>onDedicateBtnClick(2));
		EventDelegate.Set(buttonDedicate[3].onClick,()=>onDedicateBtnClick(3));
		//@@@@@@@@@@@@@@ set Text @@@@@@@@@@@@@@@@@@@
		labelDedicate.transform.parent.GetComponent<UILabel> ().text=GameText.LBL_REWARDCLANPOINT+":";
		labelClanFund.transform.parent.GetComponent<UILabel> ().text=GameText.MENUPU_GUILD_FUND+":";
		labelNotice.text=GameText.MENUPU_GUILD_BOW_POINT;
		//button texts
		setBtnContent(buttonDedicate[0],GameText.MENUPU_GUILD_BOW1,
		              GameManager.gameData.point_silver_dedicate+" "+GameText.EVT_MULTI_EVENT_POINT,
		              GameManager.gameData.prices.silver_dedicate.ToString());
		// The cost is left empty, so the Cost label is untouched here; it is filled from the
		// server view prices.
		setBtnContent(buttonDedicate[1],GameText.MENUPU_GUILD_BOW2,
		              GameManager.gameData.point_coin_dedicate[0]+" "+GameText.EVT_MULTI_EVENT_POINT,
		              "");
		setBtnContent(buttonDedicate[2],GameText.MENUPU_GUILD_BOW3,
		              GameManager.gameData.point_coin_dedicate[1]+" "+GameText.EVT_MULTI_EVENT_POINT,
		              "");
		setBtnContent(buttonDedicate[3],GameText.MENUPU_GUILD_BOW4,
		              GameManager.gameData.point_coin_dedicate[2]+" "+GameText.EVT_MULTI_EVENT_POINT,
		              "");
	}
	private class ClanDedicateParam
	{
		public bool use_coin;
		public int amount;
	}
	private class ClanDedicateResponse
	{
		public int clan_level;
		public int clan_exp;
		public int clan_total_dedicate;
		public int player_dedicate;
		public bool[] btn_status;
		public int[] current_price_dedicate;
		public CoinChange coin_change;
		public SilverChange silver_change;
	}
	/// <summary>
	/// Remembers the last button that posted, so onDedicateSuccess can pick the matching price and
	/// points; each click overwrites it.
	/// </summary>
	int tempClickedBtnId;
	private void onDedicateBtnClick(int index)
	{
		//check is has enough money
		ClanDedicateParam param=new ClanDedicateParam();
		// Index 0 pays silver at a fixed price; 1-3 pay coins, e.g. index 2 sends coin_dedicate[1].
		param.use_coin=(index>0);
		param.amount=(index<=0)?
			GameManager.gameData.prices.silver_dedicate:
			GameManager.gameData.prices.coin_dedicate[index-1];
		// Coins are checked and asked for at the current view price shown on the button.
		int price=(index<=0)?param.amount:tempDedicationView.current_price_dedicate[index-1];
		tempClickedBtnId=index;
		bool isEnough=
			param.use_coin?GameManager.playerUser.player.coin>=price:
			GameManager.playerUser.player.silver>=price;
		if(isEnough)
		{
			controller.StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlClanDedicateAction,MzConverter.ToJson(param),onDedicateSuccess));
		}else
		{
			// The message starts with the text of the button's first child label, followed by the
			// required amount and currency.
			SystemManager.staticScript.DialogMessage.ShowMessage(buttonDedicate[index].transform.GetChild(0).GetComponent<UILabel>().text 
				+" "+GameText.MENUPU_GUILD_NEED+" "+price.ToString()+(param.use_coin?GameText.LBL_COIN:" "+GameText.LBL_SILVER));
		}
	}
	private void onDedicateSuccess(string result)
	{
		ClanDedicateResponse resp=MzConverter.JsonToObject<ClanDedicateResponse>(result);
		List<string> messages=new List<string>();
		// For coin buttons, the price comes from the cache before the loop below overwrites it
		// with the response, so the message shows the price actually paid.
		messages.Add(GameText.MENUPU_GUILD_BOW_SUCCESS + " "+(tempClickedBtnId<=0?
		                                                      GameManager.gameData.prices.silver_dedicate+" "+GameText.LBL_SILVER:
		                                                      tempDedicationView.current_price_dedicate[tempClickedBtnId-1]+" "+GameText.EVT_NTL_KNB
		                                                      ));
		// The points shown come from game data at the same offset; for example, button 1 shows
		// point_coin_dedicate[0].
		messages.Add(GameText.MENUPU_GUILD_RECEIVE+" "+(tempClickedBtnId<=0?
		                                                GameManager.gameData.point_silver_dedicate:
		                                                GameManager.gameData.point_coin_dedicate[tempClickedBtnId-1])
		                                                +" "+GameText.MENUPU_GUILD_DEDICATION);
		// Compared before selectedClan.level is overwritten below, so the level-up line appears
		// only when the response level is higher.
		if(resp.clan_level>controller.selectedClan.level)
		{
			messages.Add(GameText.MENUPU_GUILD_CONGRAT_UPLV+" "+resp.clan_level);
		}
		SystemManager.staticScript.DialogMessage.ShowMessage(messages,true);
		//update user data
		controller.selectedClan.level=resp.clan_level;
		controller.selectedClan.experience=resp.clan_exp;
		controller.selectedClan.dedicate=resp.clan_total_dedicate;
		GameManager.playerUser.player.dedicate=resp.player_dedicate;
		// The response arrays use the same layout as the cached view: four flags, and prices for
		// buttons 1–3.
		for(int i=0;i<4;i++)
		{
			tempDedicationView.btn_status[i]=resp.btn_status[i];
			buttonDedicate[i].isEnabled=tempDedicationView.btn_status[i];
			if(i>0)
			{
				tempDedicationView.current_price_dedicate[i-1]=resp.current_price_dedicate[i-1];
				setBtnContent(buttonDedicate[i],string.Empty,string.Empty,tempDedicationView.current_price_dedicate[i-1].ToString());
			}
		}
		// Each currency change is applied only when the response includes it.
		if(resp.silver_change!=null)
			GameManager.playerUser.SetSilverChange(resp.silver_change,true);
		if(resp.coin_change!=null)
			GameManager.playerUser.SetCoinChange(resp.coin_change,true);
		labelClanFund.text=controller.selectedClan.dedicate.ToString();
		labelDedicate.text=GameManager.playerUser.player.dedicate.ToString();
		//flush clan member data the ref.
		controller.panelClanDetails.tabClanMembers.membersData=null;
	}
	/// <summary>
	/// Finds the button's children named Text, Score and Cost. An empty argument leaves that label
	/// unchanged, so callers can update just the cost.
	/// </summary>
	private void setBtnContent(UIButton button,string text,string point,string cost)
	{
		if(!text.Equals(string.Empty))
		{
			button.transform.Find("Text").GetComponent<UILabel> ().text = text;
		}
		if(!point.Equals(string.Empty))
		{
			button.transform.Find("Score").GetComponent<UILabel> ().text = point;
		}
		if(!cost.Equals(string.Empty))
		{
			button.transform.Find("Cost").GetComponent<UILabel> ().text = cost;
		}
	}
}

	/*
	 * Collects a phone card code and serial and submits them by one of two payment paths, chosen
	 * by ServerManager.staticScript.vendor. One path first requests an order id, then passes it
	 * with the server code, the inputs and the selected vendor to the SDK top-up call. The other
	 * path posts a JSON body directly. Both paths end by showing the success text when the code is
	 * 0, or the returned message otherwise.
	 */
	using System.Collections.Generic;
using UnityEngine;
using System;
using com.gosu.gosuSDK;

public class PopupPaymentCardAppotaController:MzPopupController{
	public List<GameObject> listVendor;
	public UIInput InputCode;
	public UIInput InputSerial;

	public class ErrorCodePayment{
		public int code;
		public string msg;
	}
	
	/// <summary>
	/// Returns the lowercased GameObject name of the first toggle in listVendor whose value is on,
	/// or an empty string if none is on.
	/// </summary>
	string strVendor{get{
		for(int i=0;i<listVendor.Count;i++){
			if(listVendor[i].GetComponent<UIToggle>().value){
				return listVendor[i].name.ToLower();
			}
		}
		return string.Empty;
	}}
	
	public void ShowPopup(){
		base.OnShowPopup();
		gameObject.SetActive(true);
		InputCode.value = string.Empty;
		InputSerial.value = string.Empty;
	}
	
	public override void ClosePopup(){
		base.ClosePopup();
		gameObject.SetActive(false);
	}
	
	public void OnClickSubmitCard(){
		if(ServerManager.staticScript.vendor == ServerManager.VendorPayment.GOSUCARD){
			StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlMcPaymentOrderId
			                                                      ,GetOrderIdSuccess));
		}else if(ServerManager.staticScript.vendor == ServerManager.VendorPayment.APPOTA){
			var vendor = string.Empty;
			// Maps the toggle name to the vendor string the post sends. An unmatched or empty name
			// leaves vendor empty, and it is still sent.
			switch(strVendor){
					case "vina":
						vendor = "vinaphone";
						break;
					case "mobi":
						vendor = "mobifone";
						break;
					case "viettel":
						vendor = "viettel";
						break;
			}
			JSONObject data = new JSONObject();
			data.AddField("card_serial", InputSerial.value);
			data.AddField("card_code", InputCode.value);
			data.AddField("vendor", vendor);
			StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPaymentAppota
			                                                       , data.ToString()
			                                                       , SubmitCardAptSuccess));
		}
	}

	void GetOrderIdSuccess(string id){
		JSONObject data = new JSONObject(id);
		// Parses the response as JSON and reads its order_id string. The inputs and strVendor are
		// read here when the response arrives, not at click time.
		var order_id = data.GetField("order_id").str;
		StartCoroutine(com.gosu.gosuSDK.GosuSDK.TopUpCard(order_id
		                                 , ServerManager.currentServer.server_code
		                                 , InputSerial.value
		                                 , InputCode.value
		                                 , strVendor
		                                 ,(CODE_ERROS result)=>{
			DebugManager.staticScript.DebugLog(strVendor);
			HandleSubmitCard(result);
		}));
	}

	void HandleSubmitCard(CODE_ERROS result){
		if(result.code == 0){
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_RECHARGE_SUCCESS);
			
		}else{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(result.message);
		}
	}

	void SubmitCardAptSuccess(string result){
		var error = MzConverter.JsonToObject<ErrorCodePayment>(result);
		if(error.code == 0){
			SystemManager.staticScript.ConfirmMessage.ShowMessage(GameText.MENUPU_RECHARGE_SUCCESS);
		}else{
			SystemManager.staticScript.ConfirmMessage.ShowMessage(error.msg);
		}
		
	}
}

/*
 * Lets the player donate two item kinds to the clan: the item named by clan_config.kcl_id, which
 * raises the clan's bidding_point, and the tower material, which raises tower_key. ShowMe resolves
 * both item definitions and stops with a message if either is missing, so the tab is shown only
 * when both exist. Each donate button opens the shared quantity popup, capped at the player's
 * stack, and posts the chosen quantity. The success callback then copies the server's total into
 * playerClan, consumes the items locally and redraws through ReloadView.
 */
using System.Text;
using System;

[Serializable]
public class PopupClan_Tab_ClanDonate : PopupClan_BaseTab 
{
	/// <summary>
	/// Reply shape for both donate requests; each success handler reads only the one field that it
	/// updates.
	/// </summary>
	public class ClanDonate
	{
		public int dedicate;
		public int bidding_point;
		public int tower_key;
	}

	[UnityEngine.SerializeField]
	private UILabel LblKclAvailable;
	[UnityEngine.SerializeField]
	private UIButton BtnDonate;
	[UnityEngine.SerializeField]
	private UILabel LblTowerKey;
	[UnityEngine.SerializeField]
	private UIButton BtnDonateKey;
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject ImageKey;

	/// <summary>
	/// The ItemData fields are item definitions; the ItemScript fields are the player's owned
	/// stacks, fetched again before each use because quantities change.
	/// </summary>
	private ItemData kclItemData;
	private ItemScript kclItemScript;

	private ItemData keyItemData;
	private ItemScript keyItemScript;

	public void ShowMe(PopupClanController controller)
	{
		this.controller = controller;
		if (string.IsNullOrEmpty (GameManager.gameData.clan_config.kcl_id)) {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.NextVersionUpdate);
			return;
		}

		kclItemData = GameManager.gameData.GetItemData (GameManager.gameData.clan_config.kcl_id);

		if (kclItemData == null) {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.NextVersionUpdate);
			return;
		}

		// EventDelegate.Set replaces the handler list, so calling ShowMe again does not stack
		// handlers.
		EventDelegate.Set (BtnDonate.onClick, OnClickBtnDonate);
		BtnDonate.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.ClanWar_Title_Donate;



		if (string.IsNullOrEmpty (GameManager.gameData.clan_tower.material_dedicate)) {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.NextVersionUpdate);
			return;
		}
		keyItemData = GameManager.gameData.GetItemData (GameManager.gameData.clan_tower.material_dedicate);


		if (keyItemData == null) {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.NextVersionUpdate);
			return;
		}

		EventDelegate.Set (BtnDonateKey.onClick, OnClickBtnDonateKey);
		BtnDonate.transform.GetChild (0).GetComponent<UILabel> ().text = GameText.ClanWar_Title_Donate;
		
		ReloadView ();
		Show();
	}

	private void ReloadView()
	{
		// Stays 0 when the player owns none of the item.
		int kclAvailableQuantity = 0;
		kclItemScript = GameManager.playerUser.GetItemByParentId (kclItemData.id);
		if (kclItemScript != null) {
			kclAvailableQuantity = kclItemScript.quantity;
		}

		StringBuilder sb = new StringBuilder ();
		// The clan total comes from controller.playerClan, and the player's count comes from the
		// inventory.
		sb.AppendFormat (GameText.ClanWar_ClanKclRemain + "\n", controller.playerClan.bidding_point);
		sb.AppendFormat (GameText.ClanWar_KclAvailable, kclAvailableQuantity);

		LblKclAvailable.text = sb.ToString ();

		int keyAvailableQuantity = 0;
		string keyName = "Key";
		keyName = keyItemData.GetItemDataName;
		keyItemScript = GameManager.playerUser.GetItemByParentId (keyItemData.id);
		if (keyItemScript != null) {
			keyAvailableQuantity = keyItemScript.quantity;
		}

		StringBuilder sbKey = new StringBuilder ();
		sbKey.AppendFormat("{0} toàn bang: [ffff00]{1}[-]\n", keyName, controller.playerClan.tower_key);
		sbKey.AppendFormat ("{0} hiện có: [ffff00]{1}[-]", keyName, keyAvailableQuantity);
		LblTowerKey.text = sbKey.ToString ();

		// The key icon sprite is loaded by the item's code.
		AtlasManager.LoadSprite(ImageKey, keyItemData.code);
	}

	private void OnClickBtnDonate()
	{

		// The stack is looked up again here so the popup uses the current quantity; null means the
		// player owns none.
		kclItemScript = GameManager.playerUser.GetItemByParentId (kclItemData.id);

		if (kclItemScript == null) {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.ClanWar_Mes_OutOfKcl);

		}else{
			PopupUsingItemController.UsingItemPopupInfo data = new PopupUsingItemController.UsingItemPopupInfo ();
			data.itemScript = kclItemScript;
			data.title = GameText.Clan_Donate;
			data.description = string.Format (GameText.ClanWar_Donate_Des1, kclItemScript.GetItemName);
			// The popup cannot ask for more than the player holds.
			data.maxQuantity = kclItemScript.quantity;
			data.onSubmitItem = RequestDonate;

			PopupMenuController.staticScript.PopupUsingItem.ShowPopup(data);
		}
	}
	private void RequestDonate(int quantity){

		JSONObject data = new JSONObject ();
		data.AddField ("quantity", quantity);

		// The closure captures quantity so that the success handler consumes exactly the amount
		// that was donated.
		controller.StartCoroutine(RequestManager.staticScript.RequestPost (GameAPI.UrlClanWarDonate, data.ToString (), delegate(string result) {
			
			RequestDonateSuccess(result, quantity);
		}, null));
	}
	private void RequestDonateSuccess(string result, int quantity){
		
		
		ClanDonate donate = MzConverter.JsonToObject<ClanDonate> (result);
		
		// The server's total replaces the local value rather than being added to it.
		controller.playerClan.bidding_point = donate.bidding_point;
		// Consumes the donated quantity from the stack that was fetched in the click handler.
		GameManager.playerUser.UsingItem(kclItemScript, quantity);
		ReloadView ();
	}

	private void OnClickBtnDonateKey()
	{

		// Looked up again before each donation, for the same reason as the other donate button.
		keyItemScript = GameManager.playerUser.GetItemByParentId (keyItemData.id);
		
		if (keyItemScript == null) {
			SystemManager.staticScript.DialogMessage.ShowMessage (string.Format(GameText.ClanTower_Mes_OutOfKey, keyItemData.GetItemDataName));
			
		}else{
			PopupUsingItemController.UsingItemPopupInfo data = new PopupUsingItemController.UsingItemPopupInfo ();
			data.itemScript = keyItemScript;
			data.title = GameText.Clan_Donate;
			data.description = string.Format (GameText.ClanWar_Donate_Des1, keyItemScript.GetItemName);
			data.maxQuantity = keyItemScript.quantity;
			data.onSubmitItem = RequestDonateKey;
			
			PopupMenuController.staticScript.PopupUsingItem.ShowPopup(data);
		}
	}
	private void RequestDonateKey(int quantity){
		
		JSONObject data = new JSONObject ();
		data.AddField ("quantity", quantity);
		
		controller.StartCoroutine(RequestManager.staticScript.RequestPost (GameAPI.UrlClanTowerDedicate, data.ToString (), delegate(string result) {
			
			RequestDonateSuccessKey(result, quantity);
		}, null));
	}
	private void RequestDonateSuccessKey(string result, int quantity){
		
		ClanDonate donate = MzConverter.JsonToObject<ClanDonate> (result);
		// The clan key total is taken from the reply, and then the donated keys are consumed from
		// the player's stack.
		controller.playerClan.tower_key = donate.tower_key;
		GameManager.playerUser.UsingItem(keyItemScript, quantity);
		ReloadView ();
	}
}

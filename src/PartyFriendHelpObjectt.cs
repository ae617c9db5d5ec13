/*
 * Fills one row of a scrolling list of party candidates: avatar, level, name with power and clan,
 * and an optional cost. The Select button toggles a pick flag. LoadItemInScroll feeds LoadPlayer,
 * which resets the pick, sets the cost icon and whether the button is affordable, and then calls
 * RefreshPick. RefreshPick styles the button and labels from the current pick state.
 */
using UnityEngine;

public class PartyFriendHelpObjectt : InfiniteObject {
	public GameObject Avatar;
	public GameObject LblName;
	public GameObject LblCoinRequired;

	public GameObject Icon;

	public GameObject BtnBuy;

	public GameObject LblPicked;

	public PartyFriendResult partyFriendDetail;

	/// <summary>
	/// Reset to false each time a row is loaded, and flipped by the button or by SetPick.
	/// </summary>
	[HideInInspector] public bool pick;

	private void LoadPlayer(PartyFriendResult detail)
	{
		partyFriendDetail = detail;
		pick = false;
		AtlasManager.LoadSprite (Avatar.transform.Find ("Icon").gameObject, Common.StrAvatar (detail.code));
		Avatar.transform.Find ("LblLevel").GetComponent<UILabel> ().text = detail.level.ToString ();
		string info = detail.name + "\n";
		// The bracketed hex codes and [-] are NGUI label colour tags around the power and clan
		// text.
		info += GameText.METAPOWER + ": [D7801A] " + detail.meta_power + " [-]";
		info += "[fc02fc]" + detail.clan + "[-]\n";
		LblName.GetComponent<UILabel> ().text = info;

		if (LblCoinRequired != null)
			LblCoinRequired.SetActive (false);

		// Rows without icon, cost label or button stop here, so RefreshPick is not called and the
		// button styling is left as it was.
		if (Icon == null || LblCoinRequired == null || BtnBuy == null)
			return;

		// An empty unit means the row shows a gold icon with coin_required as its cost; otherwise
		// it shows price in the currency given by currency.
		if (string.IsNullOrEmpty (detail.unit))
		{
			AtlasManager.LoadSprite (Icon, "icon_vang");

			if (LblCoinRequired != null && detail.coin_required > 0)
			{
				LblCoinRequired.SetActive (true);
				LblCoinRequired.GetComponent<UILabel> ().text = detail.coin_required.ToString ("0");
			} 
			else if(LblCoinRequired != null)
				LblCoinRequired.SetActive (false);
		}
		else
		{
			if (detail.currency == Currency.TK_POINT) {
				AtlasManager.LoadSprite (Icon, "icon_diemtongkim");
				// The button is enabled only when the player's balance in that currency is at
				// least price; any currency not matched here is checked against silver.
				BtnBuy.GetComponent<UIButton> ().isEnabled = GameManager.playerUser.player.tk_point >= detail.price;
			} else if (detail.currency == Currency.CREDIT_POINT) {
				AtlasManager.LoadSprite (Icon, "icon_diempvp");
				BtnBuy.GetComponent<UIButton> ().isEnabled = GameManager.playerUser.player.credit >= detail.price;
			} else if (detail.currency == Currency.COIN) {
				AtlasManager.LoadSprite (Icon, "icon_vang");
				BtnBuy.GetComponent<UIButton> ().isEnabled = GameManager.playerUser.player.coin >= detail.price;
			} else {
				AtlasManager.LoadSprite (Icon, "icon_bac");
				BtnBuy.GetComponent<UIButton> ().isEnabled = GameManager.playerUser.player.silver >= detail.price;
			}

			LblCoinRequired.GetComponent<UILabel> ().text = detail.price.ToString ("0");

			// A price of zero or less hides the cost label entirely.
			if (detail.price <= 0)
			{
				if (LblCoinRequired != null)
					LblCoinRequired.SetActive (false);
			} 
			else
				LblCoinRequired.SetActive (true);
		}

		RefreshPick ();
	}

	private void RefreshPick()
	{
		BtnBuy.transform.GetChild (0).GetComponent<UILabel>().text = pick ? GameText.Lbl_Cancel : GameText.Lbl_Select;

		if (LblPicked != null)
			LblPicked.SetActive (pick);

		// This only re-shows the cost after unpicking; picking does not hide it here.
		if (!pick)
		{
			if (partyFriendDetail.coin_required > 0 || partyFriendDetail.price > 0)
				LblCoinRequired.SetActive (!pick);
		}

		string hightlight = pick ? "red" : "green";
		// The button sprites switch to the red set while picked and the green set otherwise, as
		// bt_red_none/bt_red_active or bt_green_none/bt_green_active.
		BtnBuy.GetComponent<UISprite> ().spriteName        = string.Format ("bt_{0}_none", hightlight);
		BtnBuy.GetComponent<UIButton> ().normalSprite      = string.Format ("bt_{0}_none", hightlight);
		BtnBuy.GetComponent<UIButton> ().hoverSprite       = string.Format ("bt_{0}_active", hightlight);
		BtnBuy.GetComponent<UIButton> ().pressedSprite = string.Format ("bt_{0}_active", hightlight);
	}

	public void SetPick (bool value)
	{
		pick = value;
		RefreshPick ();
	}

	public override void LoadItemInScroll (object obj)
	{
		base.LoadItemInScroll(obj);

		// The exact type is compared, so an object of a subclass of PartyFriendResult is not
		// loaded.
		if (obj.GetType () == typeof(PartyFriendResult))
		{
			LoadPlayer (obj as PartyFriendResult);
		}
	}

	public void OnBtnSubmitClick ()
	{
		pick = !pick;
		RefreshPick ();
	}
}

/*
 * Menu for the golden pig event. Enabling it clears the view and, when the pig config exists,
 * fetches the remaining turns, which decide whether the fight button shows. Fighting decrements
 * the local turn count and opens the battle. EndBattle later resets the status and either
 * re-enables the whole menu after a win or refetches turns after a loss.
 */
using UnityEngine;

public class SanHeoVangManager : MzMenuController {
	#region Variable & Const
	private enum StatusMenu {
		Viewing,
		OnAttack
	}
	[SerializeField]
	private UILabel lblDescription;
	[SerializeField]
	private UILabel lblTurn;
	[SerializeField]
	private UIButton btnFight;

	private GetViewInfo viewInfo;
	private StatusMenu statusMenu;
	
	private static SanHeoVangManager _staticScript;
	public static SanHeoVangManager StaticScript {
		get {
			return _staticScript;
		}
	}
	#endregion

	#region Case Class
	private class GetViewInfo {
		public int turn;
		public bool enable;
	}
	#endregion

	#region Initialization
	void Awake() {
		_staticScript = this;
	}

	public override void InitMenu() {
		// EventDelegate.Set replaces the button's existing handlers, so repeated initialisation
		// binds the callback only once.
		EventDelegate.Set(btnFight.onClick, OnClickBtnFight);
		base.InitMenu();
	}

	#endregion

	#region Override Methods
	public override void EnableMenu(int subMenu = 0) {
		ClearView ();
		base.EnableMenu(subMenu);

		if (GameManager.gameData.golden_pig_config != null) {
			RequestViewIndex ();
			lblDescription.text = GameManager.gameData.golden_pig_config.description;
		}
	}

	public override void DisableMenu()
	{
		base.DisableMenu();
	}
	#endregion

	#region Public Methods
	public void EndBattle(bool winTower) {
		statusMenu = StatusMenu.Viewing;
		if (gameObject.activeInHierarchy) {
			if (winTower) {
				EnableMenu ();
				return;
			}
			else {
				RequestViewIndex ();
			}
		}

		// Reached after a loss or while the menu is inactive. A win while the menu is active
		// returns before this line.
		HudController.staticScript.SetHudCommon(true);
	}
	#endregion

	#region Private Methods
	private void ClearView() {
		lblDescription.text = string.Empty;
		lblDescription.text = string.Empty;
		// The fight button stays hidden until the view reply arrives, which ensures viewInfo is
		// set before it can be clicked.
		btnFight.gameObject.SetActive (false);
	}
	#region Get Data Method
	private void RequestViewIndex() {
		StartCoroutine (RequestManager.staticScript.RequestGet (GameAPI.UrlSanHeoView, RequestGetViewSuccess));
	}
	#endregion
	#endregion

	#region Request Methods
	private void RequestGetViewSuccess(string result) {
		viewInfo = MzConverter.JsonToObject<GetViewInfo> (result);
		lblTurn.text = string.Format (GameText.PIG_TurnRemain, viewInfo.turn);
		btnFight.gameObject.SetActive (viewInfo.turn > 0);
	}

	#endregion
	#region Events Button Click
	void OnClickBtnFight() {
		if (viewInfo.turn > 0) {
			RequestJoinFight();
		}
		else {
			SystemManager.staticScript.DialogMessage.ShowMessage (GameText.TTT_OutOfTurn);
		}
	}

	private void RequestJoinFight() {
		statusMenu = StatusMenu.OnAttack;
		// Only the local copy is decremented. The next view request replaces it with the server's
		// count.
		viewInfo.turn -- ;
		BattleSanHeoController.StaticScript.ShowBattleSanHeo ();
	}

	#endregion
}

/*
 * Runs a two-panel popup for one character's stat books. The using menu lists the books of the
 * selected stat tab, with how many of each the character has consumed. The upgrade menu turns
 * owned books plus a shared material into the next-level book. ShowPopup must run first: it builds
 * the book tables from config once, stores the character, and fills listBookOwner with the
 * player's matching inventory items. Both menus index the same per-tab tables by tab index and by
 * a level index parsed from the clicked object's name, and each server reply updates local counts,
 * reloads owned items and redraws the active panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TKCPopupController : MzPopupController {

	// Thang Kinh Cac

	public GameObject UsingMenu;
	public GameObject UpgradeMenu;

	public Transform HighlightObj;

	public Transform GroupTabUsing;
	/// <summary>
	/// Starts with one tab from the scene; Init clones it three times to make four tabs, matching
	/// the four entries of listTabName, and names each tab by its index so OnClickTabUsingBook can
	/// parse it.
	/// </summary>
	public List<GameObject> listTab;

	public Transform GroupBookUsing;
	/// <summary>
	/// Starts with one row from the scene; Init adds four clones for five rows. LoadUsingBookView
	/// reads listBookData, listBookOwner and the character's books at every row index, so those
	/// lists need at least five entries per tab.
	/// </summary>
	public List<GameObject> listSingleBook;

	public Transform GroupTabUpgrade;
	public List<GameObject> listTabUpgrade;

	public Transform GroupUpgrade;
	/// <summary>
	/// Upgrade rows: row i turns level i+1 books into level i+2, so it reads listBookData at
	/// index+1 and listQuantityRequire at index.
	/// </summary>
	public List<GameObject> listUpgradeBook;

	private bool isInit = false;
	/// <summary>
	/// Selected stat tab in the using menu, 0 to 3. It indexes listColor, listStrPoint,
	/// listBookData and listBookOwner, and picks the branch of the switch in
	/// RequestUsingBookSuccess.
	/// </summary>
	private int currentBookIndex = 0;

	private CharacterScript currentChar;

	ItemScript itemMaterialUpgrade;

	int currentUpgradeTabIndex = 0;
	bool isInitUpgrade = false;

	List<string> listTabName = new List<string>() {
		GameText.Tkc_BookStr, GameText.Tkc_BookDex, GameText.Tkc_BookVit, GameText.Tkc_BookEne
	};

	List<string> listStrPoint = new List<string>() {
		GameText.Tkc_DesStr, GameText.Tkc_DesDex, GameText.Tkc_DesVit, GameText.Tkc_DesEne
	};

	/// <summary>
	/// Label color tags, one per tab; the formatted names close them with "[-]".
	/// </summary>
	List<string> listColor = new List<string>() {
		"[ffff00]", "[00ff00]", "[ff0000]", "[00aeff]"
	};


	/// <summary>
	/// Built once by Init: one list per stat tab, holding the item definition of each book level in
	/// config order.
	/// </summary>
	List<List<ItemData>> listBookData = new List<List<ItemData>>();
	/// <summary>
	/// Parallels listBookData. An entry is the player's inventory item for that book, or null when
	/// none is held. LoadBookOwner rebuilds it after every change.
	/// </summary>
	List<List<ItemScript>> listBookOwner = new List<List<ItemScript>>();

	/// <summary>
	/// Material count needed per upgrade row; index i is the cost of upgrading row i.
	/// </summary>
	List<int> listQuantityRequire {
		get{ return GameManager.gameData.tangkinhcac.quantity_require;}
	}

	public override void ClosePopup ()
	{
		base.ClosePopup ();
		this.gameObject.SetActive(false);
	}

	public override void InitPopup ()
	{
		base.InitPopup ();
	}

	/// <summary>
	/// Without the config, the popup shows an error and closes instead. Init runs only on the first
	/// show, while the character and close callback are replaced on every show. LoadBookOwner must
	/// come before RefreshUsingBookView because the view reads listBookOwner.
	/// </summary>
	public void ShowPopup(CharacterScript character, EventDelegate.Callback onClosePopup = null) {
		if (GameManager.gameData.tangkinhcac != null) {
			OnShowPopup ();
			this.gameObject.SetActive (true);
			if (!isInit) {
				Init ();
			}
			currentChar = character;
			EventDelegate.Set (EventOnClosePopup, onClosePopup);
			LoadBookOwner ();
			RefreshUsingBookView ();
		} else {
			SystemManager.staticScript.ConfirmMessage.ShowMessage (GameText.SYS_MissingTkcConfig, null);
			ClosePopup ();
		}
	}

	/// <summary>
	/// Fills listBookData in tab order str, dex, vit, ene, which has to match listTabName and the
	/// switch in RequestUsingBookSuccess. Calling it again would append duplicates, so ShowPopup
	/// guards it with isInit.
	/// </summary>
	void Init() {
		// Init List Book Data
		List<ItemData> listStrBook = new List<ItemData> ();
		for (int i = 0; i < GameManager.gameData.tangkinhcac.strength_book.Count; i++) {
			ItemData item = GameManager.gameData.GetItemData (GameManager.gameData.tangkinhcac.strength_book [i]);
			listStrBook.Add (item);
		}
		List<ItemData> listDexBook = new List<ItemData> ();
		for (int i = 0; i < GameManager.gameData.tangkinhcac.strength_book.Count; i++) {
			ItemData item = GameManager.gameData.GetItemData (GameManager.gameData.tangkinhcac.dexterity_book [i]);
			listDexBook.Add (item);
		}
		List<ItemData> listVitBook = new List<ItemData> ();
		for (int i = 0; i < GameManager.gameData.tangkinhcac.strength_book.Count; i++) {
			ItemData item = GameManager.gameData.GetItemData (GameManager.gameData.tangkinhcac.vitality_book [i]);
			listVitBook.Add (item);
		}
		List<ItemData> listEneBook = new List<ItemData> ();
		for (int i = 0; i < GameManager.gameData.tangkinhcac.strength_book.Count; i++) {
			ItemData item = GameManager.gameData.GetItemData (GameManager.gameData.tangkinhcac.energy_book [i]);
			listEneBook.Add (item);
		}

		listBookData.Add (listStrBook);
		listBookData.Add (listDexBook);
		listBookData.Add (listVitBook);
		listBookData.Add (listEneBook);

		// Init Tab Using Book
		for (int i = 0; i < 3; i++) {
			GameObject tab = MonoBehaviour.Instantiate (listTab [0]) as GameObject;
			tab.transform.parent = GroupTabUsing;
			tab.transform.localScale = new Vector3 (1f, 1f, 1f);
			listTab.Add (tab);
		}
		for (int i = 0; i < listTab.Count; i++) {
			listTab [i].name = i.ToString ();
			listTab [i].transform.Find ("Label").GetComponent<UILabel> ().text = listTabName [i];
		}

		// Init Single Book
		for (int i = 0; i < 4; i++) {
			GameObject single = MonoBehaviour.Instantiate (listSingleBook [0]) as GameObject;
			single.transform.parent = GroupBookUsing;
			single.transform.localScale = new Vector3 (1f, 1f, 1f);
			listSingleBook.Add (single);
		}
		for (int i = 0; i < listSingleBook.Count; i++) {
			listSingleBook [i].name = i.ToString ();
		}

		// Lays out the five book rows after the clones are added.
		GroupBookUsing.GetComponent<UIGrid> ().Reposition ();

		isInit = true;
	}






	// Left Menu
	void RefreshUsingBookView() {
		for (int i = 0; i < listTab.Count; i++) {
			listTab [i].GetComponent<UIToggle> ().Set (i == currentBookIndex);
		}
		LoadUsingBookView ();
	}

	void LoadUsingBookView() {
		// Finds the row to learn next: minUsedBook ends as one past the last fully used book. With
		// a max of 10 and used counts 10,10,3,0,0 it becomes 2, so rows 0 and 1 show complete, row
		// 2 gets its use button, and rows 3 and 4 stay disabled.
		List<CharacterTangKinhCacBook> listBookUsed = currentChar.tangkinhcac.GetBook (currentBookIndex);
		int minUsedBook = 0;
		for (int i = 0; i < listBookUsed.Count; i++) {
			if (listBookUsed [i].quantity_used >= GameSetting.TkcMaxUsed) {
				minUsedBook = i + 1;
			}
		}
		for (int i = 0; i < listSingleBook.Count; i++) {
			TkcBook book = new TkcBook ();
			book.Name = string.Format ("{0}{1} {2}[-]", listColor [currentBookIndex], GameText.Tkc_LvBook, i + 1);
			book.Code = listBookData [currentBookIndex] [i].code;
			book.BookUsed = listBookUsed [i].quantity_used;
			book.BookMaxUse = GameSetting.TkcMaxUsed;
			book.Point = listBookUsed [i].point;
			book.strPoint = string.Format (listStrPoint [currentBookIndex], book.Point);
			book.onLearn = i == minUsedBook;
			book.complete = i < minUsedBook;
			// Null means the player owns none of this book, which is shown as 0.
			if (listBookOwner [currentBookIndex] [i] != null) {
				book.Quantity = listBookOwner [currentBookIndex] [i].quantity;
			} else {
				book.Quantity = 0;
			}
			listSingleBook [i].GetComponent<TKCSingleBookObject> ().LoadSingleBook (book);
		}
		// When every book is maxed, minUsedBook equals the row count and there is no row to
		// highlight.
		if (minUsedBook < listSingleBook.Count) {
			HighlightObj.gameObject.SetActive (true);
			HighlightObj.position = listSingleBook [minUsedBook].transform.position;
		} else {
			HighlightObj.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Looks up each book definition in the player's inventory, using its id as parent id. Nulls
	/// are kept so indexes stay aligned with listBookData.
	/// </summary>
	void LoadBookOwner() {
		listBookOwner.Clear ();
		for (int i = 0; i < listBookData.Count; i++) {
			List<ItemScript> listSingle = new List<ItemScript> ();
			for (int j = 0; j < listBookData[i].Count; j++) {
				ItemScript item = GameManager.playerUser.GetItemByParentId (listBookData [i] [j].id);
				listSingle.Add (item);
			}
			listBookOwner.Add (listSingle);
		}
	}

	// Click Event

	/// <summary>
	/// Called when [click tab using book].
	/// </summary>
	/// <param name="obj">Object.</param>
	public void OnClickTabUsingBook(GameObject obj) {
		// Init names each tab with its index, so the object name is the tab index.
		int index = MzConverter.SafeConvertStringToInt (obj.name);
		currentBookIndex = index;
		RefreshUsingBookView ();
	}

	/// <summary>
	/// Called when [click button using book].
	/// </summary>
	/// <param name="obj">Object.</param>
	public void OnClickBtnUsingBook(GameObject obj) {
		int index = MzConverter.SafeConvertStringToInt (obj.name);
		if (listBookOwner [currentBookIndex] [index] != null) {
			// The cap is the smaller of the owned count and the uses left: owning 7 with 6 of 10
			// used gives 4, and owning 3 gives 3.
			int maxQauntity = listBookOwner [currentBookIndex] [index].quantity >= GameSetting.TkcMaxUsed - currentChar.tangkinhcac.GetBook (currentBookIndex) [index].quantity_used ? GameSetting.TkcMaxUsed - currentChar.tangkinhcac.GetBook (currentBookIndex) [index].quantity_used : listBookOwner [currentBookIndex] [index].quantity;
			// The usage popup passes back the chosen quantity, and the request is sent only from
			// that callback.
			PopupMenuController.staticScript.PopupUsingItem.ShowPopup (listBookOwner [currentBookIndex] [index], 
				delegate(int quantity) {
					RequestUsingBook(index, quantity);
				}, maxQauntity);
		}
	}

	/// <summary>
	/// Requests the using book.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="quantity">Quantity.</param>
	void RequestUsingBook(int index, int quantity) {
		JSONObject json = new JSONObject ();
		json.AddField ("item_id", listBookOwner[currentBookIndex][index].id);
		json.AddField ("characterId", currentChar.id);
		json.AddField ("quantity", quantity);
		// The callback captures index and quantity, but not currentBookIndex; the success handler
		// reads its value at reply time.
		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlTkcUse, json.ToString (),
			delegate(string result) {
				RequestUsingBookSuccess(result, index, quantity);
			}));
	}

	/// <summary>
	/// Requests the using book success.
	/// </summary>
	/// <param name="result">Result.</param>
	/// <param name="index">Index.</param>
	/// <param name="quantity">Quantity.</param>
	void RequestUsingBookSuccess(string result, int index, int quantity) {
		JSONObject json = new JSONObject (result);
		// The reply carries the points gained, which are added to the character's running total
		// rather than replacing it.
		int point = MzConverter.SafeConvertStringToInt (json.GetField ("point").ToString ());
		// Case order follows the tab order fixed in Init.
		switch (currentBookIndex) {
		case 0:
			currentChar.tangkinhcac.strength_book [index].point += point;
			currentChar.tangkinhcac.strength_book [index].quantity_used += quantity;
			break;
		case 1:
			currentChar.tangkinhcac.dexterity_book [index].point += point;
			currentChar.tangkinhcac.dexterity_book [index].quantity_used += quantity;
			break;
		case 2:
			currentChar.tangkinhcac.vitality_book [index].point += point;
			currentChar.tangkinhcac.vitality_book [index].quantity_used += quantity;
			break;
		case 3:
			currentChar.tangkinhcac.energy_book [index].point += point;
			currentChar.tangkinhcac.energy_book [index].quantity_used += quantity;
			break;
		}
		SystemManager.staticScript.DialogMessage.ShowMessage (string.Format(GameText.Tkc_UsingSuccess, listBookOwner[currentBookIndex][index].GetItemName));
		// Reduces inventory locally by the quantity sent, then reloads owners so the counts and
		// the highlighted row reflect the change.
		GameManager.playerUser.UsingItem (listBookOwner [currentBookIndex] [index], quantity);
		LoadBookOwner ();
		RefreshUsingBookView ();
	}



	// Right Menu UpgradeBook

	int itemMaterialQuantity {
		// Returns 0 when the player holds none of the material, so comparisons against
		// listQuantityRequire still work.
		get {
			if (itemMaterialUpgrade != null) {
				return itemMaterialUpgrade.quantity;
			}
			return 0;
		}
	}

	/// <summary>
	/// Swaps panels. The upgrade panel is built on first open, and owned items are reloaded every
	/// time because the using menu may have spent books.
	/// </summary>
	public void ShowUpgradeBook() {
		UsingMenu.SetActive (false);
		UpgradeMenu.SetActive (true);
		if (!isInitUpgrade) {
			InitUpgradeBook ();
		}
		LoadBookOwner ();
		LoadViewUpgrade ();
	}

	/// <summary>
	/// Returning to the using menu refreshes it, because upgrades consume and add books.
	/// </summary>
	public void CloseUpgradeBook() {
		UsingMenu.SetActive (true);
		UpgradeMenu.SetActive (false);
		LoadBookOwner ();
		RefreshUsingBookView ();
	}

	/// <summary>
	/// Creates four tabs and four upgrade rows named 0 to 3 so the click handlers can parse their
	/// index. The material icon and border are set on the template before cloning, so every clone
	/// carries them.
	/// </summary>
	void InitUpgradeBook() {
		listTabUpgrade [0].name = "0";
		for (int i = 0; i < 3; i++) {
			GameObject tab = MonoBehaviour.Instantiate (listTabUpgrade [0]) as GameObject;
			tab.transform.parent = GroupTabUpgrade;
			tab.transform.localScale = new Vector3 (1f, 1f, 1f);
			tab.name = (i + 1).ToString ();
			listTabUpgrade.Add (tab);
		}
		for (int i = 0; i < listTabUpgrade.Count; i++) {
			listTabUpgrade [i].transform.Find ("Label").GetComponent<UILabel> ().text = listTabName [i];
		}

		ItemData data = GameManager.gameData.GetItemData (GameManager.gameData.tangkinhcac.material_upgrade);
		AtlasManager.LoadSprite (listUpgradeBook [0].transform.Find ("LblMaterialRequire").GetChild (0).gameObject, data.code);
		AtlasManager.LoadSprite (listUpgradeBook [0].transform.Find ("LblMaterialRequire").GetChild (1).gameObject, Common.StrBorderByQuality (data.qualityNum));
		listUpgradeBook [0].name = "0";
		for (int i = 0; i < 3; i++) {
			GameObject upBook = MonoBehaviour.Instantiate (listUpgradeBook [0]) as GameObject;
			upBook.transform.parent = GroupUpgrade;
			upBook.transform.localScale = new Vector3 (1f, 1f, 1f);
			upBook.name = (i + 1).ToString ();
			listUpgradeBook.Add(upBook);
		}

		isInitUpgrade = true;

	}

	void LoadViewUpgrade() {
		for (int i = 0; i < listTabUpgrade.Count; i++) {
			listTabUpgrade [i].GetComponent<UIToggle> ().Set (i == currentUpgradeTabIndex);
		}
		// Fetched again on every load because upgrades consume the material.
		itemMaterialUpgrade = GameManager.playerUser.GetItemByParentId (GameManager.gameData.tangkinhcac.material_upgrade);
		for (int i = 0; i < listUpgradeBook.Count; i++) {
			LoadSingleUpgradeBook (listUpgradeBook [i], i);
		}
	}

	/// <summary>
	/// Row index turns level index+1 into level index+2, with display levels counted from 1: row 0
	/// shows level 2 made from level 1.
	/// </summary>
	void LoadSingleUpgradeBook(GameObject single, int index) {
		// Left
		single.transform.Find ("LblName").GetComponent<UILabel> ().text = string.Format ("{0}{1} {2}[-]", listColor [currentUpgradeTabIndex], GameText.Tkc_LvBook, index + 2);
		single.transform.Find ("ItemObject").GetComponent<ItemObjectScript> ().LoadItemDataByString (listBookData [currentUpgradeTabIndex] [index + 1].id);
		// Right
		single.transform.Find ("LblBookRequreName").GetComponent<UILabel> ().text = string.Format ("{0}{1} {2}[-]", listColor [currentUpgradeTabIndex], GameText.Tkc_LvBook, index + 1);
		int quantityBook = 0;
		if (listBookOwner [currentUpgradeTabIndex] [index] != null) {
			quantityBook = listBookOwner [currentUpgradeTabIndex] [index].quantity;
		}
		// The count shows red when it is below the requirement and green otherwise; with a
		// requirement of 5, owning 3 reads red 3/5.
		single.transform.Find ("LblBookRequire").GetComponent<UILabel> ().text = string.Format ("{0}{1}[-]/{0}{2}[-]", quantityBook < GameSetting.TkcUpgradeBook ? "[ff0000]" : "[00ff00]", quantityBook, GameSetting.TkcUpgradeBook);
		single.transform.Find ("LblBookRequire").GetChild (0).GetComponent<ItemObjectScript> ().LoadItemDataByString (listBookData [currentUpgradeTabIndex] [index].id);
		single.transform.Find ("LblMaterialRequire").GetComponent<UILabel> ().text = string.Format ("{0}{1}[-]/{0}{2}[-]", itemMaterialQuantity < listQuantityRequire [index] ? "[ff0000]" : "[00ff00]", itemMaterialQuantity, listQuantityRequire [index]);

		// Both buttons are enabled only when the book is owned in at least the required count and
		// the material covers this row's cost. The click handlers repeat the same check.
		bool onUsing = listBookOwner [currentUpgradeTabIndex] [index] != null && listBookOwner [currentUpgradeTabIndex] [index].quantity >= GameSetting.TkcUpgradeBook && !(itemMaterialQuantity < listQuantityRequire[index]);
		single.transform.Find ("BtnUpgradeOnce").GetComponent<UIButton> ().isEnabled = onUsing;
		single.transform.Find ("BtnUpgradeAll").GetComponent<UIButton> ().isEnabled = onUsing;
	}

	public void OnClickTabUpgradeBook (GameObject obj)
	{
		currentUpgradeTabIndex = MzConverter.SafeConvertStringToInt (obj.name);
		LoadViewUpgrade ();
	}

	public void OnClickBtnUpgradeOnce(GameObject obj) {
		int index = MzConverter.SafeConvertStringToInt (obj.name);
		if (listBookOwner [currentUpgradeTabIndex] [index] != null && listBookOwner [currentUpgradeTabIndex] [index].quantity >= GameSetting.TkcUpgradeBook && itemMaterialQuantity >= listQuantityRequire[index]) {
			UpgradeBookOnce (index);
		}
	}

	void UpgradeBookOnce(int index) {
		JSONObject json = new JSONObject ();
		// Only the id of the target book is sent; the success handler deducts the cost locally.
		json.AddField ("id_upgrade", listBookData [currentUpgradeTabIndex] [index + 1].id);
		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlTkcUpgradeOnce, json.ToString(),
			delegate(string result) {
				UpgradeBookOnceSuccess(result, index);
			}));
	}

	void UpgradeBookOnceSuccess(string result, int index) {
		// Adds the returned reward, then deducts one upgrade's worth of books and material before
		// reloading.
		RewardScript reward = MzConverter.JsonToObject<RewardScript> (result);
		GameManager.playerUser.AddReward (reward);
		GameManager.playerUser.UsingItem (listBookOwner [currentUpgradeTabIndex] [index], GameSetting.TkcUpgradeBook);
		GameManager.playerUser.UsingItem (itemMaterialUpgrade, listQuantityRequire [index]);
		LoadBookOwner ();
		LoadViewUpgrade ();
	}

	public void OnClickBtnUpgradeAll(GameObject obj) {
		int index = MzConverter.SafeConvertStringToInt (obj.name);
		if (listBookOwner [currentUpgradeTabIndex] [index] != null && listBookOwner [currentUpgradeTabIndex] [index].quantity >= GameSetting.TkcUpgradeBook && itemMaterialQuantity >= listQuantityRequire[index]) {
			// The count is bounded by both books and material: 12 books at 5 each allows 2, and 7
			// material at 3 each allows 2, so quantity is 2.
			int quantity = listBookOwner [currentUpgradeTabIndex] [index].quantity / GameSetting.TkcUpgradeBook;
			if (quantity > (itemMaterialQuantity / listQuantityRequire [index])) {
				quantity = itemMaterialQuantity / listQuantityRequire [index];
			}
			// A bare ItemScript with only parent_id set describes the resulting book to the
			// confirm popup.
			ItemScript upItem = new ItemScript ();
			upItem.parent_id = listBookData [currentUpgradeTabIndex] [index + 1].id;
			// The confirm popup sends the request only when the player confirms.
			PopupMenuController.staticScript.PopupUpgradeMaterial.ShowPopupTkcUpgrade (upItem, itemMaterialUpgrade, listBookOwner[currentUpgradeTabIndex][index], quantity, listQuantityRequire[index], 
				delegate() {
					UpgradeBookAll(index, quantity);
				});
		}
	}

	void UpgradeBookAll(int index, int quantity) {
		JSONObject json = new JSONObject ();
		json.AddField ("id_upgrade", listBookData [currentUpgradeTabIndex] [index + 1].id);
		StartCoroutine (RequestManager.staticScript.RequestPost (GameAPI.UrlTkcUpgradeAll, json.ToString(),
			delegate(string result) {
				UpgradeBookAllSuccess(result, index, quantity);
			}));
	}

	void UpgradeBookAllSuccess(string result, int index, int quantity) {
		RewardScript reward = MzConverter.JsonToObject<RewardScript> (result);
		GameManager.playerUser.AddReward (reward);
		// Deducts the cost times the confirmed count, matching the bound computed in
		// OnClickBtnUpgradeAll.
		GameManager.playerUser.UsingItem (listBookOwner [currentUpgradeTabIndex] [index], quantity * GameSetting.TkcUpgradeBook);
		GameManager.playerUser.UsingItem (itemMaterialUpgrade, quantity * listQuantityRequire [index]);
		LoadBookOwner ();
		LoadViewUpgrade ();
	}
}

using UnityEngine;

/// <summary>
/// Base of the full-screen menus that HomeMenuController opens, hides and reopens through its
/// menu history. A menu is its own GameObject: shown when enabled, hidden when disabled.
/// </summary>
public class MzMenuController : MonoBehaviour
{
	[SerializeField]
	public UILabel LblMenuTitle;

	public string MenuName;

	/// <summary>
	/// Set by menus that must be enabled again each time they are chosen, even while showing
	/// (SuKienManager reloads them instead of returning early).
	/// </summary>
	public bool needEnable;

	private bool isInit;

	/// <summary>
	/// One-time setup; EnableMenu and ReopenMenu run it on the first show. Overrides set MenuName
	/// or wire their buttons and then call the base, which writes the title.
	/// </summary>
	virtual public void InitMenu()
	{
		SetMenuTitle();
	}

	/// <summary>
	/// Opens the menu fresh. The object is activated before InitMenu, so the menu's Awake has run
	/// when it is set up. subMenu is read by the overrides that have sub-menus.
	/// </summary>
	virtual public void EnableMenu(int subMenu = 0)
	{
		ShowMenu();
	}

	virtual public void DisableMenu()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Shows again a menu that was hidden under another one, as it was left: nothing is reloaded.
	/// </summary>
	virtual public void ReopenMenu()
	{
		ShowMenu();
	}

	private void ShowMenu()
	{
		gameObject.SetActive(true);
		// Marked before the call, so an override that skips the base still runs only once.
		if ( !isInit ) {
			isInit = true;
			InitMenu();
		}
		SetMenuTitle();
	}

	private void SetMenuTitle()
	{
		// An empty MenuName leaves the label's existing text.
		if ( LblMenuTitle != null && !string.IsNullOrEmpty( MenuName ) ) {
			LblMenuTitle.text = MenuName;
		}
	}
}

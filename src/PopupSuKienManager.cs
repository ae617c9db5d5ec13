/*
 * Container for the event popups. Awake stores the instance in a static field and hides the
 * object, and other scripts show or hide it through that field.
 */
using UnityEngine;

public class PopupSuKienManager : MonoBehaviour {
	
	public PopupTLCManager TlcPopup;
    public PopupRuongThanTaiManager RuongThanTaiPopup;
	public PopupChiecNonKiDieu ChiecNonKiDIeuPopup;
	public PopupMultiEventManager MultiEventPopup;
    public PopupMuaChungManager MuaChungPopup;

	/// <summary>
	/// Holds the last instance whose Awake ran, and is null before that.
	/// </summary>
	public static PopupSuKienManager StaticScript;

	//-------------
	void Awake()
	{
		//set static script field
		StaticScript = this;
		gameObject.SetActive(false);
	}

	public void DisablePopup()
	{
		gameObject.SetActive(false);
	}

	public void EnablePopup()
	{
		gameObject.SetActive(true);
	}
}//end of Class

/*
 * Holds scene references to shared UI pieces: confirm, reconnect, dialog, news and input forms,
 * loading screens, a wifi indicator, a click blocker and a black screen. Other code reaches them
 * through the static instance set in Awake.
 */
using UnityEngine;
using LitJson;
public class SystemManager : MonoBehaviour {

    public static SystemManager staticScript;
    public ConfirmMessageController ConfirmMessage;
	public ConfirmMessageController ReconnectMessage;
	public DialogMessageController DialogMessage;
	public NewsMessageController NewsMessage;
	public GameObject LoadingWifi;
	public GameObject BlockNGUIClick;
    public GameObject BlackScreen;
    public LoadingScreenController LoadingScreen;
    public LoadingScreenController LoadingScreenWithBackground;
    public InputHelper inputHelper;
    public bool debugGUI;
    public InputFormController InputForm;
	// Use this for initialization
	void Awake () {
        staticScript = this;
	}
	
}

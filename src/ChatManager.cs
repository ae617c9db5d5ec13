/*
 * Runs the in-game chat over one WebSocket. Raw frames from the socket are queued, and Update
 * takes one per frame, decodes it into a ChatMessage and routes it by kind to a channel list, the
 * news ticker, a dialog or a notification count. Each channel keeps its own capped list, and
 * LoadChatServer rebuilds the single chat label from the list of the selected channel. History
 * comes from the player record at Start and from an HTTP request after resuming. It is merged into
 * the same lists without notifications, then sorted by time. Outgoing text is sent as JSON
 * addressed to a room or to the clan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System;
using BestHTTP.WebSocket;

public class ChatManager : MonoBehaviour
{
    public GameObject ChatScroll;
    public GameObject ChatView;
    public GameObject ChatLogObject;
    public GameObject InputChatBox;
    /// <summary>
    /// Maps an emotion sprite name to the text inserted into the input box. OnClickBtnEmotion looks
    /// up keys by sprite name, and RemoveEmoFromString searches messages for the values.
    /// </summary>
    public static Dictionary<string, string> emoDict = new Dictionary<string, string>
    {
        {"adore", "8->"}, {"ah", "|-o"}, {"amazed", ":|"}, {"angry", "|-("}, {"beat_brick", ">_<"}, {"beauty", ":3"}, {"big_smile", ":d"}, {"boss", "b-)"},
        {"burn_joss_stick","l-("}, {"byebye",";))"}, {"canny",":-w"}, {"choler","@-)"}, {"cry",";(("}, {"doubt","[-x"}, {"dribble","=p~"}, {"feel_good","/:)"}, {"go",":go:"},
        {"haha",":))"}, {"hell_boy", ">:)"}, {"hungry","(~~)"}, {"look_down", "l-)"}, {"misdoubt", "b-o"}, {"nosebleed","(:|"}, {"oh","@@~"}, {"ops",":-?"}, {"sad",":-/"},
        {"sexy",":j"}, {"shame", "l-|"}, {"smile",":)"}, {"still_dreaming",":p"}, {"sure","b-("}, {"surrender",":-s"}, {"sweat","==!"}, {"sweet_kiss",":*"}, {"too_sad",":(("},
        { "waaaht", ":o"}, {"what","#-o"}, { "tire", "-_-"}, {"gach",":gach:"}, {"like", "(y)"}
    };

    public GameObject PopupListEmotion;
    public GameObject GroupChatInput;

    public GameObject BtnLocal;
    public GameObject BtnPublic;
    public GameObject BtnClan;
    public GameObject BtnSystem;

    /// <summary>
    /// Created only by ConnectLocalChatServer, and only when a token is present. Every send, close
    /// and reconnect goes through this field.
    /// </summary>
    BestHTTP.WebSocket.WebSocket localChat;
    public enum ChatType { Public, Local, Clan, System, Private };
    private ChatType _chatMenu;
    ChatType chatMenu
    {
        get { return _chatMenu; }
        set
        {
            _chatMenu = value;
        }
    }

    /// <summary>
    /// Indexed by (int)ChatType, so there is one list for each of Public, Local, Clan, System and
    /// Private.
    /// </summary>
    private List<ChatMessage>[] arrayListChatMessage = new List<ChatMessage>[5] { new List<ChatMessage>(), new List<ChatMessage>(), new List<ChatMessage>(), new List<ChatMessage>(), new List<ChatMessage>() };

    private List<ChatMessage> listCurrentMessage
    {
        get { return arrayListChatMessage[(int)chatMenu]; }
    }
    /// <summary>
    /// Holds the message being handled by ReceiveNewMessage and is reset to null when that handling
    /// finishes.
    /// </summary>
    private ChatMessage newMessage = null;
    private string url_warning = string.Empty;
    /// <summary>
    /// Queue of raw frames, filled by OnReceiveNewMessage and drained oldest first by Update, one
    /// frame per call.
    /// </summary>
    private List<string> listNewMessage = new List<string>();
    /// <summary>
    /// True only while the chat view is active in the hierarchy. Incoming messages redraw the label
    /// only then.
    /// </summary>
    private bool chatRoomEnable
    {
        get { return ChatView.activeInHierarchy; }
    }

    /// <summary>
    /// Wraps each character of a found emoticon in its own "[c]" and "[/c]" pair, so the emoticon
    /// text no longer appears as one contiguous run. Insertions go from the emoticon's last
    /// character back to its first, which keeps the indexes of the earlier characters valid.
    /// Example: "hi :)" becomes "hi [c]:[/c][c])[/c]". After each occurrence it starts over on the
    /// new string, so further occurrences and other emoticons are handled by the recursive calls.
    /// </summary>
    public static string RemoveEmoFromString(string str)
    {
        string chatMessage = str;
        foreach (var item in emoDict)
        {
            if (chatMessage.Contains(item.Value))
            {
                int emoLenght = item.Value.Length;
                int emoIndex = chatMessage.IndexOf(item.Value);
                for (int i = 0; i < emoLenght; i++)
                {

                    chatMessage = chatMessage.Insert(emoIndex + emoLenght - i, "[/c]");
                    chatMessage = chatMessage.Insert(emoIndex + emoLenght - 1 - i, "[c]");
                }
                return RemoveEmoFromString(chatMessage);
            }
        }
        return chatMessage;
    }

    /// <summary>
    /// Wires the channel buttons to their handlers and labels them, fills the channel lists from
    /// the stored history, then opens the socket. EnableChatMenu relies on this wiring when it
    /// fires the Public button's onClick.
    /// </summary>
    void Start()
    {
        EventDelegate.Set(BtnPublic.GetComponent<UIButton>().onClick, OnClickBtnPublic);
        EventDelegate.Set(BtnLocal.GetComponent<UIButton>().onClick, OnClickBtnLocal);
        EventDelegate.Set(BtnClan.GetComponent<UIButton>().onClick, OnClickBtnClan);
        EventDelegate.Set(BtnSystem.GetComponent<UIButton>().onClick, OnClickBtnSystem);

        BtnLocal.transform.Find("Label").GetComponent<UILabel>().text = ServerManager.currentServer.GetFullServerName;
        BtnSystem.transform.Find("Label").GetComponent<UILabel>().text = GameText.Chn_System;
        BtnClan.transform.Find("Label").GetComponent<UILabel>().text = GameText.Chn_Clan;
        BtnPublic.transform.Find("Label").GetComponent<UILabel>().text = GameText.Chn_Public;

        LoadListHistory(GameManager.playerUser.chatHistory);
        JoinChatServer();
    }

    void OnApplicationQuit()
    {
        if (localChat != null)
        {
        }
    }

    /// <summary>
    /// Draining here, one message per frame, keeps decoding and UI changes in the frame loop rather
    /// than in the socket callback.
    /// </summary>
    void Update()
    {
        if (this.isNewMessage)
        {
            var message = listNewMessage[0];
            this.listNewMessage.RemoveAt(0);
            ReceiveNewMessage(message);
        }
    }

    private void OnClickConfirm()
    {
        if (!string.IsNullOrEmpty(url_warning))
        {
            Application.OpenURL(url_warning);
        }
    }

    /// <summary>
    /// Only Talk, Notify and ShareItem go into a channel list, picked by (int)chatType. A message
    /// already present under == is skipped. Because the count is checked with &lt;= before adding,
    /// a list can grow to MaxNumberChatMessageShow plus one; after that each add drops the oldest.
    /// Example: with a cap of 50 the list holds 51. The System kind goes to the news ticker
    /// instead.
    /// </summary>
    private void AddNewChatMessageToList(ChatMessage message, bool showNoti = true)
    {
        int index = (int)message.chatType;
        if (message.chatKind == ChatMessage.ChatKind.Talk || message.chatKind == ChatMessage.ChatKind.Notify || message.chatKind == ChatMessage.ChatKind.ShareItem)
        {
            if (!arrayListChatMessage[index].Exists(x => x == message))
            {
                if (arrayListChatMessage[index].Count <= GameSetting.MaxNumberChatMessageShow)
                {
                    arrayListChatMessage[index].Add(message);
                }
                else
                {
                    arrayListChatMessage[index].RemoveAt(0);
                    arrayListChatMessage[index].Add(message);
                }
                if (showNoti)
                {
                    ShowNotification(message);
                }
            }
        }
        if (message.chatKind == ChatMessage.ChatKind.System)
        {
            SystemManager.staticScript.NewsMessage.ShowMessage(message.GetNotifyMessage, 1);
        }
        if (message.chatKind == ChatMessage.ChatKind.Warning)
        {
        }
    }

    /// <summary>
    /// Raises the HUD badge only when the chat setting is off and the message's user differs from
    /// the local player's name. The Notify kind never raises it.
    /// </summary>
    private void ShowNotification(ChatMessage message)
    {
        if (!GameManager.playerUser.setting.setting_show_chat && !message.user.Equals(GameManager.playerUser.player.name))
        {
            if (message.chatKind == ChatMessage.ChatKind.Talk || message.chatKind == ChatMessage.ChatKind.ShareItem)
            {
                HudController.staticScript.NotifyNewChatMessage(message.GetNotifyMessage, true);
            }
        }
    }

    public void JoinChatServer()
    {
        ConnectLocalChatServer();
    }

    private IEnumerator CheckConnectIsAlive(ChatType type)
    {
        yield return null;
        if (!localChat.IsOpen)
        {
            localChat.Open();
        }
    }

    /// <summary>
    /// The token is part of the URL path, and the debug line leaves it out. Without a token nothing
    /// is created, and localChat keeps its previous value.
    /// </summary>
    private void ConnectLocalChatServer()
    {
        if (!string.IsNullOrEmpty(ServerManager.token))
        {
            localChat = new WebSocket(new Uri(GameAPI.websocket + "/chat/" + ServerManager.token));
            DebugManager.staticScript.DebugLog("WS: " + GameAPI.websocket + "/chat/");
            localChat.OnOpen = OnOpenLocalChat;
            localChat.OnMessage = OnMessageReceivedLocalChat;
            localChat.OnClosed = OnClosedLocalChat;
            localChat.OnError = OnErrorLocalChat;
            localChat.Open();
            localChat.StartPingThread = true;
        }
    }

    /// <summary>
    /// Swaps the close handler before closing. This close then runs OnRestartLocalChat, which
    /// empties every channel and connects again, instead of the plain logging handler.
    /// </summary>
    public void RestartConnection()
    {
        localChat.OnClosed = OnRestartLocalChat;
        localChat.Close();
    }

    /// <summary>
    /// Reconnects and fetches history again only on resume, when isPause is false.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (!isPause)
        {
            TryToReconnectChat();
        }
    }

    /// <summary>
    /// Clears every channel before history is fetched again, so the reloaded history does not
    /// duplicate messages already held.
    /// </summary>
    public void TryToReconnectChat()
    {
        // The old socket is closed before JoinChatServer puts a new one into localChat.
        localChat.Close();
        JoinChatServer();
        for (int i = 0; i < arrayListChatMessage.Length; i++)
        {
            arrayListChatMessage[i].Clear();
        }
        this.StartCoroutine(RequestManager.staticScript.RequestGet(GameAPI.UrlChatHistory, LoadHistorySuccess));
    }

    /// <summary>
    /// Expects a JSON object with a "chat_history" array. Its entries are merged the same way as
    /// the stored history at Start.
    /// </summary>
    void LoadHistorySuccess(string result)
    {
        JSONObject json = new JSONObject(result);
        List<ChatHistory> listHistory = MzConverter.JsonToObject<List<ChatHistory>>(json.GetField("chat_history").ToString());
        LoadListHistory(listHistory);
    }

    void OnOpenLocalChat(WebSocket ws)
    {
        DebugManager.staticScript.DebugLog("WS: " + GameAPI.websocket + "/chat/");
        DebugManager.staticScript.DebugLog("Connect local chat");
        GameManager.JoinLocalChat = true;
    }

    /// <summary>
    /// Every frame from the socket is queued under Public. The channel actually used later comes
    /// from the chatType inside the decoded message, not from this argument.
    /// </summary>
    void OnMessageReceivedLocalChat(WebSocket ws, string message)
    {
        OnReceiveNewMessage(ChatType.Public, message);
    }

    void OnClosedLocalChat(WebSocket ws, UInt16 code, string message)
    {
        DebugManager.staticScript.DebugLog("Close connection local chat");
    }

    void OnRestartLocalChat(WebSocket ws, UInt16 code, string message)
    {
        DebugManager.staticScript.DebugLog("Restart connection local chat");
        // Replaces the lists with fresh empty ones, one per ChatType, before reconnecting.
        arrayListChatMessage = new List<ChatMessage>[5] { new List<ChatMessage>(), new List<ChatMessage>(), new List<ChatMessage>(), new List<ChatMessage>(), new List<ChatMessage>() };
        ConnectLocalChatServer();
    }

    void OnErrorLocalChat(WebSocket ws, Exception ex)
    {
        DebugManager.staticScript.DebugLog(string.Format("Error connection local chat:  {0}\n", ex != null ? ex.Message : "Unknown Error "));
    }

    void OnError(ChatType type, Exception data)
    {

    }

    void OnReceiveNewMessage(ChatType type, string data)
    {
        if (DebugManager.staticScript.DebugChat)
        {
            DebugManager.staticScript.DebugLog(data);
        }
        listNewMessage.Add(data);
    }

    private bool isNewMessage
    {
        get { return !MzUtilities.IsNullOrEmpty(listNewMessage); }
    }

    /// <summary>
    /// Decodes one queued frame and routes it. Talk and Notify redraw the label only when their
    /// channel is the one on screen, or when a clan message arrives while the Clan tab is open.
    /// Warning applies only when toRoom is empty or matches the current server code:
    /// EXCHANGE_SERVICE and BOSS_ASSASSIN are handled specially, and any other type becomes a
    /// notification count. Popup opens a confirm dialog.
    /// </summary>
    void ReceiveNewMessage(string data)
    {
        newMessage = this.ConvertDataToChatMessage(data);
        if (newMessage != null)
        {
            // The message is filed before any redraw, so LoadChatServer already sees it.
            AddNewChatMessageToList(newMessage);
            if (newMessage.chatKind == ChatMessage.ChatKind.Talk || newMessage.chatKind == ChatMessage.ChatKind.Notify)
            {
                if (newMessage.chatType == chatMenu && chatRoomEnable)
                {
                    LoadChatServer();
                }
                else if (newMessage.toClan && chatMenu == ChatType.Clan && chatRoomEnable)
                {
                    LoadChatServer();
                }
                else if(newMessage.chatKind == ChatMessage.ChatKind.System && chatMenu == ChatType.System && chatRoomEnable)
                {
                    LoadChatServer();
                }
            }
            else if (newMessage.chatKind == ChatMessage.ChatKind.Warning)
            {
                if (string.IsNullOrEmpty(newMessage.toRoom) || newMessage.toRoom.Equals(ServerManager.currentServer.server_code))
                {

                    if (newMessage.notifyType == VLNotificationType.EXCHANGE_SERVICE)
                    {
                        SystemManager.staticScript.DialogMessage.ShowMessage(newMessage.message);
                        HudController.staticScript.RequestRefreshPlayerInfo();
                    }
                    else if(newMessage.notifyType == VLNotificationType.BOSS_ASSASSIN)
                    {
                        SystemManager.staticScript.NewsMessage.ShowMessage(newMessage.message, 3);
                        GameManager.AssassinMapId = newMessage.map_id;
                    }
                    else
                    {
                        NotificationController.staticScript.SetNotif(newMessage.notifyType, newMessage.number);
                        HomeMenuController.staticScript.notifyMessage = newMessage;
                    }
                }

            }
            else if (newMessage.chatKind == ChatMessage.ChatKind.Popup)
            {
                SystemManager.staticScript.ConfirmMessage.ShowMessage(newMessage.message, null);
            }
            this.newMessage = null;
        }
    }

    public ChatMessage ConvertDataToChatMessage(string data)
    {
        return MzConverter.JsonToObject<ChatMessage>(data);
    }

    /// <summary>
    /// Flattens all history groups, files their messages without notifications, then sorts each
    /// channel by time. The cap is applied while filing, in arrival order, before the sort. Nothing
    /// is redrawn when the history is null or empty.
    /// </summary>
    void LoadListHistory(List<ChatHistory> listHistory)
    {
        if (!MzUtilities.IsNullOrEmpty(listHistory))
        {
            List<ChatMessage> listAllHistroy = new List<ChatMessage>();
            for(int i = 0; i < listHistory.Count; i++)
            {
                listAllHistroy.AddRange(listHistory[i].messages);
            }
            for (int i = 0; i < listAllHistroy.Count; i++)
            {
                AddNewChatMessageToList(listAllHistroy[i], false);
            }
            Comparison<ChatMessage> compair = CompareChatMessage;
            for(int i = 0; i < arrayListChatMessage.Length; i++)
            {
                arrayListChatMessage[i].Sort(compair);
            }
            LoadChatServer();
        }
    }

    /// <summary>
    /// Orders by time ascending, so the oldest message ends up first in each list.
    /// </summary>
    int CompareChatMessage(ChatMessage c1, ChatMessage c2)
    {
        return c1.time.CompareTo(c2.time);
    }

    #region Chat
    public void EnableChatMenu()
    {
        this.EnableChatMenu(this.chatMenu);
    }

    /// <summary>
    /// Switches the view to a channel and redraws it. Without a clan the Clan button is disabled.
    /// If Clan was selected, the Public toggle is set and its onClick is run, which calls
    /// OnClickBtnPublic and redraws again as Public.
    /// </summary>
    public void EnableChatMenu(ChatType type)
    {
        ChatView.SetActive(true);
        InputChatBox.GetComponent<UIInput>().value = string.Empty;
        chatMenu = type;
        LoadChatServer();

        if (string.IsNullOrEmpty(GameManager.playerUser.player.clan))
        {
            BtnClan.GetComponent<UIButton>().isEnabled = false;
            if (chatMenu == ChatType.Clan)
            {
                BtnPublic.GetComponent<UIToggle>().Set(true);
                EventDelegate.Execute(BtnPublic.GetComponent<UIButton>().onClick);
            }
        }
        else
        {
            BtnClan.GetComponent<UIButton>().isEnabled = true;
        }
    }

    public void DisableChatMenu()
    {
        if (ChatView.activeSelf)
        {
            ChatView.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the label text from a channel header followed by each message's user and text.
    /// Private has no header case, so its view starts directly with the messages. The input group
    /// is hidden only on the System channel.
    /// </summary>
    private void LoadChatServer()
    {
        StringBuilder allMessage = new StringBuilder();
        switch (chatMenu)
        {
            case ChatType.Public:
                allMessage.AppendFormat("[ffff00]{0}: [-] \n", GameText.MES_CHN_PUBLIC);
                break;
            case ChatType.Local:
                allMessage.AppendFormat("[ffff00]{0} - [ff00ff] {1}[-]: [-] \n", GameText.MES_CHN_LOCAL, ServerManager.currentServer.server_name);
                break;
            case ChatType.Clan:
                allMessage.AppendFormat("[ffff00]{0} - [ff00ff] {1}[-]: [-] \n", GameText.MES_CHN_CLAN, GameManager.playerUser.player.clan_name);
                break;
            case ChatType.System:
                allMessage.AppendFormat("[ffff00]{0}: [-] \n", GameText.MES_CHN_SYSTEM);
                break;
        }
        GroupChatInput.SetActive(chatMenu != ChatType.System);

        for (int i = 0; i < listCurrentMessage.Count; i++)
        {
            ChatMessage message = listCurrentMessage[i];
            allMessage.Append(message.GetShowUser);
            allMessage.Append(message.GetShowMessage);
        }

        ChatLogObject.GetComponent<UILabel>().text = allMessage.ToString();
        this.StartCoroutine(RepositionWithResetPositionAfter());
    }

    /// <summary>
    /// Waits for the end of the frame so the label already has its new text when the collider is
    /// resized.
    /// </summary>
    IEnumerator RepositionWithResetPositionAfter()
    {
        yield return new WaitForEndOfFrame();
        this.RepositionWithResetPosition();
        ChatLogObject.GetComponent<UILabel>().ResizeCollider();
    }

    void RepositionWithResetPosition()
    {
    }
    #endregion

    #region Input

    public void OnClickEnableMenu()
    {
        this.EnableChatMenu();
    }

    /// <summary>
    /// Each channel button redraws only when the selected channel actually changes.
    /// </summary>
    public void OnClickBtnPublic()
    {
        if (this.chatMenu != ChatType.Public)
        {
            chatMenu = ChatType.Public;
            this.LoadChatServer();
        }
    }

    public void OnClickBtnLocal()
    {
        if (this.chatMenu != ChatType.Local)
        {
            chatMenu = ChatType.Local;
            this.LoadChatServer();
        }
    }

    public void OnClickBtnClan()
    {
        if (this.chatMenu != ChatType.Clan)
        {
            chatMenu = ChatType.Clan;
            this.LoadChatServer();
        }
    }

    public void OnClickPrivateChat()
    {
        if (this.chatMenu != ChatType.Private)
        {
            chatMenu = ChatType.Private;
            this.LoadChatServer();
        }
    }

    public void OnClickBtnSystem()
    {
        if (this.chatMenu != ChatType.System)
        {
            chatMenu = ChatType.System;
            this.LoadChatServer();
        }
    }

    /// <summary>
    /// The sprite name must be a key of emoDict; otherwise the Dictionary indexer throws
    /// KeyNotFoundException.
    /// </summary>
    public void OnClickBtnEmotion(GameObject sender)
    {
        var emotion = sender.GetComponent<UISprite>().spriteName;
        var emoString = emoDict[emotion].Trim();
        InputChatBox.GetComponent<UIInput>().value += emoString;
    }

    public void OnClickListEmotion()
    {
        PopupListEmotion.GetComponent<PopupChatEmotionController>().ShowPopup();
    }

    /// <summary>
    /// Asks the server for the player's info unless the id is empty, is the local player's own id,
    /// or is "system".
    /// </summary>
    public void ActionOnClickPlayer(string playerId)
    {
        if (!string.IsNullOrEmpty(playerId) && !GameManager.currentUser.player.id.Equals(playerId) && !playerId.Equals("system"))
        {
            JSONObject json = new JSONObject();
            json.AddField("player_id", playerId);
            StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlPlayerInfoBase, json.ToString(), LoadPlayerInfoSuccess));
        }
    }

    void LoadPlayerInfoSuccess(string result)
    {
        JSONObject json = new JSONObject(result);
        OtherPlayerInfo otherPlayerInfo = MzConverter.JsonToObject<OtherPlayerInfo>(json.GetField("player_info").ToString());

        PopupMenuController.staticScript.PopupOtherPlayerInfo.ShowPopup(otherPlayerInfo);
    }

    public void ActionOnClickItem(string itemId)
    {
        JSONObject json = new JSONObject();
        json.AddField("item_id", itemId);
        StartCoroutine(RequestManager.staticScript.RequestPost(GameAPI.UrlViewShareItem, json.ToString(), LoadItemInfoSuccess));
    }

    void LoadItemInfoSuccess(string result)
    {
        JSONObject json = new JSONObject(result);
        ItemScript itemScript = MzConverter.JsonToObject<ItemScript>(json.GetField("item").ToString());

        PopupMenuController.staticScript.PopupEquipmentInfo.ShowPopup(itemScript);
    }

    /// <summary>
    /// Quotes and backslashes are stripped before the length check, and a message whose length
    /// equals MaxMessageChatCharacter is already rejected. Clan sends to the clan, Public to the
    /// "PUBLIC" room, and every other channel to the current server's room. The input is cleared
    /// after a send or an empty message, but kept when the message is too long.
    /// </summary>
    public void OnClickBtnSend()
    {
        string message = InputChatBox.GetComponent<UIInput>().value.Trim().Replace("\"", string.Empty).Replace("\\", string.Empty);
        if (message.Length >= GameSetting.MaxMessageChatCharacter)
        {
            SystemManager.staticScript.DialogMessage.ShowMessage(GameText.MES_TOOLONG);
            return;
        }
        if (!string.IsNullOrEmpty(message))
        {
            if (chatMenu == ChatType.Clan)
            {
                localChat.Send(StrSendClanMessage(message));
            }
            else if (chatMenu == ChatType.Public)
            {
                localChat.Send(StrSendPublicMessage(message));
            }
            else
            {
                localChat.Send(StrSendLocalMessage(message));
            }
        }
        InputChatBox.GetComponent<UIInput>().value = string.Empty;
    }

    /// <summary>
    /// Each payload carries "text" plus either "toRoom" with a room code or "toClan" set to true.
    /// </summary>
    string StrSendLocalMessage(string message)
    {
        JSONObject json = new JSONObject();
        json.AddField("text", message);
        json.AddField("toRoom", ServerManager.currentServer.server_code);
        DebugManager.staticScript.DebugLog("Send: " + json.ToString());
        return json.ToString();
    }

    string StrSendPublicMessage(string message)
    {
        JSONObject json = new JSONObject();
        json.AddField("text", message);
        json.AddField("toRoom", "PUBLIC");
        DebugManager.staticScript.DebugLog("Send: " + json.ToString());
        return json.ToString();
    }

    string StrSendClanMessage(string message)
    {
        JSONObject json = new JSONObject();
        json.AddField("text", message);
        json.AddField("toClan", true);
        DebugManager.staticScript.DebugLog("Send: " + json.ToString());
        return json.ToString();
    }
    #endregion
}

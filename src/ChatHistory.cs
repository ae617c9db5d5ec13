/*
 * Holds a server name together with the list of chat messages for it.
 */
using System.Collections.Generic;

public class ChatHistory
{
    public string server
    {
        get;
        set;
    }

    public List<ChatMessage> messages
    {
        get;
        set;
    }
}

// The stand-in game server (not the real one): the six WebSocket paths. Each text frame's "cmd"
// is answered with data/ws/<path>/<cmd>.json, and a file sent is followed by its numbered
// follow-ups (<cmd>.1.json, ...) sent unasked; chat frames go on to every chat client.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

public sealed class Sockets
{
    static readonly string[] Paths = { "/chat/", "/boss/", "/ass/join/", "/clan/war/socket/", "/oantuti/join/", "/songdau/join/" };

    /// <summary>The wait before each follow-up of a file sent.</summary>
    static readonly TimeSpan FollowUpDelay = TimeSpan.FromSeconds(1);

    readonly GameServerHost host;
    readonly SignIn signIn;
    readonly CancellationToken stopping;
    readonly ConcurrentDictionary<Client, bool> chatClients = new ConcurrentDictionary<Client, bool>();

    sealed class Client
    {
        public WebSocket Socket;
        public readonly SemaphoreSlim SendGate = new SemaphoreSlim(1, 1);
    }

    public Sockets(GameServerHost host, SignIn signIn, CancellationToken stopping)
    {
        this.host = host;
        this.signIn = signIn;
        this.stopping = stopping;
    }

    public async Task Accept(HttpContext ctx, string path)
    {
        string prefix = Paths.FirstOrDefault(p => path.StartsWith(p, StringComparison.Ordinal));
        if (prefix == null)
        {
            ctx.Response.StatusCode = 404;
            return;
        }
        string token = path.Substring(prefix.Length);
        string folder = Path.Combine(host.DataDir, "ws", prefix.Trim('/').Replace('/', Path.DirectorySeparatorChar));
        bool chat = prefix == "/chat/";
        Console.Error.WriteLine("WS open " + path);

        Client client = new Client { Socket = await ctx.WebSockets.AcceptWebSocketAsync() };
        if (chat)
        {
            chatClients[client] = true;
        }
        try
        {
            await SendFile(client, Path.Combine(folder, "open.json"));
            while (true)
            {
                string text = await Receive(client.Socket);
                if (text == null)
                {
                    break;
                }
                Console.Error.WriteLine("WS " + prefix + " " + text.Replace('\n', ' '));
                JsonObject frame;
                try
                {
                    frame = JsonNode.Parse(text) as JsonObject;
                }
                catch (JsonException)
                {
                    continue;
                }
                if (frame == null)
                {
                    continue;
                }
                string cmd = frame["cmd"]?.ToString();
                if (!string.IsNullOrEmpty(cmd))
                {
                    await SendFile(client, Path.Combine(folder, cmd + ".json"));
                }
                if (chat && frame["text"] != null)
                {
                    await Broadcast(ChatMessage(frame, signIn.ByGameToken(token), token));
                }
            }
            if (client.Socket.State == WebSocketState.CloseReceived)
            {
                await client.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
            }
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException)
        {
        }
        finally
        {
            chatClients.TryRemove(client, out bool _);
            client.Socket.Dispose();
            Console.Error.WriteLine("WS closed " + path);
        }
    }

    /// <summary>A whole text message, or null when the client closes.</summary>
    async Task<string> Receive(WebSocket socket)
    {
        byte[] buffer = new byte[8192];
        using MemoryStream message = new MemoryStream();
        while (true)
        {
            WebSocketReceiveResult result = await socket.ReceiveAsync(buffer, stopping);
            if (result.MessageType == WebSocketMessageType.Close)
            {
                return null;
            }
            message.Write(buffer, 0, result.Count);
            if (result.EndOfMessage)
            {
                return Encoding.UTF8.GetString(message.ToArray());
            }
        }
    }

    static JsonObject ChatMessage(JsonObject frame, Account account, string token)
    {
        return new JsonObject
        {
            ["kind"] = "talk",
            ["user"] = account?.Name ?? token,
            ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["message"] = frame["text"]?.ToString(),
            ["toRoom"] = frame["toRoom"]?.ToString(),
            ["toClan"] = frame["toClan"]?.ToString() == "true",
            ["pid"] = account?.Id.ToString() ?? "",
        };
    }

    async Task Broadcast(JsonObject message)
    {
        string text = message.ToJsonString(GameServerHost.JsonText);
        foreach (Client other in chatClients.Keys)
        {
            try
            {
                await Send(other, text);
            }
            catch (Exception e) when (e is WebSocketException || e is ObjectDisposedException)
            {
            }
        }
    }

    /// <summary>Sends the file, then, without holding up the client's frames, its follow-ups
    /// (open.1.json, open.2.json, ... after open.json) in order, FollowUpDelay apart.</summary>
    async Task SendFile(Client client, string file)
    {
        string text = host.ReadDataFile(file);
        if (text != null)
        {
            await Send(client, text);
            _ = SendFollowUps(client, file.Substring(0, file.Length - ".json".Length));
        }
    }

    async Task SendFollowUps(Client client, string stem)
    {
        try
        {
            for (int n = 1; File.Exists(stem + "." + n + ".json"); n++)
            {
                await Task.Delay(FollowUpDelay, stopping);
                await Send(client, host.ReadDataFile(stem + "." + n + ".json"));
            }
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
        {
        }
    }

    async Task Send(Client client, string text)
    {
        await client.SendGate.WaitAsync();
        try
        {
            await client.Socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, stopping);
        }
        finally
        {
            client.SendGate.Release();
        }
    }
}

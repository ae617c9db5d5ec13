// The stand-in game server (not the real one): the six WebSocket paths. Each text frame's "cmd"
// is answered with data/ws/<path>/<cmd>.json, and a file sent is followed by its numbered
// follow-ups (<cmd>.N.json) sent unasked, N seconds after it on the host's clock, until the client
// sends its next cmd; chat frames go on to every chat client, from the player of user/info.json.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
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

    readonly GameServerHost host;
    readonly SignIn signIn;
    readonly CancellationToken stopping;
    readonly ConcurrentDictionary<Client, bool> clients = new ConcurrentDictionary<Client, bool>();

    sealed class Client
    {
        public WebSocket Socket;
        public bool Chat;
        public readonly SemaphoreSlim SendGate = new SemaphoreSlim(1, 1);
        /// <summary>The follow-ups still to send, in order: each one's time on the host's clock and file.</summary>
        public readonly List<KeyValuePair<double, string>> FollowUps = new List<KeyValuePair<double, string>>();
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

        Client client = new Client { Socket = await ctx.WebSockets.AcceptWebSocketAsync(), Chat = chat };
        clients[client] = true;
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
                    lock (client.FollowUps)
                    {
                        client.FollowUps.Clear();
                    }
                    await SendFile(client, Path.Combine(folder, cmd + ".json"));
                }
                if (chat && frame["text"] != null)
                {
                    await Broadcast(ChatMessage(frame, signIn.ByGameToken(token) != null, token));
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
            clients.TryRemove(client, out bool _);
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

    /// <summary>A chat frame as the chat clients get it: sent by the player that user/info gives
    /// when the token is a signed-in account's, else by the token.</summary>
    JsonObject ChatMessage(JsonObject frame, bool signedIn, string token)
    {
        JsonNode player = null;
        try
        {
            player = !signedIn ? null : JsonNode.Parse(host.ReadDataFile(Path.Combine(host.DataDir, "user", "info.json")) ?? "null")?["player"];
        }
        catch (JsonException)
        {
        }
        return new JsonObject
        {
            ["kind"] = "talk",
            ["user"] = player?["name"]?.ToString() ?? token,
            ["time"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            ["message"] = frame["text"]?.ToString(),
            ["toRoom"] = frame["toRoom"]?.ToString(),
            ["toClan"] = frame["toClan"]?.ToString() == "true",
            ["pid"] = player?["id"]?.ToString() ?? "",
        };
    }

    async Task Broadcast(JsonObject message)
    {
        string text = message.ToJsonString(GameServerHost.JsonText);
        foreach (Client other in clients.Keys.Where(c => c.Chat))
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

    /// <summary>Sends the file, and keeps its follow-ups (open.N.json after open.json, N a whole
    /// number: numbers may be skipped) to send in order of N, each N seconds from now on the host's clock.</summary>
    async Task SendFile(Client client, string file)
    {
        double now = host.Clock();
        string text = host.ReadDataFile(file);
        if (text != null)
        {
            await Send(client, text);
            string stem = file.Substring(0, file.Length - ".json".Length);
            lock (client.FollowUps)
            {
                string name = Path.GetFileName(stem) + ".";
                foreach (var (followUp, n) in Directory.GetFiles(Path.GetDirectoryName(file), name + "*.json")
                    .Select(f => (f, n: int.TryParse(Path.GetFileNameWithoutExtension(f).Substring(name.Length), NumberStyles.None, CultureInfo.InvariantCulture, out int n) ? n : -1))
                    .Where(f => f.n >= 0).OrderBy(f => f.n))
                {
                    client.FollowUps.Add(new KeyValuePair<double, string>(now + n, followUp));
                }
            }
        }
    }

    /// <summary>Sends each follow-up whose time has come on the host's clock, in order; calls
    /// sending before each send and lost after one that could not be sent.</summary>
    public async Task SendDue(Action sending, Action lost)
    {
        double now = host.Clock();
        foreach (Client client in clients.Keys)
        {
            while (true)
            {
                string file;
                lock (client.FollowUps)
                {
                    if (client.FollowUps.Count == 0 || client.FollowUps[0].Key > now)
                    {
                        break;
                    }
                    file = client.FollowUps[0].Value;
                    client.FollowUps.RemoveAt(0);
                }
                sending();
                try
                {
                    await Send(client, host.ReadDataFile(file));
                }
                catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is ObjectDisposedException)
                {
                    lost();
                }
            }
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

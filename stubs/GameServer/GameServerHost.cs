// The stand-in game server (not the real one): HTTP and WebSockets on 127.0.0.1, answering each
// path from the data file named after it, in the client's envelope.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public sealed class GameServerHost : IDisposable
{
    public const int DefaultPort = 5080;

    internal static readonly JsonSerializerOptions JsonText = new JsonSerializerOptions
    {
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    readonly WebApplication app;
    readonly string dataDir;
    readonly SignIn signIn;
    readonly Sockets sockets;

    /// <summary>The clock, in seconds, that the sockets' follow-ups keep: real time, unless the
    /// program that hosts the server gives its own (the player's simulated clock) and calls
    /// SendDue as that clock moves.</summary>
    public Func<double> Clock = () => Environment.TickCount64 / 1000.0;

    public string BaseUrl { get; }
    public string WsUrl { get { return "ws" + BaseUrl.Substring("http".Length); } }

    /// <summary>Starts listening on 127.0.0.1:port (0 = a free port) and returns once it listens.</summary>
    public static GameServerHost Start(int port, string dataDir, string stateDir)
    {
        return new GameServerHost(port, dataDir, stateDir);
    }

    GameServerHost(int port, string dataDir, string stateDir)
    {
        this.dataDir = Path.GetFullPath(dataDir);
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.ClearProviders();
        builder.Services.AddSingleton<IHostLifetime, QuietLifetime>();
        builder.Services.Configure<HostOptions>(o => o.ShutdownTimeout = TimeSpan.FromSeconds(2));
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
        app = builder.Build();
        signIn = new SignIn(stateDir);
        sockets = new Sockets(this, signIn, app.Lifetime.ApplicationStopping);
        app.UseWebSockets();
        app.Run(Handle);
        app.StartAsync().GetAwaiter().GetResult();

        string address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        BaseUrl = address.TrimEnd('/');
    }

    /// <summary>Starts the server on the settings of the environment: GAME_SERVER_PORT,
    /// GAME_SERVER_DATA (data folder), GAME_SERVER_STATE (accounts folder).</summary>
    public static GameServerHost FromSettings()
    {
        string portText = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        int port = string.IsNullOrEmpty(portText) ? DefaultPort : int.Parse(portText);
        string dataDir = Environment.GetEnvironmentVariable("GAME_SERVER_DATA");
        if (string.IsNullOrEmpty(dataDir))
        {
            dataDir = Path.Combine(AppContext.BaseDirectory, "data");
        }
        string stateDir = Environment.GetEnvironmentVariable("GAME_SERVER_STATE");
        if (string.IsNullOrEmpty(stateDir))
        {
            stateDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-standin");
        }
        return Start(port, dataDir, stateDir);
    }

    /// <summary>Sends the sockets' follow-ups that are due on the clock; sending is called before
    /// each send (so that the host counts a follow-up before it can arrive), lost after one that
    /// could not be sent (a socket closed meanwhile).</summary>
    public void SendDue(Action sending = null, Action lost = null)
    {
        sockets.SendDue(sending ?? (() => { }), lost ?? (() => { })).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        app.DisposeAsync().AsTask().GetAwaiter().GetResult();
    }

    async Task Handle(HttpContext ctx)
    {
        string path = ctx.Request.Path.Value ?? "/";
        if (ctx.WebSockets.IsWebSocketRequest)
        {
            await sockets.Accept(ctx, path);
            return;
        }

        Dictionary<string, string> form = await ReadForm(ctx.Request);
        form.TryGetValue("data", out string data);
        Console.Error.WriteLine(ctx.Request.Method + " " + path + " " + (data ?? "").Replace('\n', ' ').Replace('\r', ' '));

        string answer;
        if (path.StartsWith("/auth/", StringComparison.Ordinal))
        {
            answer = signIn.Answer(path, form);
        }
        else if (path == "/user/login")
        {
            answer = Envelope(signIn.GameLogin(data, ReadDataFile(Path.Combine(dataDir, "user", "servers.json"))).ToJsonString(JsonText));
        }
        else
        {
            Account account = signIn.ByGameToken(ctx.Request.Headers["token"]);
            answer = FromDataFile(path, (path == "/clan/view" || path == "/clan/dedicate") && account?.Clan != null ? new JsonObject { ["clan_id"] = account.Clan }.ToJsonString() : data);
            KeepClan(account, path, data, answer);
        }
        ctx.Response.ContentType = "application/json; charset=utf-8";
        await ctx.Response.WriteAsync(answer);
    }

    /// <summary>Keeps the account's clan: the one that a /clan/create answer names (as its master), or
    /// that /clan/join asks for when it has a member's view (data/clan/view.ID.json: a clan that
    /// takes members at once); /clan/leave and /clan/delete end it. /clan/view answers a member
    /// with that view.</summary>
    void KeepClan(Account account, string path, string data, string answer)
    {
        if (account == null || !path.StartsWith("/clan/", StringComparison.Ordinal))
        {
            return;
        }
        JsonNode envelope = JsonNode.Parse(answer);
        if (envelope["status"]?.GetValue<bool>() != true)
        {
            return;
        }
        switch (path)
        {
            case "/clan/create":
                signIn.SetClan(account, JsonNode.Parse(Convert.FromBase64String(envelope["data"].ToString()))["clan_id"]?.ToString());
                break;
            case "/clan/join":
                if (FileOfValue(Path.Combine(dataDir, "clan", "view"), data) != null)
                {
                    signIn.SetClan(account, JsonNode.Parse(data)["clan_id"]?.ToString());
                }
                break;
            case "/clan/leave":
            case "/clan/delete":
                signIn.SetClan(account, null);
                break;
        }
    }

    /// <summary>Form fields of a url-encoded or multipart body, whatever Content-Type says otherwise.</summary>
    static async Task<Dictionary<string, string>> ReadForm(HttpRequest request)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        if (request.ContentType != null && request.ContentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
        {
            IFormCollection form = await request.ReadFormAsync();
            foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> pair in form)
            {
                fields[pair.Key] = pair.Value.ToString();
            }
            return fields;
        }
        string body = await new StreamReader(request.Body, Encoding.UTF8).ReadToEndAsync();
        foreach (KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues> pair in QueryHelpers.ParseQuery(body))
        {
            fields[pair.Key] = pair.Value.ToString();
        }
        return fields;
    }

    /// <summary>/a/b answers data/a/b.V.json enveloped where the request's data holds a value V that
    /// has such a file, else data/a/b.raw.json as-is, data/a/b.twice.json enveloped twice (its
    /// "version" also on the inner envelope), data/a/b.json enveloped.</summary>
    string FromDataFile(string path, string data)
    {
        string rel = path.Trim('/');
        if (rel.Length > 0)
        {
            string file = Path.Combine(dataDir, rel.Replace('/', Path.DirectorySeparatorChar));
            string own = FileOfValue(file, data);
            if (own != null)
            {
                return Envelope(ReadDataFile(own));
            }
            if (File.Exists(file + ".raw.json"))
            {
                return ReadDataFile(file + ".raw.json");
            }
            if (File.Exists(file + ".twice.json"))
            {
                return Envelope(Envelope(ReadDataFile(file + ".twice.json"), true));
            }
            if (File.Exists(file + ".json"))
            {
                return Envelope(ReadDataFile(file + ".json"));
            }
        }
        return Envelope(Failure("error.404", "no data file for " + path).ToJsonString(JsonText));
    }

    /// <summary>file.V.json for the first string value V of the request's JSON fields that has one; else null.</summary>
    static string FileOfValue(string file, string data)
    {
        JsonObject fields = null;
        try
        {
            fields = JsonNode.Parse(data ?? "") as JsonObject;
        }
        catch (JsonException)
        {
        }
        foreach (KeyValuePair<string, JsonNode> field in fields ?? new JsonObject())
        {
            if (field.Value is JsonValue value && value.TryGetValue(out string text) && File.Exists(file + "." + text + ".json"))
            {
                return file + "." + text + ".json";
            }
        }
        return null;
    }

    /// <summary>The file's text with ${BASE} and ${WS} replaced by this server's addresses and
    /// ${NOW} by the time in epoch milliseconds; null when there is no file.</summary>
    internal string ReadDataFile(string file)
    {
        if (!File.Exists(file))
        {
            return null;
        }
        return File.ReadAllText(file).Replace("${BASE}", BaseUrl).Replace("${WS}", WsUrl)
            .Replace("${NOW}", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString());
    }

    internal string DataDir { get { return dataDir; } }

    internal static JsonObject Failure(string code, string message)
    {
        return new JsonObject { ["error"] = new JsonObject { ["code"] = code, ["message"] = message } };
    }

    /// <summary>{"status","error","data":Base64(json)}; a top-level "error" object makes it a failure.
    /// withVersion puts the json's "version" beside them: the client keeps the battle data's inner
    /// envelope and checks that version at the next start.</summary>
    static string Envelope(string json, bool withVersion = false)
    {
        int error = 0;
        JsonNode node = null;
        try
        {
            node = JsonNode.Parse(json);
        }
        catch (JsonException)
        {
        }
        if (node is JsonObject obj && obj["error"] is JsonObject failure)
        {
            string code = failure["code"]?.ToString() ?? "";
            if (!int.TryParse(code.Substring(code.LastIndexOf('.') + 1), out error) || error == 0)
            {
                error = 1;
            }
        }
        JsonObject envelope = new JsonObject
        {
            ["status"] = error == 0,
            ["error"] = error,
            ["data"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(json)),
        };
        if (withVersion)
        {
            envelope["version"] = node?["version"]?.DeepClone();
        }
        return envelope.ToJsonString(JsonText);
    }

    /// <summary>No console lifetime: the program (or the test) decides when to stop.</summary>
    sealed class QuietLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
        public Task StopAsync(CancellationToken cancellationToken) { return Task.CompletedTask; }
    }
}

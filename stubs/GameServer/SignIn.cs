// The stand-in game server (not the real one): the publisher's sign-in (/auth/...), with the
// accounts kept in accounts.json in the state folder (with each account's clan), and the game
// login (/user/login).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

public sealed class Account
{
    public string Name;
    public string Salt;
    public string Hash;
    public long Id;
    public bool Guest;
    public string Phone;
    public int SmsStatus;
    public string Clan;
    public List<string> Tokens = new List<string>();
}

public sealed class SignIn
{
    static readonly JsonSerializerOptions FileJson = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
    static readonly string[] Providers = { "facebook", "google", "duo" };

    readonly object gate = new object();
    readonly string stateDir;
    readonly string accountsFile;
    readonly List<Account> accounts;
    readonly Dictionary<string, string> otps = new Dictionary<string, string>();
    readonly ConcurrentDictionary<string, Account> gameTokens = new ConcurrentDictionary<string, Account>();

    public SignIn(string stateDir)
    {
        this.stateDir = stateDir;
        Directory.CreateDirectory(stateDir);
        accountsFile = Path.Combine(stateDir, "accounts.json");
        accounts = File.Exists(accountsFile)
            ? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(accountsFile), FileJson)
            : new List<Account>();
    }

    /// <summary>The account that a game token (from /user/login) belongs to, or null.</summary>
    public Account ByGameToken(string token)
    {
        gameTokens.TryGetValue(token ?? "", out Account account);
        return account;
    }

    /// <summary>Keeps the clan that the account made or joined (null: none).</summary>
    public void SetClan(Account account, string clan)
    {
        lock (gate)
        {
            account.Clan = clan;
            Save();
        }
    }

    /// <summary>The plain JSON answer of an /auth/... path.</summary>
    public string Answer(string path, Dictionary<string, string> form)
    {
        string sub = path.Substring("/auth/".Length).TrimEnd('/');
        JsonObject answer;
        lock (gate)
        {
            switch (sub.ToLowerInvariant())
            {
                case "register": answer = Register(Field(form, "username"), Field(form, "password")); break;
                case "login": answer = Login(Field(form, "username"), Field(form, "password")); break;
                case "guest": answer = Guest(); break;
                case "profile": answer = ProfileOf(Field(form, "access_token")); break;
                case "freshtoken": answer = Refresh(Field(form, "access_token")); break;
                case "otp/send": answer = SendOtp(Field(form, "username"), Field(form, "phone")); break;
                case "otp/verify": answer = VerifyOtp(Field(form, "username"), Field(form, "phone"), Field(form, "otp")); break;
                case "link": answer = Link(Field(form, "access_token"), Field(form, "username"), Field(form, "password")); break;
                default:
                    answer = sub.StartsWith("oauth/", StringComparison.OrdinalIgnoreCase)
                        ? OAuth(sub.Substring("oauth/".Length).ToLowerInvariant(), Field(form, "device_id"))
                        : Refuse("Không có chức năng " + path);
                    break;
            }
        }
        return answer.ToJsonString(GameServerHost.JsonText);
    }

    /// <summary>The data of /user/login: a game token and the server list, or a failure (error.401).</summary>
    public JsonObject GameLogin(string data, string serversJson)
    {
        string accessToken = null;
        try
        {
            accessToken = JsonNode.Parse(data ?? "")?["access_token"]?.ToString();
        }
        catch (JsonException)
        {
        }
        Account account;
        lock (gate)
        {
            account = ByToken(accessToken);
        }
        if (account == null)
        {
            return GameServerHost.Failure("error.401", "Phiên đăng nhập không hợp lệ, vui lòng đăng nhập lại");
        }
        string token = Guid.NewGuid().ToString("N");
        gameTokens[token] = account;
        return new JsonObject
        {
            ["token"] = token,
            ["username"] = account.Name,
            ["servers"] = JsonNode.Parse(serversJson ?? "[]"),
        };
    }

    JsonObject Register(string username, string password)
    {
        if (username.Length == 0)
        {
            return Refuse("Tên đăng nhập không được để trống");
        }
        if (password.Length == 0)
        {
            return Refuse("Mật khẩu không được để trống");
        }
        if (ByName(username) != null)
        {
            return Refuse("Tên đăng nhập đã tồn tại");
        }
        Account account = NewAccount(username, false);
        SetPassword(account, password);
        return Profile(account, NewToken(account));
    }

    JsonObject Login(string username, string password)
    {
        Account account = ByName(username);
        if (account == null)
        {
            return Refuse("Tài khoản không tồn tại");
        }
        if (account.Hash == null || account.Hash != HashOf(account.Salt, password))
        {
            return Refuse("Mật khẩu không đúng");
        }
        return Profile(account, NewToken(account));
    }

    JsonObject Guest()
    {
        string name;
        do
        {
            name = "guest_" + Random.Shared.Next(1000000, 10000000);
        }
        while (ByName(name) != null);
        Account account = NewAccount(name, true);
        return Profile(account, NewToken(account));
    }

    JsonObject ProfileOf(string token)
    {
        Account account = ByToken(token);
        return account == null ? Refuse("Phiên đăng nhập không hợp lệ") : Profile(account, token);
    }

    JsonObject Refresh(string token)
    {
        Account account = ByToken(token);
        if (account == null)
        {
            return new JsonObject { ["access_token"] = null };
        }
        account.Tokens.Remove(token);
        return new JsonObject { ["access_token"] = NewToken(account) };
    }

    JsonObject SendOtp(string username, string phone)
    {
        if (ByName(username) == null || phone.Length == 0)
        {
            return Refuse("Tài khoản hoặc số điện thoại không hợp lệ");
        }
        string code = Random.Shared.Next(100000, 1000000).ToString();
        otps[username.ToLowerInvariant() + "|" + phone] = code;
        string line = "SMS to " + phone + ": " + code;
        // No text message goes to the phone: the code is only written to standard error and
        // appended to sms.txt in the state folder.
        Console.Error.WriteLine(line);
        File.AppendAllText(Path.Combine(stateDir, "sms.txt"), line + Environment.NewLine);
        return new JsonObject { ["code"] = 1 };
    }

    JsonObject VerifyOtp(string username, string phone, string otp)
    {
        Account account = ByName(username);
        string key = username.ToLowerInvariant() + "|" + phone;
        if (account == null || !otps.TryGetValue(key, out string code) || code != otp)
        {
            return Refuse("Mã xác nhận không đúng");
        }
        otps.Remove(key);
        account.Phone = phone;
        account.SmsStatus = 1;
        Save();
        return new JsonObject { ["code"] = 1 };
    }

    JsonObject Link(string token, string username, string password)
    {
        Account account = ByToken(token);
        if (account == null)
        {
            return Refuse("Phiên đăng nhập không hợp lệ");
        }
        if (!account.Guest)
        {
            return Refuse("Tài khoản này không phải tài khoản chơi nhanh");
        }
        if (username.Length == 0 || password.Length == 0)
        {
            return Refuse("Tên đăng nhập và mật khẩu không được để trống");
        }
        if (ByName(username) != null)
        {
            return Refuse("Tên đăng nhập đã tồn tại");
        }
        account.Name = username;
        account.Guest = false;
        SetPassword(account, password);
        Save();
        return Profile(account, token);
    }

    JsonObject OAuth(string provider, string deviceId)
    {
        if (!Providers.Contains(provider) || deviceId.Length == 0)
        {
            return Refuse("Đăng nhập không thành công");
        }
        // No provider is asked to confirm the sign-in. Any device id with a listed provider name
        // gets in, and the first sign-in makes the account.
        string name = provider + "_" + deviceId;
        Account account = ByName(name) ?? NewAccount(name, false);
        return Profile(account, NewToken(account));
    }

    static JsonObject Profile(Account account, string token)
    {
        return new JsonObject
        {
            ["code"] = 1,
            ["message"] = "",
            ["UserName"] = account.Name,
            ["UserID"] = account.Id.ToString(),
            ["EnablePayment"] = 0,
            ["SmsStatus"] = account.SmsStatus,
            ["Status"] = 1,
            ["access_token"] = token,
        };
    }

    static JsonObject Refuse(string message)
    {
        return new JsonObject { ["code"] = 0, ["message"] = message };
    }

    static string Field(Dictionary<string, string> form, string name)
    {
        return form.TryGetValue(name, out string value) ? value : "";
    }

    Account ByName(string name)
    {
        return accounts.FirstOrDefault(a => string.Equals(a.Name, name, StringComparison.OrdinalIgnoreCase));
    }

    Account ByToken(string token)
    {
        return string.IsNullOrEmpty(token) ? null : accounts.FirstOrDefault(a => a.Tokens.Contains(token));
    }

    Account NewAccount(string name, bool guest)
    {
        Account account = new Account { Name = name, Guest = guest, Id = accounts.Count == 0 ? 100001 : accounts.Max(a => a.Id) + 1 };
        accounts.Add(account);
        return account;
    }

    static void SetPassword(Account account, string password)
    {
        account.Salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
        account.Hash = HashOf(account.Salt, password);
    }

    static string HashOf(string salt, string password)
    {
        return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + password)));
    }

    string NewToken(Account account)
    {
        string token = Guid.NewGuid().ToString("N");
        account.Tokens.Add(token);
        Save();
        return token;
    }

    void Save()
    {
        File.WriteAllText(accountsFile, JsonSerializer.Serialize(accounts, FileJson));
    }
}

// The start of the program as the player starts it: boot, sign-in, game login, home screen.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    const string Login = "SdkControls/obLogin(Clone)/";

    /// <summary>
    /// Builds the script lines that register an account on the sign-in form: type the name into
    /// lblId, the password into lblPass, call regAcount, then wait one step, so each use passes all
    /// four to Run at once.
    /// </summary>
    static string[] Register(string name, string password)
    {
        return new[] { "type " + Login + "lblId " + name, "type " + Login + "lblPass " + password, "call LoginControls.regAcount", "wait 1" };
    }

    [Fact]
    public void BootRegisterAndEnterGame_HomeShowsThePlayer()
    {
        using (var h = new Harness())
        {
            h.Run("wait 3");
            Assert.NotNull(GameManager.gameData);
            // Login ends with a slash so it can prefix child paths; trimming that slash gives the
            // path of the sign-in panel itself, which must exist once boot finishes.
            Assert.NotNull(EngineLoop.Find(Login.TrimEnd('/')));

            string account = h.Run(Register("tieudao", "matkhau9"));
            Assert.Contains("SdkControls/obTaikhoan(Clone)/lblNameTaiKhoan: tieudao", account);

            // vaogame is called only after registration has shown the account panel, and the home
            // HUD then shows the player's name, level, silver and coin.
            string home = h.Run("call TaiKhoanControls.vaogame", "wait 3");
            Assert.Contains("HudController/HudAvatar/LblName: Tiêu Dao Khách", home);
            Assert.Contains("HudController/HudAvatar/LblLevel: 25", home);
            Assert.Contains("HudController/LblSilver: 125,400", home);
            Assert.Contains("HudController/LblCoin: 350", home);
            Assert.False(string.IsNullOrEmpty(ServerManager.token));
        }
    }

    [Fact]
    public void SignInForm_RefusesEmptySimpleTakenAndWrongPasswords()
    {
        using (var h = new Harness())
        {
            h.Run("wait 3");
            // An empty password is refused before any account exists, so the same name can still
            // be registered later in this test.
            Assert.Contains("Tài khoản hoặc mật khẩu không được để trống!", h.Run(Register("tieudao", "")));
            Assert.Contains("Mật khẩu đơn giản, vui lòng đặt lại", h.Run(Register("tieudao", "123456")));
            h.Run(Register("tieudao", "matkhau9"));
            // The account panel is left here so that the next Register attempt runs on the sign-in
            // form again and reuses the name just created.
            h.Run("call TaiKhoanControls.handleDoitaikhoan");
            Assert.Contains("Tài khoản đã được sử dụng", h.Run(Register("tieudao", "khac1234")));
            // Only the password field is retyped; the name field still holds the name left there
            // by the previous Register.
            string wrong = h.Run("type " + Login + "lblPass sai", "call LoginControls.login", "wait 1");
            Assert.Contains("Tài khoản hoặc mật khẩu không đúng", wrong);
            string right = h.Run("type " + Login + "lblPass matkhau9", "call LoginControls.login", "wait 1");
            Assert.Contains("lblNameTaiKhoan: tieudao", right);
        }
    }

    /// <summary>Cached check-in and battle data are reused while their versions are current; the
    /// check-in is downloaded again when the server names a newer one.</summary>
    [Fact]
    public void Boot_ReusesCachedDataWhileUpToDate()
    {
        string data = Harness.CopyData();
        // A fresh folder name per run keeps saved data from other runs out of these boots, and the
        // finally block deletes both folders even when an assertion fails.
        string prefs = Path.Combine(Path.GetTempPath(), "game-tests-prefs-" + Guid.NewGuid().ToString("N"));
        try
        {
            string log;
            // The first boot starts with an empty saved-data folder, so battle data has to be
            // downloaded and shows up in the server log.
            int firstReward = Boot(data, prefs, out log);
            Assert.Contains("GET /battle/data", log);
            string checkin = Path.Combine(data, "checkin", "config.json");
            // The server's check-in reward changes from 10000 to 77777, but the version is
            // unchanged, so the second boot must still return the first reward and skip the battle
            // download.
            File.WriteAllText(checkin, File.ReadAllText(checkin).Replace("\"change\": 10000", "\"change\": 77777"));
            Assert.Equal(firstReward, Boot(data, prefs, out log));
            Assert.DoesNotContain("GET /battle/data", log);

            string init = Path.Combine(data, "init", "data.json");
            // Raising the check-in version from 1.0.0 to 1.0.1 makes the third boot fetch the
            // edited config, which now returns 77777.
            File.WriteAllText(init, File.ReadAllText(init).Replace("\"checkin\", \"version\": \"1.0.0\"", "\"checkin\", \"version\": \"1.0.1\""));
            Assert.Equal(77777, Boot(data, prefs, out log));
        }
        finally
        {
            Directory.Delete(data, true);
            Directory.Delete(prefs, true);
        }
    }

    /// <summary>Boots with the given server data and saved-data folder; the first check-in
    /// reward's silver, and what the server logged meanwhile.</summary>
    static int Boot(string data, string prefs, out string log)
    {
        using (var h = new Harness(data, start: false))
        {
            // The folder variable is set and PlayerPrefs reloaded before Start, because the
            // harness was built with start false so boot reads this folder's saved data.
            Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", prefs);
            PlayerPrefs.Reload();
            // Clearing the check-in data means the reward read below can only come from this boot.
            GameManager.itemCheckInData = null;
            h.Player.Start();
            string shown;
            log = h.ServerLog(out shown, "wait 3");
            return (int)GameManager.itemCheckInData.list_reward[0].silver_change.change;
        }
    }

}

public class SignInPathTests
{
    [Fact]
    public void Guest_LinksAnAccountThenProtectsItByPhone()
    {
        using (var h = new Harness())
        {
            h.Run("wait 3");
            Assert.Contains("lblNameTaiKhoan: guest_", h.Run("call LoginControls.fastlogin", "wait 1"));
            Assert.True(SdkControls.It.isRegFastAccount);

            h.Run("call TaiKhoanControls.baovetaikhoan");
            string linked = h.Run("type SdkControls/obLienkettaikhoan(Clone)/lblId khachlienket",
                "type SdkControls/obLienkettaikhoan(Clone)/lblPass matkhau7", "call LoginControls.regAcount", "wait 1");
            Assert.Contains("lblNameTaiKhoan: khachlienket", linked);

            h.Run("call TaiKhoanControls.baovetaikhoan", "type SdkControls/obNhapSdt(Clone)/lblsdt 0912345678",
                "call NhapSdtControls.get_activeCode", "wait 1");
            string sms = File.ReadAllText(Path.Combine(h.StateDir, "sms.txt")).Trim();
            // The code is taken as the last space-separated word of the sms file.
            string code = sms.Substring(sms.LastIndexOf(' ') + 1);
            // A wrong code must leave SmsStatus at 0; only the code from the sms file sets it to
            // 1.
            h.Run("type SdkControls/obNhapCode(Clone)/txtCode 000000", "call NhapCodeControls.handle_activeCode", "wait 1");
            Assert.Equal(0, SdkControls.It._profile.SmsStatus);
            h.Run("type SdkControls/obNhapCode(Clone)/txtCode " + code, "call NhapCodeControls.handle_activeCode", "wait 1");
            Assert.Equal(1, SdkControls.It._profile.SmsStatus);
            Assert.False(EngineLoop.Find("SdkControls/obTaikhoan(Clone)/btnBaovetaikhoan").GetComponent<UIButton>().enabled);
            // The protected account's panel shows the lock on its protect button.
            Assert.Same(EngineLoop.Find("SdkControls/obTaikhoan(Clone)").GetComponent<TaiKhoanControls>().UILockTaiKhoan,
                EngineLoop.Find("SdkControls/obTaikhoan(Clone)/btnBaovetaikhoan/Lock").GetComponent<UI2DSprite>().sprite2D);
            // Once the guest account is linked and protected, the saved RegFastAcount flag reads
            // "false".
            Assert.Equal("false", PlayerPrefs.GetString("RegFastAcount"));
        }
    }

    [Fact]
    public void OAuthSignIn_IsRememberedAtTheNextStart()
    {
        using (var h = new Harness())
        {
            h.Run("wait 3");
            string account = h.Run("call LoginControls.loginOuth SdkControls/obLogin(Clone)/btnGoogle", "wait 1");
            Assert.Contains("lblNameTaiKhoan: google_", account);
            h.Run("call TaiKhoanControls.vaogame", "wait 2");
            string firstToken = com.gosu.gosuSDK.GosuSDK.accecstoken;

            // The player is cleared in memory before Restart, so the account shown afterwards has
            // to come from what was saved at the first start.
            GameManager.playerUser = null;
            h.Restart();
            Assert.Contains("lblNameTaiKhoan: google_", h.Run("wait 3"));
            // A different access token shows that the remembered account signed in again rather
            // than reusing the old token.
            Assert.NotEqual(firstToken, com.gosu.gosuSDK.GosuSDK.accecstoken);
        }
    }
}

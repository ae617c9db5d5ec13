// The server clock, the offline reward on resume and the local notifications on pause, the
// sound states on the placeholder clips and the visual effects these screens start.
// The host's pause and resume are EngineLoop.SendApplicationPause, as Unity sends them.
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ClockSoundTests
{
    const string Login = "SdkControls/obLogin(Clone)/";
    const string Report = "PopupMenuController/PopupDetailMessage/";

    static UM_NotificationController Notifications { get { return SA_Singleton<UM_NotificationController>.Instance; } }
    static AudioSource Music { get { return SoundManager.staticScript.mainAudioSource; } }

    /// <summary>Boot, register and enter the game: the home screen.</summary>
    static string Home(Harness h)
    {
        return h.EnterHome();
    }

    /// <summary>Pauses or resumes the program as the host does, then runs the frames given.</summary>
    static string Pause(Harness h, bool paused, string wait = "wait 1")
    {
        EngineLoop.SendApplicationPause(paused);
        return h.Run(wait);
    }

    [Fact]
    public void PauseSchedulesRemindersAndResumeShowsTheOfflineReport()
    {
        using (var h = new Harness())
        {
            Assert.Contains("TimeServerController/LblTime: Giờ máy chủ: ", Home(h));
            Pause(h, true);
            Assert.Contains(Notifications.Scheduled, n => n.message == "Tống Kim đại chiến sắp bắt đầu!");

            string resumed = Pause(h, false, "wait 2");
            Assert.Empty(Notifications.Scheduled);
            Assert.Contains(Report + "LblTitle: Báo cáo chiến đấu", resumed);
            Assert.Contains("Tại [F6931D]Hắc Phong Trại[-] đã chiến đấu [F6931D]36[-] lần", resumed);
            Assert.Contains("Bạc nhận được: [F6931D]18000[-]", resumed);
            Assert.Contains("Rơi: [00ff00]Trang bị lục x1[-]", resumed);
            Assert.Equal(26, GameManager.playerUser.mainChar.level);
            Assert.Equal(143400, GameManager.playerUser.player.silver);
            Assert.Contains("HudController/LblSilver: 143,400", resumed);
        }
    }

    /// <summary>The clock follows the server's time and frame time; reminders are today's times
    /// still ahead and the same times on the next days (five days), unreadable times are left out,
    /// and a second pause does not schedule them twice.</summary>
    [Fact]
    public void Clock_AndRemindersFollowTheServersTime()
    {
        DateTime today = DateTime.Now.Date;
        string data = CopyData(d =>
        {
            Write(d, "time/server.json", "{\"time\": " + new DateTimeOffset(today.AddHours(13)).ToUnixTimeMilliseconds() + "}");
            Harness.Replace(d, "static/config.json", "\"time\": [\"20:30\"]", "\"time\": [\"20:30\", \"tối:15\"]");
        });
        try
        {
            using (var h = new Harness(data))
            {
                Assert.Contains("TimeServerController/LblTime: Giờ máy chủ: 13:00:0", Home(h));
                string later = h.Run("wait 60");
                Assert.Contains("TimeServerController/LblTime: Giờ máy chủ: 13:01:0", later);

                Pause(h, true, "wait 0");
                Pause(h, true, "wait 0");
                // 12:00 has passed today: the next four days; 19:00 and 20:30: today and four more.
                Assert.Equal(4 + 5 + 5, Notifications.Scheduled.Count);
                DateTime now = TimeServerController.StaticScript.Now;
                var first = Notifications.Scheduled[0];
                Assert.Equal((int)Math.Round((today.AddDays(1).AddHours(12) - now).TotalSeconds), first.seconds);
                Assert.Equal((int)Math.Round((today.AddHours(19) - now).TotalSeconds), Notifications.Scheduled[4].seconds);
                Assert.Equal(4 * 86400, Notifications.Scheduled[8].seconds - Notifications.Scheduled[4].seconds);
            }
        }
        finally { Directory.Delete(data, true); }
    }

    /// <summary>An offline report with no battle adds its reward without a popup; a failure of the
    /// report leaves the player as they were and shows nothing.</summary>
    [Fact]
    public void OfflineReport_NoBattleOrFailureShowsNoReport()
    {
        string quiet = CopyData(d => Harness.Replace(d, "map/entrust.json", "\"battle_total\": 36", "\"battle_total\": 0"));
        string failing = CopyData(d => Write(d, "map/entrust.json", "{\"error\": {\"code\": \"error.500\", \"message\": \"Máy chủ bận, vui lòng thử lại sau\"}}"));
        try
        {
            using (var h = new Harness(quiet))
            {
                Home(h);
                string resumed = Pause(h, false, "wait 2");
                Assert.DoesNotContain(Report, resumed);
                Assert.Equal(26, GameManager.playerUser.mainChar.level);
                Assert.Equal(143400, GameManager.playerUser.player.silver);
            }
            using (var h = new Harness(failing))
            {
                Home(h);
                string resumed = Pause(h, false, "wait 2");
                Assert.DoesNotContain(Report, resumed);
                Assert.DoesNotContain("Máy chủ bận", resumed);
                Assert.DoesNotContain("LblLevel", resumed);
                Assert.Equal(125400, GameManager.playerUser.player.silver);
            }
        }
        finally
        {
            Directory.Delete(quiet, true);
            Directory.Delete(failing, true);
        }
    }

    [Fact]
    public void Music_FollowsTheLoginHomeAndBattleViews()
    {
        using (var h = new Harness())
        {
            Home(h);
            Assert.Equal(SoundManager.SttApp.Login, SoundManager.staticScript.StatusApp);
            Assert.Contains("Sound/SoundLogin/", Music.clip.name);
            Assert.True(Music.isPlaying);

            h.Run("call HudController.OnClickBtnBattleHome", "wait 0.5");
            Assert.Equal(SoundManager.SttApp.Battle, SoundManager.staticScript.StatusApp);
            Assert.Contains("Sound/SoundLogin/", Music.clip.name);
            h.Run("wait 1");
            Assert.Contains("Sound/SoundMap/", Music.clip.name);
            Assert.True(Music.isPlaying);

            h.Run("call HudController.OnClickBtnBattleHome", "wait 1.5");
            Assert.Equal(SoundManager.SttApp.Main, SoundManager.staticScript.StatusApp);
            Assert.Contains("Sound/SoundHome/", Music.clip.name);
            Assert.Equal(0.5f, Music.volume, 3);
        }
    }

    /// <summary>Sound off in Settings silences the music and is kept for the next start; a view
    /// change meanwhile is played when sound comes back on.</summary>
    [Fact]
    public void SoundOff_IsKeptAcrossStartsAndOnAgainPlaysTheCurrentView()
    {
        using (var h = new Harness())
        {
            Home(h);
            h.Run("call HomeMenuController.TryEnableMenu SettingMenu 0", "call SettingMenuController.SetMusicSFX False", "wait 1");
            Assert.False(Music.gameObject.activeSelf);
            Assert.False(SoundManager.staticScript.StatusOfSounds);

            h.Run("call HudController.OnClickBtnBattleHome", "wait 2");
            Assert.Contains("Sound/SoundLogin/", Music.clip.name);
            h.Run("call SettingMenuController.SetMusicSFX True", "wait 1.5");
            Assert.True(Music.gameObject.activeSelf);
            Assert.Contains("Sound/SoundMap/", Music.clip.name);

            h.Run("call SettingMenuController.SetMusicSFX False");
            GameManager.playerUser = null;
            h.Restart();
            h.Run("wait 2");
            Assert.False(SoundManager.staticScript.EnableSoundMain);
            Assert.False(Music.gameObject.activeSelf);
        }
    }

    /// <summary>Item and skill sounds play only in the battle view, each on an idle player of the
    /// pool; with sound off no sound plays.</summary>
    [Fact]
    public void EffectSounds_PlayOnlyInBattleOnIdlePlayers()
    {
        using (var h = new Harness())
        {
            Home(h);
            var pool = SoundManager.staticScript.listSourcePlay;
            int size = pool.Count;
            h.Run("call SoundManager.PlayPickItemSound", "call SoundManager.PlayButtonClick");
            Assert.Equal(1, pool.FindAll(s => s.isPlaying).Count);

            h.Run("wait 1.5", "call HudController.OnClickBtnBattleHome", "call SoundManager.PlayPickItemSound", "call SoundManager.PlayDropItemSound");
            Assert.Equal(2, pool.FindAll(s => s.isPlaying).Count);
            h.Run("wait 1.5", "call SoundManager.PlayPickItemSound");
            Assert.Equal(1, pool.FindAll(s => s.isPlaying).Count);
            Assert.Equal(size, pool.Count);

            h.Run("wait 1.5", "call SoundManager.RemoteSounds False", "call SoundManager.PlayDropItemSound", "call SoundManager.PlayButtonClick");
            Assert.Empty(pool.FindAll(s => s.isPlaying));
        }
    }

    [Fact]
    public void LevelUpFromTheOfflineReward_ShowsTheEffectThenHidesIt()
    {
        using (var h = new Harness())
        {
            Home(h);
            GameObject effect = HudEffectController.staticScript.LevelUpeffect.gameObject;
            Assert.False(effect.activeSelf);
            Assert.Contains("HudController/HudAvatar/LblLevel: 26", Pause(h, false, "wait 1"));
            Assert.True(effect.activeSelf);
            h.Run("wait 1.5");
            Assert.False(effect.activeSelf);
        }
    }

    static string CopyData(Action<string> change)
    {
        string copy = Harness.CopyData();
        change(copy);
        return copy;
    }

    static void Write(string data, string file, string text) { File.WriteAllText(Path.Combine(data, file), text); }

}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using CrossPromo;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// Leaderboards and achievements, the global coin counter and cross-promo, through the example scene.
/// The server stand-in (stubs/server, copied to the test output) runs once, on a free port.
/// </summary>
public class ServiceTests
{
    static readonly HttpClient http = new HttpClient();
    static string web;

    static string Web
    {
        get
        {
            if (web != null) return web;
            int port = FreePort();
            var p = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(AppContext.BaseDirectory, "Server.dll")}\" {port}")
                { RedirectStandardOutput = true, UseShellExecute = false });
            p.OutputDataReceived += (s, e) => { };
            p.BeginOutputReadLine();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { p.Kill(); } catch { } };
            web = "http://127.0.0.1:" + port;
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
                try { ServerTotal(); return web; } catch (Exception) { }
            throw new Exception("server stand-in did not start");
        }
    }

    static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>The server's coin total, from a bare counter request ("low delta period offset").</summary>
    static ulong ServerTotal()
    {
        ulong[] v = http.GetStringAsync(web + "/counter.php").Result.Split(' ').Take(2).Select(ulong.Parse).ToArray();
        return v[0] + v[1];
    }

    static void UseServer(bool on) => Environment.SetEnvironmentVariable("GAME_WEB_BASE", on ? Web : null);

    /// <summary>A condition that also lets real time pass, for replies over the network.</summary>
    static Func<bool> Net(Func<bool> c) => () => { if (c()) return true; Thread.Sleep(2); return false; };

    /// <summary>A new game until the player has collected some coins.</summary>
    static void PlayForCoins()
    {
        World.Instance.NewGame();
        int before = Stats.Coins;
        Assert.True(World.WaitFor(() => Stats.Coins >= before + 3, 20f));
    }

    static void KillPlayer()
    {
        PlayerDot.Instance.KilledBy(null);
        Host.Frame();
        Assert.True(Game.gameover);
    }

    [Fact]
    public void GameOverSubmitsTheScoreAndUnlocksAchievements()
    {
        PlayForCoins();
        Assert.True(Game.Score > 0);

        string log = World.Output(KillPlayer);

        Assert.Contains("[gpg] score LEADERBOARD_ID_SCORE " + Game.Score, log);
        Assert.Equal(Game.Score, PlayGameServices.Scores["LEADERBOARD_ID_SCORE"]);
        Assert.Equal(Game.Level, PlayGameServices.Scores["LEADERBOARD_ID_LEVEL"]);
        Assert.Contains("ACHIEVEMENT_ID_GAMES_PLAYED_1", PlayGameServices.UnlockedAchievements);
        // Any score from one point up counts as the first point.
        Assert.Contains("ACHIEVEMENT_ID_FIRST_POINT", PlayGameServices.UnlockedAchievements);
    }

    /// <summary>Runs frames until the counter starts a contact and has its answer; the contact's time.</summary>
    static float NextContact()
    {
        Assert.True(World.WaitFor(Net(() => !GlobalCounter.refreshing), 10f));
        Assert.True(World.WaitFor(() => GlobalCounter.refreshing, 61f));
        float at = Time.realtimeSinceStartup;
        Assert.True(World.WaitFor(Net(() => !GlobalCounter.refreshing), 10f));
        return at;
    }

    [Fact]
    public void CoinsOfAFailedUploadAreGivenBackAndSentByTheNextContact()
    {
        try
        {
            // Settle: a game over counts the coins so far, and a contact with the server sends them.
            World.Instance.NewGame();
            KillPlayer();
            UseServer(true);
            float at = NextContact();
            ulong total = ServerTotal();

            // No server. The counter allows one contact per 60 s and its Update contacts as soon as it
            // may, so the game ends on the very frame that the limit runs out (Game updates first).
            UseServer(false);
            int coins = Stats.Coins;
            PlayForCoins();
            while (Time.realtimeSinceStartup + 1f / 60f - at < 60f)
                Host.Frame();
            Assert.False(GlobalCounter.refreshing);
            string log = World.Output(() => { KillPlayer(); Assert.True(GlobalCounter.refreshing); Host.Frame(); });
            coins = Stats.Coins - coins;
            Assert.Contains("www error with global counter", log);
            Assert.False(GlobalCounter.refreshing);

            // With the server, the next contact sends the coins given back, and the count shown rises.
            UseServer(true);
            NextContact();
            Assert.Equal(total + (ulong)coins, ServerTotal());
            GlobalCounter counter = GlobalCounter.instance;
            Assert.Equal(total + (ulong)coins, counter.value_low + counter.value_delta);
            Host.Frame();
            ulong shown = GlobalCounter.value;
            Assert.True(World.WaitFor(() => GlobalCounter.value > shown, 30f));
        }
        finally
        {
            UseServer(false);
        }
    }

    [Fact]
    public void CounterReadsAReplyWithOneFieldALine()
    {
        // A counter that answers once, with each field on a line of its own.
        var listener = new HttpListener();
        string base_url = "http://127.0.0.1:" + FreePort();
        listener.Prefixes.Add(base_url + "/");
        listener.Start();
        listener.BeginGetContext(r =>
        {
            HttpListenerContext ctx = listener.EndGetContext(r);
            byte[] body = System.Text.Encoding.ASCII.GetBytes("1000\r\n50\r\n60\r\n0\r\n");
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }, null);
        try
        {
            Environment.SetEnvironmentVariable("GAME_WEB_BASE", base_url);
            NextContact();
            GlobalCounter counter = GlobalCounter.instance;
            Assert.Equal((ulong)1000, counter.value_low);
            Assert.Equal((ulong)50, counter.value_delta);
            Assert.Equal(60f, counter.value_period_maximum);
        }
        finally
        {
            UseServer(false);
            listener.Close();
        }
    }

    static string Cache(string file) => Path.Combine(World.Instance.dataPath, "CrossPromoCache", file);

    static readonly string[] promoted = { "dotdash", "hexfall", "tilttower" };

    /// <summary>Fetches the promo list and pictures from the server into an emptied cache.</summary>
    static void FetchPromos()
    {
        foreach (string f in Directory.GetFiles(Cache("")))
            File.Delete(f);
        UseServer(true);
        CrossPromoManager.Init("com.example.game", CrossPromoManager.SupportedPlatform.android);
        Assert.True(World.WaitFor(Net(() => promoted.All(id => File.Exists(Cache("cp_full_" + id + ".jpg")))), 30f));
    }

    [Fact]
    public void PromoListAndPicturesAreFetchedAndCached()
    {
        try
        {
            FetchPromos();

            var list = (List<object>)Json.Deserialize(File.ReadAllText(Cache("crosspromo.json")));
            Assert.Equal(promoted, list.Select(g => (string)((Dictionary<string, object>)g)["id"]));
            // The screen is 1080 wide, so the full-size pictures are fetched.
            foreach (string id in promoted)
                Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", id + "-android-fullscreen.jpg")),
                    File.ReadAllBytes(Cache("cp_full_" + id + ".jpg")));
        }
        finally
        {
            UseServer(false);
        }
    }

    [Fact]
    public void AFailedPictureDownloadKeepsItsOldTimestamp()
    {
        try
        {
            FetchPromos();
        }
        finally
        {
            UseServer(false);
        }

        // The cached list names a newer picture than the one kept, and the server cannot be reached.
        PlayerPrefs.SetString("cp_timestamp_fs_dotdash", "older");
        CrossPromoManager.Init("com.example.game", CrossPromoManager.SupportedPlatform.android);
        Program.Wait(0.2f);

        Assert.Equal("older", PlayerPrefs.GetString("cp_timestamp_fs_dotdash", ""));
        Assert.True(File.Exists(Cache("cp_full_dotdash.jpg")));
    }

    [Fact]
    public void FullScreenAdShowsTheCachedPictureAndAClickOpensTheStore()
    {
        try
        {
            FetchPromos();
        }
        finally
        {
            UseServer(false);
        }
        FullScreenAd ad = World.Instance.scene.fullscreenAd;

        // The next launch: Init reads the cache, and the promoted game's picture is shown.
        CrossPromoManager.Init("com.example.game", CrossPromoManager.SupportedPlatform.android);
        CrossPromoManager.ShowFullScreen();
        Assert.True(ad.container.activeSelf);
        Assert.True(ad.picture.gameObject.activeSelf);
        var expected = new Texture2D(2, 2);
        Assert.True(expected.LoadImage(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "data", "dotdash-android-fullscreen.jpg"))));
        Texture shown = ad.picture.material.mainTexture;
        Assert.Equal((expected.width, expected.height), (shown.width, shown.height));

        string log = World.Output(() => Program.Click(World.Instance.ScreenOf(ad.picture.gameObject)));
        Assert.Contains("[open url] market://details?id=com.pebblebench.dotdash", log);
        Assert.False(ad.container.activeSelf);

        // A click beside the picture closes it too, opening nothing.
        CrossPromoManager.ShowFullScreen();
        Assert.True(ad.container.activeSelf);
        log = World.Output(() => Program.Click(new Vector2(Screen.width - 5, 5)));
        Assert.DoesNotContain("[open url]", log);
        Assert.False(ad.container.activeSelf);
    }
}

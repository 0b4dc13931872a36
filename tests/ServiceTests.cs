using System;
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
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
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

    /// <summary>The server's coin total, from a bare counter request ("low delta period offset").</summary>
    static ulong ServerTotal()
    {
        ulong[] v = http.GetStringAsync(web + "/counter.php").Result.Split(' ').Take(2).Select(ulong.Parse).ToArray();
        return v[0] + v[1];
    }

    static void UseServer(bool on) => Environment.SetEnvironmentVariable("GAME_WEB_BASE", on ? Web : null);

    /// <summary>A condition that also lets real time pass, for replies over the network.</summary>
    static Func<bool> Net(Func<bool> c) => () => c() || (Thread.Sleep(2) != null && false);

    static string Capture(Action a)
    {
        TextWriter old = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { a(); } finally { Console.SetOut(old); }
        return w.ToString();
    }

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

        string log = Capture(KillPlayer);

        Assert.Contains("[gpg] score LEADERBOARD_ID_SCORE " + Game.Score, log);
        Assert.Equal(Game.Score, PlayGameServices.Scores["LEADERBOARD_ID_SCORE"]);
        Assert.Equal(Game.Level, PlayGameServices.Scores["LEADERBOARD_ID_LEVEL"]);
        Assert.Contains("ACHIEVEMENT_ID_GAMES_PLAYED_1", PlayGameServices.UnlockedAchievements);
    }
}

using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// The start: does Unity's part. It builds the scene, runs frames at 60 per second of game time
/// and reads commands on standard input, one a line:
///   click [x y]    press and release the mouse at screen pixels (default: the centre)
///   wait SECONDS   run frames
///   focus on|off   the application gains or loses focus
///   pause          the application is paused and resumed
///   state          print the state line
/// After each command it prints the state line. At the end of input it sends the application
/// pause, so stored values are written, and exits.
/// </summary>
public static class Program
{
    const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

        Scene scene = Scene.Build(args.Contains("--cross-promo-example"));
        Host.Frame(FrameTime);

        foreach (var button in scene.buttons)
        {
            Vector3 p = scene.camera.WorldToScreenPoint(button.Value.transform.position);
            Console.WriteLine("button " + button.Key + " at " + (int)p.x + " " + (int)p.y);
        }
        Vector3 r = scene.camera.WorldToScreenPoint(scene.returnButton.transform.position);
        Console.WriteLine("button Return (in a game) at " + (int)r.x + " " + (int)r.y);
        Console.WriteLine(State());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;

            switch (words[0])
            {
                case "click":
                    Vector2 at = words.Length >= 3
                        ? new Vector2(float.Parse(words[1]), float.Parse(words[2]))
                        : new Vector2(Screen.width / 2f, Screen.height / 2f);
                    Click(at);
                    break;
                case "wait":
                    Wait(float.Parse(words[1]));
                    break;
                case "focus":
                    Host.SendFocus(words.Length < 2 || words[1] == "on");
                    Host.Frame(FrameTime);
                    break;
                case "pause":
                    Host.SendPause(true);
                    Host.SendPause(false);
                    break;
                case "state":
                    break;
                default:
                    Console.WriteLine("unknown command: " + line);
                    continue;
            }
            Console.WriteLine(State());
        }

        Host.SendPause(true);
        return 0;
    }

    public static void Click(Vector2 screen)
    {
        Host.SetMouse(screen, true);
        Host.Frame(FrameTime);
        Host.SetMouse(screen, false);
        Host.Frame(FrameTime);
    }

    public static void Wait(float seconds)
    {
        for (int i = 0; i < (int)Math.Round(seconds / FrameTime); i++)
            Host.Frame(FrameTime);
    }

    public static string State()
    {
        PlayerDot player = PlayerDot.Instance;
        string where = player == null ? "none" :
            string.Format("({0:0.00}, {1:0.00}) height {2:0.00}", player.position_xy.x, player.position_xy.y, player.position_height);

        return string.Format("state: menu {0:0.00} level {1} score {2} coins {3} enemies {4} player {5} gameover {6} timeRate {7:0.00} jumps {8}",
            Menu.animation, Game.Level, Game.Score, Coin.spawned_count, Enemy.spawned_count, where,
            Game.gameover, Game.timeRate, Stats.Jumps);
    }
}

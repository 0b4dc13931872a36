using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's state is static, as in Unity: one scene per test run, tests one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The scene that example/ builds, launched once for the whole run, with what it showed at launch.
/// </summary>
public class World
{
    static World instance;
    public static World Instance { get { return instance ?? (instance = new World()); } }

    public readonly Scene scene;
    public readonly string dataPath;
    public readonly float launch_menu_animation;
    public readonly bool launch_menu_active;
    public readonly bool launch_player;

    World()
    {
        dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_WEB_BASE", null);

        scene = Scene.Build();
        Host.Frame();
        launch_menu_animation = Menu.animation;
        launch_menu_active = Menu.active;
        launch_player = PlayerDot.Instance != null;
    }

    public Vector2 ScreenOf(GameObject o)
    {
        return scene.camera.WorldToScreenPoint(o.transform.position);
    }

    public void ClickButton(string name)
    {
        Program.Click(ScreenOf(scene.buttons[name]));
    }

    /// <summary>
    /// Back to the menu, then Play, until the menu is gone. No enemy spawns unless a test makes one.
    /// </summary>
    public void NewGame()
    {
        Menu.Activate(true);
        Program.Wait(0.3f);
        ClickButton("Play");
        Game.timer_spawn = float.PositiveInfinity;
        Program.Wait(0.6f);
    }

    /// <summary>
    /// What the action printed: texts shown, log lines, URLs opened.
    /// </summary>
    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }

    /// <summary>
    /// Runs frames until the condition holds, at most the given seconds; true if it held.
    /// </summary>
    public static bool WaitFor(Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += 1f / 60f)
        {
            if (condition()) return true;
            Host.Frame();
        }
        return condition();
    }
}

/*
 * Starts the built example as a separate dotnet process, feeds it commands on standard input and
 * checks what it prints, so that a game played in one run is shown as the high score in the next
 * run on the same data folder. Run gives each child a chosen data folder through GAME_DATA_PATH
 * and asserts a clean exit. The test's first, empty run only reads where the return button is
 * drawn, so the second run can click it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The example started as the README says, twice on one data folder.
/// </summary>
public class ExampleRunTests
{
    static string Run(string dataPath, string input)
    {
        ProcessStartInfo start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            UseShellExecute = false,
        };
        start.Environment["GAME_DATA_PATH"] = dataPath;
        // The child runs without GAME_WEB_BASE even when the test's own environment has it set.
        start.Environment.Remove("GAME_WEB_BASE");
        using (Process p = Process.Start(start))
        {
            p.StandardInput.Write(input);
            // Closing standard input ends the command list, and reading all output before waiting
            // keeps the child from blocking on a full output pipe.
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }
    }

    [Fact]
    public void AGamePlayedFromTheExampleIsRememberedAtTheNextLaunch()
    {
        // A fresh folder under the temp path per test, so saves from earlier runs cannot change
        // the result; it is not deleted here.
        string data = Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));

        // Play, run for two seconds, then forfeit with the return button.
        Match button = Regex.Match(Run(data, ""), @"button Return \(in a game\) at (\d+) (\d+)");
        // The first click starts a game, the second hits the return button at the coordinates
        // printed by the empty run, and the last wait leaves time for the menu to come back.
        string first = Run(data, "click\nwait 2\nclick " + button.Groups[1] + " " + button.Groups[2] + "\nwait 3\n");
        Match end = Regex.Match(first, @"state: menu 0\.00 level 1 score (\d+) .* gameover True");
        Assert.True(end.Success, first);
        Assert.Contains("state: menu 1.00 level 1", first);
        int score = int.Parse(end.Groups[1].Value);
        Assert.True(score > 0);

        // The third run only prints the state, so the score can come only from what the previous
        // run saved.
        string second = Run(data, "state\n");
        Assert.Contains("[text] HighScore: BEST " + score, second);
        Assert.Contains("[text] Score: " + score, second);
    }
}

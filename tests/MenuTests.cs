/*
 * Drives the menu through World.Instance and the program's click and wait calls, checking its show
 * and hide animation, the stored settings toggles, the rate and tweet buttons, the return button's
 * forfeit, and quickplay's restart. The tests share one world, so each one first puts it into a
 * known state with NewGame or Menu.Activate(true), and any setting it changes is put back.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class MenuTests
{
    [Fact]
    public void MenuShowsAtOnceOrAnimatedAndHides()
    {
        World w = World.Instance;
        w.NewGame();
        Assert.True(Menu.NotVisible);

        // Activate(false) animates the menu in: a quarter second later the value is between 1 and
        // 0, and it reaches 0 (fully shown) within another half second. Activate(true) sets it to
        // 0 at once.
        Menu.Activate(false);
        Program.Wait(0.25f);
        Assert.True(Menu.animation > 0f && Menu.animation < 1f);
        Assert.True(World.WaitFor(() => Menu.animation == 0f, 0.5f));

        Menu.Hide();
        Assert.True(World.WaitFor(() => Menu.NotVisible, 0.6f));
        Menu.Activate(true);
        Assert.Equal(0f, Menu.animation);
    }

    [Fact]
    public void SettingButtonsToggleAndStoreTheirSetting()
    {
        World w = World.Instance;
        Menu.Activate(true);
        Program.Wait(0.1f);
        // The starting values are kept so the second round of clicks can be checked against them
        // and leaves the settings as they were.
        bool mute = SoundManager.mute, quickplay = Menu.quickplay_enabled, vibrate = Game.vibrate_enabled;

        w.ClickButton("Sound");
        w.ClickButton("Quickplay");
        w.ClickButton("Vibrate");

        Assert.Equal(!mute, SoundManager.mute);
        Assert.Equal(!quickplay, Menu.quickplay_enabled);
        Assert.Equal(!vibrate, Game.vibrate_enabled);
        // Each setting is stored as 1 or 0 under a key starting with "Settings.".
        Assert.Equal(SoundManager.mute ? 1 : 0, PlayerPrefs.GetInt("Settings.mute"));
        Assert.Equal(Menu.quickplay_enabled ? 1 : 0, PlayerPrefs.GetInt("Settings.quickplay_enabled"));
        Assert.Equal(Game.vibrate_enabled ? 1 : 0, PlayerPrefs.GetInt("Settings.vibrate_enabled"));

        w.ClickButton("Sound");
        w.ClickButton("Quickplay");
        w.ClickButton("Vibrate");
        Assert.Equal(mute, SoundManager.mute);
    }

    [Fact]
    public void RateOpensTheStorePage()
    {
        World w = World.Instance;
        Menu.Activate(true);
        Program.Wait(0.1f);

        string output = World.Output(() => w.ClickButton("Rate"));

        Assert.Contains("[open url] market://details?id=" + w.scene.game.bundleID, output);
        // Clicking also stores 1 under a key starting with "UI.clicked." followed by the button
        // name.
        Assert.Equal(1, PlayerPrefs.GetInt("UI.clicked.Rate"));
    }

    [Fact]
    public void ReturnButtonForfeitsAndTheMenuComesBack()
    {
        World w = World.Instance;
        w.NewGame();
        Assert.True(MenuButtonReturn.visible);

        // The return button is clicked at its screen position, as a player would, not by calling
        // its handler.
        Program.Click(w.ScreenOf(w.scene.returnButton));
        Program.Wait(0.1f);

        Assert.True(Game.gameover);
        Assert.False(MenuButtonReturn.disabled);
        Assert.Equal(0, PlayerDot.spawned_count);
        // After a forfeit the menu stays hidden for at least 1.5 seconds, then comes back within
        // about one more second.
        Program.Wait(1.5f);
        Assert.False(Menu.active);
        Assert.True(World.WaitFor(() => Menu.active, 1f));
    }

    [Fact]
    public void QuickplayRestartsAtOnceAfterGameOver()
    {
        World w = World.Instance;
        w.NewGame();
        Menu.quickplay_enabled = true;
        try
        {
            // The player dies with no killer; with quickplay on, the game must end and level 1
            // start again without showing the menu.
            PlayerDot.Instance.KilledBy(null);
            Assert.True(World.WaitFor(() => Game.gameover, 0.2f));
            Assert.True(World.WaitFor(() => !Game.gameover, 2.5f));
            Assert.Equal(1, Game.Level);
            Assert.False(Menu.active);
        }
        finally { Menu.quickplay_enabled = false; }
    }

    [Fact]
    public void ScoreBragPictureHoldsTheScoreDigits()
    {
        World w = World.Instance;
        w.NewGame();
        // Waiting for a score of at least 2 gives a score above zero to draw.
        Assert.True(World.WaitFor(() => Game.Score >= 2, 3f));
        PlayerDot.Instance.KilledBy(null);
        Assert.True(World.WaitFor(() => Menu.active, 3f));
        Program.Wait(0.6f);

        // A font of solid 4x4 digits, each of its own colour.
        Texture2D font = new Texture2D(40, 4);
        for (int x = 0; x < 40; x++)
            for (int y = 0; y < 4; y++)
                font.SetPixel(x, y, new Color((x / 4) / 10f, 1f - (x / 4) / 10f, 0.5f));
        w.scene.twitter.font = new[] { font, font };

        string output = World.Output(() => w.ClickButton("Twitter"));

        Texture2D picture = new Texture2D(2, 2);
        picture.LoadImage(File.ReadAllBytes(Path.Combine(w.dataPath, "scorebrag.png")));
        string score = Game.Score.ToString();
        Vector2 center = w.scene.twitter.center[0];
        // The row is counted from the bottom of the picture while center.y is counted from the
        // top, and the -2 + 1 places the sample inside the 4-pixel-high digits centred on center.
        int row = picture.height - (int)center.y - 2 + 1;
        for (int i = 0; i < score.Length; i++)
        {
            // Digits sit side by side and are centred on center.x, and +1 samples inside each
            // digit. For score "12" and center.x 100, the columns are 97 and 101.
            int column = (int)center.x - 4 * score.Length / 2 + i * 4 + 1;
            Assert.Equal((score[i] - '0') / 10f, picture.GetPixel(column, row).r, 2);
        }
        // The tweet is opened as a web intent URL carrying its text in the query.
        Assert.Contains("[open url] https://twitter.com/intent/tweet?text=", output);
        Assert.Equal(1, PlayerPrefs.GetInt("UI.clicked.Twitter"));
    }
}

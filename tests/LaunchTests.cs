/*
 * Checks the state World.Instance is in right after launch, and that pressing Play hides the menu
 * and starts level 1 with its coins.
 */
using System.IO;
using CrossPromo;
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void LaunchShowsTheMenuWithThePlayerAndStartsTheServices()
    {
        World w = World.Instance;

        // An animation value of 0 is the menu fully shown, as MenuTests also asserts after
        // Activate(true).
        Assert.Equal(0f, w.launch_menu_animation);
        Assert.True(w.launch_menu_active);
        Assert.True(w.launch_player);
        Assert.True(Prime31.PlayGameServices.isSignedIn());
        Assert.True(Directory.Exists(Path.Combine(w.dataPath, "CrossPromoCache")));
        Assert.NotNull(CrossPromoManager.instance);
        // The counter was contacted and, with no server, is free again for the next try.
        Assert.False(GlobalCounter.refreshing);
    }

    [Fact]
    public void PlayHidesTheMenuAndStartsAGame()
    {
        World w = World.Instance;
        Menu.Activate(true);
        // A short wait before clicking lets the shown menu take a frame before its buttons are
        // hit.
        Program.Wait(0.1f);

        w.ClickButton("Play");

        Assert.False(Menu.active);
        Assert.True(Game.Playing);
        Assert.Equal(1, Game.Level);
        Assert.True(World.WaitFor(() => Menu.NotVisible, 1f));
        // Coins appear after the game starts, so the test waits up to a second for all 16.
        Assert.True(World.WaitFor(() => Coin.spawned_count == 16, 1f));
    }
}

using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's jobs (run and jump, coins, level-up, enemies, powerups) through the scene's frames.
/// </summary>
public class PlayerTests
{
    static PlayerDot P { get { return PlayerDot.Instance; } }

    static void Click() { Program.Click(new Vector2(Screen.width / 2f, Screen.height / 2f)); }

    static void Frame() { Host.Frame(); }

    /// <summary>An enemy standing still at the given place (on the ring unless lifted).</summary>
    static Enemy PlaceEnemy(float circle, float lift = 0)
    {
        Enemy e = DotManager.Create<Enemy>();
        e.maximum_speed = 0;
        e.position_height = e.ground_level + lift;
        e.position_circle = circle;
        return e;
    }

    /// <summary>Sinks the coins below reach, so that no coin is scored while a test counts score.</summary>
    static void SinkCoins()
    {
        foreach (Coin c in DotManager.all.OfType<Coin>())
        {
            c.height_offset = -10;
            c.position_height = c.ground_level;
        }
    }

    static float Turn(float from, float to) { return Mathf.Abs(Misc.DeltaRadians(from, to)); }

    [Fact]
    public void ClickJumpsAcrossAndAirClicksAreCounted()
    {
        World.Instance.NewGame();
        PlayerDot p = P;
        int jumps = Stats.Jumps, extra = Stats.ExtraClicks;
        float distance = Stats.Distance;
        Program.Wait(1f);
        float angle = p.position_radians;

        Click();
        Assert.False(p.Landed);
        Assert.Equal(jumps + 1, Stats.Jumps);

        Click();
        Assert.Equal(extra + 1, Stats.ExtraClicks);
        Assert.Equal(jumps + 1, Stats.Jumps);

        Assert.True(World.WaitFor(() => p.Landed, 1f));
        Assert.InRange(Turn(angle, p.position_radians), Mathf.PI - 0.15f, Mathf.PI);
        // 2 across the ring, and the run of the second before the jump and of the game's start.
        float lap = 2f * Mathf.PI * p.maximum_speed;
        Assert.InRange(Stats.Distance - distance, 2f + lap, 2f + lap * 2f);
    }

    [Fact]
    public void RunningThroughARisenCoinScoresIt()
    {
        World.Instance.NewGame();
        int score = Game.Score, coins = Coin.spawned_count, taken = Stats.Coins;
        Bonus.coinstreak = 7;

        Assert.True(World.WaitFor(() => Stats.Coins > taken, 0.5f));

        // The eighth coin of the streak is worth 1 + 8/8.
        Assert.Equal(score + 2, Game.Score);
        Assert.Equal(coins - 1, Coin.spawned_count);
        Assert.Equal(taken + 1, Stats.Coins);
    }

    [Fact]
    public void ClearingTheCoinsAfterTheFirstClickLevelsUp()
    {
        World.Instance.NewGame();
        Click();
        Assert.True(Game.Started);
        Ring ring = Ring.activerings.Last();

        foreach (Coin c in DotManager.all.OfType<Coin>())
            c.KilledBy(P);
        Frame();

        Assert.Equal(2, Game.Level);
        Assert.NotSame(ring, Ring.activerings.Last());
        Assert.True(ring.expanding);
        Assert.Single(Game.spawn_powerups);
        Assert.True(World.WaitFor(() => Coin.spawned_count == 16, 0.1f));
    }

    [Fact]
    public void JumpingPlayerKillsAnEnemyAndHoldsItsScore()
    {
        World.Instance.NewGame();
        int killed = Stats.EnemiesKilled;
        Click();
        // Where the player comes down across the ring.
        Enemy e = PlaceEnemy(P.position_circle);

        Assert.True(World.WaitFor(() => e.Killed, 1f));

        Assert.False(P.Landed);
        Assert.Equal(killed + 1, Stats.EnemiesKilled);
        Assert.Single(P.scores_delayed);
        Assert.Equal(1, P.JumpKillCounter);
    }

    [Fact]
    public void HeldScoreIsPaidOnLanding()
    {
        World.Instance.NewGame();
        SinkCoins();
        Click();
        PlayerDot p = P;
        // Off the jump's path, killed while the player is in the air.
        PlaceEnemy(p.position_circle + 0.25f).KilledBy(p);
        Game.ScoreItem item = p.scores_delayed.Peek();
        int score = Game.Score;

        Assert.True(World.WaitFor(() => p.Landed, 1f));

        Assert.Equal(score + (int)(item.value * (1 + item.multiplier_bonus)), Game.Score);
        Assert.Empty(p.scores_delayed);
        Assert.Equal(0, p.JumpKillCounter);
    }

    [Fact]
    public void LandedEnemyKillsTheLandedPlayer()
    {
        World.Instance.NewGame();
        PlayerDot p = P;
        PlaceEnemy(p.position_circle);

        Assert.True(World.WaitFor(() => Game.gameover, 0.05f));

        Assert.True(p.Killed);
        Assert.Equal(0, PlayerDot.spawned_count);
    }

    [Fact]
    public void PowerupRidesAnEnemyDropsAndSlowsTimeForItsDuration()
    {
        World.Instance.NewGame();
        int taken = Stats.PowerUps;
        Powerup.Manager.OnLevelUp();
        Powerup pu = Assert.Single(Game.spawn_powerups);

        Enemy e = PlaceEnemy(P.position_circle + 0.1f);
        Assert.Same(e, pu.owner);
        Assert.Empty(Game.spawn_powerups);
        Frame();
        e.KilledBy(P);

        Assert.True(World.WaitFor(() => Stats.PowerUps > taken, 1f));
        float activated = Time.realtimeSinceStartup;
        Frame();
        Assert.Equal(taken + 1, Stats.PowerUps);
        Assert.Equal(0.5f, Game.timeRate);

        Assert.True(World.WaitFor(() => Game.timeRate == 1f, 6f));
        Assert.InRange(Time.realtimeSinceStartup - activated, 4.9f, 5.2f);
        Assert.DoesNotContain(pu, Powerup.Manager.All);
    }

    [Fact]
    public void CollisionRuleAndLandingBounce()
    {
        World.Instance.NewGame();
        PlayerDot p = P;

        // A falling enemy hits the landed player: the enemy dies, intercepted.
        int intercepted = Stats.EnemiesIntercepted;
        Enemy falling = PlaceEnemy(p.position_circle, 0.2f);
        Assert.True(World.WaitFor(() => falling.Killed, 0.05f));
        Assert.False(p.Killed);
        Assert.Equal(intercepted + 1, Stats.EnemiesIntercepted);

        // The landing bounces a landed enemy near the landing spot, then it settles.
        Click();
        Enemy near = PlaceEnemy(p.position_circle - 0.12f);
        Assert.True(World.WaitFor(() => p.Landed, 1f));
        Assert.True(World.WaitFor(() => near.height_offset > 0, 0.05f));
        Assert.True(World.WaitFor(() => near.height_offset == 0, 1f));
        Assert.False(p.Killed);
    }
    /// <summary>A dot whose logic removes another dot and then itself.</summary>
    class RemovesTwo : Dot
    {
        public Dot other;
        public override void UpdateLogic() { DotManager.Unspawn(other); DotManager.Unspawn(this); }
    }

    [Fact]
    public void DotsRemovedDuringTheirLogicLeaveTheListAndTheScene()
    {
        World.Instance.NewGame();
        Enemy e = PlaceEnemy(P.position_circle + 0.5f);
        GameObject enemy_object = e.gameObject;
        RemovesTwo last = DotManager.Create<RemovesTwo>();
        // Drawn over every other dot, so it is the last in the list and the first to run its logic.
        last.Zindex = 100;
        last.other = e;

        string log = World.Output(() => Program.Wait(0.1f));

        Assert.DoesNotContain("Exception", log);
        Assert.DoesNotContain(e, DotManager.all);
        Assert.True(enemy_object == null);
    }
}

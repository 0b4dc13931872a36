using UnityEngine;
using Xunit;

/// <summary>
/// What the player sees and hears: bonus texts, sounds, the circles drawn.
/// </summary>
public class PresentationTests
{
    [Fact]
    public void BonusTextsOfOneFrameShowTogetherAndTheNextWaits()
    {
        // After game over no coin or kill adds a message of its own.
        World.Instance.NewGame();
        PlayerDot.Instance.KilledBy(null);
        Assert.True(World.WaitFor(() => Game.gameover, 0.2f));
        Program.Wait(0.6f);
        string output = World.Output(() =>
        {
            HUD.ShowBonusText("DOUBLE");
            HUD.ShowBonusText("PERFECT HIT");
            Program.Wait(0.1f);
            HUD.ShowBonusText("TRIPLE");
            Program.Wait(0.3f);
        });
        Assert.DoesNotContain("TRIPLE", output);
        output += World.Output(() => Program.Wait(0.3f));

        Assert.Contains("[text] BonusText(Clone): DOUBLE / PERFECT HIT", output);
        Assert.Contains("[text] BonusText(Clone): TRIPLE", output);
    }

    [Fact]
    public void CoinPitchRisesWithTheStreakAndVoicesQueue()
    {
        World.Instance.NewGame();
        AudioSource coin = GameObject.Find("SFX CoinCollected").GetComponent<AudioSource>();

        Bonus.coinstreak = 17;
        SoundManager.Play(SoundManager.SoundEvent.CoinCollected);
        Assert.Equal(Mathf.Pow(1.059f, 2), coin.pitch, 4);
        Assert.True(coin.isPlaying);

        // Each voice waits for the one before it, less 0.2 s of overlap.
        float delay = SoundManager.instance.voiceDelay;
        SoundManager.Play(SoundManager.SoundEvent.Bonus_Double);
        SoundManager.Play(SoundManager.SoundEvent.Bonus_Triple);
        Assert.Equal(delay + 1.6f, SoundManager.instance.voiceDelay, 3);
    }

    [Fact]
    public void DotsAndTheRingAreDrawnAsCircles()
    {
        World.Instance.NewGame();
        Program.Wait(0.1f);

        // Twelve vertices a circle: the player, sixteen coins and the ring at least, the coins
        // behind on the background layer.
        Assert.True(Game.Instance.el_Circles.mesh.VertexCount >= 12 * 2);
        Assert.True(Game.Instance.el_Circles_bg.mesh.VertexCount >= 12 * 16);
        Assert.NotEmpty(Ring.activerings);
    }
    [Fact]
    public void EffectsLayerUploadsEachUvSetAndLeavesTheListWhenDestroyed()
    {
        EffectsLayer layer = new GameObject("Layer").AddComponent<EffectsLayer>();
        layer.AutoClear = false;
        layer.mesh.TextureCount = 3;
        layer.mesh.AddVertex(Vector3.zero, new Vector2(1, 0), new Vector2(2, 0), new Vector2(3, 0), Color.white);
        Host.Frame();

        Assert.Equal(new Vector2(2, 0), layer.mesh.mesh.uv2[0]);
        Assert.Equal(new Vector2(3, 0), layer.mesh.mesh.uv3[0]);

        Assert.Contains(layer, EffectsLayer.Manager.list);
        Object.Destroy(layer.gameObject);
        Host.Frame();
        Assert.DoesNotContain(layer, EffectsLayer.Manager.list);
    }
}

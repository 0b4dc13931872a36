using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player: runs around the ring, and on a click jumps across it through the centre.
/// </summary>
public class PlayerDot : Dot
{
	public static int spawned_count = 0;

	public static PlayerDot Instance { get; private set; }

	/// <summary>
	/// Scores of enemies killed in the air, paid when the player lands.
	/// </summary>
	public Stack<Game.ScoreItem> scores_delayed = new Stack<Game.ScoreItem>();
	public int JumpKillCounter;

	public float ScoreMultiplier { get { return 1f; } }

	bool counted = false;
	float distance_unsaved;
	Vector2 xy_counted;

	public override void Initialize()
	{
		base.Initialize();
		Instance = this;

		radius = 0.1f;
		height_offset = 0;
		position_circle = 0.25f;
		position_height = ground_level;

		maximum_speed = 0.5f;
		falling_speed = 3f;
		Zindex = 1;
		color = Color.white;

		particles_death_template = DotManager.Instance.particle_player_death_template;
		particles_trail_template = DotManager.Instance.particle_player_trail_template;
		particles_excited_template = DotManager.Instance.particle_player_excited_template;
		particles_impact_template = DotManager.Instance.particle_player_impact_template;
		particles_gameover_template = DotManager.Instance.particle_player_gameover_template;

		scores_delayed.Clear();
		JumpKillCounter = 0;
		distance_unsaved = 0;
		xy_counted = position_xy;
	}

	public override void OnSpawn()
	{
		base.OnSpawn();
		if (!counted) { spawned_count++; counted = true; }
	}

	public override void OnRemoved()
	{
		if (counted) { spawned_count--; counted = false; }
		if (Instance == this) Instance = null;
		base.OnRemoved();
	}

	public override void UpdateLogic()
	{
		base.UpdateLogic();

		// Once a frame, after every dot has moved.
		if (!Killed)
			distance_unsaved += (position_xy - xy_counted).magnitude;
		xy_counted = position_xy;

		if (Killed || !Game.Clicked) return;

		if (Landed)
			Jump();
		else
			Stats.ExtraClicks++;
	}

	/// <summary>
	/// The jump is drawn as a negative height on the far side: the dot goes from -ground_level,
	/// which is where it stands now, through the centre to ground_level across the ring.
	/// </summary>
	void Jump()
	{
		Game.bonus.OnPlayerJumped();
		Stats.Jumps++;
		SoundManager.Play(SoundManager.SoundEvent.PlayerJump, 1);

		position_radians += Mathf.PI;
		position_height = -position_height;

		particles_trail = null;
		particles_trail_template = DotManager.Instance.particle_player_jumping_template;
	}

	public override void OnLanded()
	{
		base.OnLanded();

		SoundManager.Play(SoundManager.SoundEvent.PlayerLand, 1);

		particles_trail = null;
		particles_trail_template = DotManager.Instance.particle_player_trail_template;

		while (scores_delayed.Count > 0)
			scores_delayed.Pop().Activate();
		JumpKillCounter = 0;

		SaveDistance();

		// Landed enemies are pushed away along the ring, the nearer ones harder.
		foreach (Enemy enemy in Enemy.All)
		{
			if (!enemy.Landed) continue;

			float distance = (enemy.position_xy - position_xy).magnitude;
			float side = Mathf.Sign(Misc.DeltaRadians(position_radians, enemy.position_radians));
			enemy.Bounce(side * 0.05f * (2f - distance));
		}
	}

	void SaveDistance()
	{
		Stats.Distance += distance_unsaved;
		distance_unsaved = 0;
	}

	public override void UpdateAppearence()
	{
		trail = Killed ? 0 : 1;
		base.UpdateAppearence();
	}

	protected override void ResolveCollision_(Dot other)
	{
		Pickup pickup = other as Pickup;
		if (pickup != null)
		{
			if (pickup.Activate(this))
				Achievements.ItemActivated(pickup);
			return;
		}

		Enemy enemy = other as Enemy;
		if (enemy == null) return;

		// In the air either one kills the enemy; both on the ring, the enemy kills the player.
		if (!Landed || !enemy.Landed)
		{
			enemy.KilledBy(this);
		}
		else
		{
			KilledBy(enemy);
			enemy.KilledPlayer(this, true);
			SoundManager.Play(SoundManager.SoundEvent.PlayerKilled, 1);

			if (Game.vibrate_enabled)
				Handheld.Vibrate();
		}
	}

	public override void KilledBy(Dot dot)
	{
		if (Killed) return;
		base.KilledBy(dot);

		SaveDistance();

		// Game ends the game once no player is counted.
		if (counted) { spawned_count--; counted = false; }
	}
}

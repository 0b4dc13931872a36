/*
 * An enemy dot that spawns off-screen near the player's angle, falls in, lands and then moves
 * around the circle. Initialize picks a radius from the level and the living enemies, copies
 * particle templates from DotManager, sets position and fall speed, and may take a pending
 * powerup. It collides only with the player. Being killed by the player works out score, bonus
 * text, stats and sound. Bounce and the overridden UpdatePosition lift it off the ground briefly.
 * spawned_count tracks enemies spawned and not yet killed by the player or removed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Enemy : Dot
{
	public static int spawned_count = 0;
	
	/// <summary>
	/// Filters DotManager.all as it is enumerated, so dots still waiting in newdots are not
	/// included.
	/// </summary>
	public static IEnumerable<Enemy> All
	{
		get
		{
			foreach (Dot d in DotManager.all)
				if (d is Enemy)
					yield return d as Enemy;
		}
	}

	//================

	bool bouncing { get { return !Killed && !float.IsNaN(bounce_magnitude); } }
	/// <summary>
	/// Makes sure spawned_count goes up once and down once per life, whichever of a player kill or
	/// removal comes first.
	/// </summary>
	bool counted = false;
	float bounce_magnitude;
	float color_multiplier;
	float kill_timer;

	public int ScoreValue { get { return Mathf.CeilToInt(radius); } }

	//================

	public override void Initialize()
	{
		base.Initialize();
		
		// =============== SIZE

		float radius_min = Mathf.Max (0.15f, 0.25f * Mathf.Pow (0.975f, Game.Level));
		float radius_max = 0.45f;

		float radius_push = 0.07f;

		radius = Lerp.Linear(Game.random_f, radius_min,radius_max);

		int enemycount = 0;
		float sum = 0;
		foreach (Enemy e in All)
		if (!e.Killed)
		{
			enemycount++;
			sum += e.radius;
		}

		// With more than one living enemy, the radius is pushed 0.07 away from their mean size and
		// passed through Lerp.Tile with the same bounds.
		if (enemycount > 1)
		{
			sum /= enemycount;
			radius += radius_push * Mathf.Sign(radius - sum);
			radius = Lerp.Tile (radius, radius_min, radius_max);
		}

		// ============== APPEARENCE

		kill_timer = 0;

		particles_death_template = DotManager.Instance.particle_enemy_death_template;
		particles_excited_template = DotManager.Instance.particle_enemy_excited_template;
		particles_impact_template = DotManager.Instance.particle_enemy_impact_template;
		particles_gameover_template = DotManager.Instance.particle_enemy_gameover_template;

		color_multiplier = Lerp.Linear(Game.random_f, 0.87f,1.05f);

		// ========================

		Initialize(radius);

		// Gives one queued powerup, if any, to this enemy.
		if (Game.spawn_powerups.Count > 0)
		{
			Powerup p = Game.spawn_powerups.Dequeue();
			p.owner = this;
		}
	}

	void Initialize(float radius)
	{		
		// =============== POSITION

		PlayerDot player = PlayerDot.Instance;

		// Fall time in seconds: 1 at level 0, about 0.545 from level 30 on.
		float time_to_respawn = Mathf.Pow (0.98f, Mathf.Min(30,Game.Level));
		float moveahead=0,movedir=0;

		if (player==null)
		{
			// no player..
		}
		else if (!player.Landed)
		{
			movedir = -0.2f;
			moveahead = player.position_circle;

			// preventing "float.radians = 0 == 1 => 0" problem
			if (player.position_height < 0)
				moveahead = (moveahead + 0.5f) % 1;
		}
		else
		{
			movedir = +0.1f;
			moveahead = time_to_respawn * player.maximum_speed  +  player.position_circle;
		}
		
		// The offset's sign follows movedir: positive past the predicted spot of a landed player,
		// negative from the angle of an airborne one.
		this.position_circle = moveahead + Lerp.Linear(Game.random_f, Mathf.Abs(movedir),1) * Mathf.Sign(movedir);
		
		AABB scrbounds = Game.bounds * 1.5f;
		Vector2 p;
		// Spawn height is where a ray from the centre along the chosen angle meets the screen
		// bounds scaled by 1.5.
		new LineSegment(Vector2.zero, Misc.ToNormal(position_radians) * 10).Intersects(scrbounds, out p);
		position_height = p.magnitude;

		// Speed to reach 1 + radius/2 within the fall time: height 3, radius 0.4 and time 1 give
		// 1.8.
		falling_speed = (position_height - 1 - (radius*0.5f)) / time_to_respawn; 

		// =============== MOTION

		height_offset = 0;
		bounce_magnitude = float.NaN;
		// Larger enemies move slower: radius 0.3 gives 0.5 turns per second.
		maximum_speed = 0.15f / this.radius;
		Zindex = 0.5f;

		noise = 0.75f;
	}

	public override void UpdatePosition(float time)
	{
		// While bounce_magnitude is positive the offset rises and the magnitude drops by 6 per
		// second. Then the offset sinks at twice falling_speed, and reaching zero sets NaN, which
		// ends the bounce. Height stays pinned to ground_level, so the base class treats the enemy
		// as landed.
		if (bouncing)
		{
			if (bounce_magnitude > 0)
			{
				height_offset += time * bounce_magnitude * 9;
				position_height = ground_level; 
				bounce_magnitude -= time * 6;
			}
			else
			{
				height_offset = Mathf.Max (0,   height_offset - time * falling_speed * 2);
				if (height_offset==0)
					bounce_magnitude = float.NaN;

				position_height = ground_level;
			}
		}

		// Decays by the global frame delta, not by the time passed in.
		kill_timer = Mathf.Max (0, kill_timer - Game.timeDelta);

		base.UpdatePosition(time);
	}

	public override void UpdateAppearence()
	{
		// Shifts toward red while kill_timer, set to 2 by KilledPlayer, runs down.
		color = Color.Lerp(Game.LevelColor.MulLuminosity(color_multiplier), Color.red, Lerp.exponentialInOut(kill_timer));
		color.a = 1;

		if (Killed)
		{
			float animtimer = killed_animation_timer*15;
			// Fades out once killed_animation_timer is positive, fully transparent after it
			// reaches 1/15.
			color.a *= 1 - Mathf.Clamp(animtimer, 0,1);
		}

		color.a *= Menu.animation;
		// Noise is 0 only when resting on unraised ground.
		noise = (Landed && height_offset==0) ? 0 : 1;

		base.UpdateAppearence();
	}

	protected override bool TestCollision_(Dot other)
	{
		if (!base.TestCollision_(other)) return false;

		// With the two-sided check in Dot.TestCollision, enemies never collide with each other.
		if (!(other is PlayerDot)) return false;
		return true;
	}

	public override void OnSpawn()
	{
		base.OnSpawn();
		if (!counted) { spawned_count++;  counted = true; }
	}

	public override void OnRemoved()
	{
		base.OnRemoved();
		if (counted) { spawned_count--; counted = false; }
	}

	public override void OnLanded()
	{
		base.OnLanded();

		SoundManager.Play (SoundManager.SoundEvent.EnemyLand, radius);
		trail = 0;
	}

	// -----------------------------

	public override void KilledBy(Dot dot)
	{
		if (Killed) return;
		base.KilledBy(dot);

		// ------------------------------------- KILLED BY PLAYER ?

		if (dot is PlayerDot)
		{
			// A hit within 5 degrees of the player's angle is perfect; an enemy still in the air
			// is intercepted.
			bool perfect_hit = Mathf.Abs(Mathf.DeltaAngle(position_degrees, dot.position_degrees)) < 5;
			bool intercepted = !Landed;
			string bonustext = null;
			
			Game.ScoreItem score = new Game.ScoreItem();
			score.player = dot as PlayerDot;
			score.value = ScoreValue;
			score.xy = position_xy;

			// ------ IDK WHY

			if (counted) { spawned_count--; counted = false; }

			// ------ BONUS

			Game.bonus.OnEnemyKilled( perfect_hit );

			// ------ Stats

			Stats.EnemiesKilled++;
			Stats.Daily_EnemiesKilled++;
			
			if (perfect_hit)
				Stats.EnemiesKilledPerfectly++;
				
			if (intercepted)
				Stats.EnemiesIntercepted++;
			
			if (perfect_hit && intercepted)
				Stats.EnemiesPerfectlyIntercepted++;

			Achievements.EnemyKilled (perfect_hit, intercepted);
			
			// ------- CALCULATE SCORE

			score.value *= Bonus.killstreak * Bonus.killstreak;

			// Score is ScoreValue times the killstreak squared, so a streak of 3 gives 9 times.
			// The negative timer delays the death animation: killed_direction magnitude 0.25 gives
			// -1.5, and 1 or more gives 0.
			this.killed_animation_timer = -Mathf.Max(0, 2-this.killed_direction.magnitude*2); // less animation delay_max if "killed_direction.magnitude" is high
				
			if (intercepted)
			{
				bonustext = "INTERCEPTION";
				score.multiplier_bonus++;
			}
			
			if (perfect_hit)
			{
				// The template is swapped before particles_death is first read below, so a perfect
				// hit builds its death particles from this template.
				particles_death_template = DotManager.Instance.particle_enemy_death2_template;
				score.multiplier_bonus++;
				bonustext = intercepted ? "PERFECT INTERCEPTION" : "PERFECT HIT";
				Game.color_BackgroundFlash = Color.white;
				Game.color_BackgroundFlash_timer = 0.25f;
			}
			
			if (perfect_hit && intercepted) SoundManager.Play (SoundManager.SoundEvent.EnemyInterceptedPerfectly, 1);
			else if (intercepted)           SoundManager.Play (SoundManager.SoundEvent.EnemyIntercepted, 1);
			else if (perfect_hit)           SoundManager.Play (SoundManager.SoundEvent.EnemyKilledPerfectly, 1);
			else                            SoundManager.Play (SoundManager.SoundEvent.EnemyKilled , 1);
			
			// ------ 

			if (bonustext != null)
				HUD.ShowBonusText(bonustext);
	
			// A mid-air player keeps the score on its delayed stack instead of scoring now.
			if (!dot.Landed && dot is PlayerDot)
			{
				// delayed scoring occurs when you kill an enemy while mid-air
				PlayerDot player = dot as PlayerDot;
				player.scores_delayed.Push(score);
				player.JumpKillCounter++;
			}
			else
			{
				score.Activate();
			}
		}

		// ---------------------

		if (particles_death != null)
		{
			// The start delay matches the animation delay set above.
			particles_death.startDelay = -killed_animation_timer;
			particles_death.Stop();
			particles_death.Play();
			particles_death.startColor = color;
			particles_death.maxParticles = 50;
		}
	}

	public override void KilledPlayer(PlayerDot dot, bool gameover)
	{
		kill_timer = 2;
	}

	// -----------------------------

	public void Bounce(float power)
	{
		// Ignored while already bouncing, dead or airborne.
		if (bouncing || Killed || !Landed) return;
		
		// Divided by radius and capped at 0.9 in magnitude: power 0.2 on radius 0.4 gives 0.5.
		power /= this.radius;
		power = Mathf.Min(0.9f, Mathf.Abs(power)) * Mathf.Sign(power);
		current_speed += power;
		bounce_magnitude = Mathf.Abs(power);
	}

	public override void OnStartKillAnimation()
	{
		base.OnStartKillAnimation();
	}
}

/*
 * A coin pickup. Initialize tunes it, and each spawned, uncollected coin is counted in the static
 * spawned_count. Collecting it advances the shared coin streak and scores more as the streak
 * grows. It then flies in a sine-bowed path toward a point near the top of the screen and unspawns
 * on arrival. Its colour and excitement also follow the streak.
 */
using UnityEngine;

public class Coin : Pickup {
	public static int spawned_count = 0;

	/// <summary>
	/// This guard makes KilledBy and OnRemoved decrement spawned_count at most once per spawn, even
	/// when both run.
	/// </summary>
	private bool counted = false;

	public override void Initialize() {
		base.Initialize();

		position_height = 0;
		height_offset = -2.0f;
		radius = 0.05f;

		maximum_speed = 0;

		Zindex = -1.0f;

		noise = 0.25f;

		particles_death_template = DotManager.Instance.particle_coins_death_template;
		particles_trail_template = DotManager.Instance.particle_coins_trail_template;
		particles_gameover_template = DotManager.Instance.particle_coins_gameover_template;
	}

	protected override bool TestCollision_( Dot other ) {
		if( !base.TestCollision_( other ) ) {
			return false;
		}

		// The coin cannot collide while its height is below 0.75. Initialize starts the height at
		// 0.
		if( position_height < 0.75 ) {
			return false;
		}

		return true;
	}

	public override void OnSpawn() {
		base.OnSpawn();
		trail = 1.0f;

		if( !counted ) {
			spawned_count++;
			counted = true;
		}
	}

	public override void OnRemoved() {
		if( counted ) {
			spawned_count--;
			counted = false;
		}
		base.OnRemoved();
	}

	public override void KilledBy( Dot dot ) {
		if( Killed ) {
			return;
		}

		base.KilledBy( dot );

		if( dot is PlayerDot && dot.Landed ) {
			killed_direction = new Vector2( 0.0f, 1.0f );
		}

		if( counted ) {
			spawned_count--;
			counted = false;
		}
	}

	public override void UpdatePosition( float time ) {
		if( Killed ) {
			Vector2 begin = killed_position;
			// The target is the point at 60% of Game.height, converted into the Game object's
			// local space.
			Vector2 end = Game.Instance.transform.worldToLocalMatrix * (Vector4)new Vector2( 0, Game.height * 0.60f );

			Vector2 distance = end - begin;

			float displacement = timer_killed * 1.2f;

			// Speed scales with the vertical distance measured in screen heights. Coins starting
			// right of centre move 15% slower.
			float ratio = ( end.y - begin.y ) / Game.height;

			if( begin.x > 0 )
				ratio *= 0.85f;


			displacement *= ratio;

			//Slight SineIn
			displacement = ( Lerp.sineInLinearOut( displacement ) * 0.5f + displacement * 0.5f );

			displacement = Mathf.Clamp01( displacement );

			float sine_wave = Misc.SinWave( 1.2f, 1, Lerp.Linear( displacement, 0, 1 ) );

			// The sideways sine offset takes its sign from begin.x, so the path bows to the coin's
			// own side. It is then rotated to lie along the path.
			Vector2 offset = new Vector2( distance.magnitude * displacement, sine_wave * 0.5f * Mathf.Sign( begin.x ) );
			offset = offset.Rotated( distance.Radians() );

			offset += begin;

			UpdatePosition( time, offset );

			// Unspawns once the coin reaches the target height.
			if( position_xy.y >= end.y ) {
				DotManager.Unspawn( this );
			}
		} else {
			base.UpdatePosition( time );
		}
	}

	public override void UpdateAppearence() {
		// Shifts from yellow toward red as the streak runs from 0 to 16. Color.Lerp clamps beyond
		// that.
		color = Color.Lerp( new Color32(230, 217, 13, 255), new Color32(255, 100, 100, 255), (float)Bonus.coinstreak / 16);
		color.a = Killed ? Lerp.Linear( Lerp.Normalize( timer_killed, 1.0f, 1.2f ), 1.0f, 0.5f ) : 1.0f;

		if( !Killed && Bonus.coinstreak >= 8 ) {
			// Excitement starts at 0.25 at a streak of 8 and reaches 1 at 32.
			excited = Mathf.Min(1.0f, (Bonus.coinstreak / 32.0f) );
		} else {
			excited = 0;
		}

		if( trail > 0 ) {
			particles_trail.startColor = color;
		}

		base.UpdateAppearence();
	}

	public override bool Activate( PlayerDot player ) {
		if( !base.Activate( player ) ) {
			return false;
		}

		Game.bonus.OnCoinCollected();

		Game.ScoreItem score_item = new Game.ScoreItem();
		score_item.player = player;
		score_item.xy = position_xy;
		// OnCoinCollected has already counted this coin. With integer division, streak 7 gives 1,
		// 8 gives 2 and 16 gives 3.
		score_item.value = 1 + Bonus.coinstreak / 8;
		score_item.multiplier_bonus = 0;
		score_item.Activate( false );

		Stats.Coins++;
		Stats.Daily_Coins++;

		SoundManager.Play( SoundManager.SoundEvent.CoinCollected, Bonus.coinstreak );

		// Starts the fly-away animation. KilledBy returns early when it is called again.
		KilledBy( player );

		return true;
	}

	public override void OnLanded() {
		trail = 0.0f;
	}
}

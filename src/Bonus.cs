/*
 * Tracks kill streaks, coin streaks and perfect hits in static fields, so every instance shares
 * the same counters. OnEnemyKilled opens a streak window of killstreak_margin seconds. UpdateLogic
 * counts that window down by game time each frame and clears the streak when it runs out. The coin
 * streak only resets through OnPlayerJumped or Reset. Milestones show HUD text, play a sound and
 * bump Stats.
 */
using UnityEngine;

[System.Serializable]
public class Bonus {
	static public float killstreak_margin = 2.5f;
	static public int killstreak;
	static public float killstreak_time;

	static public int coinstreak;

	static public int perfecthit_counter;
	static public float perfecthit_time;

	static public float perfecthit_timeelapsed { get { return Game.timeElapsed - perfecthit_time; } }

	public void Reset() {
		killstreak = 0;
		coinstreak = 0;
		// NaN marks that no window is open. NaN minus the delta stays NaN, and NaN <= 0 is false,
		// so UpdateLogic skips the reset until the next kill.
		killstreak_time = float.NaN;
		perfecthit_counter = 0;
		// Negative infinity makes perfecthit_timeelapsed infinite until the first perfect hit.
		perfecthit_time = float.NegativeInfinity;
	}

	public void UpdateLogic() {
		if( ( killstreak_time -= Game.timeDelta ) <= 0 ) {
			killstreak_time = float.NaN;
			killstreak = 0;
		}
	}

	public void OnEnemyKilled( bool PerfectHit ) {
		killstreak++;
		// Each kill restarts the window. For example, a second kill 2 seconds after the first
		// (under 2.5) makes killstreak 2 and shows DOUBLE.
		killstreak_time = killstreak_margin;
		if( PerfectHit ) {
			perfecthit_counter++;
			perfecthit_time = Game.timeElapsed;
		}

		switch( killstreak ) {
		case 1:
			break;
		case 2:
			HUD.ShowBonusText( "DOUBLE" );
			Stats.DoubleKills++;
			SoundManager.Play( SoundManager.SoundEvent.Bonus_Double, 1f );
			break;
		case 3:
			HUD.ShowBonusText( "TRIPLE" );
			Stats.TripleKills++;
			SoundManager.Play( SoundManager.SoundEvent.Bonus_Triple, 1f );
			break;
		case 4:
			HUD.ShowBonusText( "SMASHING" );
			Stats.SmashingKills++;
			SoundManager.Play( SoundManager.SoundEvent.Bonus_Smashing, 1f );
			break;
		default:
			// The fifth kill shows "SMASHING +1" and the sixth "SMASHING +2".
			HUD.ShowBonusText( "SMASHING +" + ( killstreak - 4 ) );
			Stats.SmashingKills++;
			SoundManager.Play( SoundManager.SoundEvent.Bonus_Smashing, 1f );
			break;
		}

		if( killstreak > 1 ) {
			// Passes the number of kills after the first, so a triple passes 2.
			Achievements.EnemyKilledSequentially( killstreak - 1 );
		}
	}

	public void OnCoinCollected() {
		coinstreak++;

		Stats.HighestCoinSequence = Mathf.Max( coinstreak, Stats.HighestCoinSequence );

		// The 16th coin shows FULL CIRCLE and the 32nd FULL CIRCLE X2. HALF WAY ROUND fires only
		// at exactly 8, not at 24.
		if( coinstreak % 16 == 0 ) {
			int coin_multiplier = coinstreak / 16;
			HUD.ShowBonusText( "FULL CIRCLE" + (coin_multiplier > 1 ? " X" + coin_multiplier : string.Empty) );
			SoundManager.Play( SoundManager.SoundEvent.Bonus_FullCircle, 1f );
		} else if( coinstreak == 8 ) {
			HUD.ShowBonusText( "HALF WAY ROUND" );
			SoundManager.Play( SoundManager.SoundEvent.Bonus_HalfWayRound, 1f );
		}
	}

	public void OnPlayerJumped() {
		coinstreak = 0;
	}
}

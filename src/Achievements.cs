/*
 * Connects game events to Play Game Services through the Prime31 PlayGameServices plugin. Start
 * hooks the game-over callback and, in player builds where the player has not opted out, tries a
 * silent sign-in. At game over, a signed-in player's score and level go to leaderboards, and
 * achievements based on cumulative Stats totals are unlocked by threshold. The static methods,
 * called from gameplay as score, kills, levels and pickups change, unlock milestone achievements
 * at the moment they are reached.
 */
using UnityEngine;
using UnityEngine.UI;
using Prime31;

public class Achievements : MonoBehaviour
{	

	private static System.Action<string> sessionStartedAction; 
	private static System.Action<string> asyncResultAction; 
	
    public Achievements instance { get; private set; }
	/// <summary>
	/// Reads sign-in state from the plugin on every access; nothing is cached here.
	/// </summary>
	public static bool isSignedIn {
		get {return PlayGameServices.isSignedIn ();}
	}

	void Start ()
	{
		// onGameOver is registered here in Start, so it is hooked up only once this component has
		// started.
		Game.on_GameOver.Add (onGameOver);
		
		// Sign-in and its event handlers are set up only in player builds, never in the editor.
		if (!Application.isEditor)
		{
			// The preference defaults to 1 when it is unset, so a first launch tries to sign in.
			// It drops to 0 only when the player cancels, which stops later launches from trying
			// again.
			if(PlayerPrefs.GetInt ("connect_GPG", 1) == 1)
			{
				PlayGameServices.attemptSilentAuthentication();
				GPGManager.authenticationSucceededEvent += player => {
					Debug.Log( "***** authenticated" );
				};
				GPGManager.authenticationFailedEvent += error =>
				{					
					Debug.Log( "***** " + error );
					// Only the exact error text "Canceled" clears the preference. Any other
					// failure leaves it at 1, so the next launch retries the silent sign-in.
					if(error == "Canceled")
					{
						PlayerPrefs.SetInt ("connect_GPG", 0);
					}
				};
			}
		}
	}
	
	// ############################
	// ### AWAKE
	
	void Awake ()
	{
		instance = this;
	}
	
	// ############################
	// ### UPDATE
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	

	/// <summary>
	/// The whole body is skipped in the editor or when the player is not signed in. Every check
	/// uses &gt;= on cumulative Stats, so a milestone missed in an earlier session unlocks at the
	/// next signed-in game over. Already-earned milestones are sent again on every game over.
	/// </summary>
	static void onGameOver(){
		
		if (!Application.isEditor && isSignedIn) {
			
			
			// Submits the final Game.Score and Game.Level of the game that just ended to two
			// leaderboards.
			PlayGameServices.submitScore ("LEADERBOARD_ID_SCORE", Game.Score, string.Empty);

			PlayGameServices.submitScore ("LEADERBOARD_ID_LEVEL", Game.Level, string.Empty);

			// # FRIENDLIER
			if (Game.Score >= 1) { // first point
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_FIRST_POINT", true);
			}
		
			// # COOPERATIVE
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_1", true); // (Play a game)
			// GAMES_PLAYED_1 above needs no check, because reaching game over means a game was
			// played. Example: GamesPlayed 60 unlocks the 1, 10 and 50 tiers in one pass.
			if (Stats.GamesPlayed >= 10) {// 10
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_10", true);
			}
			if (Stats.GamesPlayed >= 50) { // 50
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_50", true);
			}
			if (Stats.GamesPlayed >= 100) { // 100
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_100", true);
			}
			if (Stats.GamesPlayed >= 250) { // 250
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_250", true);
			}
			if (Stats.GamesPlayed >= 500) { // 500
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_500", true);
			}
			if (Stats.GamesPlayed >= 1000) { // 1000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_GAMES_PLAYED_1000", true);
			}
		
			// # SYMPATHETIC
			if (Stats.TotalLevels >= 10) { // 10
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_TOTAL_LEVELS_10", true);
			}
			if (Stats.TotalLevels >= 50) { // 50
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_TOTAL_LEVELS_50", true);
			}
			if (Stats.TotalLevels >= 100) { // 100
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_TOTAL_LEVELS_100", true);
			}
			if (Stats.TotalLevels >= 250) { // 250
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_TOTAL_LEVELS_250", true);
			}
			if (Stats.TotalLevels >= 500) { // 500
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_TOTAL_LEVELS_500", true);
			}
			if (Stats.TotalLevels >= 1000) { // 1000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_TOTAL_LEVELS_1000", true);
			}
		
			// # HELPFUL
			if (Stats.PointsScored >= 100) { // 100
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_100", true);
			}
			if (Stats.PointsScored >= 1000) { // 1000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_1000", true);
			}
			if (Stats.PointsScored >= 5000) { // 5000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_5000", true);
			}
			if (Stats.PointsScored >= 10000) { // 10000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_10000", true);
			}
			if (Stats.PointsScored >= 50000) { // 50000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_50000", true);
			}
			if (Stats.PointsScored >= 100000) { // 100000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_100000", true);
			}
			if (Stats.PointsScored >= 500000) { // 500000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_500000", true);
			}
			if (Stats.PointsScored >= 1000000) { // 1000000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_POINTS_1000000", true);
			}
		
		
			// # UNFRIENDLY
			if (Stats.EnemiesKilled >= 1) { // 1
				// EnemyKilled also unlocks these tiers when the count equals a mark exactly. The
				// >= checks here catch any tier whose exact count was never reported there.
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_1", true);
			}
			if (Stats.EnemiesKilled >= 50) { // 50
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_50", true);
			}
			if (Stats.EnemiesKilled >= 100) { // 100
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_100", true);
			}
			if (Stats.EnemiesKilled >= 500) { // 500
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_500", true);
			}
			if (Stats.EnemiesKilled >= 1000) { // 1000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_1000", true);
			}
			if (Stats.EnemiesKilled >= 2500) { // 2500
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_2500", true);
			}
			if (Stats.EnemiesKilled >= 5000) { // 5000
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_ENEMIES_KILLED_5000", true);
			}
		}
	}
	
	
	/// <summary>
	/// Game.Score is read as the new value, so the caller must store the new score before calling
	/// and pass the old one as prev_Score. Unlike onGameOver, this method checks neither the editor
	/// nor sign-in before calling the plugin.
	/// </summary>
	public static void OnScoreChange(int prev_Score){
		
		// Every threshold is tested, so a jump from 5 to 150 unlocks SCORE_10 and SCORE_100. Each
		// test needs prev_Score below the mark and Game.Score at or above it, so a threshold fires
		// only on the change that crosses it.
		if (prev_Score < 10 && Game.Score >= 10) { // 10
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_10", true);
		}
		if (prev_Score < 100 && Game.Score >=100) { // 100
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_100", true);
		}
		if (prev_Score < 250 && Game.Score >= 250) { // 250
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_250", true);
		}
		if (prev_Score < 500 && Game.Score >= 500) { // 500
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_500", true);
		}
		if (prev_Score < 1000 && Game.Score >= 1000) { // 1000
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_1000", true);
		}
		if (prev_Score < 1500 && Game.Score >= 1500) { // 1500
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_1500", true);
		}
		if (prev_Score < 2000 && Game.Score >= 2000) { // 2000
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_2000", true);
		}
		if (prev_Score < 2500 && Game.Score >= 2500) { // 2500
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_SCORE_2500", true);
		}
	}
	
	
	public static void PointsAdded(int X){
		
		
		
	}
	
	
	/// <summary>
	/// Compares Stats.EnemiesKilled with == and so expects the count to already include this kill.
	/// The else-if chain is safe because at most one mark can equal the count. Example: a count of
	/// 50 unlocks only ENEMIES_KILLED_50, while a count that steps from 49 to 51 matches nothing
	/// here.
	/// </summary>
	public static void EnemyKilled(bool Perfect,bool Interception){
		
		// # UNFRIENDLY
		if(Stats.EnemiesKilled == 1){ // 1
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_1", true);
		}
		else if(Stats.EnemiesKilled == 50){ // 50
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_50", true);
		}
		else if(Stats.EnemiesKilled == 100){ // 100
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_100", true);
		}
		else if(Stats.EnemiesKilled == 500){ // 500
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_500", true);
		}
		else if(Stats.EnemiesKilled == 1000){ // 1000
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_1000", true);
		}
		else if(Stats.EnemiesKilled == 2500){ // 2500
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_2500", true);
		}
		else if(Stats.EnemiesKilled == 5000){ // 5000
			PlayGameServices.unlockAchievement("ACHIEVEMENT_ID_ENEMIES_KILLED_5000", true);
		}
			
		
		// # MISDIRECTION
		if (Perfect) {
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_PERFECT", true);
		}
		
		// # INTERCEPTION
		if (Interception) {
			PlayGameServices.unlockAchievement ("achievement_interception", true);
		}
		
		// # PERFECT INTERCEPTION
		if (Perfect && Interception) {
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_PERFECT_INTERCEPTION", true);
		}
		
		
	}
	
	/// <summary>
	/// The tiers add up: N = 3 unlocks MULTI_KILL_2 and MULTI_KILL_3, and N of 1 or less unlocks
	/// nothing.
	/// </summary>
	public static void EnemyKilledSequentially(int N){
		// # MULTI SWAT double
		if (N>=2){ 
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_MULTI_KILL_2", true);
		}
		// # MULTI SWAT triple
		if (N>=3){
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_MULTI_KILL_3", true);
		}
		// # MULTI SWAT quadruple
		if (N>=4){
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_MULTI_KILL_4", true);
		}
		
		
		
	}
	
	public static void EnemiesKilledSimultaneously(int N){
		
	}
	
	/// <summary>
	/// Matches Game.Level exactly, after it has been raised, against 2, 5, 10, 15, 20, 25 and 30. A
	/// level that is skipped is never matched, and no other method here unlocks the LEVEL ids.
	/// </summary>
	public static void LeveledUp(){
		
		if(Game.Level == 2){ // 2
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_2", true);
		}
		else if(Game.Level == 5){ // 5
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_5", true);
		}
		else if(Game.Level == 10){ // 10
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_10", true);
		}
		else if(Game.Level == 15){ // 15
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_15", true);
		}
		else if(Game.Level == 20){ // 20
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_20", true);
		}
		else if(Game.Level == 25){ // 25
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_25", true);
		}
		else if(Game.Level == 30){ // 30
			PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_LEVEL_30", true);
		}
	}
	
	/// <summary>
	/// Only Coin pickups do anything. Bonus.coinstreak must equal 16, 32, 48 or 64 exactly at the
	/// moment of the call, so a streak of 40 or 80 unlocks nothing here.
	/// </summary>
	public static void ItemActivated(Pickup item)
	{
		
		if(item is Coin) // # GRUEL CUTTER
		{
			
			if (Bonus.coinstreak == 16) { // 16
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_COIN_STREAK_16", true);
			}
			else if (Bonus.coinstreak == 32) { // 32
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_COIN_STREAK_32", true);
			}
			else if (Bonus.coinstreak == 48) { // 48
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_COIN_STREAK_48", true);
			}
			else if (Bonus.coinstreak == 64) { // 64
				PlayGameServices.unlockAchievement ("ACHIEVEMENT_ID_COIN_STREAK_64", true);
			}
		}
		else if(item is Powerup)
		{ 
			
		}
	}

}

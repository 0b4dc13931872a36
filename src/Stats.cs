/*
 * Keeps lifetime and per-day game statistics in StoredValue fields, exposed as static properties.
 * onGameOver updates them and is registered with Game.on_GameOver by the static constructor.
 * Fractional stats are kept as integer hundredths and converted on each access. Every daily
 * property calls RefreshDailyStats on read and write, which zeroes all daily values when the local
 * date changes. Averages are derived from the totals rather than stored.
 */
using System.Linq;
using UnityEngine;

public class Stats : MonoBehaviour
{

    /// <summary>
    /// Score of the most recent finished game. onGameOver writes it before the totals.
    /// </summary>
    static StoredValue PreviousScore_ = new StoredValue("Stats.PreviousScore");

    static StoredValue GamesPlayed_ = new StoredValue("Stats.GamesPlayed");
    static StoredValue EnemiesKilled_ = new StoredValue("Stats.EnemiesKilled");
    static StoredValue EnemiesKilledPerfectly_ = new StoredValue("Stats.EnemiesKilledPerfectly");
    static StoredValue EnemiesIntercepted_ = new StoredValue("Stats.EnemiesIntercepted");
    static StoredValue EnemiesPerfectlyIntercepted_ = new StoredValue("Stats.EnemiesPerfectlyIntercepted");

    static StoredValue DoubleKills_ = new StoredValue("Stats.DoubleKills");
    static StoredValue TripleKills_ = new StoredValue("Stats.TripleKills");
    static StoredValue SmashingKills_ = new StoredValue("Stats.SmashingKills");

    static StoredValue PointsScored_ = new StoredValue("Stats.PointsScored");
    static StoredValue TotalLevels_ = new StoredValue("Stats.TotalLevels");

    static StoredValue Coins_ = new StoredValue("Stats.Coins");
    static StoredValue HighestCoinSequence_ = new StoredValue("Stats.HighestCoinSequence");

    static StoredValue Distance_ = new StoredValue("Stats.Distance");
    static StoredValue Jumps_ = new StoredValue("Stats.Jumps");
    static StoredValue ExtraClicks_ = new StoredValue("Stats.ExtraClicks");
    static StoredValue PowerUps_ = new StoredValue("Stats.PowerUps");

    static StoredValue HighestScore_ = new StoredValue("Stats.HighestScore");
    static StoredValue HighestLevel_ = new StoredValue("Stats.HighestLevel");

    static StoredValue TotalTime_ = new StoredValue("Stats.TotalTime");
    static StoredValue LongestTime_ = new StoredValue("Stats.LongestTime");

    /// <summary>
    /// Records which day the daily values belong to, in the form produced by
    /// Daily_CurrentDateStamp.
    /// </summary>
    static StoredValue Daily_DateStamp = new StoredValue("Stats.Daily_DateIndex");
    static StoredValue Daily_GamesPlayed_ = new StoredValue("Stats.Daily_GamesPlayed");
    static StoredValue Daily_Coins_ = new StoredValue("Stats.Daily_Coins");
    static StoredValue Daily_PointsScored_ = new StoredValue("Stats.Daily_PointsScored");
    static StoredValue Daily_HighestScore_ = new StoredValue("Stats.Daily_HighestScore");
    static StoredValue Daily_HighestLevel_ = new StoredValue("Stats.Daily_HighestLevel");
    static StoredValue Daily_EnemiesKilled_ = new StoredValue("Stats.Daily_EnemiesKilled");

    /// <summary>
    /// Like the other private setters, only onGameOver changes this. The stats with public setters
    /// can be written by other classes.
    /// </summary>
    static public int PreviousScore_unsafe { get { return PreviousScore_.v; } private set { PreviousScore_.v = value; } }

    /// <summary>
    /// GamesPlayed is also what CrossPromoManager checks to decide whether to request install
    /// tracking.
    /// </summary>
    static public int GamesPlayed { get { return GamesPlayed_.v; } private set { GamesPlayed_.v = value; } }
    static public int EnemiesKilled { get { return EnemiesKilled_.v; } set { EnemiesKilled_.v = value; } }
    static public int EnemiesKilledPerfectly { get { return EnemiesKilledPerfectly_.v; } set { EnemiesKilledPerfectly_.v = value; } }
    static public int EnemiesIntercepted { get { return EnemiesIntercepted_.v; } set { EnemiesIntercepted_.v = value; } }
    static public int EnemiesPerfectlyIntercepted { get { return EnemiesPerfectlyIntercepted_.v; } set { EnemiesPerfectlyIntercepted_.v = value; } }

    /// <summary>
    /// Stored as hundredths rounded up: setting 1.234 stores 124, which reads back as 1.24.
    /// </summary>
    static public float DoubleKills { get { return DoubleKills_.v / 100f; } set { DoubleKills_.v = Mathf.CeilToInt(value * 100f); } }
    static public float TripleKills { get { return TripleKills_.v / 100f; } set { TripleKills_.v = Mathf.CeilToInt(value * 100f); } }
    static public float SmashingKills { get { return SmashingKills_.v / 100f; } set { SmashingKills_.v = Mathf.CeilToInt(value * 100f); } }

    static public int PointsScored { get { return PointsScored_.v; } private set { PointsScored_.v = value; } }
    static public int TotalLevels { get { return TotalLevels_.v; } private set { TotalLevels_.v = value; } }

    static public int Coins { get { return Coins_.v; } set { Coins_.v = value; } }
    static public int HighestCoinSequence { get { return HighestCoinSequence_.v; } set { HighestCoinSequence_.v = value; } }

    static public float Distance { get { return Distance_.v / 100f; } set { Distance_.v = Mathf.CeilToInt(value * 100f); } }
    static public int Jumps { get { return Jumps_.v; } set { Jumps_.v = value; } }
    static public int ExtraClicks { get { return ExtraClicks_.v; } set { ExtraClicks_.v = value; } }
    static public int PowerUps { get { return PowerUps_.v; } set { PowerUps_.v = value; } }

    static public int HighestScore { get { return HighestScore_.v; } private set { HighestScore_.v = value; } }
    static public int HighestLevel { get { return HighestLevel_.v; } private set { HighestLevel_.v = value; } }

    /// <summary>
    /// Also hundredths, so each game's addition is rounded up. From 0, adding 10.001 s gives
    /// 1000.1, stored as 1001 and read as 10.01.
    /// </summary>
    static public float TotalTime { get { return TotalTime_.v / 100f; } private set { TotalTime_.v = Mathf.CeilToInt(value * 100f); } }
    static public float LongestTime { get { return LongestTime_.v / 100f; } private set { LongestTime_.v = Mathf.CeilToInt(value * 100f); } }


    /// <summary>
    /// Floor of the float average, and 0 when no games have been played. For example, 250 points
    /// over 3 games gives 83.33, then 83.
    /// </summary>
    static public int AverageScore { get { return Mathf.FloorToInt(AverageScore_f); } }
    static public float AverageScore_f { get { return GamesPlayed == 0 ? 0 : (float)PointsScored / GamesPlayed; } }

    /// <summary>
    /// Uses local time. Month 3 and day 5 add 305 to the year times 10000, so two stamps are equal
    /// only on the same calendar day.
    /// </summary>
    static int Daily_CurrentDateStamp { get { var cal = System.DateTime.Now; return cal.Year * 10000 + cal.Month * 100 + cal.Day; } }

    /// <summary>
    /// Every accessor refreshes first, so a read on a new day returns 0 instead of the previous
    /// day's value.
    /// </summary>
    static public int Daily_GamesPlayed { get { RefreshDailyStats(); return Daily_GamesPlayed_.v; } set { RefreshDailyStats(); Daily_GamesPlayed_.v = value; } }
    static public int Daily_Coins { get { RefreshDailyStats(); return Daily_Coins_.v; } set { RefreshDailyStats(); Daily_Coins_.v = value; } }
    static public int Daily_PointsScored { get { RefreshDailyStats(); return Daily_PointsScored_.v; } set { RefreshDailyStats(); Daily_PointsScored_.v = value; } }
    static public int Daily_HighestScore { get { RefreshDailyStats(); return Daily_HighestScore_.v; } set { RefreshDailyStats(); Daily_HighestScore_.v = value; } }
    static public int Daily_HighestLevel { get { RefreshDailyStats(); return Daily_HighestLevel_.v; } set { RefreshDailyStats(); Daily_HighestLevel_.v = value; } }
    static public int Daily_EnemiesKilled { get { RefreshDailyStats(); return Daily_EnemiesKilled_.v; } set { RefreshDailyStats(); Daily_EnemiesKilled_.v = value; } }

    static public int Daily_AverageScore { get { return Mathf.FloorToInt(Daily_AverageScore_f); } }
    static public float Daily_AverageScore_f { get { return Daily_GamesPlayed == 0 ? 0 : (float)Daily_PointsScored / Daily_GamesPlayed; } }

    /// <summary>
    /// The stamp is updated before the resets because the Daily_ setters call back into this
    /// method. With the stamp already current, those nested calls do nothing.
    /// </summary>
    static void RefreshDailyStats()
    {
        if (Daily_DateStamp.v != Daily_CurrentDateStamp)
        {
            Daily_DateStamp.v = Daily_CurrentDateStamp;

            Daily_GamesPlayed = 0;
            Daily_Coins = 0;
            Daily_PointsScored = 0;
            Daily_HighestScore = 0;
            Daily_HighestLevel = 0;
            Daily_EnemiesKilled = 0;
        }
    }


    /// <summary>
    /// Registration happens only when the Stats type is first used, so games that end before then
    /// are not recorded.
    /// </summary>
    static Stats()
    {
        Game.on_GameOver.Add(onGameOver);
    }


    /// <summary>
    /// The Max calls keep the records from ever decreasing. Daily_Coins and Daily_EnemiesKilled are
    /// not changed here.
    /// </summary>
    static void onGameOver()
    {
        PreviousScore_unsafe = Game.Score;

        GamesPlayed++;
        PointsScored += Game.Score;
        TotalLevels += Game.Level;
        HighestLevel = Mathf.Max(HighestLevel, Game.Level);
        HighestScore = Mathf.Max(HighestScore, Game.Score);
        TotalTime += Game.timeElapsed;
        LongestTime = Mathf.Max(LongestTime, Game.timeElapsed);

        // Each daily compound assignment runs RefreshDailyStats on both its read and its write.
        Daily_GamesPlayed++;
        Daily_PointsScored += Game.Score;
        Daily_HighestScore = Mathf.Max(Daily_HighestScore, Game.Score);
        Daily_HighestLevel = Mathf.Max(Daily_HighestLevel, Game.Level);

    }
}

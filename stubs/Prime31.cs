// Plain sign-in stand-in for the Prime31 Google Play Games plug-in: silent sign-in always succeeds
// one frame later (through a GPGManager object, as the plug-in's callback would), and submitted
// scores and unlocked achievements are kept here and printed instead of being sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class PlayGameServices
    {
        internal static bool signedIn;
        private static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        private static readonly HashSet<string> achievements = new HashSet<string>();

        /// <summary>Last score submitted to each leaderboard.</summary>
        public static IReadOnlyDictionary<string, long> Scores => scores;
        public static IReadOnlyCollection<string> UnlockedAchievements => achievements;

        public static bool isSignedIn() => signedIn;

        /// <summary>The answer comes on the GPGManager's next Update, after the caller subscribed.</summary>
        public static void attemptSilentAuthentication()
        {
            if (GPGManager.instance == null)
                GPGManager.instance = new GameObject("GPGManager").AddComponent<GPGManager>();
            GPGManager.instance.pending = true;
        }

        public static void submitScore(string leaderboardId, long score, string metadata)
        {
            scores[leaderboardId] = score;
            Debug.Log("[gpg] score " + leaderboardId + " " + score);
        }

        public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
        {
            if (achievements.Add(achievementId))
                Debug.Log("[gpg] achievement " + achievementId);
        }
    }

    public class GPGManager : MonoBehaviour
    {
#pragma warning disable CS0067 // never raised: the stand-in's sign-in does not fail
        public static event Action<string> authenticationFailedEvent;
#pragma warning restore CS0067
        public static event Action<string> authenticationSucceededEvent;

        internal static GPGManager instance;
        internal bool pending;

        void Update()
        {
            if (!pending)
                return;
            pending = false;
            PlayGameServices.signedIn = true;
            authenticationSucceededEvent?.Invoke("player-1");
        }
    }
}

/*
 * Fetches a list of promoted games for a bundle and platform, caches that list and each game's
 * full-screen image under the persistent data folder, and exposes static calls that drive a
 * FullScreenAd. Init finds the manager and starts CoInit. CoInit parses any cached list, requests
 * a fresh one and, on success, overwrites the cache and parses again. ParseData rebuilds the games
 * list and the static loadedGames, then starts CoLoadImages, which downloads images whose stored
 * timestamp no longer matches the list's. The loadingImages flag keeps these downloads to one pass
 * at a time.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;


namespace CrossPromo
{
    public class CrossPromoManager : MonoBehaviour
    {
        public enum SupportedPlatform
        {
            ios,
            android
        }

        public static CrossPromoManager instance;
        private static SupportedPlatform platform;
        internal static SupportedPlatform Platform { get { return platform; } }

        /// <summary>
        /// Uses the instance set in Awake, or else finds a GameObject named CrossPromoManager, so
        /// one must exist in the scene. Each call starts another CoInit.
        /// </summary>
        public static void Init( string bundle, SupportedPlatform platform)
        {
            if (instance == null)
                instance = GameObject.Find("CrossPromoManager").GetComponent<CrossPromoManager>();

            instance.StartCoroutine(instance.CoInit(bundle, platform));
        }
        /// <summary>
        /// Like the other static helpers, this goes through instance.fullscreenAd, so instance must
        /// be set first. It passes false as Show's second argument, while ShowCTA passes true for
        /// both arguments.
        /// </summary>
        public static void ShowFullScreen(bool midGame = false)
        {
            instance.fullscreenAd.Show(midGame, false);
        }

        /// <summary>
        /// Only marks the call-to-action as ready and sets its label. Nothing is shown until
        /// ShowCTA is called.
        /// </summary>
        public static void SetCTAText(string s)
        {
            instance.fullscreenAd.ctaReady = true;
            instance.fullscreenAd.ctaText.text = s;
        }
        public static void ShowCTA()
        {
            instance.fullscreenAd.Show(true, true);
        }
        
        public Camera blockerCamera;
        public FullScreenAd fullscreenAd;

        /// <summary>
        /// Falls back to Camera.main while blockerCamera is unassigned, and caches whatever it
        /// finds in the field.
        /// </summary>
        public Camera cam
        {
            get
            {
                if (blockerCamera == null)
                    blockerCamera = Camera.main;
                return blockerCamera;
            }
        }

        /// <summary>
        /// games holds every entry of the last parsed list. The static loadedGames holds only those
        /// whose image was already on disk when the list was parsed.
        /// </summary>
        private List<Game> games = new List<Game>();

        public static List<Game> loadedGames = new List<Game>();

        /// <summary>
        /// Set while CoLoadImages runs, so that a second pass waits rather than downloading the
        /// same files at the same time.
        /// </summary>
        private bool loadingImages;

        /// <summary>
        /// Keeps one manager across scene loads. A later duplicate destroys its own GameObject
        /// before it can replace instance.
        /// </summary>
        void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(this.gameObject);
                return;
            }

            DontDestroyOnLoad(this.gameObject);

            instance = this;
        }

        IEnumerator CoInit(string bundle, SupportedPlatform platform)
        {
            CrossPromoManager.platform = platform;

            // The ad container stays hidden until it is explicitly shown.
            fullscreenAd.container.SetActive(false);

            // check persistent path for data
            if (!Directory.Exists(Application.persistentDataPath + "/CrossPromoCache"))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/CrossPromoCache");
            }

            string dataFilePath = Application.persistentDataPath + "/CrossPromoCache/crosspromo.json";

            // load existing file if exists
            if (File.Exists(dataFilePath))
            {
                // The cached copy is parsed first, so games known from an earlier run are usable
                // before the request returns. Only a non-empty JSON array is accepted.
                object data = Json.Deserialize(File.ReadAllText(dataFilePath));
                if (data != null && data is List<object> && ((List<object>)data).Count > 0)
                {
                    ParseData((List<object>)data);
                }
            }

            string url = "https://studio.example/games/x.php?platform=" + platform.ToString() + "&game=" + bundle;

            // The install-tracking flag is sent at most once: only while no game has been played
            // and cp.track still holds its default of 1. The preference is cleared before the
            // request, even if that request then fails.
            if (Stats.GamesPlayed == 0 && PlayerPrefs.GetInt("cp.track", 1) == 1)
            {
                url += "&track_install=1";
                PlayerPrefs.SetInt("cp.track", 0);
            }

            // get fresh data
            WWW www = new WWW(url);
            www.threadPriority = ThreadPriority.Low;
            // Suspends the coroutine until the request completes. On error the message is only
            // logged, and the cached data stays in effect.
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                object data = Json.Deserialize(www.text);
                if (data != null && data is List<object> && ((List<object>)data).Count > 0)
                {
                    // The raw reply is saved only after it parses as a non-empty array, so an
                    // empty or malformed reply never replaces the cache.
                    File.WriteAllText(dataFilePath, www.text);

                    ParseData((List<object>)data);
                }
            }
            else
            {
                Debug.LogError(www.error);
            }
        }

        /// <summary>
        /// Expects every element to be a JSON object, because the cast to a dictionary fails
        /// otherwise.
        /// </summary>
        private void ParseData(List<object> data)
        {

            games.Clear();

            for (int i = 0; i < data.Count; i++)
            {
                Dictionary<string, object> j = (Dictionary<string, object>)data[i];

                Game game = new Game(j);

                games.Add(game);
            }

            // determine loaded games
            loadedGames.Clear();

            // A game counts as loaded when an image was saved for it before (its stored timestamp
            // is non-empty) and the file still exists, even if that timestamp is now stale.
            for (int i = 0; i < games.Count; i++)
            {
                if (!string.IsNullOrEmpty(games[i].lastTimestampFs) && File.Exists(Application.persistentDataPath + "/CrossPromoCache/cp_full_" + games[i].id + ".jpg"))
                {
                    loadedGames.Add(games[i]);
                }
            }

            StartCoroutine(CoLoadImages());

        }

        IEnumerator CoLoadImages()
        {

            // CoInit can call ParseData twice, once for the cache and once for the network reply.
            // The second pass therefore waits here, one frame at a time, until the first has
            // finished.
            while (loadingImages)
            {
                yield return 0;
            }

            loadingImages = true;

            for (int i = 0; i < games.Count; i++)
            {
                // Downloads when the stored timestamp differs from the list's or the file is
                // missing. For example, a game stored with "[initial]" whose list entry now
                // carries a timestamp is fetched again.
                if (games[i].lastTimestampFs != games[i].timestampFs || !File.Exists(Application.persistentDataPath + "/CrossPromoCache/cp_full_" + games[i].id + ".jpg"))
                {
                    string extension = "-" + platform.ToString() + "-fullscreen.jpg";

                    // A screen whose shorter side is under 1024 pixels, such as 750x1334, fetches
                    // the half-size image.
                    if(Mathf.Min(Screen.width, Screen.height) < 1024)
                    {
                        extension = "-" + platform.ToString() + "-fullscreen-half.jpg";
                    }

                    WWW www = new WWW("http://cross.studio.example/" + games[i].id + extension);
                    www.threadPriority = ThreadPriority.Low;
                    yield return www;
                    if (string.IsNullOrEmpty(www.error))
                    {
                        File.WriteAllBytes(Application.persistentDataPath + "/CrossPromoCache/cp_full_" + games[i].id + ".jpg", www.bytes);
                        // The timestamp is stored only after the file is written, so a failed
                        // download is retried on the next parse.
                        games[i].lastTimestampFs = games[i].timestampFs;
                    }
                    else
                    {
                        Debug.LogError(www.error);
                    }

                }
            }



            loadingImages = false;

        }

        void Update()
        {

        }
    }
}

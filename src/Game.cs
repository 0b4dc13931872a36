/*
 * Runs one round-based game loop on a single scene object that holds most of its state in static
 * fields. Start builds two textures for the circle layer. The first Update calls Initialize once,
 * and ClearState resets the round, leaving Level at 0 so nothing plays until StartNewGame sets it
 * to 1. Each Update then sets the camera, applies gyroscope tilt, advances scaled time, runs
 * spawning, scoring and level-ups, resolves collisions, and finally renders rings and dots. Other
 * classes hook in through the on_* callback lists, which are invoked at game start, game over and
 * the game-over menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Game : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// Static, so Initialize runs once per process even if the component is created again.
    /// </summary>
    private static bool Initialized;

    public string bundleID;
    public bool EnablePowerups;

    /// <summary>
    /// Degrees for the current device orientation; NaN until the first Update, so that frame is not
    /// counted as an orientation change.
    /// </summary>
    private static float screen_orientation;
    /// <summary>
    /// Raw accumulated tilt in degrees; read it through gyro_Z, which wraps it.
    /// </summary>
    private static float gyro_Z_;

    public Texture2D texture_GameColors;
    public Color color_Background;

    public static Color color_BackgroundFlash;
    /// <summary>
    /// Seconds left in a background flash; Update counts it down to 0 and blends from
    /// color_BackgroundFlash back toward color_Background.
    /// </summary>
    public static float color_BackgroundFlash_timer;

    public Camera camera_;
    public EffectsLayer el_Circles_bg;
    public EffectsLayer el_Circles;

    /// <summary>
    /// Started becomes true on the first accepted click of a round, and only then does clearing the
    /// coins trigger LevelUp.
    /// </summary>
    public static bool Started;
    public static bool Clicked;

    public static float timeElapsed;
    /// <summary>
    /// Game-time step for this frame: the real frame time capped at 1/15 s, then scaled by
    /// timeRate.
    /// </summary>
    public static float timeDelta;
    /// <summary>
    /// Reset to 1 each frame before active powerups run UpdateLogic_Pre, so a powerup can change
    /// the frame's speed only within that frame.
    /// </summary>
    public static float timeRate;

    public static int tick;

    public AudioClip sfx_coin;

    public AudioClip sfx_thud;

    public AudioClip sfx_destruction;

    public GameObject template_OnHighScore;

    public GameObject object_LevelUp;

    public TextMeshPro object_BonusText;
    public GameObject object_GameOver;

    [SerializeField]
    private ParticleSystem particles_ring;

    /// <summary>
    /// Set to 1 by Initialize; it scales the ring particle emission to 100 per unit.
    /// </summary>
    private float excited;

    public static Bonus bonus;
    public static bool NewHighScore;

    private static EncryptedValue Score_;
    private static EncryptedValue Level_;

    public static Vector2 camera_position;
    /// <summary>
    /// Target offset the camera eases toward; its length shrinks by timeDelta each frame until it
    /// reaches zero.
    /// </summary>
    public static Vector2 camera_shake;

    /// <summary>
    /// Countdown to the next enemy spawn, in game time.
    /// </summary>
    public static float timer_spawn;
    /// <summary>
    /// Game time since the last level-up; ClearState sets it to infinity, and LevelColor uses it to
    /// time the colour change.
    /// </summary>
    public static float timer_thislevel;

    /// <summary>
    /// Previous Euler angles of the editor's Gyro object, used to turn its rotation into per-frame
    /// motion.
    /// </summary>
    private static Vector3 gyro_prev;
    #endregion

    #region Prefixed fields

    private static bool EnableGyroscope_ = false;

    #endregion

    #region Events

    /// <summary>
    /// Callback lists run in insertion order by the gameover setter, by Update when the game-over
    /// menu opens, and by StartNewGame.
    /// </summary>
    public static List<System.Action> on_GameOver = new List<System.Action>();

    public static List<System.Action> on_GameOverMenu = new List<System.Action>();

    public static List<System.Action> on_GameStarted = new List<System.Action>();

    public static List<System.Action> on_AchievementAchieved = new List<System.Action>();

    #endregion

    #region Debug

    public static string debug_string = string.Empty;

    #endregion

    public static System.Random random = new System.Random();

    #region Properties

    public static Game Instance
    {
        get;
        private set;
    }

    private static bool CanEnableGyroscope
    {
        // The editor counts as supported so the gyroscope path can be exercised without a device.
        get { return Application.isEditor || SystemInfo.supportsGyroscope; }
    }

    private static bool EnableGyroscope
    {
        get
        {
            return EnableGyroscope_ && CanEnableGyroscope;
        }
        // When gyroscope tilt is turned on, this locks the screen to the current device
        // orientation and turns auto-rotation off. Turning it off restores auto-rotation. On
        // unsupported hardware the call does nothing, and even the stored flag stays unchanged.
        set
        {
            if (!CanEnableGyroscope)
                return;

            EnableGyroscope_ = value;

            Screen.autorotateToLandscapeLeft = !value;
            Screen.autorotateToLandscapeRight = !value;
            Screen.autorotateToPortrait = !value;
            Screen.autorotateToPortraitUpsideDown = !value;
            Screen.orientation = value ? (ScreenOrientation)Input.deviceOrientation : ScreenOrientation.AutoRotation;

            Input.gyro.enabled = value;
            Input.gyro.updateInterval = 1f / 60f;
        }
    }

    public static float gyro_Z
    {
        // The value wraps into [0, 360): for example, a raw value of -30 gives (-30 + 360) % 360 =
        // 330. The value is 0 whenever the gyroscope is off.
        get { return EnableGyroscope ? (gyro_Z_ % 360f + 360f) % 360f : 0f; }
        set { gyro_Z_ = EnableGyroscope ? value : 0f; }
    }

    public static Camera camera
    {
        get { return Instance.camera_; }
    }

    public static bool Playing
    {
        get { return Level > 0 && !gameover; }
    }

    public static AudioSource sfx
    {
        get { return Instance.GetComponent<AudioSource>(); }
    }

    public static float radius
    {
        // Half the diagonal of the visible area, which is the distance from the view centre to a
        // corner.
        get { return Mathf.Sqrt(Misc.sq(height * 0.5f) + Misc.sq(width * 0.5f)); }
    }
    public static float height
    {
        get { return camera.orthographicSize * 2; }
    }
    public static float width
    {
        // Height times the screen aspect ratio, in world units.
        get { return height * ((float)Screen.width / Screen.height); }
    }
    public static AABB bounds
    {
        get { return new AABB(Vector2.zero, width, height); }
    }

    public static float random_f
    {
        get { return (float)random.NextDouble(); }
    }

    public static Color RingColor
    {
        // During game over, once the menu animation reaches 0.5, the ring blends from a red-orange
        // toward white. Before that, it uses the level colour.
        get
        {
            if (gameover && Menu.animation >= 0.5f)
            {
                Color c = new Color(1f, 0.25f, 0.15f);
                return Color.Lerp(c, Color.white, Lerp.Normalize(Menu.animation, 1f, 0.5f));
            }

            return LevelColor;
        }
    }
    public static Color LevelColor
    {
        // Colours change every two levels. At level 3, level_start and level_next are both 1, so
        // colour 1 is used. At level 4 they are 1 and 2, so the index slides from 1 toward 2. The
        // clamp argument is timer_thislevel * 3 - 1.5, which stays at 0 until 0.5 s after the
        // level-up and reaches 1 at about 0.83 s. Game over and an active menu then blend toward
        // red-orange and the menu colour.
        get
        {
            const int levelthreshold = 2;

            int level = Math.Max(1, Level);
            int level_start = (level - 1) / levelthreshold;
            int level_next = level / levelthreshold;

            float lerp = (level_start != level_next) ?
                Lerp.Linear(Mathf.Clamp01(timer_thislevel * 3f - 3 / 2f), 0f, 1f) :
                0f;

            Color color = GetLevelColor(level_start + lerp);
            Color c = new Color(1f, 0.25f, 0.15f);

            Color finalColor = color;

            if (gameover)
                finalColor = Misc.LerpWithFlash(finalColor, c, gameover_timer / 0.5f, 0.5f);

            if (Menu.active)
                finalColor = Misc.LerpWithFlash(finalColor, Menu.color, 1f - Menu.animation, 0.5f);

            return finalColor;
        }
    }
    /// <summary>
    /// The texture row holds six colour bands. The index wraps into [0, 6), and negative values are
    /// shifted up. A fractional index picks an in-between column: with a 60-pixel texture, an index
    /// of 1.5 reads pixel 15.
    /// </summary>
    public static Color GetLevelColor(float index)
    {
        index %= 6;
        if (index < 0)
            index += 6;

        Texture2D t = Instance.texture_GameColors;
        float f = t.width / 6f;

        return t.GetPixel(Mathf.FloorToInt(f * index), 0);
    }

    public static bool gameover
    {
        // Game over is encoded as gameover_time being a number, not NaN. Only ClearState clears
        // it.
        get { return !float.IsNaN(gameover_time); }
        // Only true may be assigned, and false throws. Repeated true assignments do nothing, so
        // the callbacks, powerup shutdown and sound run once per round.
        private set
        {
            if (!value)
                throw new InvalidOperationException();

            if (!gameover)
            {
                Debug.Log("Game over: " + Time.time + "s");

                gameover_time = Time.time;

                foreach (System.Action a in on_GameOver)
                    a();

                foreach (Powerup p in Powerup.Manager.All)
                {
                    // Each powerup is deactivated, and any that is not already killed is killed
                    // with no killer.
                    p.Deactivate();

                    if (!p.Killed)
                        p.KilledBy(null);
                }

                MenuButtonReturn.disabled = false;

                SoundManager.Play(SoundManager.SoundEvent.GameOver, 1f);
            }
        }
    }
    public static int Score
    {
        get { return Score_.v; }
        // The average-score bonus fires only on the change that first reaches the average from
        // below, after at least 10 games and above a score of 5. Listeners are told the previous
        // score only when the score rises, so resetting to 0 notifies no one.
        private set
        {
            if (value > 5 && Score < Stats.AverageScore && value >= Stats.AverageScore && Stats.GamesPlayed >= 10)
            {
                SoundManager.Play(SoundManager.SoundEvent.Bonus_AboveAverage, 1f);
                HUD.ShowBonusText("AVERAGE SCORE");
            }

            int preval = Score_.v;
            Score_.v = value;

            if (value > preval)
            {
                Powerup.Manager.OnScoreChange(preval);
                Achievements.OnScoreChange(preval);
            }
        }
    }
    public static int Level
    {
        get { return Level_.v; }
        private set { Level_.v = value; }
    }

    /// <summary>
    /// NaN means no game over in this round, which also makes gameover_timer NaN, and every
    /// comparison on it false.
    /// </summary>
    private static float gameover_time = float.NaN;
    public static float gameover_timer
    {
        get { return Time.time - gameover_time; }
    }
    #endregion

    #region Spawning variables
    public static Queue<Powerup> spawn_powerups = new Queue<Powerup>();
    #endregion

    public string appStoreID = "APP_STORE_ID";

    public static StoredValue vibrate_enabled_ = new StoredValue("Settings.vibrate_enabled");
    public static bool vibrate_enabled
    {
        // The stored value is an integer flag where 0 means off. Devices without vibration always
        // report off.
        get { return SystemInfo.supportsVibration && vibrate_enabled_.v != 0; }
        set { vibrate_enabled_.v = value ? 1 : 0; }
    }

    private static bool iOS_notificationsrequested = false;

    #region Game events

    /// <summary>
    /// Line texture: 512 by 1 and white, except the last 64 columns, 448 to 511. Each of those
    /// columns is set to 1 minus a quarter of an easing curve of its position across that range.
    /// </summary>
    public void Start()
    {
        Instance = this;

        // create line texture
        {
            TextureCreator tc = new TextureCreator(width: 512, height: 1, bpp: 8, wrap: true);

            // init with all white
            tc.SetAllPixels(1f);

            const int linecount = 64;
            for (int i = 0; i < linecount; i++)
            {
                float t = (i / (float)linecount);

                int px = 512 - linecount + i;
                tc.SetPixel(px, 0, 1f - Lerp.quadraticInOut(t) * 0.25f);
            }

            Texture2D tLine = tc.Apply();

            el_Circles.texture = tLine;
            // create line texture (end)
        }

        // create texture noise
        {
            // The noise texture has 256 by 256 pixels, each with independent random RGBA values
            // from the shared random generator.
            TextureCreator tc = new TextureCreator(256, 256, 32,
                wrap: false);

            for (int x = 0; x < 256; x++)
            {
                for (int y = 0; y < 256; y++)
                {
                    tc.SetPixel(x, y, new Color(
                        (float)random.NextDouble(),
                        (float)random.NextDouble(),
                        (float)random.NextDouble(),
                        (float)random.NextDouble()));
                }
            }

            Texture2D tNoise = tc.Apply();
            el_Circles.material.SetTexture("_NoiseTex", tNoise);
        }
        // create texture noise (end)

        Shader.WarmupAllShaders();
    }

    private void Initialize()
    {
        if (Initialized)
            return;

        Initialized = true;

        Debug.Log("Game.Initialize()");

        // These keys are removed on every editor run.
        if (Application.isEditor)
        {
            // reset social (for testing)
            PlayerPrefs.DeleteKey("UI.clicked.Twitter");
            PlayerPrefs.DeleteKey("UI.clicked.Rate");
            PlayerPrefs.DeleteKey("UI.clicked.Facebook");
            // reset social (end)
        }

        // High-density screens get a smaller bevel on both circle layers.
        if (Screen.dpi > 250)
        {
            el_Circles_bg.material.SetFloat("_BevelMultiplier", 0.125f);
            el_Circles.material.SetFloat("_BevelMultiplier", 0.125f);
        }

        // Stored values are set up before ClearState resets the round.
        StoredValue.Manager.Initialize();

        tick = 0;
        ClearState();

        excited = 1f;

        Application.targetFrameRate = 60;

        // NaN makes the first Update treat the previous orientation as equal to the current one,
        // so gyro_Z does not jump.
        screen_orientation = float.NaN;
        // Reassigning the stored flag re-runs the setter's screen and gyroscope setup.
        EnableGyroscope = EnableGyroscope_;

        on_GameStarted.Add(delegate()
        {
            Debug.Log("Game Started");
        });

        on_GameOverMenu.Add(delegate()
        {
        });
    }

    public void OnApplicationFocus(bool state)
    {
        // When the app regains focus during game over, the menu is shown again.
        if (state)
        {
            if (gameover)
                Menu.Activate(true);
        }
    }

    public static void ClearState()
    {
        Debug.Log("Game.ClearState()");

        gameover_time = float.NaN;

        // Both loops end only if Unspawn removes the dot from its collection. Queued powerups are
        // released first.
        while (spawn_powerups.Count > 0)
        {
            DotManager.Unspawn(spawn_powerups.Dequeue());
        }

        while (DotManager.all.Count > 0)
        {
            DotManager.Unspawn(DotManager.all[0]);
        }

        // Setting the score to 0 passes through the Score setter. The value does not rise, so no
        // listeners are notified.
        Score = 0;
        Level = 0;

        NewHighScore = false;

        bonus = new Bonus();
        bonus.Reset();

        Clicked = false;
        Started = false;

        timeElapsed = 0f;
        timeDelta = 0f;
        timeRate = 1f;

        camera_position = Vector3.zero;
        camera_shake = Vector3.zero;

        color_BackgroundFlash = Color.white;
        color_BackgroundFlash_timer = 0f;

        timer_spawn = 0f;
        timer_thislevel = float.PositiveInfinity;
        // Each round starts with one new player dot.
        DotManager.Create<PlayerDot>();
    }

    public void Update()
    {
        if (!Initialized)
            Initialize();

        List<Dot> dots = DotManager.all;

        #region Camera
        const float camerasize = 1.5f;
        float aspectratio = (float)Screen.width / Screen.height;

        // The 1/aspect term keeps the visible width at least 3 world units (2 * 1.5). On a 9:16
        // portrait screen, 1/aspect is about 1.78, so the size is about 2.67.
        float orthosize = Mathf.Max(Lerp.Linear(Menu.animation, 1.25f, 1f), 1f / aspectratio) * camerasize;

        camera.orthographicSize = orthosize;

        color_BackgroundFlash_timer = Mathf.Max(0f, color_BackgroundFlash_timer - Time.deltaTime);
        camera.backgroundColor = Color.Lerp(color_Background, color_BackgroundFlash,
            Lerp.Normalize(color_BackgroundFlash_timer, 0f, 0.25f));
        #endregion

        #region Gyro events

        float prev_orientation = screen_orientation;

        screen_orientation = 0f;
        switch (Input.deviceOrientation)
        {
            case DeviceOrientation.Portrait:
                screen_orientation = 0f;
                break;

            case DeviceOrientation.PortraitUpsideDown:
                screen_orientation = 180f;
                break;

            case DeviceOrientation.LandscapeLeft:
                screen_orientation = 90f;
                break;

            case DeviceOrientation.LandscapeRight:
                screen_orientation = 270f;
                break;
        }

        // orientation changed events
        if (float.IsNaN(prev_orientation))
            prev_orientation = screen_orientation;
        #endregion

        if (EnableGyroscope)
        {
            // An orientation change shifts the tilt by the difference between the old and new
            // orientation angles.
            gyro_Z -= prev_orientation - screen_orientation;

            // The rotation rate is scaled by the game step, not real time, then converted to
            // degrees.
            Vector3 motion = -Input.gyro.rotationRate * Game.timeDelta;

            motion.x = Misc.ToDegrees(motion.x);
            motion.y = Misc.ToDegrees(motion.y);
            motion.z = Misc.ToDegrees(motion.z);

            // In the editor, motion is the frame-to-frame change in the local angles of a
            // GameObject named Gyro, which is created if it is missing.
            if (Application.isEditor)
            {
                GameObject emu = GameObject.Find("Gyro");
                if (emu == null)
                    emu = new GameObject("Gyro");

                motion = emu.transform.localEulerAngles - gyro_prev;
                gyro_prev = emu.transform.localEulerAngles;
            }

            gyro_Z += motion.z;

            transform.localEulerAngles = new Vector3(0f, 0f, gyro_Z);
            Menu.instance.transform.localEulerAngles = new Vector3(0f, 0f, gyro_Z);
        }

        #region Camera rotation events

        {
            int layermask_portrait = LayerMask.GetMask("Portrait");
            int layermask_landscape = LayerMask.GetMask("Landscape");

            // Both orientation layers are cleared, then only the one matching the current screen
            // shape is drawn.
            camera.cullingMask &= ~(layermask_portrait | layermask_landscape);
            if (Screen.width > Screen.height) // landscape
                camera.cullingMask |= layermask_landscape;
            else // portrait
                camera.cullingMask |= layermask_portrait;
        }

        #endregion

        #region Timers
        tick++;

        timeRate = 1f;

        foreach (Powerup powerup in Powerup.Manager.AllActive)
            powerup.UpdateLogic_Pre();

        timeDelta = Mathf.Min(1f / 15f, Time.deltaTime) * timeRate;
        timeElapsed += timeDelta;

        HID.Process();

        sfx.pitch = timeRate;

        // Two seconds after game over, either quick play restarts at once, or the menu callbacks
        // run and the menu opens.
        if (gameover_timer > 2f && !Menu.active)
        {
            if (Menu.quickplay_enabled)
                StartNewGame();
            else
            {
                foreach (System.Action a in on_GameOverMenu)
                    a();

                Menu.Activate(false);
            }
        }
        #endregion

        #region Game logic

        if (Playing)
        {
            // An empty coin field at least halfway into the menu animation means the ring was
            // cleared. The first fill of a round does not level up because Started is still false.
            // Sixteen coins are placed at 1/32, 3/32, … 31/32 around the circle.
            if (Coin.spawned_count == 0 &&
                Menu.animation > 0.5f)
            {
                if (Started)
                    LevelUp();

                SoundManager.Play(SoundManager.SoundEvent.CoinSpawn, 1f);

                for (float pos = 0f; pos < 1f; pos += 1f / 16f)
                {
                    Coin coin = DotManager.Create<Coin>();

                    coin.position_circle = pos + 1f / 32f;
                }
            }

            // game update logic
            if (Menu.NotVisible)
            {
                // A click counts only during play, on the frame the button goes down, and not just
                // after menu interaction. While the return button is visible, a click that hits
                // any physics collider is ignored.
                Clicked = !gameover && Input.GetMouseButtonDown(0) && !MenuButton.InteractingRecently;
                if (Clicked && MenuButtonReturn.visible)
                {
                    RaycastHit hit;
                    Clicked &= !(Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit));
                }

                timer_thislevel += timeDelta;

                if (!Started && Clicked)
                    Started = true;

                // check if no players remain
                if (PlayerDot.spawned_count == 0)
                {
                    Debug.Log("No players remaining");
                    gameover = true;
                }

                // create new enemies
                if (Enemy.spawned_count < Mathf.Min(5, (Level / 4) + 3))
                {
                    timer_spawn -= timeDelta;
                    if (timer_spawn <= 0)
                    {
                        timer_spawn = 2.5f * Mathf.Pow(0.95f, Level);

                        DotManager.Create<Enemy>();
                    }
                }
            }

            // Fires once per round when the score first passes the stored best, but not in the
            // very first game.
            if (Score > Stats.HighestScore && Stats.GamesPlayed > 0 && !NewHighScore)
            {
                NewHighScore = true;
                Instantiate(template_OnHighScore);

                HUD.ShowBonusText("NEW HIGHSCORE!");
                SoundManager.Play(SoundManager.SoundEvent.Bonus_NewHighScore, 1f);
            }
        }

        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].UpdatePosition(timeDelta);
        }

        bonus.UpdateLogic();

        // This runs backwards so dots can remove themselves. If the list shrinks, the index clamps
        // to the new last element rather than skipping or overrunning.
        for (int i = dots.Count - 1; i >= 0; i = Math.Min(i - 1, dots.Count - 1))
            dots[i].UpdateLogic();
        #endregion

        #region Update movement
        Stack<Dot> dots_collidable = new Stack<Dot>(DotManager.all.Count);
        List<Dot> dots_coin = new List<Dot>(DotManager.all.Count);
        List<Dot> dots_powerup = new List<Dot>(DotManager.all.Count);

        // Only collidable dots are pushed, so enumerating the stack visits them from the end of
        // DotManager.all toward its start.
        foreach (Dot dot in DotManager.all)
        {
            if (!dot.canCollide)
                continue;

            // the order of objects in `dots_collidable' matters.
            dots_collidable.Push(dot);
        }

        foreach (Dot d in dots_collidable)
        {
            if (d is PlayerDot)
            {
                // Only player dots test for collisions, and each one tests every collidable dot.
                // Coins and landed powerups are gathered instead and spread apart below.
                foreach (Dot o in dots_collidable)
                {
                    if (d.TestCollision(o))
                    {
                        d.ResolveCollision(o);
                    }
                }
            }
            else if (d is Coin)
            {
                dots_coin.Add(d);
            }
            else
                if (d.Landed && d is Powerup)
                {
                    dots_powerup.Add(d);
                }
        }

        Dot.SpreadDotsApart(dots_coin);
        Dot.SpreadDotsApart(dots_powerup);

        {
            int i = dots.Count;

            while (i-- > 0)
                dots[i].UpdateAppearence();
        }
        #endregion

        #region Misc.

        // The game-over object is shown only while the menu animation is above 0.
        object_GameOver.SetActive(gameover && Menu.animation > 0f);

        particles_ring.startColor = RingColor;
        particles_ring.emissionRate = excited * 100f;

        // do camera shake thing
        Vector2 camera_adshift = Vector2.zero;

        // shift the camera down in landscape while ads are enabled
        if (Screen.width > Screen.height && !AdManager.ads_disabled)
        {
            camera_adshift.y -= 0.2f * (1f - Menu.animation);
        }

        // The camera eases toward the shake target at rate 4 per game second while the target
        // shrinks toward zero.
        camera_position = Vector2.Lerp(camera_position, camera_shake, timeDelta * 4f);
        camera_shake = camera_shake.normalized * Mathf.Max(0f, camera_shake.magnitude - timeDelta);

        camera.transform.localPosition = new Vector3(
             camera_adshift.x + camera_position.x,
             camera_adshift.y + camera_position.y,
             camera.transform.localPosition.z);
        #endregion

        Render();
    }

    /// <summary>
    /// Both circle layers receive the background colour before rings and dots add their geometry.
    /// </summary>
    private void Render()
    {
        el_Circles_bg.material.SetColor("_BGcolor", camera.backgroundColor);
        el_Circles.material.SetColor("_BGcolor", camera.backgroundColor);

        foreach (Ring ring in Ring.activerings)
            ring.Draw();

        for (int i = 0; i < DotManager.all.Count; i++)
        {
            DotManager.all[i].Draw();
        }
    }

    public static void PlaySound(AudioClip sound, float volume = 1f)
    {
        if (sound == null)
            return;

        // Written as a negated comparison so a NaN volume is skipped as well as zero or negative
        // ones.
        if (!(volume > 0f))
            return;

        sfx.PlayOneShot(sound, volume);
    }

    public static Vector2 MapToScreen(Vector2 map_xy)
    {
        return camera.WorldToScreenPoint(map_xy);
    }

    public static Vector2 ScreenToMap(Vector2 xy)
    {
        return camera.ScreenToWorldPoint(xy);
    }

    public static void DrawCircle(Color color, Vector2 center, float radius, float insideradius = 0f,
        float Z = 0, bool transparent_hole = true)
    {
        // Positive Z values go to the background layer, and everything else to the foreground
        // layer.
        EffectsLayer el = Z > 0 ? Instance.el_Circles_bg : Instance.el_Circles;
        DrawCircle(el, color, center, radius, insideradius, Z, transparent_hole);
    }
    public static void DrawCircle(EffectsLayer el, Color color, Vector2 center, float radius, float insideradius = 0f,
        float Z = 0, bool transparent_hole = true)
    {
        // The vertex ring is drawn 5% larger than the circle, while the tangent mask carries the
        // unscaled radius, the inner radius, a hole flag (0 for a transparent hole) and NaN.
        const float bloom = 1.05f;

        MeshBuffer circles = el.mesh;
        var mask = new Vector4(radius,
            insideradius,
            transparent_hole ? 0f : 1f,
            float.NaN);

        const int count = 12;
        radius *= bloom;
        for (int i = 0; i < count; i++)
        {
            // The angle runs from 0 to exactly 2π over the 12 vertices, so the first and last
            // vertex coincide.
            Vector2 normal = Misc.ToNormal((i / (float)(count - 1)) * Mathf.PI * 2);

            Vector3 pos = center + normal * radius;

            pos.z = Z;

            int j = circles.AddVertex(pos, normal * radius, color);
            circles.tangents[j] = mask; // this must go here, because AddVertex clears values outside of vertex, uv, and color
        }

        circles.AddTriangleFan(count - 1, true);
    }

    public static FloatingText AddScoreText(string str, Vector2 xy, float scale = 1f)
    {
        FloatingText o = HUD.ShowFloatingText(str, xy);
        o.transform.localScale *= scale;
        return o;
    }

    public static FloatingText AddScoreText(string str, Vector2 xy, Color color, float scale = 1f)
    {
        FloatingText o = AddScoreText(str, xy, scale);
        o.color = color;

        return o;
    }
    #endregion

    private static void LevelUp()
    {
        Level++;

        Achievements.LeveledUp();

        timer_thislevel = 0f;

        SoundManager.Play(SoundManager.SoundEvent.LevelUp, 1f);

        GameObject o = Instantiate(Instance.object_LevelUp);
        o.transform.parent = Instance.transform;

        Powerup.Manager.OnLevelUp();

        Ring.Create();
    }

    #region Functions
    /// <summary>
    /// ClearState leaves Level at 0. Setting it to 1 is what makes Playing true.
    /// </summary>
    public static void StartNewGame()
    {
        Debug.Log("Starting new game");

        ClearState();
        Level = 1;

        Ring.Create();

        foreach (System.Action a in on_GameStarted)
            a();
    }
    #endregion

    public struct ScoreItem
    {
        public PlayerDot player;
        public int value;

        public float multiplier_bonus;

        public Vector2 xy;

        /// <summary>
        /// Adds value times a multiplier to Score. The multiplier is 1 + multiplier_bonus plus the
        /// player's extra multiplier above 1. Fractions round up with a probability equal to the
        /// fraction: a value of 3 at multiplier 1.5 gives 4.5, which adds 5 or 4 with equal odds.
        /// The floating text shows the unmultiplied value and, when the multiplier is above 1, a
        /// subtext such as "x1.5".
        /// </summary>
        public void Activate(bool force_display = false)
        {
            float multiplier = multiplier_bonus + 1f;
            if (player != null)
                multiplier += player.ScoreMultiplier - 1f;

            float fScore = value * multiplier;

            if (fScore % 1 > Game.random_f)
                fScore = Mathf.Ceil(fScore);
            else
                fScore = Mathf.Floor(fScore);

            Game.Score += (int)fScore;

            if (fScore > 1 || force_display)
            {
                float scale = Lerp.sineInOut(value / 128f, 1f, 1.5f);
                FloatingText o = Game.AddScoreText("+" + value, xy, scale);

                if (multiplier > 1)
                    o.subtext = "x" + multiplier.ToString("0.#");
            }
        }
    }
}

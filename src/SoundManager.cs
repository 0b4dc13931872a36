/*
 * Plays sound effects by SoundEvent, each through a small pool of AudioSources built from
 * inspector definitions, and honours a stored mute setting. Awake turns each definition into a
 * Sound with amount sources. Play looks up an event's Sound, which cycles through its sources so
 * that overlapping plays do not cut each other off. Voice sounds queue one after another through
 * the shared voiceDelay, which Update counts down to zero. A definition's extraSound chains a
 * second event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static StoredValue mute_ = new StoredValue("Settings.mute");
    /// <summary>
    /// Stored in mute_ as 1 for muted and 0 otherwise.
    /// </summary>
    public static bool mute { get { return mute_.v != 0; } set { mute_.v = value ? 1 : 0; } }
    /// <summary>
    /// Static, so entries outlive any one SoundManager. A repeated event keeps its first definition
    /// and only logs a warning.
    /// </summary>
    protected static Dictionary<SoundEvent, Sound> sounds = new Dictionary<SoundEvent, Sound>();

    public static SoundManager instance { get; private set; }
    public float voiceDelay = 0;
    public List<SoundDefinition> definitions;

    public float volume_adjustment = 1;

    // Use this for initialization
    void Awake()
    {
        instance = this;
        for (int i = 0; i < definitions.Count; i++)
        {
            if (sounds.ContainsKey(definitions[i].soundEvent))
                Debug.LogWarning("Duplicate sound entry : " + definitions[i].soundEvent);
            else
                sounds.Add(definitions[i].soundEvent, new Sound(definitions[i]));
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (voiceDelay > 0)
        {
            voiceDelay -= Time.deltaTime;
            if (voiceDelay < 0)
                voiceDelay = 0;
        }
    }

    /// <summary>
    /// Intercept events also play PlayerLand, and PlayerLand or EnemyKilled stops PlayerJump. Those
    /// two lookups index the dictionary directly, so those events must be defined, while an
    /// undefined requested event is simply skipped.
    /// </summary>
    public static void Play(SoundEvent type, float power = 1)
    {
        if (mute)
            return;

        if (type == SoundEvent.EnemyIntercepted || type == SoundEvent.EnemyInterceptedPerfectly)
        {
            sounds[SoundEvent.PlayerLand].Play();
        }

        if (type == SoundEvent.PlayerLand || type == SoundEvent.EnemyKilled)
        {
            sounds[SoundEvent.PlayerJump].Stop();
        }

        if (sounds.ContainsKey(type))
            if (type == SoundEvent.CoinCollected)
            {
                // The pitch rises by a factor of 1.059 for every 16 coins in a streak, and the
                // volume argument climbs from 1 toward 2 within each block. For example, a streak
                // of 20 gives level 1, pitch 1.059^2 ≈ 1.121 and volume 1.25.
                var level = Bonus.coinstreak / 16;
                sounds[type].Play(Mathf.Pow(1.059f, level + 1), 1 + ((Bonus.coinstreak % 16f) / 16f));
            }
            else
                sounds[type].Play();
    }

    /// <summary>
    /// amount sets how many AudioSources are created, and so how many plays can overlap before the
    /// oldest source is reused.
    /// </summary>
    [System.Serializable]
    public class SoundDefinition
    {
        public SoundEvent soundEvent;
        public SoundEvent extraSound;
        public AudioClip clip;
        public bool isVoice;
        public int amount = 1;
        public float volume = 1;
    }

    public class Sound
    {
        public List<AudioSource> sources = new List<AudioSource>();
        public int index;
        public float volume;
        public SoundManager.SoundDefinition definition;
        /// <summary>
        /// Without a clip the Sound keeps an empty source list and a null definition, and its Play
        /// then returns at once.
        /// </summary>
        public Sound(SoundDefinition definition)
        {
            if (definition.clip == null)
                return;


            this.definition = definition;

            volume = definition.volume;

            for (int i = 0; i < definition.amount; i++)
            {
                var gameObject = new GameObject("SFX " + definition.clip.name);
                var audioSource = gameObject.AddComponent<AudioSource>();
                audioSource.clip = definition.clip;
                sources.Add(audioSource);
            }
        }

        /// <summary>
        /// The volume argument multiplies the definition volume and volume_adjustment; for example,
        /// 0.8 * 1.25 * 1 = 1.0.
        /// </summary>
        public void Play(float pitch = 1, float volume = 1)
        {
            if (sources.Count == 0)
                return;

            float delay = 0;
            // A voice clip waits for the delay already queued, then extends it by its own length
            // minus 0.2 s. For example, two 1.5 s voices played together start 1.3 s apart.
            if (definition.isVoice)
            {
                delay = instance.voiceDelay;
                instance.voiceDelay += sources[0].clip.length - 0.2f;
            }


            sources[index].volume = this.volume * instance.volume_adjustment * volume;
            sources[index].pitch = pitch;
            if (delay > 0)
                sources[index].PlayDelayed(delay);
            else
                sources[index].Play();
            // Round-robin: with amount 3, plays use sources 0, 1 and 2, then 0 again.
            index++;
            if (index >= sources.Count)
                index = 0;

            // Goes back through the static Play, so mute and the special cases also apply to the
            // chained event.
            if (definition.extraSound != SoundEvent.Null)
                SoundManager.Play(definition.extraSound);
        }
        public void Stop()
        {
            for (int i = 0; i < sources.Count; i++)
            {
                sources[i].Stop();
            }
        }
    }
    public enum SoundEvent
    {
        Null,
        Click,
        PlayerJump,
        PlayerLand,
        PlayerKilled,
        EnemyLand,
        EnemyKilled,
        EnemyKilledPerfectly,
        CoinCollected,
        LevelUp,
        GameStart,
        GameOver,
        CoinSpawn,
        EnemyIntercepted,
        EnemyInterceptedPerfectly,
        Bonus_Double,
        Bonus_Triple,
        Bonus_Smashing,
        Bonus_HalfWayRound,
        Bonus_FullCircle,
        Bonus_AboveAverage,
        Bonus_NewHighScore,
    }
}

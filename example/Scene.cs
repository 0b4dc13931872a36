/*
 * Assembles in code the object graph that a loaded Unity scene would hold, and hands the caller
 * references to the parts it drives. Build makes a Scene and runs BuildAll. BuildAll creates each
 * top-level object through Root, which leaves it inactive and records it in roots, and each
 * descendant through Child, then adds components and fills their inspector fields. Only at the end
 * does it activate the recorded roots, so components wake with their fields already set. Templates
 * hang under a separate inactive Prefabs object that is never recorded, so it stays inactive. The
 * buttons dictionary and returnButton let a caller find click targets by name and project them to
 * screen pixels.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CrossPromo;
using TMPro;
using UnityEngine;

/// <summary>
/// Builds in code the scene that the Unity scene file would hold: its objects, their components
/// and inspector fields. Art is blank placeholders. The example and the tests both start here.
/// </summary>
public class Scene
{
    /// <summary>
    /// Game through fullscreenAd are components that BuildAll creates, kept so callers can reach
    /// them after Build returns.
    /// </summary>
    public Game game;
    public Menu menu;
    public Camera camera;
    public TwitterManager twitter;
    public FullScreenAd fullscreenAd;
    public GameObject returnButton;
    /// <summary>
    /// Filled by Button and keyed by the name it was given, such as "Play" or "Rate"; a repeated
    /// name replaces the earlier entry.
    /// </summary>
    public readonly Dictionary<string, GameObject> buttons = new Dictionary<string, GameObject>();

    /// <summary>
    /// Holds only objects made by Root; BuildAll activates them in this order once everything is
    /// wired.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// Parent of every template; it is created inactive and is never added to roots, so its
    /// children never wake.
    /// </summary>
    GameObject prefabs;

    /// <summary>
    /// crossPromoExample puts the plug-in's own example script where CrossPromoInit would be.
    /// </summary>
    public static Scene Build(bool crossPromoExample = false)
    {
        Scene s = new Scene();
        s.BuildAll(crossPromoExample);
        return s;
    }

    void BuildAll(bool crossPromoExample)
    {
        // Templates stay under an inactive root, as prefabs do.
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        GameObject cameraObject = Root("Main Camera", new Vector3(0, 0, -10));
        cameraObject.tag = "MainCamera";
        camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        // Orthographic size is half the visible height, so the view spans 5.34 world units from
        // top to bottom.
        camera.orthographicSize = 2.67f;

        // The layers clear themselves in Update, so they come before everything that draws.
        EffectsLayer circles_bg = Layer("Circles BG", 1f, "Background");
        // Circles BG sits one unit behind Circles (z 1 against 0) and sorts on the Background
        // layer.
        EffectsLayer circles = Layer("Circles", 0f, "Default");

        GameObject gameObject = Root("Game", Vector3.zero);
        game = gameObject.AddComponent<Game>();
        gameObject.AddComponent<AudioSource>();
        game.bundleID = "com.example.game";
        game.EnablePowerups = true;
        game.texture_GameColors = Palette();
        game.color_Background = new Color(0.1f, 0.1f, 0.12f);
        game.camera_ = camera;
        game.el_Circles_bg = circles_bg;
        game.el_Circles = circles;
        // Each Clip is silent; 0.1 s at 44100 Hz gives 4410 mono samples.
        game.sfx_coin = Clip("coin", 0.1f);
        game.sfx_thud = Clip("thud", 0.1f);
        game.sfx_destruction = Clip("destruction", 0.1f);
        // The high-score, level-up and bonus-text templates are built under the inactive Prefabs
        // root, while object_GameOver further down is a child of Game instead.
        game.template_OnHighScore = HighScorePrefab();
        game.object_LevelUp = Text(prefabs.transform, "LevelUp", "LEVEL UP", Vector3.zero, typeof(TemporaryLifespan), typeof(MatchRingColor), typeof(OrientedToScene)).gameObject;
        game.object_LevelUp.GetComponent<TemporaryLifespan>().lifespan = 1.5f;
        // The bonus text lives 1 s, and the DynamicAlpha delay and fade set below add up to that
        // same 1 s.
        game.object_BonusText = Text(prefabs.transform, "BonusText", "", Vector3.zero, typeof(TemporaryLifespan), typeof(DynamicAlpha));
        game.object_BonusText.GetComponent<TemporaryLifespan>().lifespan = 1f;
        DynamicAlpha fade = game.object_BonusText.GetComponent<DynamicAlpha>();
        fade.time_delay = 0.5f;
        fade.time_fade = 0.5f;
        game.object_GameOver = Text(gameObject.transform, "GameOver", "GAME OVER", new Vector3(0, 0.5f, 0)).gameObject;
        ParticleSystem ring_particles = Child(gameObject.transform, "Ring Particles", Vector3.zero).AddComponent<ParticleSystem>();
        ring_particles.loop = true;
        // particles_ring is not public, so it is assigned by name through Set.
        Set(game, "particles_ring", ring_particles);

        DotManager dots = gameObject.AddComponent<DotManager>();
        // Every public ParticleSystem field of DotManager gets its own template under Prefabs; a
        // field whose name contains "trail" or "excited" gets a looping one, so
        // particle_player_trail_template would loop and particle_player_death_template would not.
        foreach (FieldInfo f in typeof(DotManager).GetFields())
        {
            if (f.FieldType == typeof(ParticleSystem))
                f.SetValue(dots, Particles(f.Name, f.Name.Contains("trail") || f.Name.Contains("excited")));
        }

        gameObject.AddComponent<Stats>();
        gameObject.AddComponent<Achievements>();
        gameObject.AddComponent<GlobalCounter>();

        SoundManager sound = gameObject.AddComponent<SoundManager>();
        sound.definitions = new List<SoundManager.SoundDefinition>();
        // One definition per SoundEvent value except Null; names starting with "Bonus_" are voice
        // lines with a 1 s clip (44100 samples), and the rest get 0.1 s.
        foreach (SoundManager.SoundEvent e in Enum.GetValues(typeof(SoundManager.SoundEvent)))
        {
            if (e == SoundManager.SoundEvent.Null) continue;
            SoundManager.SoundDefinition d = new SoundManager.SoundDefinition();
            d.soundEvent = e;
            d.isVoice = e.ToString().StartsWith("Bonus_");
            d.clip = Clip(e.ToString(), d.isVoice ? 1f : 0.1f);
            sound.definitions.Add(d);
        }

        twitter = gameObject.AddComponent<TwitterManager>();
        // Blank textures: a 256x128 background and its alternate, plus two 100x16 font textures
        // alongside two centre points.
        twitter.bg = new Texture2D(256, 128);
        twitter.bg_alt = new Texture2D(256, 128);
        twitter.font = new Texture2D[] { new Texture2D(100, 16), new Texture2D(100, 16) };
        twitter.center = new Vector2[] { new Vector2(128, 40), new Vector2(128, 90) };

        GameObject ring = Root("Ring", Vector3.zero);
        Ring ringTemplate = ring.AddComponent<Ring>();
        ringTemplate.thickness = 0.1f;

        // The HUD has its own orthographic camera, placed at the same z -10 as the main camera.
        GameObject hud = Root("HUD", new Vector3(0, 0, -10));
        Camera hudCamera = hud.AddComponent<Camera>();
        hudCamera.orthographic = true;
        hud.AddComponent<HUD>().floatingtext_template = FloatingTextPrefab();

        // BuildMenu runs after Game and before the return button, so the menu's root is activated
        // between them.
        BuildMenu();

        // The return button is a root rather than part of the menu items, so hiding the menu
        // leaves it active; MenuButtonReturn enables its renderer and collider only while a game
        // is being played.
        returnButton = Root("Return", new Vector3(-1.2f, 2.3f, 0));
        returnButton.AddComponent<SpriteRenderer>();
        returnButton.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.1f);
        returnButton.AddComponent<MenuButtonReturn>();

        GameObject promo = Root("CrossPromoManager", Vector3.zero);
        CrossPromoManager manager = promo.AddComponent<CrossPromoManager>();
        fullscreenAd = promo.AddComponent<FullScreenAd>();
        manager.fullscreenAd = fullscreenAd;
        // The container sits at local z -5. Its picture and CTA text carry the colliders that
        // FullScreenAd raycasts against: 2.4 by 3.6 for the picture and 2 by 0.6 for the text.
        fullscreenAd.container = Child(promo.transform, "Container", new Vector3(0, 0, -5));
        GameObject picture = Child(fullscreenAd.container.transform, "Picture", Vector3.zero);
        fullscreenAd.picture = picture.AddComponent<MeshRenderer>();
        picture.AddComponent<BoxCollider>().size = new Vector3(2.4f, 3.6f, 0.1f);
        fullscreenAd.ctaText = Text(fullscreenAd.container.transform, "CTA", "", Vector3.zero);
        fullscreenAd.ctaText.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 0.6f, 0.1f);
        // Program passes true when started with --cross-promo-example.
        if (crossPromoExample)
            promo.AddComponent<CrossPromoExample>();
        else
            promo.AddComponent<CrossPromoInit>();

        // Everything wakes once the scene is complete, as when Unity loads it.
        foreach (GameObject root in roots)
            root.SetActive(true);
    }

    void BuildMenu()
    {
        GameObject menuObject = Root("Menu", Vector3.zero);
        menu = menuObject.AddComponent<Menu>();
        menu.color_Menu = new Color(0.95f, 0.95f, 0.95f);
        menu.animation_speed = 2f;

        // Score and Level hang from the menu root, outside items, so Menu.Update does not switch
        // them off with the rest.
        TextValue(menuObject.transform, "Score", TextAutoValue.ValueOptions.Score, new Vector3(0, 1.6f, 0), "", "");
        TextValue(menuObject.transform, "Level", TextAutoValue.ValueOptions.Level, new Vector3(0, 2.2f, 0), "LEVEL ", "");

        GameObject items = Child(menuObject.transform, "Items", Vector3.zero);
        // Menu.Update keeps items active only while the menu is not fully gone, so every button
        // below takes clicks only then.
        menu.items = items;

        TextMeshPro title = Text(items.transform, "Title", "TAP TO JUMP", new Vector3(0, 0.6f, 0), typeof(FadeWithMenu), typeof(Animator), typeof(AnimatedWithMenu));
        AnimatedWithMenu animated = title.GetComponent<AnimatedWithMenu>();
        animated.onMenuOpen = "Open";
        animated.onMenuClose = "Close";

        TextValue(items.transform, "HighScore", TextAutoValue.ValueOptions.HighScore, new Vector3(0, 1.0f, 0), "BEST ", "");
        TextValue(items.transform, "GlobalScore", TextAutoValue.ValueOptions.GlobalScore, new Vector3(0, -2.5f, 0), "", " COINS WORLDWIDE");
        TextValue(items.transform, "Debug", TextAutoValue.ValueOptions.Debug, new Vector3(0, -1f, 0), "", "").AddComponent<DisableOnAwake>();

        // Besides the 0.6 square collider that Button gives it, Play gets a white disc of radius
        // 0.4.
        GameObject play = Button(items.transform, "Play", MenuButton.Action.Play, Vector3.zero);
        DrawCircle disc = play.AddComponent<DrawCircle>();
        disc.radius = 0.4f;
        disc.color = Color.white;

        Button(items.transform, "Sound", MenuButton.Action.Sound, new Vector3(-0.9f, -1.6f, 0));
        Button(items.transform, "Quickplay", MenuButton.Action.Quickplay, new Vector3(0, -1.6f, 0));
        Button(items.transform, "Vibrate", MenuButton.Action.Vibrate, new Vector3(0.9f, -1.6f, 0));
        Button(items.transform, "Twitter", MenuButton.Action.Twitter, new Vector3(-0.6f, -2.1f, 0));

        // The store buttons differ by platform; the iOS group hides itself on this Android build.
        GameObject android = Child(items.transform, "Android", Vector3.zero);
        android.AddComponent<Platform_Android>();
        // Rate sits under the Android group, yet Button still records it in buttons under "Rate".
        Button(android.transform, "Rate", MenuButton.Action.Rate, new Vector3(0.6f, -2.1f, 0));
        Child(items.transform, "iOS", Vector3.zero).AddComponent<Platform_iOS>();
    }

    GameObject Button(Transform parent, string name, MenuButton.Action action, Vector3 position)
    {
        // The label shows the name in upper case, so "Quickplay" becomes "QUICKPLAY"; the 0.6
        // square collider is what lets OnMouseDown receive the click.
        TextMeshPro label = Text(parent, name, name.ToUpperInvariant(), position, typeof(HideWithMenu));
        label.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.1f);
        label.gameObject.AddComponent<MenuButton>().action = action;
        buttons[name] = label.gameObject;
        return label.gameObject;
    }

    GameObject TextValue(Transform parent, string name, TextAutoValue.ValueOptions value, Vector3 position, string prefix, string postfix)
    {
        TextAutoValue text = Text(parent, name, "", position).gameObject.AddComponent<TextAutoValue>();
        text.value = value;
        text.prefix = prefix;
        text.postfix = postfix;
        return text.gameObject;
    }

    FloatingText FloatingTextPrefab()
    {
        // The template and its Subtext child both live under Prefabs; FloatingText holds the
        // TextSprite on the subtext.
        TextMeshPro text = Text(prefabs.transform, "FloatingText", "", Vector3.zero);
        FloatingText floating = text.gameObject.AddComponent<FloatingText>();
        TextMeshPro subtext = Text(text.transform, "Subtext", "", Vector3.zero);
        floating.subtext_sprite = subtext.gameObject.AddComponent<TextSprite>();
        return floating;
    }

    GameObject HighScorePrefab()
    {
        GameObject o = Child(prefabs.transform, "OnHighScore", Vector3.zero);
        // Lifespan and spin period are both 2 s; the Glimmer child is offset one unit along x from
        // the spinning parent.
        o.AddComponent<TemporaryLifespan>().lifespan = 2f;
        o.AddComponent<Spinning>().period = 2f;
        GameObject glimmer = Child(o.transform, "Glimmer", new Vector3(1, 0, 0));
        glimmer.AddComponent<SpriteRenderer>();
        glimmer.AddComponent<Glimmer>();
        return o;
    }

    /// <summary>
    /// Every text object gets a MeshRenderer before its TextMeshPro, then the extra component types
    /// in the order given.
    /// </summary>
    TextMeshPro Text(Transform parent, string name, string text, Vector3 position, params Type[] components)
    {
        GameObject o = Child(parent, name, position);
        o.AddComponent<MeshRenderer>();
        TextMeshPro t = o.AddComponent<TextMeshPro>();
        t.text = text;
        foreach (Type c in components)
            o.AddComponent(c);
        return t;
    }

    EffectsLayer Layer(string name, float z, string sortingLayer)
    {
        GameObject o = Root(name, new Vector3(0, 0, z));
        o.AddComponent<MeshRenderer>();
        o.AddComponent<ChangeSortingLayer>().layer = sortingLayer;
        EffectsLayer layer = o.AddComponent<EffectsLayer>();
        // The circle shader reads its mask from the tangents.
        layer.mesh.HasTangents = true;
        return layer;
    }

    ParticleSystem Particles(string name, bool loop)
    {
        ParticleSystem p = Child(prefabs.transform, name, Vector3.zero).AddComponent<ParticleSystem>();
        p.loop = loop;
        // Each template emits at rate 10; only loop differs between them.
        p.emissionRate = 10;
        return p;
    }

    /// <summary>
    /// The six level colours, one pixel each, read by Game.GetLevelColor.
    /// </summary>
    static Texture2D Palette()
    {
        Color[] colors = {
            new Color(0.2f, 0.8f, 1f), new Color(0.4f, 1f, 0.4f), new Color(1f, 0.85f, 0.2f),
            new Color(1f, 0.5f, 0.2f), new Color(1f, 0.3f, 0.6f), new Color(0.6f, 0.4f, 1f),
        };
        // Six by one texture: colour i lands at pixel (i, 0), and Apply commits the writes.
        Texture2D t = new Texture2D(6, 1);
        for (int i = 0; i < 6; i++)
            t.SetPixel(i, 0, colors[i]);
        t.Apply();
        return t;
    }

    /// <summary>
    /// Length in samples is 44100 times seconds, truncated to an int; one mono channel, not
    /// streamed.
    /// </summary>
    static AudioClip Clip(string name, float seconds)
    {
        // Blank sound.
        return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }

    GameObject Root(string name, Vector3 position)
    {
        GameObject o = new GameObject(name);
        // Deactivated before any component is added, so no Awake runs until BuildAll activates
        // roots at the end; the position is in world space.
        o.SetActive(false);
        o.transform.position = position;
        roots.Add(o);
        return o;
    }

    static GameObject Child(Transform parent, string name, Vector3 localPosition)
    {
        GameObject o = new GameObject(name);
        // SetParent with false keeps the local transform, so localPosition is relative to the
        // parent; the child also takes on its parent's active state.
        o.transform.SetParent(parent, false);
        o.transform.localPosition = localPosition;
        return o;
    }

    /// <summary>
    /// Sets a private [SerializeField] field, as the inspector does.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // The lookup covers public and non-public instance fields; a wrong name makes GetField
        // return null, and the SetValue call then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}

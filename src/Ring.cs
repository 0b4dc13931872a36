/*
 * Pools ring objects that are drawn as circles. The first Ring to wake becomes the hidden
 * template, which Create clones or recycles. Each new ring makes all rings already active start
 * expanding. An expanding ring advances over animation_duration seconds, fading toward black, and
 * then releases itself to the pool. Draw renders a resting ring only while the menu is not
 * visible, and an expanding one as a growing, fading circle.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Ring : MonoBehaviour
{
    /// <summary>
    /// Holds released rings for reuse. The template is never pushed here.
    /// </summary>
    static Stack<Ring> pool = new Stack<Ring>();

    public bool expanding = false;
    public float animation_duration = 4;
    public float thickness = 0;
    float animation_position = 0;
    float[] segment_speeds = new float[16];

    public static List<Ring> activerings = new List<Ring>();

    public static Ring template
    {
        get;
        private set;
    }
    Color color { get { return Game.RingColor; } }

    /// <summary>
    /// A new ring sets expanding on every ring already active, so only the newest ring stays still.
    /// Transform values are copied from the template because a pooled ring keeps those of its
    /// earlier use.
    /// </summary>
    public static Ring Create()
    {
        Ring newRing;

        if (pool.Count > 0)
            newRing = pool.Pop();
        else
        {
            newRing = Instantiate(template);
            newRing.name = "Ring";
        }
        foreach (var existingRing in activerings)
        {
            existingRing.expanding = true;
        }
        activerings.Add(newRing);

        newRing.transform.parent = Game.Instance.transform;
        newRing.transform.localPosition = template.transform.localPosition;
        newRing.transform.localScale = template.transform.localScale;
        newRing.transform.localRotation = template.transform.localRotation;
        newRing.gameObject.SetActive(true);

        newRing.Reset();

        return newRing;
    }

    /// <summary>
    /// Skips the template so that its duration and thickness remain the source for every clone.
    /// </summary>
    public void Reset()
    {
        if (this == template)
            return;

        expanding = false;
        animation_position = 0;

        animation_duration = template.animation_duration;
        thickness = template.thickness;

        for (int i = 0; i < segment_speeds.Length; i++)
            segment_speeds[i] = Game.random_f * 0.5f + 1;
    }

    /// <summary>
    /// Only the first Ring to wake becomes the template and is deactivated. Clones made by
    /// Instantiate also run Awake, but find the template already set.
    /// </summary>
    void Awake()
    {
        if (template == null)
        {
            template = this;
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // With animation_duration 4, each second adds 0.25, so the ring reaches 1 and is released
        // after 4 seconds of Game.timeDelta.
        if (expanding)
            animation_position += Game.timeDelta * (1 / animation_duration);

        animation_position = Mathf.Clamp01(animation_position);

        if (animation_position >= 1)
            Release();
    }

    /// <summary>
    /// The template is only deactivated; it is never pooled or removed from activerings.
    /// </summary>
    public void Release()
    {
        gameObject.SetActive(false);
        if (this != template)
        {
            pool.Push(this);
            activerings.Remove(this);
        }
    }

    public void Draw()
    {
        // Colour darkens toward black as animation_position goes from 0 to 1. The two scales are
        // used only in the resting branch, where remaining is 1: thickness 0.2 there gives scales
        // 1.1 and 0.9.
        var c = Color.Lerp(color, Color.black, animation_position);

        float remaining = 1 - animation_position;
        float max_scale = 1 + remaining * thickness * 0.5f;
        float min_scale = 1 - remaining * thickness * 0.5f;

        if (animation_position == 0)
        {
            if (Menu.NotVisible)
                Game.DrawCircle(c * Mathf.Min(1, remaining * 2), Vector2.zero, max_scale, min_scale, transform.localPosition.z, false);
        }
        else
        {
            var c1 = c;
            c1.a = remaining;
            // The outer radius grows from 1 to Game.radius + 1.5 while alpha falls with remaining.
            // For example, at position 0.5 with Game.radius 4, the outer radius is 3.25 and alpha
            // is 0.5.
            Game.DrawCircle(c1, Vector2.zero, 1 + animation_position * (Game.radius + 0.5f), 1, 2.5f, true);
        }
    }
    /// <summary>
    /// Adds one triangle for slice index out of 16 equal angular slices. The slice is pushed
    /// outward by position along its middle angle. data[0] times 1.1 sets the edge length, and data
    /// is stored in the tangents of all three vertices.
    /// </summary>
    static void DrawSegment(int index, float position, float Z, Vector4 data, Color color)
    {
        var mesh = Game.Instance.el_Circles_bg.mesh;
        float s = index * ((360f.ToRadians()) / 16);
        float e = s + ((360f.ToRadians()) / 16);
        var p = (s + e) * 0.5f;
        Vector2 O = (p.ToNormal() * position);
        float ds = data[0];
        float de = ds * 1.1f;
        {
            var c = Vector2.zero;
            var a = (s).ToNormal() * de;
            var b = (e).ToNormal() * de;

            mesh.tangents[mesh.AddVertex(c + O, c, color)] = data;
            mesh.tangents[mesh.AddVertex(a + O, a, color)] = data;
            mesh.tangents[mesh.AddVertex(b + O, b, color)] = data;
            mesh.AddTriangle();
        }
    }
}

// Stand-in for Unity's built-in components and assets (UnityEngine): not the real engine. Cameras,
// colliders, renderers, meshes, textures, particles, animators and audio only keep their state;
// nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Rendering;

namespace UnityEngine
{
    /// <summary>Orthographic only; rotation is ignored.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;
        public Color backgroundColor { get; set; }
        public int cullingMask { get; set; } = -1;

        /// <summary>The first enabled camera, active in the hierarchy, tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject g in Host.objects)
                    if (g.tag == "MainCamera" && g.activeInHierarchy)
                        foreach (Component c in g.components)
                            if (c is Camera cam && cam.enabled && !cam.destroyed)
                                return cam;
                return null;
            }
        }

        float UnitsPerPixel => orthographicSize * 2f / Screen.height;

        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (s.x - Screen.width / 2f) * UnitsPerPixel, p.y + (s.y - Screen.height / 2f) * UnitsPerPixel, s.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 p = transform.position;
            return new Vector3((w.x - p.x) / UnitsPerPixel + Screen.width / 2f, (w.y - p.y) / UnitsPerPixel + Screen.height / 2f, w.z - p.z);
        }

        /// <summary>From the screen point on the camera's plane, along +z.</summary>
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, 0f)), Vector3.forward);
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
    }

    public static class Physics
    {
        /// <summary>Rays along z against enabled BoxColliders active in the hierarchy, as axis-aligned
        /// boxes (rotation ignored); the nearest hit wins. Layer "Ignore Raycast" is skipped by default.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance = float.PositiveInfinity, int layerMask = ~(1 << 2))
        {
            hit = default;
            bool found = false;
            foreach (GameObject g in Host.objects)
            {
                if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0)
                    continue;
                foreach (Component c in g.components)
                {
                    if (!(c is BoxCollider box) || !box.enabled || box.destroyed)
                        continue;
                    Vector3 scale = box.transform.lossyScale;
                    Vector3 center = box.transform.position + Vector3.Scale(box.center, scale);
                    Vector3 ext = Vector3.Scale(box.size, scale) * 0.5f;
                    ext = new Vector3(Mathf.Abs(ext.x), Mathf.Abs(ext.y), Mathf.Abs(ext.z));
                    // ray.direction is never read. Every box is tested along +z from the origin's
                    // x and y, while Unity follows the ray's own direction.
                    if (Mathf.Abs(ray.origin.x - center.x) > ext.x || Mathf.Abs(ray.origin.y - center.y) > ext.y || center.z + ext.z < ray.origin.z)
                        continue;
                    // An origin inside a box gives a hit at distance 0 here. Unity's Raycast does
                    // not report colliders that contain the ray's origin.
                    float d = Mathf.Max(0f, center.z - ext.z - ray.origin.z);
                    if (d > maxDistance || (found && d >= hit.distance))
                        continue;
                    hit = new RaycastHit { collider = box, point = new Vector3(ray.origin.x, ray.origin.y, ray.origin.z + d), distance = d };
                    found = true;
                }
            }
            return found;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class Renderer : Component
    {
        Material material_;

        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get { return material_; } set { material_ = value; } }

        /// <summary>As Unity: the first read gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (material_ is null || material_.owner != this)
                {
                    material_ = material_ is null ? new Material((Shader)null) : new Material(material_);
                    material_.owner = this;
                }
                return material_;
            }
            set { material_ = value; }
        }

        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public bool useLightProbes { get; set; } = true;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    /// <summary>Arrays are copied in and out, as Unity does.</summary>
    public sealed class Mesh : Object
    {
        Vector3[] vertices_ = new Vector3[0], normals_ = new Vector3[0];
        Vector2[] uv_ = new Vector2[0], uv2_ = new Vector2[0], uv3_ = new Vector2[0];
        Color[] colors_ = new Color[0];
        Vector4[] tangents_ = new Vector4[0];
        int[] triangles_ = new int[0];

        static T[] Dup<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();

        public Vector3[] vertices { get { return Dup(vertices_); } set { vertices_ = Dup(value); } }
        public Vector3[] normals { get { return Dup(normals_); } set { normals_ = Dup(value); } }
        public Vector2[] uv { get { return Dup(uv_); } set { uv_ = Dup(value); } }
        public Vector2[] uv2 { get { return Dup(uv2_); } set { uv2_ = Dup(value); } }
        public Vector2[] uv3 { get { return Dup(uv3_); } set { uv3_ = Dup(value); } }
        public Color[] colors { get { return Dup(colors_); } set { colors_ = Dup(value); } }
        public Vector4[] tangents { get { return Dup(tangents_); } set { tangents_ = Dup(value); } }
        public int[] triangles { get { return Dup(triangles_); } set { triangles_ = Dup(value); } }
        public int vertexCount => vertices_.Length;

        public void Clear()
        {
            vertices_ = normals_ = new Vector3[0];
            uv_ = uv2_ = uv3_ = new Vector2[0];
            colors_ = new Color[0];
            tangents_ = new Vector4[0];
            triangles_ = new int[0];
        }

        /// <summary>Area-weighted vertex normals from the triangles.</summary>
        public void RecalculateNormals()
        {
            var n = new Vector3[vertices_.Length];
            for (int i = 0; i + 2 < triangles_.Length; i += 3)
            {
                int a = triangles_[i], b = triangles_[i + 1], c = triangles_[i + 2];
                Vector3 u = vertices_[b] - vertices_[a], v = vertices_[c] - vertices_[a];
                var face = new Vector3(u.y * v.z - u.z * v.y, u.z * v.x - u.x * v.z, u.x * v.y - u.y * v.x);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            normals_ = n;
        }
    }

    public class Material : Object
    {
        internal Renderer owner;
        readonly Dictionary<string, object> values;

        public Material(Shader shader)
        {
            this.shader = shader;
            values = new Dictionary<string, object> { ["_Color"] = Color.white };
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            values = new Dictionary<string, object>(source.values);
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        T Get<T>(string n) => values.TryGetValue(n, out object v) && v is T t ? t : default;
        public void SetTexture(string n, Texture t) => values[n] = t;
        public Texture GetTexture(string n) => Get<Texture>(n);
        public void SetFloat(string n, float f) => values[n] = f;
        public float GetFloat(string n) => Get<float>(n);
        public void SetColor(string n, Color c) => values[n] = c;
        public Color GetColor(string n) => Get<Color>(n);
        public void SetVector(string n, Vector4 v) => values[n] = v;
        public Vector4 GetVector(string n) => Get<Vector4>(n);
    }

    public sealed class Shader : Object
    {
        Shader() { }
        /// <summary>
        /// Any name gives a new Shader, even a name that no shader has. Unity's Shader.Find gives
        /// null when no shader by that name exists.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        /// <summary>
        /// Empty body: nothing is compiled or warmed, unlike Unity.
        /// </summary>
        public static void WarmupAllShaders() { }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public enum TextureWrapMode { Repeat, Clamp }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Pixels kept as colours, y = 0 the bottom row; 8-bit formats round to bytes and RGB24
    /// reads alpha 1.</summary>
    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        TextureFormat format;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap argument is ignored and no mip levels are kept, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.format = format;
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            width = w;
            height = h;
            pixels = new Color[w * h];
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Repeat)
            {
                x = ((x % width) + width) % width;
                y = ((y % height) + height) % height;
            }
            else
            {
                x = Mathf.Clamp(x, 0, width - 1);
                y = Mathf.Clamp(y, 0, height - 1);
            }
            return y * width + x;
        }

        Color Fit(Color c)
        {
            c = (Color32)c;
            if (format == TextureFormat.RGB24)
                c.a = 1f;
            return c;
        }

        public Color GetPixel(int x, int y) => pixels[Index(x, y)];
        public void SetPixel(int x, int y, Color color) => pixels[Index(x, y)] = Fit(color);
        public Color32[] GetPixels32() => Array.ConvertAll(pixels, c => (Color32)c);

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels32: wrong number of pixels");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Fit(colors[i]);
        }

        /// <summary>
        /// Does nothing. Set pixels can be read back at once here, while in Unity changes reach the
        /// GPU copy only after Apply.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }

        /// <summary>PNG or JPG; the texture takes the picture's size. False when it cannot be read.</summary>
        public bool LoadImage(byte[] data)
        {
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            format = TextureFormat.RGBA32;
            Resize(img.Width, img.Height);
            byte[] d = img.Data;
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int s = ((height - 1 - y) * width + x) * 4;
                    pixels[y * width + x] = new Color32(d[s], d[s + 1], d[s + 2], d[s + 3]);
                }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            var d = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[y * width + x];
                    int s = ((height - 1 - y) * width + x) * 4;
                    d[s] = c.r; d[s + 1] = c.g; d[s + 2] = c.b; d[s + 3] = c.a;
                }
            using (var stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(d, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public sealed class TextMesh : Component
    {
        string text_;

        /// <summary>A new, non-empty text on an active object prints "[text] name: text" at the end of the frame.</summary>
        public string text { get { return text_; } set { Host.ShowText(this, value); text_ = value; } }
        public Color color { get; set; } = Color.white;
    }

    /// <summary>Plays for duration (+ startDelay) seconds of game time when not looping; no particles.</summary>
    public sealed class ParticleSystem : Component
    {
        bool playing;
        float stopTime;

        public Color startColor { get; set; } = Color.white;
        public float emissionRate { get; set; } = 10f;
        public float startDelay { get; set; }
        public int maxParticles { get; set; } = 1000;
        public bool loop { get; set; } = true;
        public float duration { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => playing;
        public bool isStopped => !playing;

        public void Play()
        {
            playing = true;
            stopTime = Time.time + duration + startDelay;
        }

        public void Stop() => playing = false;
        public void Clear() { }

        internal override void Woke()
        {
            if (playOnAwake)
                Play();
        }

        internal void Tick()
        {
            if (playing && !loop && Time.time >= stopTime)
                playing = false;
        }
    }

    public sealed class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
        /// <summary>Stand-in only: the state last given to Play.</summary>
        public string state { get; private set; }
        public void Play(string stateName) => state = stateName;
    }

    public sealed class AudioClip : Object
    {
        int samples, frequency;

        AudioClip() { }

        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    /// <summary>isPlaying stays true for the clip's length (plus the delay) of game time after Play.</summary>
    public sealed class AudioSource : Behaviour
    {
        float endTime = float.NegativeInfinity;

        public AudioClip clip { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool isPlaying => Time.time < endTime;

        public void Play() => PlayDelayed(0f);
        /// <summary>
        /// pitch is not used, so the end time is the same at any pitch. In Unity a higher pitch
        /// plays the clip faster and ends it sooner.
        /// </summary>
        public void PlayDelayed(float delay) => endTime = clip == null ? float.NegativeInfinity : Time.time + delay + clip.length;
        public void Stop() => endTime = float.NegativeInfinity;
        /// <summary>
        /// Empty body, while Unity plays the clip through this source.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

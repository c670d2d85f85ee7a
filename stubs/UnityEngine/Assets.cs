// Plain stand-in for the Unity engine: meshes, textures, sprites, audio, particles, lights, materials, IMGUI, render settings.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        // Stored arrays are never changed in place, so copies of a mesh may share them.
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        int[][] m_Triangles = { new int[0] };
        Bounds m_Bounds;

        public Mesh() { }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { SetVertexArray(value == null ? new Vector3[0] : (Vector3[])value.Clone()); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set
            {
                if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
                {
                    Debug.LogError("Mesh.normals is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone();
            }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_Uv.Clone(); }
            set
            {
                if (value != null && value.Length != 0 && value.Length != m_Vertices.Length)
                {
                    Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
                    return;
                }
                m_Uv = value == null ? new Vector2[0] : (Vector2[])value.Clone();
            }
        }

        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var t in m_Triangles) all.AddRange(t);
                return all.ToArray();
            }
            set
            {
                if (!IndicesInRange(value)) return;
                m_Triangles = new[] { value == null ? new int[0] : (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return m_Triangles.Length; }
            internal set
            {
                var t = new int[Math.Max(1, value)][];
                for (int i = 0; i < t.Length; i++) t[i] = i < m_Triangles.Length ? m_Triangles[i] : new int[0];
                m_Triangles = t;
            }
        }

        public Bounds bounds { get { return m_Bounds; } internal set { m_Bounds = value; } }

        public void SetVertices(List<Vector3> inVertices) { SetVertexArray(inVertices == null ? new Vector3[0] : inVertices.ToArray()); }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_Triangles.Length)
            {
                Debug.LogError("Failed getting triangles. Submesh index is out of bounds.");
                return new int[0];
            }
            return (int[])m_Triangles[submesh].Clone();
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_Triangles.Length)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            if (!IndicesInRange(triangles)) return;
            var t = (int[][])m_Triangles.Clone();
            t[submesh] = triangles == null ? new int[0] : (int[])triangles.Clone();
            m_Triangles = t;
            RecalculateBounds();
        }

        // Area-weighted: each triangle adds its unnormalised face normal (length = twice its area) to its three corners.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var tris in m_Triangles)
            {
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            m_Bounds = b;
        }

        // Unity reorders the data for the GPU's vertex cache; there is no GPU here, so the order is kept.
        public void Optimize() { }

        internal Mesh Copy()
        {
            var m = new Mesh();
            m.name = name + " Instance";
            m.m_Vertices = m_Vertices; m.m_Normals = m_Normals; m.m_Uv = m_Uv;
            m.m_Triangles = (int[][])m_Triangles.Clone();
            m.m_Bounds = m_Bounds;
            return m;
        }

        // Like Unity, a new vertex count resizes the other per-vertex channels that are present.
        void SetVertexArray(Vector3[] v)
        {
            if (v.Length != m_Vertices.Length)
            {
                if (m_Normals.Length != 0) { var n = m_Normals; Array.Resize(ref n, v.Length); m_Normals = n; }
                if (m_Uv.Length != 0) { var u = m_Uv; Array.Resize(ref u, v.Length); m_Uv = u; }
            }
            m_Vertices = v;
        }

        bool IndicesInRange(int[] t)
        {
            if (t == null) return true;
            if (t.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return false;
            }
            foreach (int i in t)
            {
                if (i < 0 || i >= m_Vertices.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                    return false;
                }
            }
            return true;
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Owned;

        // Like Unity, the first read gives this filter its own copy of a shared mesh (or a new mesh when it has none).
        public Mesh mesh
        {
            get
            {
                if (!m_Owned || m_Mesh == null)
                {
                    m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material m_Material;
        [NonSerialized] bool m_Owned;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Like Unity, the first read gives this renderer its own copy of a shared material.
        public Material material
        {
            get
            {
                if (!m_Owned || m_Material == null)
                {
                    m_Material = m_Material != null ? new Material(m_Material) { name = m_Material.name + " (Instance)" } : new Material((Shader)null);
                    m_Owned = true;
                }
                return m_Material;
            }
            set { m_Material = value; m_Owned = false; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        internal Shader() { }

        /// <summary>
        /// Any name gives a shader here, made on first request and reused after that; Unity's
        /// Shader.Find returns null for a shader it cannot find.
        /// </summary>
        internal static Shader Find(string name)
        {
            Shader s;
            if (!found.TryGetValue(name, out s) || s == null)
            {
                s = new Shader { name = name };
                found[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        Material() { }

        internal Material(Shader shader) { m_Shader = shader; }

        internal Material(Material source)
        {
            name = source.name;
            m_Shader = source.m_Shader;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        internal Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
        internal void SetTexture(string name, Texture value) { textures[name] = value; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height, m_MipmapCount = 1;

        internal Texture() { }

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
        public float mipMapBias { get; set; }
        public int mipmapCount { get { return m_MipmapCount; } }

        internal static int MipCount(int w, int h)
        {
            int n = 1, s = Math.Max(w, h);
            while (s > 1) { s >>= 1; n++; }
            return n;
        }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        TextureFormat m_Format;
        [NonSerialized] internal bool dirty;

        Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Format = textureFormat;
            m_MipmapCount = mipChain ? MipCount(m_Width, m_Height) : 1;
            pixels = new Color[m_Width * m_Height];
        }

        public TextureFormat format { get { return m_Format; } }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels called with invalid number of pixels in the array (" + (colors == null ? 0 : colors.Length) + " for a " + m_Width + "x" + m_Height + " texture)");
            pixels = (Color[])colors.Clone();
            dirty = true;
        }

        // There is no GPU copy to upload to; Apply marks the pixel data as uploaded.
        public void Apply() { dirty = false; }

        static int Wrap(int v, int n) { v %= n; return v < 0 ? v + n : v; }
    }

    public class RenderTexture : Texture
    {
        internal int depth;

        RenderTexture() { }

        internal RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;

        internal Sprite() { }

        /// <summary>
        /// Keeps only the texture: rect, pivot and pixelsPerUnit are ignored, while a Unity sprite
        /// keeps them as its rect, pivot and pixelsPerUnit.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { m_Texture = texture };
        }

        public Texture2D texture { get { return m_Texture; } }
    }

    public class AudioClip : Object
    {
        int m_Channels = 1, m_Samples, m_Frequency = 44100;

        internal AudioClip() { }

        public int channels { get { return m_Channels; } }
        public int samples { get { return m_Samples; } }
        internal int frequency { get { return m_Frequency; } }

        internal static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Channels = Math.Max(1, channels), m_Frequency = Math.Max(1, frequency) };
        }

        // A clip's data is blank (missing sound is a blank placeholder): silence.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            Array.Clear(data, 0, data.Length);
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f;
        public bool loop;
        internal bool playOnAwake = true;

        // Playback position in samples at baseTime; it advances with game time at pitch * frequency.
        [NonSerialized] bool playing, paused;
        [NonSerialized] double basePos;
        [NonSerialized] float baseTime;
        [NonSerialized] internal int oneShotCount;
        [NonSerialized] internal AudioClip lastOneShot;
        [NonSerialized] internal float lastOneShotVolume;

        public AudioClip clip
        {
            get { return m_Clip; }
            set
            {
                if (!ReferenceEquals(value, m_Clip)) { playing = false; paused = false; }
                m_Clip = value;
            }
        }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        public float pitch
        {
            get { return m_Pitch; }
            set { Rebase(); m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool isPlaying
        {
            get { return playing && m_Clip != null && (loop || Position() < m_Clip.samples); }
        }

        public int timeSamples
        {
            get
            {
                if (m_Clip == null || m_Clip.samples == 0) return 0;
                if (paused) return (int)Math.Min(basePos, m_Clip.samples - 1);
                if (!playing) return 0;
                double p = Position();
                if (loop) p %= m_Clip.samples;
                else if (p >= m_Clip.samples) return 0;
                return (int)Math.Min(p, m_Clip.samples - 1);
            }
            internal set { Rebase(); basePos = Math.Max(0, value); }
        }

        public void Play()
        {
            if (m_Clip == null) { playing = false; return; }
            if (!paused) basePos = 0;
            baseTime = Time.time;
            playing = true;
            paused = false;
        }

        public void Stop() { playing = false; paused = false; basePos = 0; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        /// <summary>
        /// Only counts the call and records the clip and volume; Unity plays the clip through the
        /// source.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogError("PlayOneShot was called with a null AudioClip."); return; }
            oneShotCount++;
            lastOneShot = clip;
            lastOneShotVolume = volumeScale;
        }

        void Start()
        {
            // Plays in Start here, whereas Unity starts a playOnAwake source when its object
            // awakes.
            if (playOnAwake && m_Clip != null && !playing) Play();
        }

        double Position()
        {
            if (!playing || m_Clip == null) return basePos;
            // Position grows with the absolute pitch, so a negative pitch still moves forward
            // here, where Unity plays the clip backwards.
            return basePos + (Time.time - baseTime) * (double)Math.Abs(m_Pitch) * m_Clip.frequency;
        }

        void Rebase()
        {
            if (!playing) return;
            basePos = Position();
            baseTime = Time.time;
        }
    }

    public class Light : Behaviour
    {
        /// <summary>
        /// Only intensity is kept; Unity's Light also has range, color, type and more.
        /// </summary>
        public float intensity { get; set; } = 1f;
    }

    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public Gradient() { }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            colorKeys = colorKeys ?? new GradientColorKey[0];
            alphaKeys = alphaKeys ?? new GradientAlphaKey[0];
            var c = new List<GradientColorKey>(colorKeys);
            var a = new List<GradientAlphaKey>(alphaKeys);
            StableSort(c, k => k.time);
            StableSort(a, k => k.time);
            m_ColorKeys = c.ToArray();
            m_AlphaKeys = a.ToArray();
        }

        static void StableSort<T>(List<T> list, Func<T, float> key)
        {
            for (int i = 1; i < list.Count; i++)
            {
                T item = list[i];
                int j = i - 1;
                while (j >= 0 && key(list[j]) > key(item)) { list[j + 1] = list[j]; j--; }
                list[j + 1] = item;
            }
        }
    }

    public struct GradientColorKey
    {
        internal Color color;
        internal float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        internal float alpha;
        internal float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>
    /// Keeps no particle positions, only a death time for each live particle, so only counts and
    /// timing can be checked, unlike Unity's full simulation.
    /// </summary>
    public class ParticleSystem : Component
    {
        public bool playOnAwake = true;
        int m_MaxParticles = 1000;
        public Color startColor = Color.white;
        public float startSize = 1f;
        internal float startLifetime = 5f;
        bool m_EnableEmission = true;
        internal float emissionRate = 10f;
        internal float shapeRadius = 1f;
        internal MinMaxGradient colorOverLifetimeColor = new MinMaxGradient(Color.white);

        // Runtime state, advanced from game time whenever the system is used (a plain Component gets no Update):
        // state 0 = untouched (plays if playOnAwake), 1 = playing, 2 = stopped; deaths = death time of each live particle.
        [NonSerialized] int state;
        [NonSerialized] float lastTick;
        [NonSerialized] float emitCarry;
        [NonSerialized] List<float> deaths;

        public int maxParticles { get { return m_MaxParticles; } set { Tick(); m_MaxParticles = Math.Max(0, value); } }
        public bool enableEmission { get { return m_EnableEmission; } set { Tick(); m_EnableEmission = value; } }
        internal bool isPlaying { get { return state == 0 ? playOnAwake : state == 1; } }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }

        public void Emit(int count)
        {
            Tick();
            Add(count, Time.time, 0f);
        }

        public void Play() { Tick(); state = 1; }

        // Stops emitting; particles already out live to the end of their lifetime.
        public void Stop() { Tick(); state = 2; emitCarry = 0f; }

        internal override void OnCreatedInternal() { base.OnCreatedInternal(); lastTick = Time.time; }

        List<float> Deaths { get { return deaths ?? (deaths = new List<float>()); } }

        // Emits at emissionRate for the game time since the last tick (births spread over it), then drops dead particles.
        void Tick()
        {
            float now = Time.time, dt = now - lastTick;
            if (dt <= 0f) return;
            if (isPlaying && m_EnableEmission && emissionRate > 0f && gameObject != null && gameObject.activeInHierarchy)
            {
                emitCarry += emissionRate * dt;
                int n = (int)emitCarry;
                emitCarry -= n;
                if (n > 0)
                {
                    // Births older than one lifetime are already dead; only the recent ones are made.
                    float spacing = dt / n;
                    int skip = (int)Math.Max(0f, (dt - startLifetime) / spacing);
                    Add(n - skip, lastTick + skip * spacing, spacing);
                }
            }
            lastTick = now;
            Deaths.RemoveAll(d => d <= now);
        }

        void Add(int count, float firstBirth, float spacing)
        {
            float now = Time.time;
            Deaths.RemoveAll(d => d <= now);
            for (int i = 0; i < count && Deaths.Count < m_MaxParticles; i++)
            {
                float death = firstBirth + spacing * (i + 1) + startLifetime;
                if (death > now) Deaths.Add(death);
            }
        }

        public struct MinMaxGradient
        {
            Gradient m_Gradient;
            Color m_Color;

            public MinMaxGradient(Gradient gradient) { m_Gradient = gradient; m_Color = Color.white; }
            internal MinMaxGradient(Color color) { m_Gradient = null; m_Color = color; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;

            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient color { get { return system.colorOverLifetimeColor; } set { system.colorOverLifetimeColor = value; } }
        }

        public struct ShapeModule
        {
            readonly ParticleSystem system;

            internal ShapeModule(ParticleSystem system) { this.system = system; }

            public float radius { get { return system.shapeRadius; } set { system.shapeRadius = value; } }
        }
    }

    public class GUIStyle
    {
        internal string name = "";
        internal Font m_Font;
        internal int m_FontSize;

        internal GUIStyle() { }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            m_Font = other.m_Font;
            m_FontSize = other.m_FontSize;
        }

        public Font font { get { return m_Font; } internal set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } internal set { m_FontSize = value; } }

        /// <summary>
        /// Makes a new style carrying only the name; Unity's conversion looks the name up in the
        /// current GUI skin and returns that skin's style.
        /// </summary>
        public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str ?? "" }; }

        public override string ToString() { return name; }
    }

    public class GUISkin : ScriptableObject
    {
        GUIStyle m_TextArea = new GUIStyle { name = "textarea" };
        internal GUIStyle box = new GUIStyle { name = "box" };

        public GUIStyle textArea { get { return m_TextArea; } internal set { m_TextArea = value; } }
    }

    public static class GUI
    {
        internal struct Drawn
        {
            internal string kind;
            internal Rect rect;
            internal string text;
            internal GUIStyle style;
            internal Color color, backgroundColor;
        }

        // What Box/Label drew during frame drawnFrame (cleared when the first draw of a later frame arrives).
        internal static readonly List<Drawn> drawn = new List<Drawn>();
        internal static int drawnFrame = -1;
        static GUISkin m_Skin;

        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;

        internal static GUISkin skin
        {
            get { if (m_Skin == null) m_Skin = ScriptableObject.CreateInstance<GUISkin>(); return m_Skin; }
            set { m_Skin = value; }
        }

        /// <summary>
        /// Nothing is drawn: the box is only recorded in drawn for this frame; as in Unity, a null
        /// style falls back to the skin's box style.
        /// </summary>
        public static void Box(Rect position, string text, GUIStyle style) { Record("Box", position, text, style ?? skin.box); }

        static void Record(string kind, Rect rect, string text, GUIStyle style)
        {
            if (drawnFrame != Time.frameCount) { drawn.Clear(); drawnFrame = Time.frameCount; }
            drawn.Add(new Drawn { kind = kind, rect = rect, text = text ?? "", style = style, color = color, backgroundColor = backgroundColor });
        }
    }

    public static class Graphics
    {
        // Nothing is rendered here.
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
    }
}

namespace UnityStandardAssets.ImageEffects
{
    using UnityEngine;

    /// <summary>
    /// Holds the settings only and applies no fog to the image, unlike the Standard Assets effect.
    /// </summary>
    public class GlobalFog : MonoBehaviour
    {
        public bool excludeFarPixels = true;
        public Shader fogShader;
        public bool heightFog = true;
        public float d;
    }

    /// <summary>
    /// Empty: no vignette or chromatic aberration is rendered.
    /// </summary>
    public class VignetteAndChromaticAberration : MonoBehaviour { }
}

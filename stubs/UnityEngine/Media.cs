// Stand-in for the engine's rendering, texture, animation, audio and camera types. Plain value-keepers:
// nothing is drawn or heard; animation and audio play state follows the stand-in's clock (Time.time).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader carrying the asked name, even when no shader has that name.
        /// Unity gives null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> props = new Dictionary<string, object>();
        public Shader shader;
        public Material(string contents) { shader = new Shader { name = contents }; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.props) props[kv.Key] = kv.Value; }
        T Get<T>(string key, T def) { object v; return props.TryGetValue(key, out v) && v is T ? (T)v : def; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Color GetColor(string n) { return Get(n, Color.white); }
        public void SetColor(string n, Color c) { props[n] = c; }
        public Texture GetTexture(string n) { return Get<Texture>(n, null); }
        public void SetTexture(string n, Texture t) { props[n] = t; }
        public Vector2 GetTextureOffset(string n) { return Get(n + "#offset", Vector2.zero); }
        public void SetTextureOffset(string n, Vector2 v) { props[n + "#offset"] = v; }
        public Vector2 GetTextureScale(string n) { return Get(n + "#scale", new Vector2(1, 1)); }
        public void SetTextureScale(string n, Vector2 v) { props[n + "#scale"] = v; }
        public void SetMatrix(string n, Matrix4x4 m) { props[n + "#matrix"] = m; }
    }

    // A component's own copy of what Instantiate shared with the original (the copy's fields point at the same
    // objects): First(c) is true once per component, on its first use.
    static class Owned
    {
        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Component, object> seen = new System.Runtime.CompilerServices.ConditionalWeakTable<Component, object>();
        public static bool First(Component c) { object o; if (seen.TryGetValue(c, out o)) return false; seen.Add(c, c); return true; }
    }

    // Like the engine, a renderer's material(s) are copied for it on first use, so a copy made by Instantiate
    // does not change its original's materials; sharedMaterial is not copied.
    public class Renderer : Component
    {
        Material[] mats;
        public bool enabled = true;
        public Bounds bounds;
        Material[] Own()
        {
            if (mats == null) mats = new[] { new Material("Default") };
            if (Owned.First(this)) mats = Array.ConvertAll(mats, m => m != null ? new Material(m) : null);
            return mats;
        }
        public Material sharedMaterial
        {
            get { return mats != null && mats.Length > 0 ? mats[0] : null; }
            set { if (mats == null || mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }
        public Material material
        {
            get { return Own().Length > 0 ? mats[0] : null; }
            set { Own(); sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { return (Material[])Own().Clone(); }
            set { Owned.First(this); mats = value; }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[][] subMeshTriangles = { new int[0] };
        public int subMeshCount { get { return subMeshTriangles.Length; } }
        public int[] GetTriangles(int i) { return subMeshTriangles[i]; }
    }

    public class MeshFilter : Component
    {
        Mesh m;
        public Mesh mesh { get { if (m == null) m = new Mesh(); return m; } set { m = value; } }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public TextureFormat format;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; pixels = new Color[width * height]; }
        /// <summary>
        /// A point outside the texture gives Color.clear here. Unity clamps or repeats out-of-range
        /// coordinates according to the texture's wrap mode.
        /// </summary>
        public Color GetPixel(int x, int y) { return InRange(x, y) ? pixels[y * width + x] : Color.clear; }
        public void SetPixel(int x, int y, Color c) { if (InRange(x, y)) pixels[y * width + x] = c; }
        bool InRange(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height; }
        public void SetPixels(Color[] c) { SetPixels(0, 0, width, height, c); }
        public void SetPixels(int x, int y, int w, int h, Color[] c)
        {
            // A color array of the wrong length is not reported here: extra entries are ignored
            // and missing ones leave pixels unchanged. Unity reports an error for an array that
            // does not match the block size.
            for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) if (j * w + i < c.Length) SetPixel(x + i, y + j, c[j * w + i]);
        }
        public void ReadPixels(Rect source, int destX, int destY) { }  // nothing is rendered: the screen is blank
        /// <summary>
        /// Does nothing, since the pixels are never sent anywhere. In Unity, Apply uploads the
        /// changed pixels to the graphics card.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; return true; }
        // Takes the size from a PNG or JPEG header; the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            int w = 0, h = 0;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') { w = BE(data, 16, 4); h = BE(data, 20, 4); }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    int mk = data[i + 1];
                    if (mk >= 0xC0 && mk <= 0xCF && mk != 0xC4 && mk != 0xC8 && mk != 0xCC) { h = BE(data, i + 5, 2); w = BE(data, i + 7, 2); break; }
                    if (mk == 0xD8 || mk == 0x01 || (mk >= 0xD0 && mk <= 0xD7) || mk == 0xFF) { i += mk == 0xFF ? 1 : 2; continue; }
                    i += 2 + BE(data, i + 2, 2);
                }
            }
            if (w <= 0 || h <= 0) { Resize(8, 8); return false; }  // the engine shows a placeholder for bytes it cannot read
            Resize(w, h); return true;
        }
        static int BE(byte[] d, int o, int n) { int v = 0; for (int i = 0; i < n; i++) v = (v << 8) | d[o + i]; return v; }
        // Writes a real PNG of the pixels (8-bit RGBA).
        public byte[] EncodeToPNG()
        {
            var raw = new System.IO.MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { Color32 c = GetPixel(x, y); raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
            }
            byte[] data = raw.ToArray();
            var z = new System.IO.MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x9C);
            using (var df = new System.IO.Compression.DeflateStream(z, System.IO.Compression.CompressionMode.Compress, true)) df.Write(data, 0, data.Length);
            uint a = 1, b = 0; foreach (byte x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
            WriteBE(z, (b << 16) | a);
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
            var ihdr = new System.IO.MemoryStream(); WriteBE(ihdr, (uint)width); WriteBE(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray()); Chunk(png, "IDAT", z.ToArray()); Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void WriteBE(System.IO.Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(System.IO.Stream s, string type, byte[] data)
        {
            WriteBE(s, (uint)data.Length);
            byte[] td = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++) td[i] = (byte)type[i];
            Array.Copy(data, 0, td, 4, data.Length);
            s.Write(td, 0, td.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte x in td) { crc ^= x; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            WriteBE(s, crc ^ 0xFFFFFFFF);
        }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads ignore all their arguments and draw nothing. Unity queues the mesh to be
        /// rendered in the current frame.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex) { }
    }

    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;   // no art: a clip lasts one second unless set
        public WrapMode wrapMode;
        public readonly List<AnimationEvent> events = new List<AnimationEvent>();
        public void AddEvent(AnimationEvent e)
        {
            events.Add(new AnimationEvent { time = e.time, functionName = e.functionName });
        }
    }

    // time runs with Time.time while the state is playing
    public class AnimationState
    {
        float baseTime, baseClock;
        bool playing;
        public string name;
        public AnimationClip clip;
        public float speed = 1f, weight;
        public int layer;
        public WrapMode wrapMode;
        public bool enabled { get { return playing; } set { if (value != playing) { float t = time; playing = value; time = t; } } }
        public float length { get { return clip != null ? clip.length : 1f; } }
        public float time
        {
            get { return playing ? baseTime + (Time.time - baseClock) * speed : baseTime; }
            set { baseTime = value; baseClock = Time.time; }
        }
        public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
        public float normalizedSpeed { get { return length > 0 ? speed / length : speed; } set { speed = value * length; } }
        internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }
        internal bool Playing { get { return playing && (time < length || (wrapMode != WrapMode.Once && wrapMode != WrapMode.Default)); } }
    }

    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> list = new List<AnimationState>();
        List<AnimationState> states { get { if (Owned.First(this)) list = list.ConvertAll(x => x.Copy()); return list; } }
        public AnimationClip clip;
        public WrapMode wrapMode;
        public AnimationState this[string name]
        {
            get
            {
                var s = states.Find(x => x.name == name);
                // An unknown name adds a new state here, with no clip unless it matches the
                // default clip, so the indexer and Play accept any name. Unity's indexer gives
                // null for an unknown name, and Play returns false when there is no clip to play.
                if (s == null) { s = new AnimationState { name = name, clip = clip != null && clip.name == name ? clip : null, wrapMode = wrapMode }; states.Add(s); }
                return s;
            }
        }
        public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
        string DefaultName { get { return clip != null ? clip.name : (states.Count > 0 ? states[0].name : ""); } }
        public bool Play() { return Play(DefaultName); }
        public bool Play(string name)
        {
            foreach (var o in states) if (o.name != name) o.enabled = false;
            var s = this[name];
            if (s.wrapMode == WrapMode.Default) s.wrapMode = wrapMode;
            s.enabled = true; s.time = 0; s.weight = 1;
            return true;
        }
        public void Blend(string name) { this[name].enabled = true; }
        public void Blend(string name, float targetWeight) { this[name].enabled = true; this[name].weight = targetWeight; }
        public void Stop() { foreach (var s in states) { s.enabled = false; s.time = 0; } }
        public void Stop(string name) { var s = states.Find(x => x.name == name); if (s != null) { s.enabled = false; s.time = 0; } }
        public void Rewind() { foreach (var s in states) s.time = 0; }
        public void Rewind(string name) { this[name].time = 0; }
        public bool IsPlaying(string name) { var s = states.Find(x => x.name == name); return s != null && s.Playing; }
        public bool isPlaying { get { return states.Exists(s => s.Playing); } }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioSource : Behaviour
    {
        float started = -1;
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop;
        public float time { get { return started < 0 ? 0 : (Time.time - started) * pitch; } set { started = Time.time - value; } }
        public bool isPlaying
        {
            get { return started >= 0 && (loop || clip == null || clip.length <= 0 || time < clip.length); }
        }
        public void Play() { started = Time.time; }
        /// <summary>
        /// The delay is ignored and playing starts at once. Unity waits the given number of samples
        /// before starting.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { started = -1; }
        /// <summary>
        /// Pause acts exactly like Stop here: time drops back to 0 and isPlaying turns false. In
        /// Unity a paused source keeps its playback position.
        /// </summary>
        public void Pause() { started = -1; }
        public static readonly List<AudioClip> PlayedAtPoint = new List<AudioClip>();
        /// <summary>
        /// Only records the clip in PlayedAtPoint, ignoring position and volume. Unity creates a
        /// temporary object with an audio source at that position and plays the clip there.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { PlayedAtPoint.Add(c); }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { PlayedAtPoint.Add(c); }
    }

    // Pinhole camera on the object's transform: +z forward, fieldOfView vertical, pixelRect from rect and Screen.
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f, depth;
        public bool orthographic;
        public Rect rect = new Rect(0, 0, 1, 1);
        Matrix4x4? proj;
        float? aspectSet;
        public float aspect { get { return aspectSet ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); } set { aspectSet = value; } }
        public Rect pixelRect
        {
            get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); }
            set { rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height); }
        }
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }
        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (proj.HasValue) return proj.Value;
                var m = new Matrix4x4(); float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect); m.m11 = 1f / orthographicSize; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1;
                }
                else
                {
                    float c = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
                    m.m00 = c / aspect; m.m11 = c; m.m22 = -(f + n) / (f - n); m.m23 = -2 * f * n / (f - n); m.m32 = -1;
                }
                return m;
            }
            set { proj = value; }
        }
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
                    if (c.enabled && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }
        // view space point (x right, y up, z forward) -> screen (pixels, z = distance)
        Vector3 ViewToScreen(Vector3 v)
        {
            Rect pr = pixelRect; float hx, hy;
            if (orthographic) { hy = orthographicSize; hx = hy * aspect; }
            else { hy = v.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2); hx = hy * aspect; }
            if (hx == 0 || hy == 0) return new Vector3(pr.x + pr.width / 2, pr.y + pr.height / 2, v.z);
            return new Vector3(pr.x + (v.x / hx + 1) / 2 * pr.width, pr.y + (v.y / hy + 1) / 2 * pr.height, v.z);
        }
        Vector3 ScreenToView(Vector3 s)
        {
            Rect pr = pixelRect; float hy = orthographic ? orthographicSize : s.z * Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2), hx = hy * aspect;
            return new Vector3(((s.x - pr.x) / pr.width * 2 - 1) * hx, ((s.y - pr.y) / pr.height * 2 - 1) * hy, s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 p) { return ViewToScreen(Quaternion.Inverse(transform.rotation) * (p - transform.position)); }
        public Vector3 ScreenToWorldPoint(Vector3 s) { return transform.position + transform.rotation * ScreenToView(s); }
        public Ray ScreenPointToRay(Vector3 s)
        {
            s.z = nearClipPlane; Vector3 a = ScreenToWorldPoint(s);
            if (orthographic) return new Ray(a, transform.rotation * Vector3.forward);
            return new Ray(a, a - transform.position);
        }
    }
}

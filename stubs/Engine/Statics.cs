// Stand-in for Unity's static services (Time, Debug, Input, Screen, Application, Resources, Physics2D,
// RectTransformUtility) and its plain components and assets (Camera, Canvas, renderers, colliders, textures,
// audio), written from the callers in src/. No rendering and no audio happen.
using System;
using System.IO;

namespace UnityEngine {
    public static class Time {
        public static float deltaTime { get { return EngineHost.deltaTime; } }
        public static float time { get { return EngineHost.time; } }
        public static float realtimeSinceStartup { get { return (float)EngineHost.RealTime; } }
    }

    public static class Debug {
        public static void Log(object message) { EngineHost.Log?.Invoke(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log("[warning] " + message); }
        public static void LogError(object message) { Log("[error] " + message); }
    }

    public struct Touch {
        public Vector2 position, deltaPosition;
    }

    public static class Input {
        public static Vector3 mousePosition { get { return EngineHost.MousePosition; } }
        public static int touchCount { get { return EngineHost.Touches.Length; } }
        public static Touch GetTouch(int index) { return EngineHost.Touches[index]; }
        /// <summary>
        /// True only for the one key the host records, whereas Unity reports every key that went
        /// down this frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) { return EngineHost.KeyDown == key; }
    }

    public enum KeyCode { Escape = 27 }

    public static class Screen {
        /// <summary>
        /// Fixed at 1280 by 720 here, whereas Unity reports the current screen or window size in
        /// pixels.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        static string dataPath;
        public static string persistentDataPath {
            get {
                if (dataPath == null) {
                    string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                    // Unity gives a per-user folder chosen by the platform; here it is
                    // GAME_DATA_PATH or ./data/player under the working directory, created on
                    // first read.
                    dataPath = Path.GetFullPath(string.IsNullOrEmpty(p) ? "./data/player" : p);
                    Directory.CreateDirectory(dataPath);
                }
                return dataPath;
            }
        }
        /// <summary>
        /// Fixed here, where Unity returns the version set in the player settings; reachability
        /// below is likewise always the local network.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }
        public static AsyncOperation LoadLevelAsync(string name) { return EngineHost.LoadLevelAsync(name); }
        public static void Quit() { EngineHost.QuitRequested = true; }
    }

    public static class Resources {
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance) {
            Object o = EngineHost.ResourceProvider?.Invoke(path, systemTypeInstance);
            if (o == null) return null;
            if (string.IsNullOrEmpty(o.name)) o.name = path.Substring(path.LastIndexOf('/') + 1);
            return o;
        }
    }

    public struct RaycastHit2D {
        public Collider2D collider;
        public Vector2 point;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D {
        /// <summary>Only the zero-direction (point) cast is used: the first enabled collider containing `origin`.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) {
            RaycastHit2D hit = new RaycastHit2D();
            foreach (GameObject g in EngineHost.Objects) {
                if (!g.activeInHierarchy) continue;
                foreach (Collider2D c in g.GetComponents<Collider2D>())
                    if (c.enabled && c.OverlapPoint(origin)) { hit.collider = c; hit.point = origin; return hit; }
            }
            return hit;
        }
    }

    public static class RectTransformUtility {
        static Vector3 World(RectTransform rect, Vector2 screen, Camera cam) {
            if (cam == null) return new Vector3(screen.x, screen.y, rect.position.z);
            Vector3 w = cam.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0));
            return new Vector3(w.x, w.y, rect.position.z);
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint) {
            localPoint = rect.InverseTransformPoint(World(rect, screenPoint, cam));
            // Always true here; Unity returns false when the screen point's ray misses the
            // rectangle's plane.
            return true;
        }
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
            worldPoint = World(rect, screenPoint, cam);
            return true;
        }
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;
        public bool orthographic = true;
        public RenderTexture targetTexture;

        /// <summary>The first enabled camera created (scenes create their main camera first).</summary>
        public static Camera main {
            // Unity takes the first enabled camera tagged MainCamera; this stub checks no tag.
            get {
                foreach (GameObject g in EngineHost.Objects) {
                    Camera c = g.GetComponent<Camera>();
                    if (c != null && c.enabled && g.activeInHierarchy) return c;
                }
                return null;
            }
        }

        float unit { get { return 2 * orthographicSize / Screen.height; } }
        /// <summary>
        /// Treats the camera as unrotated and orthographic whatever the flag says: with size 5 a
        /// pixel is 10/720 units, so screen (1280, 360) lands about 8.89 right of the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
        /// <summary>
        /// Draws nothing, whereas Unity renders the view into targetTexture or the screen.
        /// </summary>
        public void Render() { }
    }

    public class Canvas : Behaviour {
        public Camera worldCamera;
    }

    public class Renderer : Component {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class Collider2D : Behaviour {
        internal virtual bool OverlapPoint(Vector2 p) { return false; }
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);
        internal override bool OverlapPoint(Vector2 p) {
            Vector3 q = transform.InverseTransformPoint(p);
            return Math.Abs(q.x) <= size.x / 2 && Math.Abs(q.y) <= size.y / 2;
        }
    }

    /// <summary>Has no shape here, so a cast never hits it.</summary>
    public class PolygonCollider2D : Collider2D { }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture {
        internal Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
        /// <summary>
        /// Copies nothing, so the texture stays blank, whereas Unity reads the pixels from
        /// RenderTexture.active.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>A blank (black) image of this size, as a valid PNG.</summary>
        public byte[] EncodeToPNG() {
            int w = Math.Max(width, 1), h = Math.Max(height, 1);
            byte[] raw = new byte[h * (w * 3 + 1)];
            MemoryStream z = new MemoryStream();
            z.WriteByte(0x78); z.WriteByte(0x01);
            using (var d = new System.IO.Compression.DeflateStream(z, System.IO.Compression.CompressionLevel.Fastest, true)) d.Write(raw, 0, raw.Length);
            uint a = 1, b = 0;
            foreach (byte x in raw) { a = (a + x) % 65521; b = (b + a) % 65521; }
            Be(z, (b << 16) | a);
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream ihdr = new MemoryStream();
            Be(ihdr, (uint)w); Be(ihdr, (uint)h);
            ihdr.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Be(Stream s, uint v) { s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v); }
        static void Chunk(Stream s, string type, byte[] data) {
            Be(s, (uint)data.Length);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte[] part in new[] { t, data })
                foreach (byte x in part) {
                    crc ^= x;
                    for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            Be(s, ~crc);
        }
    }

    public class RenderTexture : Texture {
        internal RenderTexture() { }
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active;
    }

    public class Sprite : Object {
        public Rect rect;
        public Texture2D texture;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            return s;
        }
    }

    public class TextAsset : Object {
        internal byte[] data = new byte[0];
        public TextAsset() { }
        public TextAsset(string text) { data = System.Text.Encoding.UTF8.GetBytes(text); }
        public TextAsset(byte[] bytes) { data = bytes; }
        public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
        public byte[] bytes { get { return data; } }
    }

    public class AudioClip : Object { }

    /// <summary>Keeps the settings; no sound is made.</summary>
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        public void Play() { }
        public void PlayOneShot(AudioClip clip) { }
        public void Stop() { }
    }
}

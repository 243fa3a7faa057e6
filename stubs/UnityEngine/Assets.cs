// A stand-in for the engine's asset types (curves, textures, clips, text, fonts, scriptable objects),
// written from what the project's scripts call. Assets.Make builds one from a file's bytes.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>A key of an AnimationCurve.</summary>
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
    }

    /// <summary>Keys joined by Hermite segments; clamped before the first and after the last key.</summary>
    public class AnimationCurve
    {
        List<Keyframe> list = new List<Keyframe>();
        public AnimationCurve(params Keyframe[] keys) { foreach (Keyframe k in keys) AddKey(k); }
        public Keyframe this[int index] { get { return list[index]; } }
        int AddKey(Keyframe key)
        {
            if (list.Exists(k => k.time == key.time)) return -1;
            int i = list.FindIndex(k => k.time > key.time);
            if (i < 0) i = list.Count;
            list.Insert(i, key);
            return i;
        }
        /// <summary>Adds a key whose tangent is the slope between its neighbours (flat at the ends).</summary>
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe(time, value));
            if (i > 0 && i < list.Count - 1)
            {
                Keyframe k = list[i], p = list[i - 1], n = list[i + 1];
                k.inTangent = k.outTangent = (n.value - p.value) / (n.time - p.time);
                list[i] = k;
            }
            return i;
        }
        public float Evaluate(float t)
        {
            if (list.Count == 0) return 0;
            if (t <= list[0].time) return list[0].value;
            int i = list.FindIndex(k => k.time > t);
            if (i < 0) return list[list.Count - 1].value;
            Keyframe a = list[i - 1], b = list[i];
            float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * a.outTangent * dt + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * b.inTangent * dt;
        }
    }

    /// <summary>A texture's size.</summary>
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    /// <summary>A texture with real pixels, row 0 at the bottom; made on first use.</summary>
    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        Color[] Px { get { return pixels ?? (pixels = new Color[width * height]); } }
        /// <summary>
        /// GetPixel always clamps the coordinates to the edge, unlike Unity, whose GetPixel clamps
        /// or repeats them by the texture's wrap mode (Repeat by default for a texture made in
        /// script); GetPixelBilinear below clamps the same way.
        /// </summary>
        public Color GetPixel(int x, int y) { return Px[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) Px[y * width + x] = c; }
        public Color[] GetPixels() { return (Color[])Px.Clone(); }
        public Color[] GetPixels(int x, int y, int w, int h)
        {
            Color[] r = new Color[w * h];
            for (int j = 0; j < h; j++) Array.Copy(Px, (y + j) * width + x, r, j * w, w);
            return r;
        }
        public void SetPixels(int x, int y, int w, int h, Color[] c)
        {
            for (int j = 0; j < h; j++) Array.Copy(c, j * w, Px, (y + j) * width + x, w);
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(Px, c => (Color32)c); }
        public void SetPixels32(Color32[] c) { pixels = Array.ConvertAll(c, p => (Color)p); }
        public Color GetPixelBilinear(float u, float v)
        {
            float x = u * width - 0.5f, y = v * height - 0.5f;
            int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
            float fx = x - x0, fy = y - y0;
            return Color.Lerp(Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx), Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx), fy);
        }
        /// <summary>
        /// An empty body, since every read comes straight from the pixel array; in Unity, Apply
        /// uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    /// <summary>A sound's length and format (no samples are kept).</summary>
    public class AudioClip : Object
    {
        public int samples { get; internal set; }
        public int frequency { get; internal set; }
        public int channels { get; internal set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }
    }

    /// <summary>A text file asset.</summary>
    public class TextAsset : Object
    {
        public byte[] bytes { get; internal set; }
        public string text { get { return Assets.Text(bytes); } }
    }

    /// <summary>A font asset (only its name).</summary>
    public class Font : Object { }

    /// <summary>A data asset.</summary>
    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only the constructor runs here, public or not; Unity's CreateInstance also calls the
        /// object's Awake and OnEnable.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    /// <summary>Builds assets from files: by extension, named after the file.</summary>
    internal static class Assets
    {
        internal static string Text(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }

        internal static Object Make(string name, string ext, byte[] d)
        {
            Object o;
            switch (ext.ToLowerInvariant())
            {
                case ".png": case ".jpg": o = Image(d); break;
                case ".wav": o = Wav(d); break;
                case ".json": case ".txt": o = new TextAsset { bytes = d }; break;
                case ".ttf": o = new Font(); break;
                case ".asset": o = Scriptable(Text(d)); break;
                case ".prefab": o = new GameObject(name, true) { prefabJson = Text(d) }; break;
                default: return null;
            }
            if (o != null) o.name = name;
            return o;
        }

        /// <summary>A blank texture sized from a PNG header, or null.</summary>
        internal static Texture2D Image(byte[] d)
        {
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P')
                return new Texture2D(d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19], d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23]);
            return null;
        }

        /// <summary>A clip with the format and length a WAV header gives, or null.</summary>
        internal static AudioClip Wav(byte[] d)
        {
            if (d.Length < 12 || Encoding.ASCII.GetString(d, 0, 4) != "RIFF") return null;
            AudioClip c = new AudioClip { channels = 1, frequency = 44100 };
            int bits = 16;
            for (int i = 12; i + 8 <= d.Length;)
            {
                string id = Encoding.ASCII.GetString(d, i, 4);
                int len = BitConverter.ToInt32(d, i + 4);
                if (len < 0 || len > d.Length - i - 8) len = d.Length - i - 8;
                if (id == "fmt ")
                {
                    c.channels = BitConverter.ToInt16(d, i + 10);
                    c.frequency = BitConverter.ToInt32(d, i + 12);
                    bits = BitConverter.ToInt16(d, i + 22);
                }
                else if (id == "data")
                {
                    c.samples = len / Math.Max(1, c.channels * bits / 8);
                    break;
                }
                i += 8 + len + (len & 1);
            }
            return c;
        }

        /// <summary>{"type":"ClassName", field or property: value, ...}</summary>
        static ScriptableObject Scriptable(string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                string typeName = doc.RootElement.GetProperty("type").GetString();
                Type type = null;
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    type = type ?? a.GetType(typeName);
                ScriptableObject o = ScriptableObject.CreateInstance(type);
                JsonSerializerOptions opts = new JsonSerializerOptions { IncludeFields = true };
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    FieldInfo f = type.GetField(p.Name);
                    PropertyInfo pi = type.GetProperty(p.Name);
                    if (f != null) f.SetValue(o, p.Value.Deserialize(f.FieldType, opts));
                    else if (pi != null && pi.CanWrite) pi.SetValue(o, p.Value.Deserialize(pi.PropertyType, opts));
                }
                return o;
            }
        }
    }
}

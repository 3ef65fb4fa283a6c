// Stand-in of the Unity engine (UnityEngine): asset classes (Texture, Texture2D, Shader, Material, TextAsset,
// AudioClip, VideoClip, AnimationCurve) as plain placeholders and property stores.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;

        public Texture2D(int width, int height)
        {
            base.width = width;
            base.height = height;
            _pixels = new Color[width * height];
            Array.Fill(_pixels, Color.white);
        }

        // Coordinates off the texture are clamped to its edge, for reading and writing alike.
        int Index(int x, int y) => Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1);

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color) => _pixels[Index(x, y)] = color;

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length)
                throw new ArgumentException("SetPixels takes one color for each pixel");
            Array.Copy(colors, _pixels, colors.Length);
        }

        // Uploads to the GPU in the engine; nothing to do here.
        public void Apply() { }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();

        internal Shader(string name) { this.name = name; }

        /// <summary>
        /// Any name gives a shader here, made on the first request and shared afterwards; Unity
        /// returns null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!_byName.TryGetValue(name, out Shader s) || s == null)
                _byName[name] = s = new Shader(name);
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
                _ids[name] = id = _ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var pair in source._props)
                _props[pair.Key] = pair.Value;
            _keywords.UnionWith(source._keywords);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);

        /// <summary>
        /// True only for names set on this material or copied from its source material, while Unity
        /// checks the properties of the material's shader.
        /// </summary>
        public bool HasProperty(string name) => _props.ContainsKey(name);

        public void SetFloat(string name, float value) => _props[name] = value;
        public void SetColor(string name, Color value) => _props[name] = value;
        public Color GetColor(string name) => _props.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetVector(string name, Vector4 value) => _props[name] = value;
        public Vector4 GetVector(string name) => _props.TryGetValue(name, out object v) && v is Vector4 c ? c : default;
        public void SetTexture(string name, Texture value) => _props[name] = value;
        public Texture GetTexture(string name) => _props.TryGetValue(name, out object v) ? v as Texture : null;
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;

        public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text ?? ""); }

        public string text => Encoding.UTF8.GetString(_bytes);
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }

    // A blank placeholder: only its length.
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
    }

    public class AnimationCurve
    {
        public Keyframe[] keys;

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }

        // Cubic Hermite between the keys; clamped outside them.
        public float Evaluate(float time)
        {
            if (keys.Length == 0)
                return 0f;
            if (time <= keys[0].time)
                return keys[0].value;
            Keyframe last = keys[keys.Length - 1];
            if (time >= last.time)
                return last.value;
            int i = 1;
            while (keys[i].time < time)
                i++;
            Keyframe a = keys[i - 1], b = keys[i];
            float dt = b.time - a.time;
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }
}

namespace UnityEngine.Video
{
    // A blank placeholder: only its length and size.
    public sealed class VideoClip : Object
    {
        internal VideoClip(string name, double length, uint width, uint height)
        {
            this.name = name;
            this.length = length;
            this.width = width;
            this.height = height;
        }

        public double length { get; }
        public uint width { get; }
        public uint height { get; }
    }
}

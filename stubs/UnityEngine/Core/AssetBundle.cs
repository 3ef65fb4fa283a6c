// Stand-in of the Unity engine (UnityEngine): AssetBundle and Resources over the stand-in's plain text asset form.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine.Video;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly List<(string path, Object asset)> _assets;

        AssetBundle(List<(string, Object)> assets) { _assets = assets; }

        // Null for data that is no bundle: nothing, or data not in the plain asset form.
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null)
                return null;
            try
            {
                List<(string, Object)> assets = PlainAssets.Parse(Encoding.UTF8.GetString(binary));
                return assets.Count > 0 ? new AssetBundle(assets) : null;
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)   // a line short of its fields
            {
                return null;
            }
        }

        // name: the full asset path (case-insensitive) or its file name, with or without extension.
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            foreach (var (path, asset) in _assets)
            {
                if (type.IsInstanceOfType(asset) && PlainAssets.Matches(path, name))
                    return asset;
            }
            return null;
        }

        public Object[] LoadAllAssets()
        {
            var all = new Object[_assets.Count];
            for (int i = 0; i < all.Length; i++)
                all[i] = _assets[i].asset;
            return all;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (var (_, asset) in _assets)
                    DestroyImmediate(asset);
            }
            _assets.Clear();
            _destroyed = true;
        }
    }

    public static class Resources
    {
        // <Application.dataPath>/Resources/<path>.asset, plain form; its first asset.
        public static T Load<T>(string path) where T : Object
        {
            // Reads a text file from disk at load time, unlike Unity, whose Resources are packed
            // into the build.
            string file = Path.Combine(Application.dataPath, "Resources", path + ".asset");
            if (!File.Exists(file))
                return null;
            foreach (var (_, asset) in PlainAssets.Parse(File.ReadAllText(file)))
                return asset as T;
            return null;
        }
    }

    // The stand-in's plain asset form: "asset <path> <kind> <args...>" lines, '#' lines before them being
    // comments; a prefab is followed by "  <nodePath> <Component> ..." lines, a text by its lines indented by two spaces.
    static class PlainAssets
    {
        internal static bool Matches(string path, string name)
        {
            if (string.Equals(path, name, StringComparison.OrdinalIgnoreCase))
                return true;
            string file = Path.GetFileName(path);
            return string.Equals(file, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(Path.GetFileNameWithoutExtension(path), name, StringComparison.OrdinalIgnoreCase);
        }

        internal static List<(string, Object)> Parse(string source)
        {
            var assets = new List<(string, Object)>();
            string[] lines = source.Replace("\r\n", "\n").Split('\n');
            int i = 0;
            while (i < lines.Length)
            {
                string line = lines[i++];
                if (!line.StartsWith("asset ", StringComparison.Ordinal))
                {
                    if (line.Trim().Length > 0 && !line.StartsWith("#", StringComparison.Ordinal))
                        throw new FormatException("Text before the first asset line: " + line);
                    continue;
                }
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                string path = f[1], kind = f[2];
                string name = Path.GetFileNameWithoutExtension(path);
                var body = new List<string>();
                while (i < lines.Length && !lines[i].StartsWith("asset ", StringComparison.Ordinal))
                    body.Add(lines[i++]);
                Object asset;
                switch (kind)
                {
                    case "prefab":
                        asset = BuildPrefab(name, body);
                        break;
                    case "audio":
                        asset = new AudioClip(name, Num(f[3]));
                        break;
                    case "video":
                        asset = new VideoClip(name, Num(f[3]), (uint)Num(f[4]), (uint)Num(f[5]));
                        break;
                    case "texture":
                        asset = new Texture2D((int)Num(f[3]), (int)Num(f[4])) { name = name };
                        break;
                    case "shader":
                        asset = Shader.Find(f[3]);
                        break;
                    case "material":
                        asset = new Material(Shader.Find(f[3])) { name = name };
                        break;
                    case "text":
                        while (body.Count > 0 && body[body.Count - 1].Trim().Length == 0)
                            body.RemoveAt(body.Count - 1);
                        for (int k = 0; k < body.Count; k++)
                            body[k] = body[k].StartsWith("  ", StringComparison.Ordinal) ? body[k].Substring(2) : body[k].TrimStart(' ');
                        asset = new TextAsset(string.Join("\n", body)) { name = name };
                        break;
                    default:
                        throw new FormatException("Unknown asset kind '" + kind + "' in: " + line);
                }
                assets.Add((path, asset));
            }
            return assets;
        }

        static float Num(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

        // A prefab asset lives outside the scene: no life cycle runs on it until it is instantiated.
        static GameObject BuildPrefab(string name, List<string> body)
        {
            var root = new GameObject(name, typeof(RectTransform), true);
            EngineHost._objects.Remove(root);
            root._asset = true;
            foreach (string raw in body)
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                    continue;
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                GameObject node = f[0] == "." ? root : Node(root, f[0]);
                for (int k = 1; k < f.Length; k++)
                {
                    Type t = FindComponentType(f[k]);
                    if (node.GetComponent(t) == null)
                        node.AddComponent(t);
                }
            }
            return root;
        }

        static GameObject Node(GameObject root, string path)
        {
            Transform t = root.transform;
            foreach (string part in path.Split('/'))
            {
                Transform next = t.Find(part);
                if (next == null)
                {
                    var go = new GameObject(part, typeof(RectTransform), true);
                    EngineHost._objects.Remove(go);
                    go.transform.SetParentRaw(t);
                    next = go.transform;
                }
                t = next;
            }
            return t.gameObject;
        }

        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        static Type FindComponentType(string simpleName)
        {
            if (_types.TryGetValue(simpleName, out Type found))
                return found;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == simpleName && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                        return _types[simpleName] = t;
                }
            }
            throw new TypeLoadException("No component type named " + simpleName);
        }
    }
}

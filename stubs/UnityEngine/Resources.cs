// Stand-in for UnityEngine.Resources, ScriptableObject and TextAsset (the engine is not here). A settings asset
// (ScriptableObject) is made from the JSON file of its serialized fields, Resources/<path>.json, whose "m_Script"
// names its class as a Unity asset file does (so an untyped Load finds it too), in the folders
// given by the setting UNITY_RESOURCES_PATH (separated by the path separator) and in Resources/ beside the program;
// a prefab from the JSON of its object tree (SceneData); an animation clip's length and events from its JSON (MakeClip);
// a text asset from Resources/<path>.txt|.json|.bytes; a prefab
// that the repo lacks, a texture, sound or other art comes back as a blank
// placeholder of the asked type (art is not in the repo).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.Call(so, "Awake");
            Engine.Call(so, "OnEnable");
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class TextAsset : Object
    {
        private readonly byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
        public byte[] bytes { get { return m_bytes; } }
    }

    public class Resources
    {
        private static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();

        private static IEnumerable<string> Roots()
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
            if (setting != null)
                foreach (string root in setting.Split(Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries)) yield return root;
            yield return Path.Combine(AppContext.BaseDirectory, "Resources");
        }
        private static string FindFile(string path, params string[] extensions)
        {
            foreach (string root in Roots())
                foreach (string ext in extensions)
                {
                    string file = Path.Combine(root, path + ext);
                    if (File.Exists(file)) return file;
                }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            if (s_loaded.TryGetValue(key, out Object cached) && cached != null) return cached;
            Object asset = Make(path, systemTypeInstance);
            if (asset != null) { asset.name = Path.GetFileName(path); s_loaded[key] = asset; }
            return asset;
        }
        private static Object Make(string path, Type type)
        {
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                string tree = FindFile(path, ".json");
                if (tree != null && SceneData.IsTree(File.ReadAllText(tree)))
                {
                    GameObject prefab = SceneData.Build(File.ReadAllText(tree), Path.GetFileName(path));
                    return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
                }
            }
            if (type == typeof(Object) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string file = FindFile(path, ".json");
                Type script = file == null ? null : ScriptOf(file);
                if (script == null || !type.IsAssignableFrom(script))
                    script = file != null && type != typeof(Object) && type != typeof(ScriptableObject) && !type.IsAbstract ? type : null;
                if (script != null)
                {
                    var so = (ScriptableObject)Activator.CreateInstance(script, true);
                    JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
                    Engine.Call(so, "Awake");
                    Engine.Call(so, "OnEnable");
                    return so;
                }
                if (type != typeof(Object)) return null;
            }
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                string file = FindFile(path, ".txt", ".json", ".bytes", ".xml", ".csv");
                if (file != null) return new TextAsset(File.ReadAllBytes(file));
                if (type == typeof(TextAsset)) return null;
                // Where no text file is found, an untyped Load here gives a new empty GameObject
                // named after the path's last part, unlike Unity, whose Resources.Load gives null
                // when the path holds no asset.
                return new GameObject(Path.GetFileName(path), false);
            }
            if (type == typeof(AnimationClip) && FindFile(path, ".json") is string clip) return MakeClip(clip);
            // A GameObject, a component (added to a new empty object) or another concrete type
            // that the folders lack comes back here as a new blank instance, where Unity gives
            // null for a path with no asset of that type.
            if (type == typeof(GameObject)) return new GameObject(Path.GetFileName(path), false);
            if (typeof(Component).IsAssignableFrom(type)) return new GameObject(Path.GetFileName(path), false).AddComponent(type);
            if (type.IsAbstract) return null;
            return (Object)Activator.CreateInstance(type, true);
        }
        public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
        public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var names = new SortedSet<string>();
            foreach (string root in Roots())
            {
                string dir = Path.Combine(root, path);
                if (Directory.Exists(dir))
                    foreach (string file in Directory.GetFiles(dir)) names.Add(Path.Combine(path, Path.GetFileNameWithoutExtension(file)));
            }
            return names.Select(n => Load(n, systemTypeInstance)).Where(o => o != null).ToArray();
        }
        public static void UnloadAsset(Object assetToUnload) { foreach (var kv in s_loaded.Where(kv => kv.Value == (object)assetToUnload).ToList()) s_loaded.Remove(kv.Key); }
        /// <summary>
        /// Completes at once and frees nothing, unlike Unity, which unloads the assets that nothing
        /// references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }

        /// An animation clip from Resources/<path>.json: {"length": seconds, "wrapMode": "Loop", "events": [{"time",
        /// "functionName", "stringParameter", "floatParameter", "intParameter"}], "active": {"child/path": [[time, 0|1]]}}
        /// (its other curves are art, not here).
        private static AnimationClip MakeClip(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            JsonElement root = doc.RootElement, value;
            var clip = new AnimationClip();
            if (root.TryGetProperty("length", out value)) clip.length = value.GetSingle();
            if (root.TryGetProperty("wrapMode", out value)) clip.wrapMode = Enum.Parse<WrapMode>(value.GetString());
            if (root.TryGetProperty("events", out value))
                clip.events = value.EnumerateArray().Select(e => new AnimationEvent
                {
                    time = e.TryGetProperty("time", out JsonElement v) ? v.GetSingle() : 0f,
                    functionName = e.GetProperty("functionName").GetString(),
                    stringParameter = e.TryGetProperty("stringParameter", out v) ? v.GetString() : "",
                    floatParameter = e.TryGetProperty("floatParameter", out v) ? v.GetSingle() : 0f,
                    intParameter = e.TryGetProperty("intParameter", out v) ? v.GetInt32() : 0,
                }).ToArray();
            // An object's active state over the clip (Unity's GameObject m_IsActive curve): [time, 0 or 1] keys.
            if (root.TryGetProperty("active", out value))
                foreach (JsonProperty path in value.EnumerateObject())
                    clip.SetCurve(path.Name, typeof(GameObject), "m_IsActive", new AnimationCurve(path.Value.EnumerateArray()
                        .Select(k => new Keyframe(k[0].GetSingle(), k[1].GetSingle())).ToArray()));
            return clip;
        }

        /// The ScriptableObject class that a settings asset's "m_Script" names, or null.
        private static Type ScriptOf(string file)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file));
            if (doc.RootElement.ValueKind != JsonValueKind.Object || !doc.RootElement.TryGetProperty("m_Script", out JsonElement name)) return null;
            string type_name = name.GetString();
            foreach (Assembly assembly in Engine.Assemblies())
            {
                Type found = assembly.GetType(type_name);
                if (found != null && typeof(ScriptableObject).IsAssignableFrom(found)) return found;
            }
            return null;
        }
    }
}

// Stand-in for UnityEngine.PlayerPrefs (the engine is not here): typed keys kept in a JSON file under
// Application.persistentDataPath, read when first used, written on Save() and when the application quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefs
    {
        private static Dictionary<string, object> s_values;

        /// <summary>
        /// Unity keeps PlayerPrefs in a store of the platform, such as the registry on Windows or a
        /// plist on macOS. This stub keeps them in one PlayerPrefs.json file instead, and the
        /// file's place follows whatever Application.persistentDataPath returns when it is read or
        /// saved.
        /// </summary>
        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        private static Dictionary<string, object> Values
        {
            get
            {
                if (s_values != null) return s_values;
                s_values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath));
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        JsonElement v = p.Value.GetProperty("v");
                        switch (p.Value.GetProperty("t").GetString())
                        {
                            case "i": s_values[p.Name] = v.GetInt32(); break;
                            case "f": s_values[p.Name] = v.GetSingle(); break;
                            default: s_values[p.Name] = v.GetString(); break;
                        }
                    }
                }
                return s_values;
            }
        }
        /// Forgets what is in memory and reads the file again (as a new start of the program would).
        public static void Reload() { s_values = null; }

        public static void Save()
        {
            if (s_values == null) return;
            var doc = new Dictionary<string, Dictionary<string, object>>();
            foreach (KeyValuePair<string, object> kv in s_values)
                doc[kv.Key] = new Dictionary<string, object> { { "t", kv.Value is int ? "i" : kv.Value is float ? "f" : "s" }, { "v", kv.Value } };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(doc));
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? ""; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static float GetFloat(string key) { return GetFloat(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
    }
}

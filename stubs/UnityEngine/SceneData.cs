// Not a Unity type: builds GameObjects from the plain JSON that the repo ships in place of Unity's scene and prefab
// files (a prefab is Resources/<path>.json, which Resources.Load builds; a scene's values are a file that the start
// applies). A node is
//   { "name": "Plow", "active": false, "tag": "Untagged", "layer": 0, "position": {"x":0,"y":0,"z":1},
//     "scripts": { "Plow": { "m_speed": 1.5, "m_target": "Arm/Tip" } }, "children": [ nodes ] }
// ("Plow#Tag" as a script's name adds one more script of that class to the object.)
// Field values follow JsonUtility's rules; an engine component (collider, camera) takes its properties by name. A
// reference to a GameObject or component is the path of an object of the same tree ("" for its root, "A/B" below it),
// whose component of the field's type is taken ("A/B#Script" names the script where the object holds several of that
// type), or "Resources:<path>" for an asset; null leaves the field empty. Applied to a tree that exists (a scene), a
// node whose name matches an object there adds to that object; one that names an object of the tree's top below
// another node moves it there. What the data leaves empty is handed to Blanks: the start's placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class SceneData
    {
        /// Fills a script's serialized references that the data leaves unset; the names are those it sets to null.
        public static Action<Component, ISet<string>> Blanks { get; set; }

        private static readonly ConditionalWeakTable<Component, HashSet<string>> s_filled = new ConditionalWeakTable<Component, HashSet<string>>();
        private static readonly JsonDocumentOptions s_options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        /// An object tree, not a settings asset (which names its class in "m_Script").
        public static bool IsTree(string json)
        {
            using JsonDocument doc = JsonDocument.Parse(json, s_options);
            JsonElement root = doc.RootElement;
            return root.ValueKind == JsonValueKind.Object && !root.TryGetProperty("m_Script", out _)
                && (root.TryGetProperty("scripts", out _) || root.TryGetProperty("children", out _));
        }

        /// A prefab asset: outside the scene, not awoken until it is instantiated.
        public static GameObject Build(string json, string name)
        {
            using JsonDocument doc = JsonDocument.Parse(json, s_options);
            var root = new GameObject(Name(doc.RootElement, name), false);
            Apply(root, doc.RootElement);
            return root;
        }

        /// Adds a node's objects, scripts and values to an object that exists, then fills what is left blank.
        public static void Apply(GameObject root, JsonElement node)
        {
            var existing = new HashSet<Transform>(root.SelfAndDescendants(true).Select(g => g.transform));
            var values = new List<KeyValuePair<Component, JsonElement>>();
            Make(root, node, existing, values);
            foreach (var pair in values) SetFields(pair.Key, pair.Value, root);
            Fill(root);
        }

        /// Hands every script of the tree that has not been filled yet to Blanks.
        public static void Fill(GameObject root)
        {
            foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                HashSet<string> nulls = s_filled.GetValue(script, _ => new HashSet<string>());
                if (nulls.Contains("\0")) continue;
                nulls.Add("\0");
                Blanks?.Invoke(script, nulls);
            }
        }

        private static string Name(JsonElement node, string fallback)
        {
            return node.TryGetProperty("name", out JsonElement n) ? n.GetString() : fallback;
        }

        private static void Make(GameObject go, JsonElement node, HashSet<Transform> existing, List<KeyValuePair<Component, JsonElement>> values)
        {
            if (node.TryGetProperty("active", out JsonElement active)) go.m_active_self = active.GetBoolean();
            if (node.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
            if (node.TryGetProperty("layer", out JsonElement layer)) go.layer = layer.GetInt32();
            if (node.TryGetProperty("position", out JsonElement position))
                go.transform.localPosition = JsonUtility.ReadVector3(position);
            if (node.TryGetProperty("scripts", out JsonElement scripts))
                foreach (JsonProperty script in scripts.EnumerateObject())
                {
                    // "Script#Tag": one more script of that class on the object, as Unity lets an object hold several.
                    int mark = script.Name.IndexOf('#');
                    Type type = FindType(mark < 0 ? script.Name : script.Name.Substring(0, mark));
                    if (type == null) { Debug.LogError("SceneData: no script " + script.Name + " for " + go.name); continue; }
                    Component component = (mark < 0 ? go.m_components.FirstOrDefault(c => c.GetType() == type && !c.m_destroyed) : null) ?? go.AddComponent(type);
                    values.Add(new KeyValuePair<Component, JsonElement>(component, script.Value));
                }
            if (!node.TryGetProperty("children", out JsonElement children)) return;
            foreach (JsonElement child in children.EnumerateArray())
            {
                string name = Name(child, "GameObject");
                Transform found = go.transform.m_children.FirstOrDefault(t => t.name == name && existing.Contains(t));
                // An object that the tree held at its top (a scene manager's), named again below a new object, moves
                // there, as a scene nests it (a manager beside the objects it looks for under its parent).
                if (found == null && go.transform.root != go.transform)
                {
                    found = go.transform.root.m_children.FirstOrDefault(t => t.name == name && existing.Contains(t));
                    found?.SetParent(go.transform, false);
                }
                GameObject target = found != null ? found.gameObject : new GameObject(name, go.m_in_scene);
                if (found == null) target.transform.SetParent(go.transform, false);
                Make(target, child, existing, values);
            }
        }

        private static void SetFields(Component component, JsonElement fields, GameObject root)
        {
            if (fields.ValueKind != JsonValueKind.Object) return;
            HashSet<string> nulls = s_filled.GetValue(component, _ => new HashSet<string>());
            foreach (JsonProperty field in fields.EnumerateObject())
                if (field.Value.ValueKind == JsonValueKind.Null) nulls.Add(field.Name);
            Func<JsonElement, Type, object> resolve = (value, type) => Resolve(value, type, root);
            if (!JsonUtility.EngineType(component.GetType())) { JsonUtility.Overwrite(fields, component, resolve); return; }
            // An engine or toolkit component holds its values in properties (a collider's size, a camera's depth; those
            // that Unity serializes under a name of its own, such as an animation's clips, m_Animations).
            foreach (JsonProperty field in fields.EnumerateObject())
            {
                PropertyInfo property = component.GetType().GetProperty(field.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (property == null || !property.CanWrite) { Debug.LogError("SceneData: " + component.GetType().Name + " has no " + field.Name); continue; }
                if (JsonUtility.TryReadValue(field.Value, property.PropertyType, property.CanRead ? property.GetValue(component) : null, resolve, out object value))
                    property.SetValue(component, value);
            }
        }

        private static object Resolve(JsonElement value, Type type, GameObject root)
        {
            if (value.ValueKind != JsonValueKind.String) return null;
            string path = value.GetString();
            if (path.StartsWith("Resources:", StringComparison.Ordinal))
            {
                Object asset = Resources.Load(path.Substring("Resources:".Length), typeof(Component).IsAssignableFrom(type) ? typeof(GameObject) : type);
                return asset is GameObject prefab && type != typeof(GameObject) && type != typeof(Object) ? prefab.GetComponent(type) : asset;
            }
            // "A/B#Script": the object's script of that class, where it holds more than one of the field's type.
            int hash = path.IndexOf('#');
            if (hash >= 0) { type = FindType(path.Substring(hash + 1)) ?? type; path = path.Substring(0, hash); }
            Transform found = path.Length == 0 ? root.transform : root.transform.Find(path);
            if (found == null) { Debug.LogError("SceneData: no object " + path + " under " + root.name); return null; }
            if (type == typeof(GameObject) || type == typeof(Object)) return found.gameObject;
            Component component = found.gameObject.GetComponent(type);
            if (component == null) Debug.LogError("SceneData: " + path + " holds no " + type.Name);
            return component;
        }

        private static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
        internal static Type FindType(string name)
        {
            if (s_types.TryGetValue(name, out Type found)) return found;
            found = Engine.Assemblies().SelectMany(a => new[] { a.GetType(name), a.GetType("UnityEngine." + name) })
                .FirstOrDefault(t => t != null && typeof(Component).IsAssignableFrom(t));
            return s_types[name] = found;
        }
    }
}

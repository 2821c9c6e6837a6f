// Stand-in for the Leanplum SDK (not in the repo): user attributes are accepted and dropped (nothing goes over the
// network); the variables that the dashboard serves are read from variables.json beside the stand-in (a JSON object
// whose nesting is the variables' dotted names), in place of the download.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace LeanplumSDK
{
    /// <summary>The Leanplum calls the game makes.</summary>
    public static class Leanplum
    {
        private static Dictionary<string, object> s_variables;

        /// <summary>Sets user attributes on the Leanplum server: does nothing here.</summary>
        public static void SetUserAttributes(IDictionary<string, object> newAttributes)
        {
        }

        /// <summary>Fetches the variables' values from the server (the file beside the stand-in), then calls back.</summary>
        public static void ForceContentUpdate(Action callback)
        {
            string file = Path.Combine(Path.GetDirectoryName(typeof(Leanplum).Assembly.Location), "Leanplum", "variables.json");
            s_variables = File.Exists(file) ? (Dictionary<string, object>)Convert(JsonDocument.Parse(File.ReadAllText(file)).RootElement) : new Dictionary<string, object>();
            callback?.Invoke();
        }

        /// <summary>The value at the path of names (the whole tree for none): dictionaries, lists, strings, numbers, bools.</summary>
        public static object ObjectForKeyPath(params object[] components)
        {
            object value = s_variables;
            foreach (object component in components)
                value = value is Dictionary<string, object> d && d.TryGetValue(System.Convert.ToString(component), out object next) ? next : null;
            return value;
        }

        private static object Convert(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Convert(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Convert).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? (object)l : e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}

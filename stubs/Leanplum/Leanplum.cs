// Stand-in for the Leanplum SDK (not in the repo): user attributes are accepted and dropped, and the variables that
// the dashboard serves come from one file beside the program, LeanplumVariables.json (stubs/Leanplum/; a JSON object
// of variable name to value, placeholders for the remote values that have no default in the code). Nothing goes over
// the network.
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
        /// <summary>Called when the variables are fetched.</summary>
        public delegate void ForceContentUpdateHandler();

        /// <summary>The file of served variables, beside the program.</summary>
        public const string VARIABLES_FILE = "LeanplumVariables.json";

        private static Dictionary<string, object> s_variables = new Dictionary<string, object>(StringComparer.Ordinal);

        /// <summary>Sets user attributes on the Leanplum server: does nothing here.</summary>
        public static void SetUserAttributes(IDictionary<string, object> newAttributes)
        {
        }

        /// <summary>Fetches the variables the dashboard serves (here: reads the file again), then calls the handler.</summary>
        public static void ForceContentUpdate(ForceContentUpdateHandler handler)
        {
            var variables = new Dictionary<string, object>(StringComparer.Ordinal);
            string file = Path.Combine(AppContext.BaseDirectory, VARIABLES_FILE);
            if (File.Exists(file))
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(file));
                if (document.RootElement.ValueKind == JsonValueKind.Object)
                    foreach (JsonProperty property in document.RootElement.EnumerateObject()) variables[property.Name] = ToObject(property.Value);
            }
            s_variables = variables;
            handler?.Invoke();
        }

        /// <summary>
        /// The served value of the variable whose name is the components joined by dots; with no components, every
        /// served variable by name. Null when none is served.
        /// </summary>
        public static object ObjectForKeyPath(params object[] components)
        {
            if (components == null || components.Length == 0) return new Dictionary<string, object>(s_variables, StringComparer.Ordinal);
            return s_variables.TryGetValue(string.Join(".", components), out object value) ? value : null;
        }

        /// <summary>A JSON value as the SDK hands it on: text, double, bool, a list or a dictionary.</summary>
        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.String: return element.GetString();
                case JsonValueKind.Number: return element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                case JsonValueKind.Array: return element.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(p => p.Name, p => ToObject(p.Value));
                default: return null;
            }
        }
    }
}

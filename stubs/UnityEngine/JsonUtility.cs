// Stand-in for UnityEngine.JsonUtility (the engine is not here): Unity's rules with System.Text.Json and reflection.
// Written: public fields and [SerializeField] non-public ones (not static, const, readonly or [NonSerialized]) of
// primitive, string, enum (as its number), [Serializable] class/struct, Unity struct (Vector2/3/4, Quaternion,
// Color, Color32, Rect, Bounds, Matrix4x4), array or List<T> of those, and UnityEngine.Object ({"instanceID":n});
// a null string is written "", a null array [], a null [Serializable] object as a new one, ten levels deep at most.
// Read: the fields found in the JSON are set, the others keep their values; object references are not read (but for
// the start's scene and prefab data, SceneData); an AnimationCurve is read from its keys, [time, value] each (written {}).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// ToJson walks the object with Fields, which gathers the serialized fields from the topmost
    /// base type down, and WriteValue, which recurses into nested objects, arrays and lists. Past
    /// MaxDepth it adds no more fields or items, so deeper levels come out as {} or []. FromJson
    /// builds a blank instance with New, using the parameterless constructor or else an
    /// uninitialized object, and then overwrites it. Both FromJson and FromJsonOverwrite parse once
    /// and hand the root to ReadInto, which calls TryRead for each field present; a value that
    /// TryRead cannot read leaves its field as it was. Object references resolve only through the
    /// thread-static s_resolve, which Overwrite and TryReadValue set for their call and then
    /// restore; at other times it is null, so references are skipped.
    /// </summary>
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object uo && !(uo is MonoBehaviour) && !(uo is ScriptableObject))
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            Type type = obj.GetType();
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                if (type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsArray || typeof(IList).IsAssignableFrom(type))
                {
                    w.WriteStartObject();
                    w.WriteEndObject();
                }
                else WriteObject(w, obj, type, 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException("type");
            if (type.IsAbstract || typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = New(type);
            FromJsonOverwrite(json, ref target);
            return target;
        }
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            if (objectToOverwrite is Object uo && !(uo is MonoBehaviour) && !(uo is ScriptableObject))
                throw new ArgumentException("Engine types cannot be overwritten from JSON outside of the Editor.");
            if (objectToOverwrite.GetType().IsValueType)
                throw new ArgumentException("Cannot overwrite a value type from JSON: it is copied when passed.");
            FromJsonOverwrite(json, ref objectToOverwrite);
        }
        private static void FromJsonOverwrite(string json, ref object target)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                target = ReadInto(target, target.GetType(), doc.RootElement, 0);
            }
        }

        /// The start's scene and prefab data (SceneData): the fields found in the JSON are set, object references too,
        /// through resolve.
        internal static void Overwrite(JsonElement json, object target, Func<JsonElement, Type, object> resolve)
        {
            Func<JsonElement, Type, object> before = s_resolve;
            s_resolve = resolve;
            try { ReadInto(target, target.GetType(), json, 0); }
            finally { s_resolve = before; }
        }
        [ThreadStatic] private static Func<JsonElement, Type, object> s_resolve;
        internal static Vector3 ReadVector3(JsonElement json) { return (Vector3)ReadUnityStruct(json, typeof(Vector3), Vector3.zero); }
        /// One value of the type, as a field of it is read; false when the JSON does not fit the type.
        internal static bool TryReadValue(JsonElement json, Type type, object current, Func<JsonElement, Type, object> resolve, out object value)
        {
            Func<JsonElement, Type, object> before = s_resolve;
            s_resolve = resolve;
            try { return TryRead(json, type, current, 0, out value); }
            finally { s_resolve = before; }
        }

        // ---- which fields ----
        private static readonly Type[] s_unity_structs = { typeof(Vector2), typeof(Vector3), typeof(Vector4), typeof(Quaternion), typeof(Color), typeof(Color32), typeof(Rect), typeof(Bounds), typeof(Matrix4x4) };

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !EngineType(t); t = t.BaseType) chain.Add(t);
            chain.Reverse();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!Serializable(f.FieldType, true)) continue;
                    yield return f;
                }
        }
        private static bool Serializable(Type t, bool allow_collection)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum || s_unity_structs.Contains(t) || t == typeof(AnimationCurve)) return true;
            if (t == typeof(decimal) || t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            Type element = ElementType(t);
            if (element != null) return allow_collection && Serializable(element, false);
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            if (EngineType(t)) return false;
            return t.IsSerializable && !typeof(IEnumerable).IsAssignableFrom(t);
        }
        /// A type of the engine itself; the UI toolkit and other libraries of the stand-ins are scripts as the game's are,
        /// whose fields a prefab holds.
        internal static bool EngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly && t.Namespace != null && t.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal);
        }
        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : typeof(void);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }
        private static object New(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type == typeof(string)) return "";
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- writing ----
        private static string Float(double v, bool single)
        {
            if (double.IsNaN(v) || double.IsInfinity(v)) return "0.0";
            string s = single ? ((float)v).ToString("R", CultureInfo.InvariantCulture) : v.ToString("R", CultureInfo.InvariantCulture);
            return s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s;
        }
        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(type))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
                }
            w.WriteEndObject();
        }
        private static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)value ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)value); return; }
            if (type == typeof(float)) { w.WriteRawValue(Float((float)value, true)); return; }
            if (type == typeof(double)) { w.WriteRawValue(Float((double)value, false)); return; }
            if (type == typeof(char)) { w.WriteNumberValue((int)(char)value); return; }
            if (type.IsEnum) { w.WriteRawValue(Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture)); return; }
            if (type.IsPrimitive)
            {
                w.WriteRawValue(type == typeof(ulong) ? ((ulong)value).ToString(CultureInfo.InvariantCulture) : Convert.ToInt64(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
                return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o != null ? o.GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            if (s_unity_structs.Contains(type)) { WriteUnityStruct(w, value); return; }
            Type element = ElementType(type);
            if (element != null)
            {
                w.WriteStartArray();
                if (value is IEnumerable items && depth <= MaxDepth)
                    foreach (object item in items) WriteValue(w, item, element, depth + 1);
                w.WriteEndArray();
                return;
            }
            if (value == null) value = New(type);
            WriteObject(w, value, type, depth);
        }
        private static void WriteUnityStruct(Utf8JsonWriter w, object value)
        {
            w.WriteStartObject();
            switch (value)
            {
                case Rect r:
                    w.WritePropertyName("x"); w.WriteRawValue(Float(r.x, true));
                    w.WritePropertyName("y"); w.WriteRawValue(Float(r.y, true));
                    w.WritePropertyName("width"); w.WriteRawValue(Float(r.width, true));
                    w.WritePropertyName("height"); w.WriteRawValue(Float(r.height, true));
                    break;
                case Bounds b:
                    w.WritePropertyName("m_Center"); WriteUnityStruct(w, b.center);
                    w.WritePropertyName("m_Extent"); WriteUnityStruct(w, b.extents);
                    break;
                case Matrix4x4 m:
                    for (int row = 0; row < 4; row++)
                        for (int col = 0; col < 4; col++) { w.WritePropertyName("e" + row + col); w.WriteRawValue(Float(m[row, col], true)); }
                    break;
                default:
                    foreach (FieldInfo f in value.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    {
                        w.WritePropertyName(f.Name);
                        object v = f.GetValue(value);
                        if (v is byte b8) w.WriteNumberValue(b8); else w.WriteRawValue(Float(Convert.ToSingle(v, CultureInfo.InvariantCulture), true));
                    }
                    break;
            }
            w.WriteEndObject();
        }

        // ---- reading ----
        private static object ReadInto(object target, Type type, JsonElement json, int depth)
        {
            if (depth > MaxDepth || json.ValueKind != JsonValueKind.Object) return target;
            foreach (FieldInfo f in Fields(type))
            {
                if (!json.TryGetProperty(f.Name, out JsonElement v)) continue;
                object current = f.GetValue(target);
                if (TryRead(v, f.FieldType, current, depth + 1, out object value)) f.SetValue(target, value);
            }
            return target;
        }
        private static double Number(JsonElement v)
        {
            if (v.ValueKind == JsonValueKind.Number) return v.GetDouble();
            if (v.ValueKind == JsonValueKind.True) return 1;
            if (v.ValueKind == JsonValueKind.False) return 0;
            if (v.ValueKind == JsonValueKind.String && double.TryParse(v.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d;
            throw new FormatException();
        }
        private static bool TryRead(JsonElement v, Type type, object current, int depth, out object value)
        {
            value = current;
            try
            {
                if (type == typeof(string))
                {
                    if (v.ValueKind == JsonValueKind.Null) { value = ""; return true; }
                    value = v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
                    return true;
                }
                if (type == typeof(bool)) { value = v.ValueKind == JsonValueKind.True || (v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0); return v.ValueKind != JsonValueKind.Null; }
                if (type.IsEnum)
                {
                    if (v.ValueKind == JsonValueKind.String && Enum.TryParse(type, v.GetString(), true, out object e)) { value = e; return true; }
                    value = Enum.ToObject(type, (long)Number(v));
                    return true;
                }
                if (type == typeof(char)) { value = v.ValueKind == JsonValueKind.String && v.GetString().Length > 0 ? v.GetString()[0] : (char)(long)Number(v); return true; }
                if (type == typeof(float)) { value = (float)Number(v); return true; }
                if (type == typeof(double)) { value = Number(v); return true; }
                if (type == typeof(ulong)) { value = v.ValueKind == JsonValueKind.Number && v.TryGetUInt64(out ulong u) ? u : (ulong)Number(v); return true; }
                if (type == typeof(long)) { value = v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long l) ? l : (long)Number(v); return true; }
                if (type.IsPrimitive) { value = Convert.ChangeType((long)Number(v), type, CultureInfo.InvariantCulture); return true; }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    if (s_resolve == null) return false;
                    value = s_resolve(v, type);
                    return true;
                }
                if (s_unity_structs.Contains(type)) { value = ReadUnityStruct(v, type, current ?? Activator.CreateInstance(type)); return true; }
                // A curve: its keys, [time, value] each.
                if (type == typeof(AnimationCurve)) { value = new AnimationCurve(v.EnumerateArray().Select(k => new Keyframe(k[0].GetSingle(), k[1].GetSingle())).ToArray()); return true; }
                Type element = ElementType(type);
                if (element != null)
                {
                    if (v.ValueKind != JsonValueKind.Array) { if (v.ValueKind == JsonValueKind.Null) { value = type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type); return true; } return false; }
                    var items = new List<object>();
                    foreach (JsonElement e in v.EnumerateArray())
                        items.Add(TryRead(e, element, element.IsValueType ? Activator.CreateInstance(element) : (element == typeof(string) ? "" : (typeof(Object).IsAssignableFrom(element) ? null : New(element))), depth + 1, out object item) ? item : null);
                    if (type.IsArray)
                    {
                        Array array = Array.CreateInstance(element, items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                        value = array;
                    }
                    else
                    {
                        var list = (IList)Activator.CreateInstance(type);
                        foreach (object item in items) list.Add(item);
                        value = list;
                    }
                    return true;
                }
                if (v.ValueKind != JsonValueKind.Object) return false;
                object target = current ?? New(type);
                value = ReadInto(target, type, v, depth);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is OverflowException || e is InvalidCastException)
            {
                return false;
            }
        }
        private static float F(JsonElement o, string name, float fallback)
        {
            return o.TryGetProperty(name, out JsonElement v) && (v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.String) ? (float)Number(v) : fallback;
        }
        private static object ReadUnityStruct(JsonElement v, Type type, object current)
        {
            if (v.ValueKind != JsonValueKind.Object) return current;
            if (type == typeof(Rect))
            {
                var r = (Rect)current;
                return new Rect(F(v, "x", r.x), F(v, "y", r.y), F(v, "width", r.width), F(v, "height", r.height));
            }
            if (type == typeof(Bounds))
            {
                var b = (Bounds)current;
                if (v.TryGetProperty("m_Center", out JsonElement c)) b.center = (Vector3)ReadUnityStruct(c, typeof(Vector3), b.center);
                if (v.TryGetProperty("m_Extent", out JsonElement e)) b.extents = (Vector3)ReadUnityStruct(e, typeof(Vector3), b.extents);
                return b;
            }
            if (type == typeof(Matrix4x4))
            {
                var m = (Matrix4x4)current;
                for (int row = 0; row < 4; row++)
                    for (int col = 0; col < 4; col++) m[row, col] = F(v, "e" + row + col, m[row, col]);
                return m;
            }
            object boxed = current;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (!v.TryGetProperty(f.Name, out JsonElement x) || (x.ValueKind != JsonValueKind.Number && x.ValueKind != JsonValueKind.String)) continue;
                f.SetValue(boxed, f.FieldType == typeof(byte) ? (object)(byte)Mathf.Clamp((int)Number(x), 0, 255) : (float)Number(x));
            }
            return boxed;
        }
    }
}

// Stand-in for Unity's rendering types (the engine is not here): renderers, materials, shaders, textures, sprites,
// meshes, TextMesh, Camera, Screen, Graphics and QualitySettings hold the values set on them and draw nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> s_found = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, object> s_globals = new Dictionary<string, object>();

        public Shader() { }
        internal Shader(string name) { this.name = name; }

        /// <summary>
        /// Always true here, while Unity answers by whether the shader can run on the graphics
        /// device.
        /// </summary>
        public bool isSupported { get { return true; } }
        public int renderQueue { get; set; } = 2000;
        public int maximumLOD { get; set; } = -1;
        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        /// Any shader name is found (there are no shader files here): the same Shader object for the same name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_found)
            {
                if (!s_found.TryGetValue(name, out Shader s) || s == null) s_found[name] = s = new Shader(name);
                return s;
            }
        }
        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                if (!s_ids.TryGetValue(name ?? "", out int id)) s_ids[name ?? ""] = id = s_ids.Count + 1;
                return id;
            }
        }
        internal static string IdToName(int id)
        {
            lock (s_ids) return s_ids.FirstOrDefault(kv => kv.Value == id).Key;
        }
        public static void SetGlobalFloat(string name, float value) { s_globals[name] = value; }
        /// <summary>
        /// Only IDs made by PropertyToID have a name here. Any other ID gives a null key, which the
        /// dictionary rejects with ArgumentNullException, while Unity accepts any ID.
        /// </summary>
        public static void SetGlobalFloat(int nameID, float value) { SetGlobalFloat(IdToName(nameID), value); }
        public static float GetGlobalFloat(string name) { return s_globals.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public static void SetGlobalColor(string name, Color value) { s_globals[name] = value; }
        public static Color GetGlobalColor(string name) { return s_globals.TryGetValue(name, out object v) && v is Color c ? c : default(Color); }
        public static void SetGlobalVector(string name, Vector4 value) { s_globals[name] = value; }
        public static Vector4 GetGlobalVector(string name) { return s_globals.TryGetValue(name, out object v) && v is Vector4 c ? c : default(Vector4); }
        public static void SetGlobalTexture(string name, Texture value) { s_globals[name] = value; }
        public static Texture GetGlobalTexture(string name) { return s_globals.TryGetValue(name, out object v) ? v as Texture : null; }
        public static void EnableKeyword(string keyword) { s_globals["keyword:" + keyword] = true; }
        public static void DisableKeyword(string keyword) { s_globals.Remove("keyword:" + keyword); }
        public static bool IsKeywordEnabled(string keyword) { return s_globals.ContainsKey("keyword:" + keyword); }
        public static void WarmupAllShaders() { }
    }

    /// Properties live in one dictionary by name that is replaced, never changed in place, so a copy made by
    /// Instantiate (a memberwise copy) never shares changes with its original.
    public class Material : Object
    {
        private Dictionary<string, object> m_props = new Dictionary<string, object>();
        private HashSet<string> m_keywords = new HashSet<string>();
        private Shader m_shader;
        private int m_render_queue = -1;
        internal Renderer m_instance_owner;

        public Material() : this(Shader.Find("Standard")) { }
        public Material(Shader shader) { m_shader = shader; name = ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            m_shader = source.m_shader;
            m_props = new Dictionary<string, object>(source.m_props);
            m_keywords = new HashSet<string>(source.m_keywords);
            m_render_queue = source.m_render_queue;
            name = source.name;
        }
        [Obsolete("Creating materials from shader source string is no longer supported. Use Shader assets instead.")]
        public Material(string contents) : this(Shader.Find(contents)) { }

        public Shader shader { get { return m_shader; } set { m_shader = value; } }
        public int renderQueue
        {
            get { return m_render_queue >= 0 ? m_render_queue : (m_shader != null ? m_shader.renderQueue : 2000); }
            set { m_render_queue = value; }
        }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        /// <summary>
        /// Fixed at 1, while Unity counts the passes of the material's shader.
        /// </summary>
        public int passCount { get { return 1; } }
        public string[] shaderKeywords { get { return m_keywords.ToArray(); } set { m_keywords = new HashSet<string>(value ?? new string[0]); } }
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }

        private void Put(string key, object value)
        {
            var copy = new Dictionary<string, object>(m_props);
            copy[key] = value;
            m_props = copy;
        }
        private T Read<T>(string key, T fallback) { return m_props.TryGetValue(key, out object v) && v is T t ? t : fallback; }
        private static string N(int id) { return Shader.IdToName(id) ?? ("#" + id); }

        /// <summary>
        /// Unity answers from the properties the shader declares. Here _Color and _MainTex always
        /// exist, and any other name only once it, or its _ST scale and offset, has been set on
        /// this material.
        /// </summary>
        public bool HasProperty(string name) { return name == "_Color" || name == "_MainTex" || m_props.ContainsKey(name) || m_props.ContainsKey(name + "_ST"); }
        public bool HasProperty(int nameID) { return HasProperty(N(nameID)); }

        public void SetColor(string name, Color value) { Put(name, value); }
        public void SetColor(int nameID, Color value) { SetColor(N(nameID), value); }
        public Color GetColor(string name)
        {
            if (m_props.TryGetValue(name, out object v)) { if (v is Color c) return c; if (v is Vector4 v4) return new Color(v4.x, v4.y, v4.z, v4.w); }
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }
        public Color GetColor(int nameID) { return GetColor(N(nameID)); }
        public void SetVector(string name, Vector4 value) { Put(name, value); }
        public void SetVector(int nameID, Vector4 value) { SetVector(N(nameID), value); }
        public Vector4 GetVector(string name)
        {
            if (m_props.TryGetValue(name, out object v)) { if (v is Vector4 v4) return v4; if (v is Color c) return new Vector4(c.r, c.g, c.b, c.a); }
            return Vector4.zero;
        }
        public Vector4 GetVector(int nameID) { return GetVector(N(nameID)); }
        public void SetFloat(string name, float value) { Put(name, value); }
        public void SetFloat(int nameID, float value) { SetFloat(N(nameID), value); }
        public float GetFloat(string name)
        {
            if (m_props.TryGetValue(name, out object v)) { if (v is float f) return f; if (v is int i) return i; }
            return 0f;
        }
        public float GetFloat(int nameID) { return GetFloat(N(nameID)); }
        public void SetInt(string name, int value) { Put(name, (float)value); }
        public void SetInt(int nameID, int value) { SetInt(N(nameID), value); }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public int GetInt(int nameID) { return GetInt(N(nameID)); }
        public void SetTexture(string name, Texture value) { Put(name, value); }
        public void SetTexture(int nameID, Texture value) { SetTexture(N(nameID), value); }
        public Texture GetTexture(string name) { return m_props.TryGetValue(name, out object v) ? v as Texture : null; }
        public Texture GetTexture(int nameID) { return GetTexture(N(nameID)); }
        public void SetTextureOffset(string name, Vector2 value) { Vector4 st = ST(name); Put(name + "_ST", new Vector4(st.x, st.y, value.x, value.y)); }
        public void SetTextureOffset(int nameID, Vector2 value) { SetTextureOffset(N(nameID), value); }
        public Vector2 GetTextureOffset(string name) { Vector4 st = ST(name); return new Vector2(st.z, st.w); }
        public Vector2 GetTextureOffset(int nameID) { return GetTextureOffset(N(nameID)); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 st = ST(name); Put(name + "_ST", new Vector4(value.x, value.y, st.z, st.w)); }
        public void SetTextureScale(int nameID, Vector2 value) { SetTextureScale(N(nameID), value); }
        public Vector2 GetTextureScale(string name) { Vector4 st = ST(name); return new Vector2(st.x, st.y); }
        public Vector2 GetTextureScale(int nameID) { return GetTextureScale(N(nameID)); }
        private Vector4 ST(string name) { return Read(name + "_ST", new Vector4(1f, 1f, 0f, 0f)); }
        public void SetColorArray(string name, Color[] values) { Put(name, values?.ToArray()); }
        public void SetFloatArray(string name, float[] values) { Put(name, values?.ToArray()); }
        public void SetVectorArray(string name, Vector4[] values) { Put(name, values?.ToArray()); }
        public void SetMatrix(string name, Matrix4x4 value) { Put(name, value); }
        public Matrix4x4 GetMatrix(string name) { return Read(name, Matrix4x4.identity); }
        /// <summary>
        /// Ignores its arguments, while Unity binds the buffer to the material.
        /// </summary>
        public void SetBuffer(string name, object value) { }
        public void SetOverrideTag(string tag, string val) { Put("tag:" + tag, val); }
        public string GetTag(string tag, bool searchFallbacks) { return GetTag(tag, searchFallbacks, ""); }
        /// <summary>
        /// searchFallbacks is ignored and only tags set by SetOverrideTag are found, while Unity
        /// also reads the tags the shader itself declares.
        /// </summary>
        public string GetTag(string tag, bool searchFallbacks, string defaultValue) { return Read("tag:" + tag, defaultValue); }
        /// <summary>
        /// Does nothing, while Unity makes the pass active for the next low-level draw.
        /// </summary>
        public void SetPass(int pass) { }
        public bool SetPassFast(int pass) { return true; }

        public void EnableKeyword(string keyword) { var k = new HashSet<string>(m_keywords) { keyword }; m_keywords = k; }
        public void DisableKeyword(string keyword) { var k = new HashSet<string>(m_keywords); k.Remove(keyword); m_keywords = k; }
        public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException("mat");
            m_props = new Dictionary<string, object>(mat.m_props);
            m_keywords = new HashSet<string>(mat.m_keywords);
        }
        public void Lerp(Material start, Material end, float t)
        {
            var result = new Dictionary<string, object>(m_props);
            foreach (string key in start.m_props.Keys.Union(end.m_props.Keys))
            {
                if (start.m_props.TryGetValue(key, out object a) && end.m_props.TryGetValue(key, out object b))
                {
                    if (a is Color ca && b is Color cb) result[key] = Color.Lerp(ca, cb, t);
                    else if (a is float fa && b is float fb) result[key] = Mathf.Lerp(fa, fb, t);
                }
            }
            m_props = result;
        }
    }

    [Flags]
    public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, AnyEmissive = 3, EmissiveIsBlack = 4 }

    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material[] m_shared_materials = new Material[0];

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        /// <summary>
        /// In Unity this means some camera sees the renderer. Here it is only whether the renderer
        /// is enabled and its object is active in the hierarchy.
        /// </summary>
        public bool isVisible { get { return m_enabled && gameObject != null && gameObject.activeInHierarchy; } }
        public bool receiveShadows { get; set; } = true;
        public bool castShadows { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool useLightProbes { get; set; }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public bool isPartOfStaticBatch { get { return false; } }
        public Matrix4x4 localToWorldMatrix { get { return transform.localToWorldMatrix; } }
        public Matrix4x4 worldToLocalMatrix { get { return transform.worldToLocalMatrix; } }
        /// <summary>
        /// Unity gives the world box around what is drawn. Here it is a box centred on the
        /// transform's position with the lossy scale as its size, or a unit box at the origin when
        /// there is no transform.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform != null ? transform.position : Vector3.zero, transform != null ? transform.lossyScale : Vector3.one); } }
        public Transform probeAnchor { get; set; }

        public Material sharedMaterial
        {
            get { return m_shared_materials.Length > 0 ? m_shared_materials[0] : null; }
            set
            {
                if (m_shared_materials.Length == 0) m_shared_materials = new Material[1];
                else m_shared_materials = (Material[])m_shared_materials.Clone();
                m_shared_materials[0] = value;
            }
        }
        public Material[] sharedMaterials { get { return (Material[])m_shared_materials.Clone(); } set { m_shared_materials = value != null ? (Material[])value.Clone() : new Material[0]; } }

        /// The renderer's own copy of its shared material, made at the first read (a new one if there is none).
        public Material material
        {
            get
            {
                if (m_shared_materials.Length == 0) m_shared_materials = new Material[1];
                m_shared_materials[0] = Instance(m_shared_materials[0]);
                return m_shared_materials[0];
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                var copy = (Material[])m_shared_materials.Clone();
                for (int i = 0; i < copy.Length; i++) copy[i] = Instance(copy[i]);
                m_shared_materials = copy;
                return (Material[])copy.Clone();
            }
            set { sharedMaterials = value; }
        }
        private Material Instance(Material shared)
        {
            if (shared != null && shared.m_instance_owner == this) return shared;
            Material copy = shared != null ? new Material(shared) : new Material(Shader.Find("Standard"));
            copy.name = (shared != null ? shared.name : "Default-Material") + " (Instance)";
            copy.m_instance_owner = this;
            return copy;
        }
        public void GetSharedMaterials(List<Material> m) { m.Clear(); m.AddRange(m_shared_materials); }
        public void GetMaterials(List<Material> m) { m.Clear(); m.AddRange(materials); }
        /// <summary>
        /// Keeps the block itself, not a copy, so changes made to it later show up in
        /// GetPropertyBlock; Unity copies the values at the call.
        /// </summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = properties; }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { if (dest != null && m_block != null) dest.CopyFrom(m_block); }
        private MaterialPropertyBlock m_block;
    }

    public sealed class MaterialPropertyBlock
    {
        private Dictionary<string, object> m_values = new Dictionary<string, object>();
        public bool isEmpty { get { return m_values.Count == 0; } }
        public void Clear() { m_values.Clear(); }
        internal void CopyFrom(MaterialPropertyBlock other) { m_values = new Dictionary<string, object>(other.m_values); }
        public void SetFloat(string name, float value) { m_values[name] = value; }
        public void SetFloat(int nameID, float value) { m_values[Shader.IdToName(nameID) ?? "#" + nameID] = value; }
        public float GetFloat(string name) { return m_values.TryGetValue(name, out object v) && v is float f ? f : 0f; }
        public void SetColor(string name, Color value) { m_values[name] = value; }
        public void SetColor(int nameID, Color value) { m_values[Shader.IdToName(nameID) ?? "#" + nameID] = value; }
        public Color GetColor(string name) { return m_values.TryGetValue(name, out object v) && v is Color c ? c : default(Color); }
        public void SetVector(string name, Vector4 value) { m_values[name] = value; }
        public Vector4 GetVector(string name) { return m_values.TryGetValue(name, out object v) && v is Vector4 c ? c : default(Vector4); }
        public void SetTexture(string name, Texture value) { m_values[name] = value; }
        public Texture GetTexture(string name) { return m_values.TryGetValue(name, out object v) ? v as Texture : null; }
    }

    public class MeshRenderer : Renderer
    {
        public Mesh additionalVertexStreams { get; set; }
    }

    public sealed class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public bool updateWhenOffscreen { get; set; }
        public float GetBlendShapeWeight(int index) { return m_weights.TryGetValue(index, out float w) ? w : 0f; }
        public void SetBlendShapeWeight(int index, float value) { m_weights = new Dictionary<int, float>(m_weights) { [index] = value }; }
        private Dictionary<int, float> m_weights = new Dictionary<int, float>();
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public SpriteDrawMode drawMode { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ETC2_RGB = 45, ETC2_RGBA8 = 47,
    }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }

    public class Texture : Object
    {
        internal int m_width, m_height;
        protected Texture() { }

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        /// <summary>
        /// wrapModeU and wrapModeV both read and write the one wrapMode, so setting either sets
        /// both; Unity keeps the two axes apart.
        /// </summary>
        public TextureWrapMode wrapModeU { get { return wrapMode; } set { wrapMode = value; } }
        public TextureWrapMode wrapModeV { get { return wrapMode; } set { wrapMode = value; } }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public Vector2 texelSize { get { return new Vector2(m_width > 0 ? 1f / m_width : 0f, m_height > 0 ? 1f / m_height : 0f); } }
        /// <summary>
        /// Always 1, even for a texture made with a mip chain, while Unity counts the levels of the
        /// chain.
        /// </summary>
        public int mipmapCount { get { return 1; } }
        public virtual bool isReadable { get { return true; } }
        public IntPtr GetNativeTexturePtr() { return IntPtr.Zero; }
        public static int masterTextureLimit { get; set; }
    }

    /// Pixels are kept (RGBA, row 0 at the bottom as in Unity); LoadImage reads the size of a PNG or JPEG and leaves
    /// the pixels clear; EncodeToPNG writes a real PNG of the pixels.
    public sealed class Texture2D : Texture
    {
        private Color32[] m_pixels;
        private TextureFormat m_format;
        private bool m_mip_chain;

        public Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            m_width = Math.Max(0, width);
            m_height = Math.Max(0, height);
            m_format = textureFormat;
            m_mip_chain = mipChain;
            m_pixels = new Color32[m_width * m_height];
        }

        public override int width { get { return m_width; } set { throw new NotSupportedException("Texture2D.width can't be set; use Resize."); } }
        public override int height { get { return m_height; } set { throw new NotSupportedException("Texture2D.height can't be set; use Resize."); } }
        public TextureFormat format { get { return m_format; } }
        public bool alphaIsTransparency { get; set; }
        /// <summary>
        /// A new 4 x 4 texture is made at every read, so changes to one never reach the next. Unity
        /// hands out one built-in texture.
        /// </summary>
        public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.white, 16).ToArray()); return t; } }
        public static Texture2D blackTexture { get { var t = new Texture2D(4, 4); t.SetPixels(Enumerable.Repeat(Color.black, 16).ToArray()); return t; } }

        private int Index(int x, int y)
        {
            x = m_width == 0 ? 0 : Mathf.Clamp(x, 0, m_width - 1);
            y = m_height == 0 ? 0 : Mathf.Clamp(y, 0, m_height - 1);
            return y * m_width + x;
        }
        /// <summary>
        /// A coordinate past an edge is clamped to it whatever the wrap mode, so (-3, 1) reads (0,
        /// 1). Unity repeats it when the wrap mode is Repeat.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels.Length == 0 ? default(Color) : (Color)m_pixels[Index(x, y)]; }
        /// <summary>
        /// No filtering: it reads the one pixel under (u, v), so u = 0.5 on a width of 4 reads
        /// column 2. Unity blends the nearest pixels.
        /// </summary>
        public Color GetPixelBilinear(float u, float v) { return GetPixel((int)(u * m_width), (int)(v * m_height)); }
        /// <summary>
        /// A pixel outside the texture is dropped, while Unity clamps or repeats the coordinates by
        /// wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color; }
        public Color[] GetPixels() { return m_pixels.Select(c => (Color)c).ToArray(); }
        public Color[] GetPixels(int miplevel) { return GetPixels(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = GetPixel(x + i, y + j);
            return result;
        }
        public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }
        public Color32[] GetPixels32(int miplevel) { return GetPixels32(); }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_width, m_height, colors); }
        public void SetPixels(Color[] colors, int miplevel) { SetPixels(colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    if (j * blockWidth + i < colors.Length) SetPixel(x + i, y + j, colors[j * blockWidth + i]);
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors == null) throw new ArgumentNullException("colors");
            Array.Copy(colors, m_pixels, Math.Min(colors.Length, m_pixels.Length));
        }
        public void SetPixels32(Color32[] colors, int miplevel) { SetPixels32(colors); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>
        /// Pixels are readable as soon as they are set, and makeNoLongerReadable is ignored, so
        /// isReadable stays true. Unity uploads to the GPU here and can drop the readable copy.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height)
        {
            m_width = Math.Max(0, width);
            m_height = Math.Max(0, height);
            m_pixels = new Color32[m_width * m_height];
            return true;
        }
        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { m_format = format; m_mip_chain = hasMipMap; return Resize(width, height); }
        /// <summary>
        /// Leaves the pixels unchanged, while Unity copies them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        /// <summary>
        /// Ignored: the format stays as it was, while Unity switches the texture to a compressed
        /// format.
        /// </summary>
        public void Compress(bool highQuality) { }
        /// <summary>
        /// Always four bytes per pixel in r, g, b, a order, whatever format says. Unity gives the
        /// data in the texture's own format.
        /// </summary>
        public byte[] GetRawTextureData() { return m_pixels.SelectMany(c => new[] { c.r, c.g, c.b, c.a }).ToArray(); }
        public void LoadRawTextureData(byte[] data)
        {
            for (int i = 0; i < m_pixels.Length && i * 4 + 3 < data.Length; i++)
                m_pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        public bool LoadImage(byte[] data) { return LoadImage(data, false); }
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length < 24) return false;
            int w = 0, h = 0;
            if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            else if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 8 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3) { h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8]; break; }
                    i += 2 + len;
                }
            }
            else return false;
            if (w <= 0 || h <= 0) return false;
            Resize(w, h);
            return true;
        }

        public byte[] EncodeToPNG()
        {
            using (var output = new MemoryStream())
            {
                output.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                var header = new byte[13];
                WriteBigEndian(header, 0, (uint)m_width);
                WriteBigEndian(header, 4, (uint)m_height);
                header[8] = 8; header[9] = 6;
                Chunk(output, "IHDR", header);
                using (var raw = new MemoryStream())
                {
                    using (var z = new ZLibStream(raw, CompressionLevel.Optimal, true))
                        for (int y = m_height - 1; y >= 0; y--)
                        {
                            z.WriteByte(0);
                            for (int x = 0; x < m_width; x++)
                            {
                                Color32 c = m_pixels[y * m_width + x];
                                z.WriteByte(c.r); z.WriteByte(c.g); z.WriteByte(c.b); z.WriteByte(c.a);
                            }
                        }
                    Chunk(output, "IDAT", raw.ToArray());
                }
                Chunk(output, "IEND", new byte[0]);
                return output.ToArray();
            }
        }
        /// <summary>
        /// Returns PNG bytes and ignores quality, while Unity writes a JPEG.
        /// </summary>
        public byte[] EncodeToJPG() { return EncodeToPNG(); }
        public byte[] EncodeToJPG(int quality) { return EncodeToPNG(); }

        private static void WriteBigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
        private static void Chunk(Stream s, string type, byte[] data)
        {
            var len = new byte[4];
            WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc32.Compute(Crc32.Compute(0, t), data);
            var c = new byte[4];
            WriteBigEndian(c, 0, crc);
            s.Write(c, 0, 4);
        }
    }

    /// CRC-32 (the PNG/zip one): PNG chunks and Animator.StringToHash.
    internal static class Crc32
    {
        private static readonly uint[] s_table = Enumerable.Range(0, 256).Select(n =>
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
            return c;
        }).ToArray();
        public static uint Compute(uint crc, byte[] data)
        {
            crc ^= 0xFFFFFFFFu;
            foreach (byte b in data) crc = s_table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4, ARGB4444 = 5, R8 = 16 }

    public class RenderTexture : Texture
    {
        public RenderTexture() : this(256, 256, 24) { }
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public static RenderTexture active { get; set; }
        public bool Create() { return true; }
        public void Release() { }
        public bool IsCreated() { return true; }
        public void DiscardContents() { }
        /// <summary>
        /// Always a new texture, and ReleaseTemporary does nothing, while Unity reuses textures
        /// from a pool.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }
    public enum SpritePackingMode { Tight = 0, Rectangle = 1 }

    public sealed class Sprite : Object
    {
        public Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        public Vector2 textureRectOffset { get { return Vector2.zero; } }
        /// In pixels from the bottom left of rect, as in Unity.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Vector4 border { get; private set; }
        public bool packed { get { return false; } }
        public SpritePackingMode packingMode { get { return SpritePackingMode.Rectangle; } }
        public Texture2D associatedAlphaSplitTexture { get { return null; } }
        public Bounds bounds
        {
            get
            {
                Vector2 size = new Vector2(rect.width, rect.height) / pixelsPerUnit;
                Vector2 center = (new Vector2(rect.width * 0.5f, rect.height * 0.5f) - pivot) / pixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0f));
            }
        }
        /// <summary>
        /// Always the four corners of rect, whatever mesh type Create was given; Unity fits a Tight
        /// sprite's mesh to its visible pixels.
        /// </summary>
        public Vector2[] vertices { get { Bounds b = bounds; return new[] { new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y), new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.min.y) }; } }
        public ushort[] triangles { get { return new ushort[] { 0, 1, 2, 2, 1, 3 }; } }
        public Vector2[] uv
        {
            get
            {
                float w = texture != null && texture.width > 0 ? texture.width : 1f, h = texture != null && texture.height > 0 ? texture.height : 1f;
                return new[] { new Vector2(rect.xMin / w, rect.yMax / h), new Vector2(rect.xMax / w, rect.yMax / h), new Vector2(rect.xMin / w, rect.yMin / h), new Vector2(rect.xMax / w, rect.yMin / h) };
            }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero); }
        /// pivot is relative to rect (0..1), as in Unity; Sprite.pivot gives it back in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            if (texture == null) return null;
            // extrude and meshType are ignored here, while Unity uses them to shape the sprite's
            // mesh.
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f,
                border = border,
                name = texture.name,
            };
        }
    }

    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    /// Arrays are copied in and out as Unity does (so a Mesh copied by Instantiate shares nothing that changes).
    public sealed class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector3[] m_normals = new Vector3[0];
        private Vector4[] m_tangents = new Vector4[0];
        private Vector2[] m_uv = new Vector2[0], m_uv2 = new Vector2[0], m_uv3 = new Vector2[0], m_uv4 = new Vector2[0];
        private Color[] m_colors = new Color[0];
        private int[][] m_submeshes = { new int[0] };
        private MeshTopology[] m_topologies = { MeshTopology.Triangles };
        private Bounds m_bounds;

        public Mesh() { name = ""; }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        public Vector3[] vertices { get { return Copy(m_vertices); } set { m_vertices = Copy(value); RecalculateBounds(); } }
        public Vector3[] normals { get { return Copy(m_normals); } set { m_normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_tangents); } set { m_tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_uv); } set { m_uv = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_uv2); } set { m_uv2 = Copy(value); } }
        public Vector2[] uv3 { get { return Copy(m_uv3); } set { m_uv3 = Copy(value); } }
        public Vector2[] uv4 { get { return Copy(m_uv4); } set { m_uv4 = Copy(value); } }
        public Color[] colors { get { return Copy(m_colors); } set { m_colors = Copy(value); } }
        public Color32[] colors32 { get { return m_colors.Select(c => (Color32)c).ToArray(); } set { m_colors = value == null ? new Color[0] : value.Select(c => (Color)c).ToArray(); } }
        public int vertexCount { get { return m_vertices.Length; } }
        public int subMeshCount
        {
            get { return m_submeshes.Length; }
            set
            {
                int n = Math.Max(0, value);
                var s = new int[n][];
                var t = new MeshTopology[n];
                for (int i = 0; i < n; i++) { s[i] = i < m_submeshes.Length ? m_submeshes[i] : new int[0]; t[i] = i < m_topologies.Length ? m_topologies[i] : MeshTopology.Triangles; }
                m_submeshes = s; m_topologies = t;
            }
        }
        public int[] triangles
        {
            get { return m_submeshes.SelectMany(x => x).ToArray(); }
            set { m_submeshes = new[] { Copy(value) }; m_topologies = new[] { MeshTopology.Triangles }; }
        }
        public Bounds bounds { get { return m_bounds; } set { m_bounds = value; } }
        public bool isReadable { get { return true; } }
        public Matrix4x4[] bindposes { get; set; } = new Matrix4x4[0];
        public int blendShapeCount { get { return 0; } }

        private void CheckSubmesh(int submesh) { if (submesh < 0 || submesh >= m_submeshes.Length) throw new IndexOutOfRangeException("Failed getting triangles. Submesh index is out of bounds."); }
        public int[] GetTriangles(int submesh) { CheckSubmesh(submesh); return Copy(m_submeshes[submesh]); }
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(GetTriangles(submesh)); }
        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }
        public MeshTopology GetTopology(int submesh) { CheckSubmesh(submesh); return m_topologies[submesh]; }
        public uint GetIndexCount(int submesh) { return (uint)GetTriangles(submesh).Length; }
        public void SetTriangles(int[] triangles, int submesh) { SetTriangles(triangles, submesh, true); }
        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds) { SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds); }
        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh); }
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds) { SetTriangles(triangles.ToArray(), submesh, calculateBounds); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { SetIndices(indices, topology, submesh, true); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            // A submesh past the end grows subMeshCount here, so setting submesh 3 on a
            // one-submesh mesh also leaves submeshes 1 and 2 empty. Unity reports the index as out
            // of bounds instead.
            if (submesh >= m_submeshes.Length) subMeshCount = submesh + 1;
            CheckSubmesh(submesh);
            var s = (int[][])m_submeshes.Clone();
            var t = (MeshTopology[])m_topologies.Clone();
            s[submesh] = Copy(indices);
            t[submesh] = topology;
            m_submeshes = s; m_topologies = t;
            if (calculateBounds) RecalculateBounds();
        }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void GetVertices(List<Vector3> v) { v.Clear(); v.AddRange(m_vertices); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals.ToArray(); }
        public void GetNormals(List<Vector3> n) { n.Clear(); n.AddRange(m_normals); }
        public void SetTangents(List<Vector4> inTangents) { tangents = inTangents.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            // Every channel other than 0 to 2, negatives included, lands in uv4, while Unity keeps
            // each channel apart.
            switch (channel) { case 0: uv = uvs.ToArray(); break; case 1: uv2 = uvs.ToArray(); break; case 2: uv3 = uvs.ToArray(); break; default: uv4 = uvs.ToArray(); break; }
        }
        public void GetUVs(int channel, List<Vector2> uvs)
        {
            uvs.Clear();
            uvs.AddRange(channel == 0 ? m_uv : channel == 1 ? m_uv2 : channel == 2 ? m_uv3 : m_uv4);
        }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            m_vertices = new Vector3[0]; m_normals = new Vector3[0]; m_tangents = new Vector4[0];
            m_uv = new Vector2[0]; m_uv2 = new Vector2[0]; m_uv3 = new Vector2[0]; m_uv4 = new Vector2[0];
            m_colors = new Color[0]; m_submeshes = new[] { new int[0] }; m_topologies = new[] { MeshTopology.Triangles };
            m_bounds = default(Bounds);
        }
        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { m_bounds = default(Bounds); return; }
            Vector3 min = m_vertices[0], max = m_vertices[0];
            foreach (Vector3 v in m_vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            var b = new Bounds();
            b.SetMinMax(min, max);
            m_bounds = b;
        }
        /// Face normals averaged per vertex, from the triangles.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_vertices.Length];
            foreach (int[] tris in m_submeshes)
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 face = Vector3.Cross(m_vertices[b] - m_vertices[a], m_vertices[c] - m_vertices[a]);
                    n[a] += face; n[b] += face; n[c] += face;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_normals = n;
        }
        /// <summary>
        /// Leaves every tangent as zero, while Unity computes them from the normals and uv.
        /// </summary>
        public void RecalculateTangents() { m_tangents = new Vector4[m_vertices.Length]; }
        public void Optimize() { }
        public void MarkDynamic() { }
        /// <summary>
        /// The mesh stays readable here, while Unity drops the readable copy when
        /// markNoLongerReadable is true.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }
        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        /// <summary>
        /// Only positions and triangles are carried over, so normals, uv and colors of the result
        /// are empty; Unity combines those too. subMeshIndex is clamped into range: on a mesh with
        /// two submeshes, index 5 takes submesh 1.
        /// </summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            var verts = new List<Vector3>();
            var subs = new List<int[]>();
            var merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null) continue;
                int offset = verts.Count;
                verts.AddRange(ci.mesh.m_vertices.Select(v => useMatrices ? ci.transform.MultiplyPoint(v) : v));
                int[] tris = ci.mesh.GetTriangles(Mathf.Clamp(ci.subMeshIndex, 0, ci.mesh.subMeshCount - 1)).Select(i => i + offset).ToArray();
                if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
            }
            Clear();
            m_vertices = verts.ToArray();
            m_submeshes = mergeSubMeshes ? new[] { merged.ToArray() } : (subs.Count > 0 ? subs.ToArray() : new[] { new int[0] });
            m_topologies = Enumerable.Repeat(MeshTopology.Triangles, m_submeshes.Length).ToArray();
            RecalculateBounds();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_shared_mesh;
        private bool m_instanced;

        public Mesh sharedMesh { get { return m_shared_mesh; } set { m_shared_mesh = value; m_instanced = false; } }
        /// The filter's own copy of its shared mesh, made at the first read (a new empty mesh if there is none).
        public Mesh mesh
        {
            get
            {
                if (m_instanced && m_shared_mesh != null) return m_shared_mesh;
                Mesh copy = m_shared_mesh != null ? Object.Instantiate(m_shared_mesh) : new Mesh();
                copy.name = (m_shared_mesh != null ? m_shared_mesh.name : "") + " Instance";
                m_shared_mesh = copy;
                m_instanced = true;
                return copy;
            }
            set { m_shared_mesh = value; m_instanced = false; }
        }
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public struct CharacterInfo
    {
        public int index;
        public int size;
        public FontStyle style;
        public int advance { get; set; }
        public int glyphWidth { get; set; }
        public int glyphHeight { get; set; }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get; set; }
        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic { get { return true; } }
        public int fontSize { get; set; } = 16;
        public int lineHeight { get { return fontSize; } }
        public int ascent { get { return fontSize; } }
        public CharacterInfo[] characterInfo { get; set; } = new CharacterInfo[0];
        /// <summary>
        /// Every character is reported present, while Unity checks the font's glyphs.
        /// </summary>
        public bool HasCharacter(char c) { return true; }
        public void RequestCharactersInTexture(string characters) { }
        public void RequestCharactersInTexture(string characters, int size) { }
        public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }
        public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, fontSize, FontStyle.Normal); }
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) { return GetCharacterInfo(ch, out info, size, FontStyle.Normal); }
        /// <summary>
        /// The metrics come from the size alone: size 16 gives advance 8, glyphWidth 8 and
        /// glyphHeight 16, and the result is always true. Unity gives the rendered glyph's metrics
        /// and false for a character not yet requested.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            int s = size > 0 ? size : fontSize;
            info = new CharacterInfo { index = ch, size = s, style = style, advance = s / 2, glyphWidth = s / 2, glyphHeight = s };
            return true;
        }
        /// <summary>
        /// Never raised here, as no font texture is ever rebuilt.
        /// </summary>
        public static event Action<Font> textureRebuilt;
        /// <summary>
        /// Always empty here, while Unity lists the fonts installed on the system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() { return new string[0]; }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font(fontname) { fontSize = size }; }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float offsetZ { get; set; }
        public TextAlignment alignment { get; set; }
        public TextAnchor anchor { get; set; }
        public float characterSize { get; set; } = 1f;
        public float lineSpacing { get; set; } = 1f;
        public float tabSize { get; set; } = 4f;
        public bool richText { get; set; } = true;
        public Color color { get; set; } = Color.white;
    }

    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
    }

    /// A camera draws nothing; its projection is computed from its transform, field of view (or orthographic size)
    /// and the screen, so the point conversions give what Unity gives.
    public class Camera : Behaviour
    {
        private float m_aspect = -1f;

        public float fieldOfView { get; set; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool allowHDR { get; set; }
        public bool allowMSAA { get; set; } = true;
        public bool hdr { get { return allowHDR; } set { allowHDR = value; } }
        public int targetDisplay { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public bool layerCullSpherical { get; set; }
        /// <summary>
        /// Always zero, while Unity gives the camera's velocity.
        /// </summary>
        public Vector3 velocity { get { return Vector3.zero; } }

        public float aspect
        {
            get { return m_aspect > 0f ? m_aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
            set { m_aspect = value; }
        }
        public void ResetAspect() { m_aspect = -1f; }
        private float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        private float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
        public Rect pixelRect
        {
            get { Rect r = rect; return new Rect(r.x * TargetWidth, r.y * TargetHeight, r.width * TargetWidth, r.height * TargetHeight); }
            set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
        }
        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }
        public int scaledPixelWidth { get { return pixelWidth; } }
        public int scaledPixelHeight { get { return pixelHeight; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_projection.HasValue) return m_projection.Value;
                float h = orthographicSize, w = h * aspect;
                return orthographic ? Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane) : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
            }
            set { m_projection = value; }
        }
        private Matrix4x4? m_projection;
        public void ResetProjectionMatrix() { m_projection = null; }
        public Matrix4x4 worldToCameraMatrix
        {
            get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
        }
        public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

        // ---- conversions: viewport (0..1) and screen (pixels) points carry the distance along the view in z ----
        private float HalfHeightAt(float distance) { return orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); }
        /// <summary>
        /// The conversions use the field of view, aspect and transform, not projectionMatrix. A
        /// matrix set through projectionMatrix changes none of them, while in Unity it does.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float hh = HalfHeightAt(local.z), hw = hh * aspect;
            if (Mathf.Approximately(hh, 0f)) return new Vector3(0.5f, 0.5f, local.z);
            return new Vector3(local.x / hw * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float hh = HalfHeightAt(position.z), hw = hh * aspect;
            var local = new Vector3((position.x - 0.5f) * 2f * hw, (position.y - 0.5f) * 2f * hh, position.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
        public Ray ViewportPointToRay(Vector3 position)
        {
            if (orthographic)
                return new Ray(ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
            return new Ray(transform.position, ViewportToWorldPoint(new Vector3(position.x, position.y, 1f)) - transform.position);
        }
        public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }

        public void Render() { }
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public void ResetWorldToCameraMatrix() { }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            fieldOfView = other.fieldOfView; orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; depth = other.depth; cullingMask = other.cullingMask;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; rect = other.rect; targetTexture = other.targetTexture;
        }

        /// The first enabled camera of the scene tagged "MainCamera".
        public static Camera main
        {
            get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
        }
        /// <summary>
        /// Always null here, while Unity gives the camera that is rendering at the moment.
        /// </summary>
        public static Camera current { get { return null; } }
        public static Camera[] allCameras
        {
            get { return Object.FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); }
        }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public static int GetAllCameras(Camera[] cameras)
        {
            Camera[] all = allCameras;
            int n = Math.Min(all.Length, cameras.Length);
            Array.Copy(all, cameras, n);
            return n;
        }
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    /// A portrait phone screen: 1080 x 1920 at 320 dpi, unless a test sets another size (SetResolution).
    public sealed class Screen
    {
        private static int s_width = 1080, s_height = 1920;
        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        /// <summary>
        /// Fixed at 320 here, while Unity reads the device's screen.
        /// </summary>
        public static float dpi { get; private set; } = 320f;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static bool showCursor { get; set; } = true;
        public static bool lockCursor { get; set; }
        public static Rect safeArea { get { return new Rect(0f, 0f, s_width, s_height); } }
        public static Resolution currentResolution { get { return new Resolution { width = s_width, height = s_height, refreshRate = 60 }; } }
        public static Resolution[] resolutions { get { return new[] { currentResolution }; } }
        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }
        /// <summary>
        /// Takes effect at once, and preferredRefreshRate is ignored, so currentResolution keeps 60
        /// Hz. Unity switches when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            s_width = width; s_height = height; fullScreen = fullscreen;
        }
    }

    /// Draws nothing.
    public sealed class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
        public static void DrawTexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color) { }
        public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Color color, Material mat) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation, Material material, int layer) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
        public static void Blit(Texture source, Material mat) { }
        public static RenderTexture activeColorBuffer { get { return null; } }
    }

    public enum AnisotropicFiltering { Disable = 0, Enable = 1, ForceEnable = 2 }
    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }
    public enum BlendWeights { OneBone = 1, TwoBones = 2, FourBones = 4 }

    /// The six default levels of a new Unity project, "Fantastic" (5) to start with.
    public sealed class QualitySettings
    {
        private static int s_level = 5;
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return s_level; }
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        /// <summary>
        /// Only the level index changes: vSyncCount, shadows and the other settings keep their
        /// values. In Unity each level carries its own values.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static void IncreaseLevel() { IncreaseLevel(false); }
        public static void IncreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_level + 1, applyExpensiveChanges); }
        public static void DecreaseLevel() { DecreaseLevel(false); }
        public static void DecreaseLevel(bool applyExpensiveChanges) { SetQualityLevel(s_level - 1, applyExpensiveChanges); }
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static float shadowDistance { get; set; } = 150f;
        public static float lodBias { get; set; } = 2f;
        public static int maximumLODLevel { get; set; }
        public static bool softParticles { get; set; }
        public static bool realtimeReflectionProbes { get; set; }
        public static bool billboardsFaceCameraPosition { get; set; }
        public static BlendWeights blendWeights { get; set; } = BlendWeights.FourBones;
        public static int particleRaycastBudget { get; set; } = 4096;
        public static int asyncUploadTimeSlice { get; set; } = 2;
        public static int asyncUploadBufferSize { get; set; } = 4;
        public static ColorSpace activeColorSpace { get { return ColorSpace.Gamma; } }
        public static ColorSpace desiredColorSpace { get { return ColorSpace.Gamma; } }
    }
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
    public enum GraphicsDeviceType
    {
        OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, PlayStation3 = 3, Null = 4, Xbox360 = 6, OpenGLES2 = 8, OpenGLES3 = 11,
        PlayStationVita = 12, PlayStation4 = 13, XboxOne = 14, PlayStationMobile = 15, Metal = 16, OpenGLCore = 17,
        Direct3D12 = 18, N3DS = 19, Vulkan = 21,
    }
    public enum BlendMode { Zero = 0, One = 1, DstColor = 2, SrcColor = 3, OneMinusDstColor = 4, SrcAlpha = 5, OneMinusSrcColor = 6, DstAlpha = 7, OneMinusDstAlpha = 8, SrcAlphaSaturate = 9, OneMinusSrcAlpha = 10 }
    public enum CompareFunction { Disabled = 0, Never = 1, Less = 2, Equal = 3, LessEqual = 4, Greater = 5, NotEqual = 6, GreaterEqual = 7, Always = 8 }
    public enum CullMode { Off = 0, Front = 1, Back = 2 }
}

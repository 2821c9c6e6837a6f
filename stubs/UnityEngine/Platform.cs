// Stand-in for Unity's SystemInfo, AssetBundle and Profiler (the engine is not here): SystemInfo tells what .NET can
// tell of the real machine (processors, memory, operating system, machine name; deviceModel "Editor" and the
// graphics device of the null renderer otherwise); an AssetBundle is read from no file and gives its assets as
// Resources.Load does; the Profiler reports the .NET heap.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }
    public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }

    public sealed class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        private static string s_cpu_model;
        private static int s_cpu_mhz = -1;

        private static void ReadCpuInfo()
        {
            if (s_cpu_mhz >= 0) return;
            s_cpu_mhz = 0;
            try
            {
                if (File.Exists("/proc/cpuinfo"))
                    foreach (string line in File.ReadLines("/proc/cpuinfo"))
                    {
                        int colon = line.IndexOf(':');
                        if (colon < 0) continue;
                        string key = line.Substring(0, colon).Trim(), value = line.Substring(colon + 1).Trim();
                        if (s_cpu_model == null && key == "model name") s_cpu_model = value;
                        if (s_cpu_mhz == 0 && key == "cpu MHz" && double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double mhz)) s_cpu_mhz = (int)mhz;
                    }
            }
            catch (Exception) { }
        }

        public static string deviceModel { get { return "Editor"; } }
        public static string deviceName { get { return Environment.MachineName; } }
        /// A stable id of this machine: the SHA-1 of its name, in hex, as long as Unity's.
        public static string deviceUniqueIdentifier
        {
            get
            {
                using (SHA1 sha = SHA1.Create())
                    return string.Concat(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName)).Select(b => b.ToString("x2")));
            }
        }
        public static DeviceType deviceType { get { return DeviceType.Desktop; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription.Trim() + (Environment.Is64BitOperatingSystem ? " 64bit" : " 32bit"); } }
        public static OperatingSystemFamily operatingSystemFamily
        {
            get
            {
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return OperatingSystemFamily.Windows;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return OperatingSystemFamily.MacOSX;
                if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return OperatingSystemFamily.Linux;
                return OperatingSystemFamily.Other;
            }
        }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { ReadCpuInfo(); return s_cpu_model ?? RuntimeInformation.ProcessArchitecture.ToString(); } }
        /// MHz, from /proc/cpuinfo where there is one; 0 when it cannot be told.
        public static int processorFrequency { get { ReadCpuInfo(); return s_cpu_mhz; } }
        /// MB of memory this process may use (the machine's, or its container's limit).
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }

        public static float batteryLevel { get { return -1f; } }
        public static BatteryStatus batteryStatus { get { return BatteryStatus.Unknown; } }

        public static int graphicsMemorySize { get { return 0; } }
        public static string graphicsDeviceName { get { return "Null Device"; } }
        public static string graphicsDeviceVendor { get { return "Unity Technologies"; } }
        public static int graphicsDeviceID { get { return 0; } }
        public static int graphicsDeviceVendorID { get { return 0; } }
        public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
        public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
        public static bool graphicsMultiThreaded { get { return false; } }
        public static int graphicsShaderLevel { get { return 50; } }
        public static bool graphicsUVStartsAtTop { get { return false; } }
        public static int maxTextureSize { get { return 16384; } }
        public static int maxCubemapSize { get { return 16384; } }
        public static NPOTSupport npotSupport { get { return NPOTSupport.Full; } }
        public static int supportedRenderTargetCount { get { return 8; } }
        public static CopyTextureSupport copyTextureSupport { get { return CopyTextureSupport.None; } }
        public static bool supportsShadows { get { return true; } }
        public static bool supportsImageEffects { get { return true; } }
        public static bool supportsRenderTextures { get { return true; } }
        public static bool supportsRenderToCubemap { get { return true; } }
        public static bool supports3DTextures { get { return true; } }
        public static bool supportsComputeShaders { get { return false; } }
        public static bool supportsInstancing { get { return true; } }
        public static bool supportsSparseTextures { get { return false; } }
        public static int supportsStencil { get { return 1; } }
        public static bool supportsAccelerometer { get { return false; } }
        public static bool supportsGyroscope { get { return false; } }
        public static bool supportsLocationService { get { return false; } }
        public static bool supportsVibration { get { return false; } }
        public static bool supportsAudio { get { return true; } }
        /// <summary>
        /// The format is ignored and every format is reported as supported, whereas Unity asks the
        /// graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) { return true; }
        public static bool SupportsTextureFormat(TextureFormat format) { return true; }
    }

    /// A bundle built from no file (there are no bundles here): its assets come as Resources.Load gives them
    /// (a settings object or text from Resources/, otherwise a blank placeholder of the asked type).
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_loaded = new List<AssetBundle>();
        private readonly List<string> m_asset_names = new List<string>();

        public AssetBundle() { }
        internal AssetBundle(string name) { this.name = name; lock (s_loaded) s_loaded.Add(this); }

        public bool isStreamedSceneAssetBundle { get; internal set; }
        [Obsolete("mainAsset has been made obsolete. Please use the new AssetBundle build system introduced in 5.0 and check BuildAssetBundles documentation for details.")]
        public Object mainAsset { get { return null; } }

        public static AssetBundle LoadFromFile(string path) { return LoadFromFile(path, 0u, 0UL); }
        public static AssetBundle LoadFromFile(string path, uint crc) { return LoadFromFile(path, crc, 0UL); }
        /// <summary>
        /// The crc and offset arguments are ignored and the file's bytes are never read, so any
        /// existing file gives an empty bundle named after the file. Unity reads the archive at
        /// that offset, fails when a nonzero CRC does not match, and gives null for a file that is
        /// not a bundle.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return new AssetBundle(Path.GetFileNameWithoutExtension(path));
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { return LoadFromFileAsync(path, 0u, 0UL); }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc) { return LoadFromFileAsync(path, crc, 0UL); }
        /// <summary>
        /// The bundle is built synchronously before the request is returned, whereas Unity loads it
        /// in the background over later frames.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path, uint crc, ulong offset) { return AssetBundleCreateRequest.Done(LoadFromFile(path, crc, offset)); }
        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0u); }
        /// <summary>
        /// Any non-empty array gives a bundle named "memory" whatever its bytes, and crc is
        /// ignored. Unity parses the bytes and gives null when they are not a valid bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc) { return binary == null || binary.Length == 0 ? null : new AssetBundle("memory"); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) { return AssetBundleCreateRequest.Done(LoadFromMemory(binary)); }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary, uint crc) { return AssetBundleCreateRequest.Done(LoadFromMemory(binary, crc)); }
        public static AssetBundle[] GetAllLoadedAssetBundles() { lock (s_loaded) return s_loaded.Where(b => b != null).ToArray(); }
        public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (AssetBundle b in GetAllLoadedAssetBundles()) b.Unload(unloadAllObjects); }

        /// <summary>
        /// Contains and GetAllAssetNames see only the names that an earlier LoadAsset call on this
        /// bundle found, so a fresh bundle reports nothing. Unity reports every asset the bundle
        /// holds.
        /// </summary>
        public bool Contains(string name) { return m_asset_names.Contains(name); }
        public string[] GetAllAssetNames() { return m_asset_names.ToArray(); }
        public string[] GetAllScenePaths() { return new string[0]; }
        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            if (name == null) throw new NullReferenceException("The input asset name cannot be null.");
            if (name.Length == 0) throw new ArgumentException("The input asset name cannot be empty.");
            if (type == null) throw new NullReferenceException("The input type cannot be null.");
            Object asset = Resources.Load(name, type);
            if (asset != null && !m_asset_names.Contains(name)) m_asset_names.Add(name);
            return asset;
        }
        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type) { return AssetBundleRequest.Done(new[] { LoadAsset(name, type) }); }
        public Object[] LoadAllAssets() { return LoadAllAssets(typeof(Object)); }
        public T[] LoadAllAssets<T>() where T : Object { return LoadAllAssets(typeof(T)).Cast<T>().ToArray(); }
        public Object[] LoadAllAssets(Type type) { return m_asset_names.Select(n => Resources.Load(n, type)).Where(o => o != null).ToArray(); }
        public AssetBundleRequest LoadAllAssetsAsync() { return AssetBundleRequest.Done(LoadAllAssets()); }
        public AssetBundleRequest LoadAllAssetsAsync<T>() { return AssetBundleRequest.Done(LoadAllAssets(typeof(T))); }
        /// <summary>
        /// Gives only the main asset, with no sub-assets, in a one-element array, whereas Unity
        /// also returns the sub-assets.
        /// </summary>
        public Object[] LoadAssetWithSubAssets(string name) { return new[] { LoadAsset(name) }; }
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object { return new[] { LoadAsset<T>(name) }; }
        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored, so objects already loaded from this bundle stay
            // alive. Unity destroys them when the argument is true.
            lock (s_loaded) s_loaded.Remove(this);
            m_destroyed = true;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        private Object[] m_assets = new Object[0];
        internal static AssetBundleRequest Done(Object[] assets)
        {
            var r = new AssetBundleRequest { m_assets = assets.Where(a => a != null).ToArray() };
            r.Complete();
            return r;
        }
        public Object asset { get { return m_assets.FirstOrDefault(); } }
        public Object[] allAssets { get { return (Object[])m_assets.Clone(); } }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal static AssetBundleCreateRequest Done(AssetBundle bundle)
        {
            var r = new AssetBundleCreateRequest { assetBundle = bundle };
            r.Complete();
            return r;
        }
        public AssetBundle assetBundle { get; private set; }
    }
}

namespace UnityEngine.Profiling
{
    /// Only this Profiler (Unity 2017+): a UnityEngine.Profiler as well would make the game's files that use both
    /// namespaces ambiguous. Memory figures are the .NET heap's; samples record nothing.
    public sealed class Profiler
    {
        public static bool supported { get { return true; } }
        public static bool enabled { get; set; }
        public static string logFile { get; set; } = "";
        public static bool enableBinaryLog { get; set; }
        public static int maxNumberOfSamplesPerFrame { get; set; } = 524288;
        public static bool enableAllocationCallstacks { get; set; }
        public static long usedHeapSizeLong { get { return GC.GetTotalMemory(false); } }
        public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, usedHeapSizeLong); } }
        public static long GetMonoHeapSizeLong() { return GC.GetGCMemoryInfo().HeapSizeBytes; }
        public static long GetMonoUsedSizeLong() { return GC.GetTotalMemory(false); }
        public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, GetMonoHeapSizeLong()); }
        public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GetMonoUsedSizeLong()); }
        public static long GetTotalAllocatedMemoryLong() { return GC.GetTotalMemory(false); }
        public static long GetTotalReservedMemoryLong() { return Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false)); }
        public static long GetTotalUnusedReservedMemoryLong() { return Math.Max(0L, GetTotalReservedMemoryLong() - GetTotalAllocatedMemoryLong()); }
        public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GetTotalAllocatedMemoryLong()); }
        public static uint GetTotalReservedMemory() { return (uint)Math.Min(uint.MaxValue, GetTotalReservedMemoryLong()); }
        public static uint GetTotalUnusedReservedMemory() { return (uint)Math.Min(uint.MaxValue, GetTotalUnusedReservedMemoryLong()); }
        public static long GetRuntimeMemorySizeLong(Object o) { return 0L; }
        public static int GetRuntimeMemorySize(Object o) { return 0; }
        public static long GetTempAllocatorSize() { return 0L; }
        public static bool SetTempAllocatorRequestedSize(uint size) { return true; }
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
        public static void BeginThreadProfiling(string threadGroupName, string threadName) { }
        public static void EndThreadProfiling() { }
        public static void AddFramesFromFile(string file) { }
    }
}

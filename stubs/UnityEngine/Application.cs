// Stand-in for UnityEngine.Application (the engine is not here). We stand in for the editor's play mode, so
// isEditor is true and the platform an editor platform. Settings (environment variables):
// UNITY_PERSISTENT_DATA_PATH (default: a folder under the system temp dir), UNITY_PLATFORM (a RuntimePlatform name).
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Platform is read from the environment on every call and is LinuxEditor when the variable is
    /// missing or is not a RuntimePlatform name. persistentDataPath is fixed on first read, and its
    /// folder is created on each read.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, tvOS = 31
    }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum SystemLanguage { English = 10, Unknown = 42 }

    public class Application
    {
        private static string s_persistent_data_path;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stack, LogType type) { logMessageReceived?.Invoke(condition, stack, type); }

        public static bool isEditor { get { return true; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }
        public static RuntimePlatform platform
        {
            get
            {
                string setting = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
                return setting != null && Enum.TryParse(setting, out RuntimePlatform p) ? p : RuntimePlatform.LinuxEditor;
            }
        }
        public static string persistentDataPath
        {
            get
            {
                if (s_persistent_data_path == null)
                    s_persistent_data_path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                Directory.CreateDirectory(s_persistent_data_path);
                return s_persistent_data_path;
            }
            // Unity's persistentDataPath cannot be set; here it can, and setting it makes
            // PlayerPrefs reload.
            set { s_persistent_data_path = value; PlayerPrefs.Reload(); }
        }
        public static string temporaryCachePath { get { string p = Path.Combine(Path.GetTempPath(), "unity-standin", "cache"); Directory.CreateDirectory(p); return p; } }
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string version { get; set; } = "1.0";
        public static string unityVersion { get { return "5.6.0f3"; } }
        public static string identifier { get; set; } = "com.example.game";
        public static string bundleIdentifier { get { return identifier; } }
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        /// <summary>
        /// Always English here, unlike Unity, which reports the system's language.
        /// </summary>
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static string loadedLevelName { get { return SceneManagement.SceneManager.GetActiveScene().name; } }
        public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }

        public static void Quit() { Engine.RequestQuit(); }
        /// <summary>
        /// Only logged here; Unity opens the URL.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }
        public static void LoadLevel(int index) { SceneManagement.SceneManager.LoadScene(index); }
        public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename + " (nothing is rendered)"); }
        public static void CaptureScreenshot(string filename, int superSize) { CaptureScreenshot(filename); }
    }
}

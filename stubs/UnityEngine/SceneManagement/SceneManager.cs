// Stand-in for UnityEngine.SceneManagement (the engine is not here): the active scene's name, and LoadScene, which
// the frame loop carries out at the end of the frame through the start's Engine.SceneLoader.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal string m_name;
        public string name { get { return m_name; } }
        public string path { get { return m_name == null ? null : "Assets/Scenes/" + m_name + ".unity"; } }
        public int buildIndex { get { return m_name == null ? -1 : Engine.SceneNames.IndexOf(m_name); } }
        public bool isLoaded { get { return m_name != null; } }
        public bool IsValid() { return m_name != null; }
        public int rootCount { get { return Engine.RootObjects().Length; } }
        public GameObject[] GetRootGameObjects() { return Engine.RootObjects(); }
        public override bool Equals(object other) { return other is Scene s && s.m_name == m_name; }
        public override int GetHashCode() { return m_name == null ? 0 : m_name.GetHashCode(); }
        public static bool operator ==(Scene a, Scene b) { return a.m_name == b.m_name; }
        public static bool operator !=(Scene a, Scene b) { return a.m_name != b.m_name; }
    }

    public class SceneManager
    {
        private static Scene s_active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return s_active.IsValid() ? 1 : 0; } }
        public static int sceneCountInBuildSettings { get { return Engine.SceneNames.Count; } }
        public static Scene GetActiveScene() { return s_active; }
        /// <summary>
        /// The index is ignored and the active scene comes back for any value, where Unity throws
        /// for an index outside the loaded scenes.
        /// </summary>
        public static Scene GetSceneAt(int index) { return s_active; }
        public static Scene GetSceneByName(string name) { return s_active.m_name == name ? s_active : default(Scene); }
        internal static void SetActive(string name) { s_active = new Scene { m_name = name }; }
        internal static void RaiseLoaded(Scene previous)
        {
            if (previous.IsValid()) sceneUnloaded?.Invoke(previous);
            sceneLoaded?.Invoke(s_active, LoadSceneMode.Single);
            activeSceneChanged?.Invoke(previous, s_active);
        }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(Engine.SceneNames[sceneBuildIndex]); }
        /// <summary>
        /// The mode is dropped, so Additive replaces the active scene just as Single does, while
        /// Unity keeps the loaded scenes and adds the new one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return Engine.RequestScene(sceneName); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(Engine.SceneNames[sceneBuildIndex]); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return LoadSceneAsync(sceneName); }
    }
}

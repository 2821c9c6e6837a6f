// Stand-in for the Tapjoy Unity SDK's Unity compatibility layer (not in the repo): the Android binding does nothing,
// and UnityDependency keeps the scene hooks the game installs (so a test can look at them) but forwards nowhere.
using System;

namespace TapjoyUnity.Internal.UnityCompat
{
    /// <summary>A copy of a Unity scene's identity, taken when the scene event happened.</summary>
    public sealed class SceneCompat
    {
        /// <summary>The Unity scene the copy was made from.</summary>
        public readonly object Scene;
        public readonly bool IsValid;
        public readonly int BuildIndex;
        public readonly string Name;
        public readonly string Path;

        public SceneCompat(object scene, bool isValid, int buildIndex, string name, string path)
        {
            Scene = scene;
            IsValid = isValid;
            BuildIndex = buildIndex;
            Name = name;
            Path = path;
        }
    }

    /// <summary>Installs the SDK's Android binding: Android-only, does nothing here.</summary>
    public static class ApiBindingAndroid
    {
        public static void Install()
        {
        }
    }

    /// <summary>The hooks through which the SDK learns about scenes. The scene events are received and dropped;
    /// the query delegates are kept as set.</summary>
    public static class UnityDependency
    {
        public static Func<int> sceneCount;
        public static Func<SceneCompat> GetActiveScene;
        public static Func<int, SceneCompat> GetSceneAt;
        public static Func<object, string> ToJson;

        public static void OnActiveSceneChanged(SceneCompat oldScene, SceneCompat newScene)
        {
        }

        public static void OnSceneLoaded(SceneCompat scene, int loadSceneMode)
        {
        }

        public static void OnSceneUnloaded(SceneCompat scene)
        {
        }
    }
}

/*
 * Connects Unity's scene system to Tapjoy's internal UnityDependency hooks. The first Awake
 * installs the Android API binding, forwards scene change, load and unload events, and supplies
 * the scene count, the active scene and an index lookup, each converting Scene to SceneCompat.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using TapjoyUnity.Internal.UnityCompat;

namespace TapjoyUnity.Internal
{
    public sealed class TapjoyUnityInit : MonoBehaviour
    {
        /// <summary>
        /// Static, so later instances skip setup and the event handlers are never subscribed twice.
        /// </summary>
        static bool initialized = false;

        void Awake()
        {
            if (initialized)
                return;

            initialized = true;

            ApiBindingAndroid.Install();

            SceneManager.activeSceneChanged += (Scene oldScene, Scene newScene) => UnityDependency.OnActiveSceneChanged(Wrap(oldScene), Wrap(newScene));
            // LoadSceneMode is passed on as an int.
            SceneManager.sceneLoaded += (Scene scene, LoadSceneMode mode) => UnityDependency.OnSceneLoaded(Wrap(scene), (int)mode);
            SceneManager.sceneUnloaded += (Scene scene) => UnityDependency.OnSceneUnloaded(Wrap(scene));

            UnityDependency.sceneCount = () => SceneManager.sceneCount;
            UnityDependency.GetActiveScene = () => Wrap(SceneManager.GetActiveScene());
            UnityDependency.GetSceneAt = (index) => Wrap(SceneManager.GetSceneAt(index));

            UnityDependency.ToJson = JsonUtility.ToJson;
        }

        static SceneCompat Wrap(Scene scene)
        {
            return new SceneCompat(scene, scene.IsValid(), scene.buildIndex, scene.name, scene.path);
        }
    }
}

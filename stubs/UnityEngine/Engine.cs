// Stand-in for the Unity player loop (the engine is not here). Not a Unity type: the start (host/) and the tests
// drive it. It holds the scene's objects, calls the lifecycle messages by reflection as Unity does (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationPause/Focus/Quit, OnLevelWasLoaded), runs
// coroutines and Invoke, sends the playing animations' events, destroys objects at the end of the frame and loads
// scenes through SceneLoader. Work that another thread hands to the main thread (Post: a plug-in's UnitySendMessage)
// runs at the next frame, before Update.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the whole loop in static state shared by every caller: the scene's objects, running
    /// coroutines, pending Invoke entries, a timed destroy queue and a cache of message methods
    /// found by reflection per type and name. RunFrame advances Time and then walks these lists in
    /// a fixed order. Each coroutine records the epoch of the pass in which it yielded, so a pass
    /// resumes only routines that yielded before it began. Instantiate builds a copy tree and
    /// remaps references between the copied parts before activating them. Reset empties all of this
    /// state and puts Time back to zero.
    /// </summary>
    public static class Engine
    {
        /// Seconds of game time that one frame lasts (unscaled).
        public static float FrameStep { get; set; } = 1f / 60f;
        /// Creates the objects of the named scene; false when the start knows no such scene.
        public static Func<string, bool> SceneLoader { get; set; }
        /// The scenes of the build, in build order (Scene.buildIndex, LoadScene(int)).
        public static List<string> SceneNames { get; } = new List<string>();
        public static bool QuitRequested { get; private set; }
        /// Whether frames run in real time, as in the player: a frame starts once its time has passed on the system
        /// clock (the clock of the dates the game reads), instead of as soon as the one before it ended. Off by default.
        public static bool RealTime
        {
            get { return s_real_clock != null; }
            set { s_real_clock = value ? System.Diagnostics.Stopwatch.StartNew() : null; s_real_clock_origin = Time.unscaledTime; }
        }

        private enum Phase { Fixed, Update, EndOfFrame }
        private sealed class InvokeEntry { public MonoBehaviour owner; public string method; public float time; public float repeat; }

        private static readonly List<GameObject> s_scene = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        private static readonly List<KeyValuePair<Object, float>> s_destroy_queue = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly System.Collections.Concurrent.ConcurrentQueue<Action> s_posted = new System.Collections.Concurrent.ConcurrentQueue<Action>();
        private static string s_pending_scene;
        private static AsyncOperation s_pending_scene_op;
        private static int s_epoch;
        private static System.Diagnostics.Stopwatch s_real_clock;
        private static float s_real_clock_origin;
        internal static float s_level_load_time;

        /// The assemblies of the program that this engine runs: those of its own load context.
        internal static IEnumerable<Assembly> Assemblies() { return System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(Engine).Assembly).Assemblies; }

        internal static void AddToScene(GameObject go) { go.m_in_scene = true; s_scene.Add(go); }
        internal static GameObject[] SceneObjects() { return s_scene.ToArray(); }
        public static GameObject[] RootObjects() { return s_scene.Where(g => g.transform.m_parent == null).ToArray(); }
        internal static void RequestQuit() { QuitRequested = true; }

        // ---- messages ----
        private static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_methods)
            {
                if (s_methods.TryGetValue((type, name), out MethodInfo found)) return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                        .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
                s_methods[(type, name)] = found;
                return found;
            }
        }
        /// Calls a message on one object as the engine does; an exception is logged, not thrown.
        internal static object Invoke(object target, string name, object arg, bool with_arg = true)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { with_arg ? arg : null } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        internal static object Call(object target, string name) { return Invoke(target, name, null, false); }
        internal static bool HasMethod(object target, string name) { return FindMethod(target.GetType(), name) != null; }

        /// SendMessage: every script of an active object that has the method receives it.
        internal static bool Deliver(GameObject go, string name, object value)
        {
            if (!go.activeInHierarchy) return false;
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
                if (c is MonoBehaviour && !c.m_destroyed && HasMethod(c, name)) { received = true; Invoke(c, name, value); }
            return received;
        }
        /// An animation event: its function on every script of the animated object that has it, with the event's
        /// parameter of the function's type; with no receiver it logs the error that Unity logs.
        internal static void SendAnimationEvent(GameObject go, AnimationEvent e)
        {
            bool received = false;
            foreach (Component c in go.m_components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour && !c.m_destroyed ? FindMethod(c.GetType(), e.functionName) : null;
                if (m == null) continue;
                received = true;
                Type p = m.GetParameters().Length == 1 ? m.GetParameters()[0].ParameterType : null;
                object arg = p == typeof(string) ? e.stringParameter : p == typeof(float) ? e.floatParameter : p == typeof(int) ? e.intParameter : p == typeof(AnimationEvent) ? e : (object)e.objectReferenceParameter;
                if (p != null && arg != null && !p.IsInstanceOfType(arg)) arg = p.IsValueType ? Activator.CreateInstance(p) : null;
                Invoke(c, e.functionName, arg);
            }
            if (!received && e.messageOptions == SendMessageOptions.RequireReceiver)
                Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + e.animationState?.name + "' has no receiver! Are you missing a component?");
        }
        /// Sends a message to every script of the scene (OnApplicationPause, OnApplicationFocus, OnApplicationQuit).
        public static void Broadcast(string name, object value = null)
        {
            foreach (MonoBehaviour mb in Behaviours()) if (HasMethod(mb, name)) Invoke(mb, name, value);
        }
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }
        public static void Focus(bool focused) { Broadcast("OnApplicationFocus", focused); }

        // ---- activation and destruction ----
        internal static void Activate(Component c)
        {
            if (c.m_destroyed) return;
            if (!c.m_awoken) { c.m_awoken = true; Call(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !c.m_destroyed && c.gameObject.activeInHierarchy) Call(c, "OnEnable");
        }
        private static void Deactivate(Component c)
        {
            if (c is Behaviour b && b.enabled && c.m_awoken) Call(c, "OnDisable");
            if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
        }
        /// Runs a change of active state or parent and sends OnEnable/OnDisable (and a first Awake) where it changed.
        internal static void ChangeActivation(GameObject go, Action change)
        {
            List<GameObject> subtree = go.SelfAndDescendants(true).ToList();
            List<bool> before = subtree.Select(g => g.activeInHierarchy).ToList();
            change();
            for (int i = 0; i < subtree.Count; i++)
            {
                bool after = subtree[i].activeInHierarchy;
                if (after == before[i]) continue;
                foreach (Component c in subtree[i].m_components.ToArray())
                    if (after) Activate(c); else Deactivate(c);
            }
        }
        internal static void QueueDestroy(Object obj, float time) { s_destroy_queue.Add(new KeyValuePair<Object, float>(obj, time)); }
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> all = go.SelfAndDescendants(true).ToList();
                foreach (GameObject g in all)
                    if (g.activeInHierarchy) foreach (Component c in g.m_components.ToArray()) Deactivate(c);
                foreach (GameObject g in all)
                    foreach (Component c in g.m_components.ToArray()) EndComponent(c);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                foreach (GameObject g in all) { g.m_destroyed = true; s_scene.Remove(g); }
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                if (c.gameObject != null && c.gameObject.activeInHierarchy) Deactivate(c);
                EndComponent(c);
                c.gameObject?.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }
        private static void EndComponent(Component c)
        {
            if (c.m_destroyed) return;
            if (c.m_awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) { StopCoroutines(mb, co => true); CancelInvoke(mb, null); }
            c.m_destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (owner.gameObject == null || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { m_owner = owner, m_routine = routine };
            c.m_stack.Push(routine);
            s_coroutines.Add(c);
            Step(c);
            return c;
        }
        private static void Step(Coroutine c)
        {
            c.m_waiting_for = null;
            while (!c.m_done)
            {
                if (c.m_stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (c.m_done) return;
                if (!more) { c.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is CustomYieldInstruction cy) { if (!cy.keepWaiting) continue; }
                else if (y is IEnumerator nested) { c.m_stack.Push(nested); continue; }
                else if (y is Coroutine child && child.m_done) continue;
                c.m_waiting_for = y ?? c;
                c.m_yield_frame = Time.frameCount;
                c.m_wait_epoch = s_epoch;
                if (y is WaitForSeconds ws) c.m_resume_time = Time.time + ws.m_Seconds;
                return;
            }
        }
        private static void Finish(Coroutine c)
        {
            c.m_done = true;
            s_coroutines.Remove(c);
            foreach (Coroutine parent in s_coroutines.ToArray())
                if (parent.m_waiting_for == c && !parent.m_done) Step(parent);
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in s_coroutines.ToArray())
                if (c.m_owner == (object)owner && which(c)) Finish(c);
        }
        private static bool Ready(Coroutine c, Phase phase)
        {
            if (c.m_done || c.m_wait_epoch >= s_epoch) return false;
            object w = c.m_waiting_for;
            if (w is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (w is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (phase != Phase.Update) return false;
            if (w is WaitForSeconds) return c.m_yield_frame < Time.frameCount && Time.time >= c.m_resume_time;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is Coroutine other && other != c) return other.m_done;
            if (w is AsyncOperation op) return op.isDone;
            return c.m_yield_frame < Time.frameCount;
        }
        private static void Resume(Phase phase)
        {
            s_epoch++;
            foreach (Coroutine c in s_coroutines.ToArray())
                if (Ready(c, phase)) Step(c);
        }

        // ---- Invoke ----
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        private static void RunInvokes()
        {
            foreach (InvokeEntry i in s_invokes.ToArray())
            {
                if (!s_invokes.Contains(i) || i.time > Time.time) continue;
                if (i.repeat > 0f) i.time += i.repeat; else s_invokes.Remove(i);
                if (i.owner.m_destroyed) { s_invokes.Remove(i); continue; }
                // A method the script lacks is skipped silently here, where Unity logs that the
                // invoked method couldn't be called.
                Call(i.owner, i.method);
            }
        }

        // ---- work from other threads ----
        /// Hands work to the main thread, from any thread (as a plug-in's UnitySendMessage does): it runs at the next
        /// frame, before Update, in the order posted; an exception is logged.
        public static void Post(Action work) { s_posted.Enqueue(work); }
        private static void RunPosted()
        {
            while (s_posted.TryDequeue(out Action work))
            {
                try { work(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- the frame ----
        private static IEnumerable<MonoBehaviour> Behaviours()
        {
            return SceneObjects().SelectMany(g => g.m_components.OfType<MonoBehaviour>().ToArray()).ToArray();
        }
        private static void Each(string message, bool started_only = true)
        {
            foreach (MonoBehaviour mb in Behaviours())
                if (!mb.m_destroyed && mb.isActiveAndEnabled && (mb.m_started || !started_only)) Call(mb, message);
        }
        /// Runs one frame: Start, FixedUpdate, Update, coroutines, Invoke, animation events, LateUpdate, end of frame,
        /// destroys, scene load.
        public static void RunFrame()
        {
            // What was destroyed between frames (a test's tap, which stands for the last frame's input) is gone before
            // this frame runs, as Unity destroys it at the end of the frame that took the input.
            DestroyDue();
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameStep;
            Time.unscaledTime += FrameStep;
            // Each frame lasts exactly FrameStep whatever the system clock shows, and RealTime
            // only sleeps until the clock catches up. In Unity, deltaTime is the measured length
            // of the frame.
            Time.deltaTime = Math.Min(FrameStep, Time.maximumDeltaTime) * Time.timeScale;
            Time.time += Time.deltaTime;
            if (s_real_clock != null)
            {
                double ahead = Time.unscaledTime - s_real_clock_origin - s_real_clock.Elapsed.TotalSeconds;
                if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }

            foreach (MonoBehaviour mb in Behaviours())
            {
                if (mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
                mb.m_started = true;
                if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
            }
            while (Time.fixedDeltaTime > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                Each("FixedUpdate");
                Resume(Phase.Fixed);
                Time.inFixedTimeStep = false;
            }
            RunPosted();
            Each("Update");
            Resume(Phase.Update);
            RunInvokes();
            // The animations run after Update and send their clips' events.
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Animation a in go.m_components.OfType<Animation>().ToArray())
                        if (a.enabled && !a.m_destroyed) a.SendEvents();
            Each("LateUpdate");
            Resume(Phase.EndOfFrame);
            DestroyDue();
            if (s_pending_scene != null) LoadPendingScene();
        }
        private static void DestroyDue()
        {
            foreach (var d in s_destroy_queue.ToArray())
                if (d.Value <= Time.time) { s_destroy_queue.Remove(d); DestroyNow(d.Key); }
        }
        /// Runs frames until Application.Quit(), or the given number of frames or seconds of game time; then quits.
        public static void Run(int max_frames, float max_seconds = float.MaxValue)
        {
            int start = Time.frameCount;
            float start_time = Time.unscaledTime;
            while (!QuitRequested && Time.frameCount - start < max_frames && Time.unscaledTime - start_time < max_seconds) RunFrame();
            Quit();
        }
        /// What the engine does when the application ends: OnApplicationQuit, then the player prefs are saved.
        public static void Quit()
        {
            // Unlike Unity, which after OnApplicationQuit also destroys the scene's objects and so
            // sends OnDisable and OnDestroy, this stub leaves every object as it is.
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        // ---- scenes ----
        internal static AsyncOperation RequestScene(string name)
        {
            s_pending_scene = name;
            // The load here is never gradual: progress reads 0.9 at once, and the whole scene is
            // built at the end of the frame once activation is allowed. Unity loads in the
            // background over several frames.
            s_pending_scene_op = new AsyncOperation { m_progress = 0.9f };
            return s_pending_scene_op;
        }
        private static void LoadPendingScene()
        {
            if (s_pending_scene_op != null && !s_pending_scene_op.allowSceneActivation) return;
            string name = s_pending_scene;
            AsyncOperation op = s_pending_scene_op;
            s_pending_scene = null;
            s_pending_scene_op = null;
            LoadSceneNow(name);
            op?.Complete();
        }
        /// Replaces the scene's objects (but those kept with DontDestroyOnLoad) with the named scene's.
        public static void LoadSceneNow(string name)
        {
            SceneManagement.Scene previous = SceneManagement.SceneManager.GetActiveScene();
            foreach (GameObject root in RootObjects())
                if (!root.m_dont_destroy_on_load) DestroyNow(root);
            SceneManagement.SceneManager.SetActive(name);
            s_level_load_time = Time.time;
            if (SceneLoader == null || !SceneLoader(name))
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            SceneManagement.SceneManager.RaiseLoaded(previous);
            // The message of Unity 5 that every script gets once a scene is loaded, with the scene's build index.
            Broadcast("OnLevelWasLoaded", SceneManagement.SceneManager.GetActiveScene().buildIndex);
        }

        /// Empties the scene and the loop (tests start each case from here): no quit, time at zero, frames as fast as they run.
        public static void Reset()
        {
            foreach (GameObject root in RootObjects()) DestroyNow(root);
            s_scene.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroy_queue.Clear();
            s_posted.Clear();
            s_pending_scene = null;
            s_pending_scene_op = null;
            QuitRequested = false;
            s_real_clock = null;
            Time.time = Time.unscaledTime = Time.fixedTime = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
            Time.timeScale = 1f;
            s_level_load_time = 0f;
        }

        // ---- Instantiate ----
        internal static Object Clone(Object original, Transform parent, bool world_space, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                // For an Object that is neither a GameObject nor a component, the copy is shallow,
                // so lists and other referenced objects stay shared with the original. Unity's
                // Instantiate copies the serialized data of such an asset instead.
                var copy = (Object)s_memberwise_clone.Invoke(original, null);
                copy.NewInstanceId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            root.name = source.name + "(Clone)";
            if (parent != null) root.transform.SetParent(parent, false);
            if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
            else if (parent == null || world_space) { root.transform.position = source.transform.position; root.transform.rotation = source.transform.rotation; }
            foreach (GameObject go in root.SelfAndDescendants(true).ToArray()) AddToScene(go);
            foreach (GameObject go in root.SelfAndDescendants(false).ToArray())
                foreach (Component c in go.m_components.ToArray()) Activate(c);
            return original is Component ? (Object)map[original] : root;
        }
        private static readonly MethodInfo s_memberwise_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, false) { tag = source.tag, layer = source.layer };
            go.m_active_self = source.m_active_self;
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_game_object = go;
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                go.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                GameObject copy = CloneTree(child.gameObject, map);
                copy.transform.m_parent = go.transform;
                go.transform.m_children.Add(copy.transform);
            }
            return go;
        }
        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engine_type = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (!engine_type && (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))) continue;
                    f.SetValue(target, CopyValue(f.GetValue(source), map));
                }
            }
        }
        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate) return value;
            if (map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Object) return value;
            Type type = value.GetType();
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map));
                return copy;
            }
            if (type.IsSerializable && !(value is IEnumerable))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                        f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            // A value of a class that is not serializable, or a collection other than an array or
            // a List, is shared with the original here. Unity does not copy such fields, so its
            // clone keeps what its own constructor set.
            return value;
        }
    }
}

// Stand-in for Unity's animation types (the engine is not here): Animation plays its clips' states in game time
// (Time.time): a playing state stays playing for its clip's length (divided by its speed), or for ever when it
// loops; nothing is sampled onto the objects but by AnimationClip.SampleAnimation (Transform curves) and a playing
// clip's GameObject active curves, which the engine applies as it sends the clip's events. The engine sends
// a playing clip's animation events to the animated object's scripts in the frame its time passes them (forward, in
// reverse, and in each turn of a loop), and a clip's last ones when it ends. Animator keeps its parameters and the
// state last played.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// A state's time is never stepped but worked out on each read from Time.time, a stamp and its
    /// speed, and a play that ends is only noticed (Settle) when the state is next read or its
    /// events are sent, unlike Unity, which advances and ends states every frame.
    /// </summary>
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public class TrackedReference
    {
        protected TrackedReference() { }
    }

    public class Motion : Object
    {
        protected Motion() { }
        public bool isLooping { get { return this is AnimationClip c && (c.wrapMode == WrapMode.Loop || c.wrapMode == WrapMode.PingPong); } }
        public virtual float averageDuration { get { return this is AnimationClip c ? c.length : 0f; } }
    }

    [Serializable]
    public sealed class AnimationEvent
    {
        public AnimationEvent() { functionName = ""; stringParameter = ""; messageOptions = SendMessageOptions.RequireReceiver; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public string functionName { get; set; }
        public float time { get; set; }
        public SendMessageOptions messageOptions { get; set; }
        public bool isFiredByLegacy { get { return animationState != null; } }
        public bool isFiredByAnimator { get { return false; } }
        public AnimationState animationState { get; internal set; }
        [Obsolete("Use stringParameter instead")]
        public string data { get { return stringParameter; } set { stringParameter = value; } }
    }

    /// A clip holds its curves (SetCurve) and events; its length is the end of its longest curve, unless a test
    /// sets `length` (a stand-in extra: the art and its curves are not here).
    public sealed class AnimationClip : Motion
    {
        [Serializable]
        private sealed class Binding
        {
            public string path;
            public Type type;
            public string property;
            public AnimationCurve curve;
        }
        private List<Binding> m_curves = new List<Binding>();
        private AnimationEvent[] m_events = new AnimationEvent[0];
        private float m_length = -1f;

        public AnimationClip() { name = ""; }

        public float length
        {
            get
            {
                if (m_length >= 0f) return m_length;
                float end = 0f;
                foreach (Binding b in m_curves)
                    if (b.curve != null && b.curve.length > 0) end = Math.Max(end, b.curve.keys.Max(k => k.time));
                return end;
            }
            set { m_length = Math.Max(0f, value); }
        }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        /// <summary>
        /// A new clip is legacy here, unlike Unity, where a new clip is not legacy and must be
        /// marked so before an Animation can play it.
        /// </summary>
        public bool legacy { get; set; } = true;
        public bool humanMotion { get { return false; } }
        public bool empty { get { return m_curves.Count == 0 && m_length <= 0f; } }
        public bool hasGenericRootTransform { get { return false; } }
        public bool hasMotionCurves { get { return false; } }
        public bool hasRootCurves { get { return false; } }
        public Bounds localBounds { get; set; }
        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])m_events.Clone(); }
            set { m_events = value != null ? value.OrderBy(e => e.time).ToArray() : new AnimationEvent[0]; }
        }
        public void AddEvent(AnimationEvent evt)
        {
            if (evt == null) throw new ArgumentNullException("evt");
            events = m_events.Concat(new[] { evt }).ToArray();
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            var list = m_curves.Where(b => !(b.path == relativePath && b.type == type && b.property == propertyName)).ToList();
            if (curve != null) list.Add(new Binding { path = relativePath ?? "", type = type, property = propertyName, curve = curve });
            m_curves = list;
        }
        public void ClearCurves() { m_curves = new List<Binding>(); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which adjusts the clip's rotation curves so
        /// that they stay continuous.
        /// </summary>
        public void EnsureQuaternionContinuity() { }

        /// Sets the active state of the objects (by path) that the clip's GameObject m_IsActive curves animate, at the
        /// given time, as a playing clip does.
        internal void SampleActive(GameObject go, float time)
        {
            foreach (Binding b in m_curves)
            {
                if (b.type != typeof(GameObject) || b.property != "m_IsActive" || b.curve == null) continue;
                Transform t = string.IsNullOrEmpty(b.path) ? go.transform : go.transform.Find(b.path);
                if (t != null) t.gameObject.SetActive(b.curve.Evaluate(time) > 0.5f);
            }
        }

        /// Applies the clip's Transform curves (localPosition/localScale/localEulerAngles .x/.y/.z, Unity's m_ names
        /// too) at the given time to the object and its children by path; other curves are not applied.
        public void SampleAnimation(GameObject go, float time)
        {
            if (go == null) throw new ArgumentNullException("go");
            foreach (Binding b in m_curves)
            {
                if (b.type != typeof(Transform) || b.curve == null) continue;
                Transform t = string.IsNullOrEmpty(b.path) ? go.transform : go.transform.Find(b.path);
                if (t == null) continue;
                float v = b.curve.Evaluate(time);
                string p = b.property ?? "";
                int dot = p.LastIndexOf('.');
                if (dot < 0) continue;
                // For "m_LocalPosition.y", what becomes "localposition" and axis becomes 1, so
                // only localPosition.y is set; a property with no dot, or with an axis other than
                // x, y or z, is skipped.
                string what = p.Substring(0, dot).TrimStart('m', '_').ToLowerInvariant();
                int axis = "xyz".IndexOf(p.Substring(dot + 1));
                if (axis < 0) continue;
                if (what == "localposition") { Vector3 x = t.localPosition; x[axis] = v; t.localPosition = x; }
                else if (what == "localscale") { Vector3 x = t.localScale; x[axis] = v; t.localScale = x; }
                else if (what.Contains("eulerangles")) { Vector3 x = t.localEulerAngles; x[axis] = v; t.localEulerAngles = x; }
            }
        }
    }

    /// A clip's state in one Animation. Its time runs with Time.time while it is enabled (playing).
    [Serializable]
    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_animation;
        internal AnimationClip m_clip;
        internal string m_name;
        private bool m_enabled;
        private float m_time;
        private float m_stamp;
        private int m_start_frame;
        private float m_speed = 1f;
        // The clip time up to which its events are sent in this play (NaN: not playing), and where a play that ended
        // before the engine sent its last events stopped (NaN: none pending).
        private float m_sent = float.NaN;
        private float m_ended_at = float.NaN;

        public AnimationState() { }

        private WrapMode EffectiveWrap
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (m_clip != null && m_clip.wrapMode != WrapMode.Default) return m_clip.wrapMode;
                return m_animation != null ? m_animation.wrapMode : WrapMode.Default;
            }
        }
        /// <summary>
        /// A stamp in the future, from a delayed Begin, holds the time at m_time until Time.time
        /// reaches it: with m_time 0, stamp 5 and speed 2, this reads 0 at time 4 and 2 at time 6.
        /// </summary>
        private float Live { get { return m_enabled ? m_time + Math.Max(0f, Time.time - m_stamp) * m_speed : m_time; } }
        /// A clip that plays once ends (and goes back to the start) when its length has passed.
        private void Settle()
        {
            if (!m_enabled) return;
            WrapMode w = EffectiveWrap;
            if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever) return;
            float t = Live;
            bool over = m_speed >= 0f ? t >= length : t <= 0f;
            // A clip of length 0 is over at once, but it does not end in the frame and at the time
            // it began, so it still counts as playing for that frame.
            if (over && (length > 0f || Time.frameCount > m_start_frame || Time.time > m_stamp))
            {
                if (!float.IsNaN(m_sent)) m_ended_at = m_speed >= 0f ? length : 0f;
                m_enabled = false;
                m_time = 0f;
                m_stamp = Time.time;
            }
        }
        private void Rebase() { m_time = Live; m_stamp = Time.time; }
        /// The events from the start of a play on include those at its first time.
        private void StartEvents() { m_sent = m_time + (m_speed >= 0f ? -1e-4f : 1e-4f); m_ended_at = float.NaN; }
        internal void Begin(float delay)
        {
            Settle();
            if (!m_enabled)
            {
                m_enabled = true;
                m_stamp = Time.time + delay;
                m_start_frame = Time.frameCount;
                StartEvents();
            }
            weight = 1f;
        }
        internal void Halt() { m_enabled = false; m_time = 0f; m_stamp = Time.time; m_sent = m_ended_at = float.NaN; }
        /// Sends the events that the clip's time passed since the last call (the engine calls it once a frame).
        internal void SendEvents(GameObject go)
        {
            Settle();
            bool ended = !m_enabled && !float.IsNaN(m_ended_at);
            if (m_clip == null || float.IsNaN(m_sent) || !(m_enabled || ended) || (m_enabled && Time.time < m_stamp)) return;
            float from = m_sent, to = ended ? m_ended_at : Live, len = length;
            m_sent = ended ? float.NaN : to;
            m_ended_at = float.NaN;
            WrapMode w = EffectiveWrap;
            bool loops = (w == WrapMode.Loop || w == WrapMode.PingPong) && len > 0f;
            if (!loops) to = Math.Max(0f, Math.Min(to, len));
            m_clip.SampleActive(go, loops ? to % len : to);
            var due = new List<KeyValuePair<float, AnimationEvent>>();
            foreach (AnimationEvent e in m_clip.events)
            {
                if (!loops) { if (to >= from ? e.time > from && e.time <= to : e.time < from && e.time >= to) due.Add(new KeyValuePair<float, AnimationEvent>(e.time, e)); continue; }
                // A loop of length 2 going from 3.5 to 6.2 tries turns 1 to 3, giving an event at
                // 0.5 the times 2.5, 4.5 and 6.5, of which only 4.5 is due; at most 101 turns are
                // tried in one call.
                for (float turn = (float)Math.Floor(Math.Min(from, to) / len), last = Math.Min(turn + 100f, (float)Math.Floor(Math.Max(from, to) / len)); turn <= last; turn++)
                {
                    float t = turn * len + e.time;
                    if (to >= from ? t > from && t <= to : t < from && t >= to) due.Add(new KeyValuePair<float, AnimationEvent>(t, e));
                }
            }
            foreach (KeyValuePair<float, AnimationEvent> e in to >= from ? due.OrderBy(d => d.Key) : due.OrderByDescending(d => d.Key))
            {
                e.Value.animationState = this;
                Engine.SendAnimationEvent(go, e.Value);
            }
        }
        internal float Remaining
        {
            get
            {
                Settle();
                if (!m_enabled) return 0f;
                WrapMode w = EffectiveWrap;
                if (w == WrapMode.Loop || w == WrapMode.PingPong || w == WrapMode.ClampForever || m_speed == 0f) return float.PositiveInfinity;
                // Length 2, time 0.5 and speed 1 leave 1.5 seconds, plus any start delay still to
                // come; PlayQueued waits for the largest of these.
                float left = m_speed > 0f ? (length - Live) / m_speed : Live / -m_speed;
                return Math.Max(0f, left) + Math.Max(0f, m_stamp - Time.time);
            }
        }

        public bool enabled
        {
            get { Settle(); return m_enabled; }
            set
            {
                Settle();
                if (value == m_enabled) return;
                if (value) { m_enabled = true; m_stamp = Time.time; m_start_frame = Time.frameCount; StartEvents(); }
                else { m_time = Live; m_enabled = false; m_stamp = Time.time; }
            }
        }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        /// Setting the time sends no events of the part skipped.
        public float time { get { Settle(); return Live; } set { Settle(); m_time = value; m_stamp = Time.time; if (m_enabled) StartEvents(); } }
        public float normalizedTime { get { float l = length; return l > 0f ? time / l : 0f; } set { time = value * length; } }
        public float speed { get { return m_speed; } set { Settle(); Rebase(); m_speed = value; } }
        public float normalizedSpeed { get { float l = length; return l > 0f ? m_speed / l : 0f; } set { speed = value * length; } }
        public float length { get { return m_clip != null ? m_clip.length : 0f; } }
        public int layer { get; set; }
        public AnimationClip clip { get { return m_clip; } }
        public string name { get { return m_name; } set { m_name = value; } }
        public AnimationBlendMode blendMode { get; set; }
        /// <summary>
        /// Mixing transforms are ignored here, unlike Unity, where they limit the state to those
        /// transforms.
        /// </summary>
        public void AddMixingTransform(Transform mix) { }
        public void AddMixingTransform(Transform mix, bool recursive) { }
        public void RemoveMixingTransform(Transform mix) { }
    }

    /// Legacy animation: the states of its clips (AddClip, or the default clip), which play in game time.
    public sealed class Animation : Behaviour, IEnumerable
    {
        private AnimationClip m_clip;
        private List<AnimationState> m_states = new List<AnimationState>();

        public AnimationClip clip
        {
            get { return m_clip; }
            set { m_clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); }
        }
        /// The clips the component holds, as Unity serializes them (m_Animations): each is added under its name.
        internal AnimationClip[] m_Animations
        {
            get { return m_states.Select(s => s.clip).ToArray(); }
            set { foreach (AnimationClip c in value) if (c != null) AddClip(c, c.name); }
        }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public bool animatePhysics { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }
        [Obsolete("Use cullingType instead")]
        public bool animateOnlyIfVisible { get { return cullingType == AnimationCullingType.BasedOnRenderers; } set { cullingType = value ? AnimationCullingType.BasedOnRenderers : AnimationCullingType.AlwaysAnimate; } }

        // Unity plays the default clip when the animation is enabled on an active object.
        private void OnEnable() { if (playAutomatically && m_clip != null) Play(); }

        public bool isPlaying { get { return m_states.Any(s => s.enabled); } }
        public AnimationState this[string name] { get { return m_states.FirstOrDefault(s => s.name == name); } }
        public IEnumerator GetEnumerator() { return m_states.ToArray().GetEnumerator(); }
        public int GetClipCount() { return m_states.Count; }
        public AnimationClip GetClip(string name) { return this[name]?.clip; }
        public bool IsPlaying(string name) { AnimationState s = this[name]; return s != null && s.enabled; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) { Debug.LogError("AddClip: the clip is null"); return; }
            AnimationState s = this[newName];
            if (s != null) { s.m_clip = clip; return; }
            m_states = new List<AnimationState>(m_states) { new AnimationState { m_animation = this, m_clip = clip, m_name = newName, weight = 0f } };
        }
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame) { AddClip(clip, newName, firstFrame, lastFrame, false); }
        /// <summary>
        /// The frame range and loop frame are ignored and the whole clip is added, unlike Unity,
        /// which makes a clip of just those frames.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName, int firstFrame, int lastFrame, bool addLoopFrame) { AddClip(clip, newName); }
        public void RemoveClip(AnimationClip clip) { m_states = m_states.Where(s => s.clip != clip).ToList(); }
        public void RemoveClip(string clipName) { m_states = m_states.Where(s => s.name != clipName).ToList(); }

        private string DefaultName { get { return m_clip != null ? m_clip.name : null; } }
        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return DefaultName != null && Play(DefaultName, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null) return false;
            StopOthers(state, mode);
            state.Begin(0f);
            return true;
        }
        private AnimationState Find(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                Debug.LogWarning("The AnimationState '" + animation + "' could not be played because it couldn't be found!\nPlease attach an animation clip with the name '" + animation + "' or call this function only for existing animations.");
            return state;
        }
        private void StopOthers(AnimationState state, PlayMode mode)
        {
            foreach (AnimationState s in m_states)
                if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Halt();
        }
        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        /// <summary>
        /// Switches at once with no fade, unlike Unity, which fades the weights over fadeLength.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
        /// <summary>
        /// Sets the target weight at once, where Unity fades toward it over fadeLength.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState state = Find(animation);
            if (state == null) return;
            state.Begin(0f);
            state.weight = targetWeight;
        }
        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
        /// The queued clip starts when the clips now playing (in its layer, or all) have ended.
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null) return null;
            if (queue == QueueMode.PlayNow) { Play(animation, mode); return state; }
            // The other states are not stopped: the mode only picks which states are waited for.
            float wait = m_states.Where(s => s != state && (mode == PlayMode.StopAll || s.layer == state.layer)).Select(s => s.Remaining).DefaultIfEmpty(0f).Max();
            // A looping or ClampForever state ahead never ends, so here the clip starts at once,
            // whereas Unity holds it until the others stop.
            if (float.IsInfinity(wait)) wait = 0f;
            // The state itself is restarted, unlike Unity, which plays a queued clip as a new copy
            // of its state.
            state.Halt();
            state.Begin(wait);
            return state;
        }
        public AnimationState CrossFadeQueued(string animation) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength) { return PlayQueued(animation); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue) { return PlayQueued(animation, queue); }
        public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue, PlayMode mode) { return PlayQueued(animation, queue, mode); }

        /// Stops every state and rewinds it, as Unity does.
        public void Stop() { foreach (AnimationState s in m_states) s.Halt(); }
        public void Stop(string name) { this[name]?.Halt(); }
        public void Rewind() { foreach (AnimationState s in m_states) s.time = 0f; }
        public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0f; }
        /// Applies the enabled states' Transform curves at their current time.
        public void Sample()
        {
            foreach (AnimationState s in m_states)
                if (s.enabled && s.clip != null && gameObject != null) s.clip.SampleAnimation(gameObject, s.time);
        }
        public void SyncLayer(int layer) { }
        internal void SendEvents() { foreach (AnimationState s in m_states.ToArray()) s.SendEvents(gameObject); }
    }

    public sealed class RuntimeAnimatorController : Object
    {
        public RuntimeAnimatorController() { }
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }
    public sealed class Avatar : Object
    {
        public bool isValid { get { return true; } }
        public bool isHuman { get { return false; } }
    }
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public int nameHash { get { return Animator.StringToHash(name); } }
        public AnimatorControllerParameterType type { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
        public bool defaultBool { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Name, m_Path, m_Tag;
        internal float m_NormalizedTime, m_Length, m_Speed;
        internal bool m_Loop;
        public bool IsName(string name) { int h = Animator.StringToHash(name); return h == m_Name || h == m_Path; }
        public int fullPathHash { get { return m_Path; } }
        public int nameHash { get { return m_Path; } }
        public int shortNameHash { get { return m_Name; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public float speedMultiplier { get { return 1f; } }
        public int tagHash { get { return m_Tag; } }
        public bool IsTag(string tag) { return Animator.StringToHash(tag) == m_Tag; }
        public bool loop { get { return m_Loop; } }
    }
    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    /// Keeps its parameters (by name hash) and the state last played; there is no state machine to run.
    /// The parameter table is replaced, never changed in place, so copies made by Instantiate share no change.
    public class Animator : Behaviour
    {
        private Dictionary<int, object> m_params = new Dictionary<int, object>();
        private int m_state_hash;
        private float m_state_start;
        private int m_layer_count = 1;
        private Dictionary<int, float> m_layer_weights = new Dictionary<int, float>();

        /// Unity's hash of a name: the CRC-32 of its UTF-8 bytes.
        public static int StringToHash(string name) { return (int)Crc32.Compute(0, Encoding.UTF8.GetBytes(name ?? "")); }

        private void Put(int id, object value) { m_params = new Dictionary<int, object>(m_params) { [id] = value }; }
        private T Get<T>(int id) { return m_params.TryGetValue(id, out object v) && v is T t ? t : default(T); }

        public void SetBool(string name, bool value) { Put(StringToHash(name), value); }
        public void SetBool(int id, bool value) { Put(id, value); }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetFloat(string name, float value) { Put(StringToHash(name), value); }
        /// <summary>
        /// The damping is ignored and the value is set at once, unlike Unity, which moves the value
        /// toward it over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value) { Put(id, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { Put(id, value); }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetInteger(string name, int value) { Put(StringToHash(name), value); }
        public void SetInteger(int id, int value) { Put(id, value); }
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        /// A trigger stays set until ResetTrigger (there is no state machine to use it up).
        public void SetTrigger(string name) { Put(StringToHash(name), true); }
        public void SetTrigger(int id) { Put(id, true); }
        public void ResetTrigger(string name) { Put(StringToHash(name), false); }
        public void ResetTrigger(int id) { Put(id, false); }
        public bool IsParameterControlledByCurve(string name) { return false; }
        public bool IsParameterControlledByCurve(int id) { return false; }
        /// <summary>
        /// Always empty here, even after parameters are set, unlike Unity, which lists the
        /// controller's parameters.
        /// </summary>
        public AnimatorControllerParameter[] parameters { get { return new AnimatorControllerParameter[0]; } }
        public int parameterCount { get { return 0; } }
        public AnimatorControllerParameter GetParameter(int index) { throw new IndexOutOfRangeException("Index must be between 0 and 0"); }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool keepAnimatorControllerStateOnDisable { get; set; }
        public bool logWarnings { get; set; } = true;
        public bool isInitialized { get { return true; } }
        public bool hasBoundPlayables { get { return false; } }
        public bool isHuman { get { return false; } }
        public bool hasRootMotion { get { return false; } }
        public float playbackTime { get; set; }
        public int layerCount { get { return m_layer_count; } }
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }
        public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }
        public float GetLayerWeight(int layerIndex) { return m_layer_weights.TryGetValue(layerIndex, out float w) ? w : (layerIndex == 0 ? 1f : 0f); }
        public void SetLayerWeight(int layerIndex, float weight) { m_layer_weights = new Dictionary<int, float>(m_layer_weights) { [layerIndex] = weight }; }

        public void Play(string stateName) { Play(StringToHash(stateName), -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        /// <summary>
        /// Only the state's hash and start time are kept: the layer and normalizedTime are ignored,
        /// so a play always starts at the state's beginning.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { m_state_hash = stateNameHash; m_state_start = Time.time; }
        public void PlayInFixedTime(string stateName) { Play(stateName); }
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) { Play(stateName, layer); }
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration) { Play(stateHashName); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer) { Play(stateHashName, layer); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration) { Play(stateName); }
        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration) { Play(stateHashName); }
        public bool HasState(int layerIndex, int stateID) { return stateID == m_state_hash; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // Every state counts as 1 second long, so normalizedTime is the seconds since Play
            // times speed, unlike Unity, which divides by the clip's length: played at 2 with
            // speed 2, it reads 3 at time 3.5.
            return new AnimatorStateInfo { m_Name = m_state_hash, m_Path = m_state_hash, m_NormalizedTime = (Time.time - m_state_start) * speed, m_Length = 1f, m_Speed = speed };
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(); }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return new AnimatorClipInfo[0]; }
        public bool IsInTransition(int layerIndex) { return false; }
        public void Rebind() { }
        /// <summary>
        /// Does nothing here, unlike Unity, which steps the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        public void StartPlayback() { }
        public void StopPlayback() { }
        public void StartRecording(int frameCount) { }
        public void StopRecording() { }
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }
    }
    public enum HumanBodyBones { Hips = 0, Head = 10, LastBone = 55 }
}

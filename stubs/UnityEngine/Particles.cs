// Stand-in for Unity's ParticleSystem (the engine is not here): nothing is emitted or drawn. Play/Stop/Pause/Clear
// hold the state in game time (Time.time): a system that does not loop plays for its duration, and a stopped one
// stays alive for its particles' start lifetime. The modules are views on the system's values, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, Circle = 10, Edge = 12 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float sortingFudge { get; set; }
        public Material trailMaterial { get; set; }
    }

    public sealed class ParticleSystem : Component
    {
        // ---- the values the modules show ----
        private float m_duration = 5f;
        private bool m_loop = true;
        private bool m_prewarm;
        private MinMaxCurve m_start_delay = 0f;
        private MinMaxCurve m_start_lifetime = 5f;
        private MinMaxCurve m_start_speed = 5f;
        private MinMaxCurve m_start_size = 1f;
        private MinMaxCurve m_start_rotation = 0f;
        private MinMaxGradient m_start_color = Color.white;
        private MinMaxCurve m_gravity_modifier = 0f;
        private ParticleSystemSimulationSpace m_simulation_space;
        private float m_simulation_speed = 1f;
        private ParticleSystemScalingMode m_scaling_mode = ParticleSystemScalingMode.Local;
        private bool m_play_on_awake = true;
        private int m_max_particles = 1000;
        private bool m_emission_enabled = true;
        private MinMaxCurve m_rate_over_time = 10f;
        private MinMaxCurve m_rate_over_distance = 0f;
        private bool m_shape_enabled = true;
        private ParticleSystemShapeType m_shape_type = ParticleSystemShapeType.Cone;
        private float m_shape_radius = 1f, m_shape_angle = 25f;
        private Dictionary<string, bool> m_modules_enabled = new Dictionary<string, bool>();

        // ---- the state ----
        private bool m_playing, m_paused, m_emitting;
        private float m_play_start;      // game time at which the system started (time 0)
        private float m_pause_time;      // its time when paused
        private float m_alive_until = float.NegativeInfinity;   // particles already made live until then
        private int m_emitted;

        private static float Now { get { return Time.time; } }
        private float MaxLifetime { get { return Math.Max(0f, m_start_lifetime.Max); } }
        private float Elapsed { get { return m_paused ? m_pause_time : Math.Max(0f, (Now - m_play_start) * m_simulation_speed); } }
        /// A system that does not loop stops emitting after its duration and stops playing when its particles are dead.
        private void Settle()
        {
            if (!m_playing || m_paused || m_loop) return;
            float t = Elapsed;
            float emit_end = m_start_delay.Max + m_duration;
            if (m_emitting && t >= emit_end)
            {
                m_emitting = false;
                m_alive_until = Math.Max(m_alive_until, m_play_start + (emit_end + MaxLifetime) / Math.Max(1e-6f, m_simulation_speed));
            }
            if (!m_emitting && Now >= m_alive_until) m_playing = false;
        }
        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren || gameObject == null) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        // Unity starts the system when it wakes on an active object and playOnAwake is set (the frame loop sends
        // OnEnable to Behaviours only, and a ParticleSystem is a Component).
        private void Awake() { if (m_play_on_awake) PlayOne(); }

        public bool isPlaying { get { Settle(); return m_playing && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public bool isStopped { get { Settle(); return !m_playing && !m_paused; } }
        public bool isEmitting { get { Settle(); return m_playing && !m_paused && m_emitting; } }
        public int particleCount
        {
            get
            {
                if (!IsAliveOne()) return 0;
                // Unity counts the live particles, but this stub estimates them. It multiplies the
                // largest rate over time by the elapsed time, capped at the largest start
                // lifetime, rounds up, clamps to maxParticles, and adds the particles from Emit or
                // SetParticles. For example, a rate of 10 at 2.5 s gives 25. Bursts and rate over
                // distance never count.
                if (isEmitting && m_emission_enabled) return Mathf.Clamp(Mathf.CeilToInt(m_rate_over_time.Max * Math.Min(Elapsed, MaxLifetime)), 0, m_max_particles) + m_emitted;
                return m_emitted;
            }
        }
        public float time { get { return m_playing || m_paused ? (m_loop && m_duration > 0f ? Elapsed % m_duration : Math.Min(Elapsed, m_duration)) : 0f; } set { m_play_start = Now - value / Math.Max(1e-6f, m_simulation_speed); if (m_paused) m_pause_time = value; } }
        /// <summary>
        /// The seed is only stored; nothing in this stub draws random numbers, so neither
        /// randomSeed nor useAutoRandomSeed changes any result, unlike in Unity.
        /// </summary>
        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.PlayOne(); }
        private void PlayOne()
        {
            if (m_paused) { m_paused = false; m_play_start = Now - m_pause_time / Math.Max(1e-6f, m_simulation_speed); return; }
            Settle();
            if (m_playing && m_emitting) return;
            m_playing = true;
            m_emitting = true;
            m_play_start = Now;
        }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.StopOne(stopBehavior);
        }
        private void StopOne(ParticleSystemStopBehavior behavior)
        {
            Settle();
            if (m_playing && m_emitting && !m_paused) m_alive_until = Math.Max(m_alive_until, Now + MaxLifetime);
            m_playing = false;
            m_paused = false;
            m_emitting = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) ClearOne();
        }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Settle();
                if (!ps.m_playing || ps.m_paused) continue;
                ps.m_pause_time = ps.Elapsed;
                ps.m_paused = true;
            }
        }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem ps in Systems(withChildren)) ps.ClearOne(); }
        private void ClearOne() { m_alive_until = float.NegativeInfinity; m_emitted = 0; }
        public bool IsAlive() { return IsAlive(true); }
        /// Playing, paused, or with particles still alive after it stopped emitting.
        public bool IsAlive(bool withChildren) { return Systems(withChildren).Any(ps => ps.IsAliveOne()); }
        private bool IsAliveOne()
        {
            Settle();
            if (m_playing || m_paused) return true;
            if (Now < m_alive_until) return true;
            m_emitted = 0;
            return false;
        }
        public void Simulate(float t) { Simulate(t, true, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
        /// Leaves the system paused at the given time, as Unity does.
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                float start = restart ? 0f : (ps.m_playing || ps.m_paused ? ps.Elapsed : 0f);
                ps.m_playing = true;
                ps.m_emitting = true;
                ps.m_paused = true;
                ps.m_pause_time = start + t;
            }
        }
        public void Emit(int count)
        {
            if (count <= 0) return;
            m_emitted = Math.Min(m_max_particles, m_emitted + count);
            m_alive_until = Math.Max(m_alive_until, Now + MaxLifetime);
        }
        /// <summary>
        /// Unity applies the position, velocity, lifetime, size and color in emitParams to the new
        /// particles; this stub ignores emitParams and only adds count, as Emit(count) does.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) { Emit(count); }
        /// <summary>
        /// Unity copies the live particles' data into the array; this stub fills up to
        /// particleCount slots with default particles, so every position, velocity, lifetime, size,
        /// color and rotation is zero.
        /// </summary>
        public int GetParticles(Particle[] particles) { int n = Math.Min(particles.Length, particleCount); for (int i = 0; i < n; i++) particles[i] = new Particle(); return n; }
        /// <summary>
        /// Unity stores the given particles; this stub ignores their data and keeps only size as
        /// the particle count. It never checks size against the array length or maxParticles.
        /// </summary>
        public void SetParticles(Particle[] particles, int size) { m_emitted = Math.Max(0, size); if (size > 0) m_alive_until = Math.Max(m_alive_until, Now + MaxLifetime); }

        // ---- the values, as the legacy properties and as modules ----
        public float duration { get { return m_duration; } }
        public bool loop { get { return m_loop; } set { m_loop = value; } }
        public bool playOnAwake { get { return m_play_on_awake; } set { m_play_on_awake = value; } }
        public float startDelay { get { return m_start_delay.constant; } set { m_start_delay = value; } }
        public float startLifetime { get { return m_start_lifetime.constant; } set { m_start_lifetime = value; } }
        public float startSpeed { get { return m_start_speed.constant; } set { m_start_speed = value; } }
        public float startSize { get { return m_start_size.constant; } set { m_start_size = value; } }
        public float startRotation { get { return m_start_rotation.constant; } set { m_start_rotation = value; } }
        public Color startColor { get { return m_start_color.color; } set { m_start_color = value; } }
        public float gravityModifier { get { return m_gravity_modifier.constant; } set { m_gravity_modifier = value; } }
        public int maxParticles { get { return m_max_particles; } set { m_max_particles = Math.Max(0, value); } }
        public float playbackSpeed { get { return m_simulation_speed; } set { m_simulation_speed = value; } }
        public float emissionRate { get { return m_rate_over_time.constant; } set { m_rate_over_time = value; } }
        public bool enableEmission { get { return m_emission_enabled; } set { m_emission_enabled = value; } }
        public ParticleSystemSimulationSpace simulationSpace { get { return m_simulation_space; } set { m_simulation_space = value; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }
        public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule(this); } }
        public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }
        public RotationOverLifetimeModule rotationOverLifetime { get { return new RotationOverLifetimeModule(this); } }
        public TextureSheetAnimationModule textureSheetAnimation { get { return new TextureSheetAnimationModule(this); } }

        internal bool ModuleEnabled(string module, bool fallback) { return m_modules_enabled.TryGetValue(module, out bool e) ? e : fallback; }
        internal void SetModuleEnabled(string module, bool value) { m_modules_enabled = new Dictionary<string, bool>(m_modules_enabled) { [module] = value }; }

        public struct MainModule
        {
            private readonly ParticleSystem m_ps;
            internal MainModule(ParticleSystem ps) { m_ps = ps; }
            public float duration { get { return m_ps.m_duration; } set { m_ps.m_duration = Math.Max(0.05f, value); } }
            public bool loop { get { return m_ps.m_loop; } set { m_ps.m_loop = value; } }
            public bool prewarm { get { return m_ps.m_prewarm; } set { m_ps.m_prewarm = value; } }
            public MinMaxCurve startDelay { get { return m_ps.m_start_delay; } set { m_ps.m_start_delay = value; } }
            public float startDelayMultiplier { get { return m_ps.m_start_delay.constant; } set { m_ps.m_start_delay = value; } }
            public MinMaxCurve startLifetime { get { return m_ps.m_start_lifetime; } set { m_ps.m_start_lifetime = value; } }
            public float startLifetimeMultiplier { get { return m_ps.m_start_lifetime.constant; } set { m_ps.m_start_lifetime = value; } }
            public MinMaxCurve startSpeed { get { return m_ps.m_start_speed; } set { m_ps.m_start_speed = value; } }
            public float startSpeedMultiplier { get { return m_ps.m_start_speed.constant; } set { m_ps.m_start_speed = value; } }
            public MinMaxCurve startSize { get { return m_ps.m_start_size; } set { m_ps.m_start_size = value; } }
            public float startSizeMultiplier { get { return m_ps.m_start_size.constant; } set { m_ps.m_start_size = value; } }
            public MinMaxCurve startRotation { get { return m_ps.m_start_rotation; } set { m_ps.m_start_rotation = value; } }
            public MinMaxGradient startColor { get { return m_ps.m_start_color; } set { m_ps.m_start_color = value; } }
            public MinMaxCurve gravityModifier { get { return m_ps.m_gravity_modifier; } set { m_ps.m_gravity_modifier = value; } }
            public float gravityModifierMultiplier { get { return m_ps.m_gravity_modifier.constant; } set { m_ps.m_gravity_modifier = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_ps.m_simulation_space; } set { m_ps.m_simulation_space = value; } }
            public float simulationSpeed { get { return m_ps.m_simulation_speed; } set { m_ps.m_simulation_speed = value; } }
            public ParticleSystemScalingMode scalingMode { get { return m_ps.m_scaling_mode; } set { m_ps.m_scaling_mode = value; } }
            public bool playOnAwake { get { return m_ps.m_play_on_awake; } set { m_ps.m_play_on_awake = value; } }
            public int maxParticles { get { return m_ps.m_max_particles; } set { m_ps.m_max_particles = Math.Max(0, value); } }
        }
        public struct EmissionModule
        {
            private readonly ParticleSystem m_ps;
            internal EmissionModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_emission_enabled; } set { m_ps.m_emission_enabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_ps.m_rate_over_time; } set { m_ps.m_rate_over_time = value; } }
            public float rateOverTimeMultiplier { get { return m_ps.m_rate_over_time.constant; } set { m_ps.m_rate_over_time = value; } }
            public MinMaxCurve rateOverDistance { get { return m_ps.m_rate_over_distance; } set { m_ps.m_rate_over_distance = value; } }
            public float rateOverDistanceMultiplier { get { return m_ps.m_rate_over_distance.constant; } set { m_ps.m_rate_over_distance = value; } }
            [Obsolete("rate property is deprecated. Use rateOverTime or rateOverDistance instead.")]
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
            /// <summary>
            /// Always 0 in this stub, because bursts are not kept; Unity returns the number of
            /// bursts that have been set.
            /// </summary>
            public int burstCount { get { return 0; } }
        }
        public struct ShapeModule
        {
            private readonly ParticleSystem m_ps;
            internal ShapeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.m_shape_enabled; } set { m_ps.m_shape_enabled = value; } }
            public ParticleSystemShapeType shapeType { get { return m_ps.m_shape_type; } set { m_ps.m_shape_type = value; } }
            public float radius { get { return m_ps.m_shape_radius; } set { m_ps.m_shape_radius = value; } }
            public float angle { get { return m_ps.m_shape_angle; } set { m_ps.m_shape_angle = value; } }
        }
        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.ModuleEnabled("colorOverLifetime", false); } set { m_ps.SetModuleEnabled("colorOverLifetime", value); } }
        }
        public struct SizeOverLifetimeModule
        {
            private readonly ParticleSystem m_ps;
            internal SizeOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.ModuleEnabled("sizeOverLifetime", false); } set { m_ps.SetModuleEnabled("sizeOverLifetime", value); } }
        }
        public struct VelocityOverLifetimeModule
        {
            private readonly ParticleSystem m_ps;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.ModuleEnabled("velocityOverLifetime", false); } set { m_ps.SetModuleEnabled("velocityOverLifetime", value); } }
        }
        public struct RotationOverLifetimeModule
        {
            private readonly ParticleSystem m_ps;
            internal RotationOverLifetimeModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.ModuleEnabled("rotationOverLifetime", false); } set { m_ps.SetModuleEnabled("rotationOverLifetime", value); } }
        }
        public struct TextureSheetAnimationModule
        {
            private readonly ParticleSystem m_ps;
            internal TextureSheetAnimationModule(ParticleSystem ps) { m_ps = ps; }
            public bool enabled { get { return m_ps.ModuleEnabled("textureSheetAnimation", false); } set { m_ps.SetModuleEnabled("textureSheetAnimation", value); } }
        }

        /// A value of the particle system that may be a constant, a range or curves; here the constants are kept.
        [Serializable]
        public struct MinMaxCurve
        {
            internal ParticleSystemCurveMode m_Mode;
            internal float m_ConstantMin, m_ConstantMax, m_Multiplier;
            internal AnimationCurve m_CurveMin, m_CurveMax;
            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = m_ConstantMax = constant; m_Multiplier = 1f; m_CurveMin = m_CurveMax = null; }
            public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; m_Multiplier = 1f; m_CurveMin = m_CurveMax = null; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) { m_Mode = ParticleSystemCurveMode.Curve; m_ConstantMin = m_ConstantMax = 0f; m_Multiplier = multiplier; m_CurveMin = null; m_CurveMax = curve; }
            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMin = m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float curveMultiplier { get { return m_Multiplier; } set { m_Multiplier = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }
            public AnimationCurve curveMin { get { return m_CurveMin; } set { m_CurveMin = value; } }
            public AnimationCurve curveMax { get { return m_CurveMax; } set { m_CurveMax = value; } }
            /// The largest value it can take (curves at their largest key).
            internal float Max
            {
                get
                {
                    switch (m_Mode)
                    {
                        case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                        case ParticleSystemCurveMode.TwoConstants: return Math.Max(m_ConstantMin, m_ConstantMax);
                        default:
                            float a = m_CurveMax != null && m_CurveMax.length > 0 ? m_CurveMax.keys.Max(k => k.value) : 0f;
                            float b = m_CurveMin != null && m_CurveMin.length > 0 ? m_CurveMin.keys.Max(k => k.value) : 0f;
                            return Math.Max(a, b) * m_Multiplier;
                    }
                }
            }
            public float Evaluate(float time) { return Evaluate(time, 1f); }
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f) * m_Multiplier;
                    default: return Mathf.Lerp(m_CurveMin != null ? m_CurveMin.Evaluate(time) : 0f, m_CurveMax != null ? m_CurveMax.Evaluate(time) : 0f, lerpFactor) * m_Multiplier;
                }
            }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            internal ParticleSystemGradientMode m_Mode;
            internal Color m_ColorMin, m_ColorMax;
            public MinMaxGradient(Color color) { m_Mode = ParticleSystemGradientMode.Color; m_ColorMin = m_ColorMax = color; }
            public MinMaxGradient(Color min, Color max) { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }
            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMin = m_ColorMax = value; } }
            public Color colorMin { get { return m_ColorMin; } set { m_ColorMin = value; } }
            public Color colorMax { get { return m_ColorMax; } set { m_ColorMax = value; } }
            /// <summary>
            /// Unity evaluates the gradient at time, but this stub ignores time and gradients and
            /// always returns the maximum color, which is the single color in Color mode.
            /// </summary>
            public Color Evaluate(float time) { return m_ColorMax; }
            public Color Evaluate(float time, float lerpFactor) { return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor); }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }
        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
        }
    }
}

// Stand-in for UnityEngine.Time (the engine is not here): the clock of the frame loop (Engine.cs). Each frame
// advances it by Engine.FrameStep seconds, scaled by timeScale, whatever the wall clock does.
namespace UnityEngine
{
    public class Time
    {
        private static float s_time_scale = 1f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float smoothDeltaTime { get { return deltaTime; } }
        public static float timeSinceLevelLoad { get { return time - Engine.s_level_load_time; } }
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime { get { return fixedDeltaTime; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static int frameCount { get; internal set; }
        public static int renderedFrameCount { get { return frameCount; } }
        public static float timeScale { get { return s_time_scale; } set { s_time_scale = value < 0f ? 0f : value; } }
        public static int captureFramerate { get; set; }
        public static bool inFixedTimeStep { get; internal set; }
    }
}

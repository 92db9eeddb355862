// Stand-in of UnityEngine.Time: a virtual clock; each frame (EngineHost.Step) adds a fixed 1/30 s.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameSeconds = 1f / 30f;
        internal static double s_Time, s_UnscaledTime;
        internal static int s_FrameCount;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float deltaTime => FrameSeconds * s_TimeScale;
        public static float unscaledDeltaTime => FrameSeconds;
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoadTime);
        internal static double s_LevelLoadTime;
        // The "real" clock is the virtual one too, so durations measured by scripts agree with WaitForSeconds.
        public static float realtimeSinceStartup => (float)s_UnscaledTime;
        public static int frameCount => s_FrameCount;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0 ? 0 : value; }

        internal static void Advance()
        {
            s_FrameCount++;
            s_Time += FrameSeconds * s_TimeScale;
            s_UnscaledTime += FrameSeconds;
        }
        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_LevelLoadTime = 0;
            s_FrameCount = 0;
            s_TimeScale = 1f;
        }
    }
}

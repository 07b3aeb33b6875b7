// Stand-in for UnityEngine.Time, advanced by the stand-in engine's frame loop.
namespace UnityEngine
{
    public static class Time
    {
        static float s_timeScale = 1.0f;

        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Sums the frame lengths passed to Advance instead of reading a real clock as Unity does.
        /// </summary>
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; private set; }
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = value < 0.0f ? 0.0f : value; }
        }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            deltaTime = frame * s_timeScale;
            realtimeSinceStartup += frame;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            frameCount++;
        }

        internal static void OnLevelLoaded()
        {
            timeSinceLevelLoad = 0.0f;
        }

        internal static void ResetClock()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = timeSinceLevelLoad = 0.0f;
            frameCount = 0;
            s_timeScale = 1.0f;
        }
    }
}

// Stand-in for the Unity engine (UnityEngine): Time, advanced by the stand-in's player loop (Player.Step).
namespace UnityEngine
{
    public static class Time
    {
        private static float s_TimeScale = 1f;

        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Here it equals unscaledTime, so it moves only per step; in Unity it reads the real
        /// clock, even mid-frame.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static float timeSinceLevelLoad => time - LevelLoadTime;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static float LevelLoadTime;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = fixedTime = LevelLoadTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
            s_TimeScale = 1f;
        }
    }
}

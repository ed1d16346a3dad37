// Stand-in for UnityEngine.Time (the Unity engine is not here): the clock FrameLoop advances.
namespace UnityEngine
{
    public static partial class Time
    {
        private static float s_time, s_unscaled, s_levelStart;
        private static float s_deltaTime, s_unscaledDelta;
        private static int s_frameCount;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 0.3333333f;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float unscaledDeltaTime { get { return s_unscaledDelta; } }
        public static float unscaledTime { get { return s_unscaled; } }
        public static float realtimeSinceStartup { get { return s_unscaled; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelStart; } }
        public static float smoothDeltaTime { get { return s_deltaTime; } }
        public static int frameCount { get { return s_frameCount; } }

        /// <summary>
        /// Unlike Unity, dt is not clamped to maximumDeltaTime, and realtimeSinceStartup advances
        /// only here, by frame steps rather than wall-clock time.
        /// </summary>
        internal static void Advance(float dt)
        {
            s_frameCount++;
            s_unscaledDelta = dt;
            s_unscaled += dt;
            s_deltaTime = dt * timeScale;
            s_time += s_deltaTime;
        }

        internal static void LevelLoaded() { s_levelStart = s_time; }

        internal static void Reset()
        {
            s_time = s_unscaled = s_levelStart = s_deltaTime = s_unscaledDelta = 0f;
            s_frameCount = 0;
            timeScale = 1f;
        }
    }
}

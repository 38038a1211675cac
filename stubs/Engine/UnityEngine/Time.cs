// Stand-in for the Unity engine's Time (not the real engine): game time stepped by EngineLoop.Frame; realtimeSinceStartup is the wall clock.
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// Game time moves only through Advance, scaled by timeScale, with smoothDeltaTime kept as an
    /// 80/20 running average; realtimeSinceStartup reads a stopwatch.
    /// </summary>
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static float s_time, s_unscaledTime, s_deltaTime, s_unscaledDeltaTime, s_smoothDeltaTime, s_levelLoadTime;
        static int s_frameCount;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static float smoothDeltaTime { get { return s_smoothDeltaTime; } }
        public static float timeSinceLevelLoad { get { return s_time - s_levelLoadTime; } }
        public static int frameCount { get { return s_frameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static void Advance(float unscaledDelta)
        {
            s_unscaledDeltaTime = unscaledDelta;
            s_deltaTime = unscaledDelta * timeScale;
            s_smoothDeltaTime = s_frameCount == 0 ? s_deltaTime : s_smoothDeltaTime * 0.8f + s_deltaTime * 0.2f;
            s_time += s_deltaTime;
            s_unscaledTime += unscaledDelta;
            s_frameCount++;
        }

        internal static void LevelLoaded() { s_levelLoadTime = s_time; }

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_deltaTime = s_unscaledDeltaTime = s_smoothDeltaTime = s_levelLoadTime = 0f;
            s_frameCount = 0;
            timeScale = 1f;
        }
    }
}

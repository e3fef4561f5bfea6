// Stands in for the Unity engine (UnityEngine.dll), the game's host, which can't be had here.
// Time: advanced by the frame loop (Headless.Engine.Step).
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static readonly Stopwatch s_clock = Stopwatch.StartNew();
        static float s_time, s_unscaledTime, s_deltaTime, s_unscaledDeltaTime;
        static int s_frameCount;
        internal static float s_fixedTime, s_levelLoadTime;

        public static float time { get { return s_time; } }
        public static float deltaTime { get { return s_deltaTime; } }
        public static int frameCount { get { return s_frameCount; } }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        /// <summary>Real seconds since the start (not tied to frames).</summary>
        public static float realtimeSinceStartup { get { return (float)s_clock.Elapsed.TotalSeconds; } }

        internal static void BeginFrame(float dt)
        {
            s_frameCount++;
            s_unscaledDeltaTime = dt;
            s_unscaledTime += dt;
            s_deltaTime = dt * timeScale;
            s_time += s_deltaTime;
        }

        internal static void Reset()
        {
            s_time = s_unscaledTime = s_deltaTime = s_unscaledDeltaTime = s_fixedTime = s_levelLoadTime = 0f;
            s_frameCount = 0;
            timeScale = 1f;
        }
    }
}

// Stand-in for UnityEngine.Time: frame and game clocks advanced by the frame driver; real time from a stopwatch.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        private static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        private static float s_DeltaTime;
        private static float s_UnscaledDeltaTime;
        private static double s_Time;
        private static double s_UnscaledTime;
        private static double s_FixedTime;
        private static float s_TimeScale = 1f;
        internal static bool s_InFixedStep;

        public static int frameCount { get; private set; }
        public static float deltaTime => s_InFixedStep ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_InFixedStep ? fixedUnscaledDeltaTime : s_UnscaledDeltaTime;
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble => s_InFixedStep ? s_FixedTime : s_Time;
        public static float unscaledTime => (float)s_UnscaledTime;
        public static float fixedTime => (float)s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => s_TimeScale > 0f ? fixedDeltaTime / s_TimeScale : fixedDeltaTime;
        // Never behind the frames run so far: frames the driver runs faster than real time still count as time gone by.
        public static float realtimeSinceStartup => (float)realtimeSinceStartupAsDouble;
        public static double realtimeSinceStartupAsDouble => Math.Max(s_Clock.Elapsed.TotalSeconds, s_UnscaledTime);

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = Math.Max(0f, value);
        }

        // Starts a frame; returns how many fixed steps catch the fixed clock up with game time.
        internal static int Advance(float unscaledDelta)
        {
            frameCount++;
            s_UnscaledDeltaTime = unscaledDelta;
            s_DeltaTime = unscaledDelta * s_TimeScale;
            s_UnscaledTime += unscaledDelta;
            s_Time += s_DeltaTime;
            return fixedDeltaTime > 0f ? (int)Math.Floor((s_Time - s_FixedTime) / fixedDeltaTime + 1e-6) : 0;
        }

        internal static void BeginFixedStep()
        {
            s_FixedTime += fixedDeltaTime;
            s_InFixedStep = true;
        }

        internal static void Reset()
        {
            frameCount = 0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_Time = s_UnscaledTime = s_FixedTime = 0;
            s_TimeScale = 1f;
            s_InFixedStep = false;
            s_Clock.Restart();
        }
    }
}

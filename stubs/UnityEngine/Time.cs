// Stand-in for the Unity engine: Time, advanced by the frame loop.
using System.Diagnostics;

namespace UnityEngine
{
    /// <summary>
    /// The engine clocks. deltaTime and time are scaled by timeScale.
    /// </summary>
    public static class Time
    {
        private static readonly Stopwatch s_realTime = Stopwatch.StartNew();

        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float fixedDeltaTime = 0.02f;
        public static float fixedTime { get; internal set; }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            get { return (float)s_realTime.Elapsed.TotalSeconds; }
        }

        internal static void BeginFrame(float frameDuration)
        {
            deltaTime = frameDuration * timeScale;
            time += deltaTime;
            ++frameCount;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            deltaTime = time = fixedTime = 0f;
            frameCount = 0;
        }
    }
}

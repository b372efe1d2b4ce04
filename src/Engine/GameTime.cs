using UnityEngine;

namespace Engine
{
    /// <summary>
    /// The game's clocks, advanced once a frame: Time and DeltaTime follow the scaled engine time;
    /// LocalTime is the unscaled local clock of the frame, LocalTimeUncached the clock right now.
    /// </summary>
    public static class GameTime
    {
        private static double s_time;
        private static float s_deltaTime;
        private static double s_localTime;

        public static double Time
        {
            get { return s_time; }
        }

        public static float DeltaTime
        {
            get { return s_deltaTime; }
        }

        public static double LocalTime
        {
            get { return s_localTime; }
        }

        public static double LocalTimeUncached
        {
            get { return UnityEngine.Time.realtimeSinceStartup; }
        }

        /// <summary>
        /// Advances the clocks by this frame's engine time; called once a frame.
        /// </summary>
        public static void Update()
        {
            s_deltaTime = UnityEngine.Time.deltaTime;
            s_time += s_deltaTime;
            s_localTime = UnityEngine.Time.realtimeSinceStartup;
        }
    }
}

using System.Text;
using Gameplay;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The match clock: the time left to play (the limit, extended by overtime once it is on),
    /// or in a pursuit race the time raced so far, which counts up.
    /// </summary>
    public static class TimeIndicator
    {
        /// <summary>
        /// Seconds left to play (never below 0), or for a race the seconds played.
        /// </summary>
        public static float GetGameTimeRemaining(bool isRace, float timeLimit, float overtimeDuration)
        {
            LevelFlow levelFlow = LevelFlow.Instance();
            float played = (float)levelFlow.GetStateTime(ELevelFlowState.Playing);
            if (isRace)
            {
                return played;
            }
            float limit = levelFlow.OvertimeActive ? timeLimit + overtimeDuration : timeLimit;
            return Mathf.Max(limit - played, 0f);
        }

        /// <summary>
        /// The clock as text into the builder: minutes and seconds ("m:ss"), with hundredths for
        /// a race ("m:ss.ff").
        /// </summary>
        public static void GetGameTimeText(float time, bool isRace, float timeLimit, float overtimeDuration, StringBuilder builder)
        {
            builder.Length = 0;
            int seconds = (int)time;
            builder.Append(seconds / 60);
            builder.Append(':');
            builder.Append((seconds % 60).ToString("00"));
            if (isRace)
            {
                builder.Append('.');
                builder.Append(((int)((time - seconds) * 100f)).ToString("00"));
            }
        }
    }
}

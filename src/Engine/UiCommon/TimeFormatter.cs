using System;

namespace Engine.UiCommon
{
    /// <summary>
    /// The clock the UI shows and compares times with.
    /// </summary>
    public static class TimeFormatter
    {
        /// <summary>
        /// The current UTC time of this machine.
        /// </summary>
        public static DateTime ForceGetUTCTime()
        {
            return DateTime.UtcNow;
        }
    }
}

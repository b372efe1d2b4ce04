using System;

namespace Engine.UiCommon
{
    /// <summary>
    /// The clock the UI shows and compares times with.
    /// </summary>
    public static class TimeFormatter
    {
        public static DateTime ForceGetUTCTime()
        {
            return DateTime.UtcNow;
        }
    }
}

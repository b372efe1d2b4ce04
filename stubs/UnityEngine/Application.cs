// Stand-in for the Unity engine: Application (stack-trace settings, the quit request, the log event).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static readonly Dictionary<LogType, StackTraceLogType> s_stackTraceTypes = new Dictionary<LogType, StackTraceLogType>();
        private static bool s_isFocused = true;
        private static string s_persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>
        /// Raised for every message that Debug logs.
        /// </summary>
        public static event LogCallback logMessageReceived;

        /// <summary>
        /// Host side: set once Quit has been called; the host ends its frame loop.
        /// </summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// True while the game window has the focus (from the start, until the host says otherwise).
        /// </summary>
        public static bool isFocused
        {
            get { return s_isFocused; }
        }

        /// <summary>
        /// Host side: the game window gains or loses the focus.
        /// </summary>
        public static void SetFocused(bool focused)
        {
            s_isFocused = focused;
        }

        /// <summary>
        /// The folder for files kept between runs. The stand-in does not create it.
        /// </summary>
        public static string persistentDataPath
        {
            get { return s_persistentDataPath; }
        }

        /// <summary>
        /// Host side: for tests, which point persistentDataPath at their own folder.
        /// </summary>
        public static void SetPersistentDataPath(string path)
        {
            s_persistentDataPath = path;
        }

        public static void Quit()
        {
            QuitRequested = true;
        }

        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType)
        {
            s_stackTraceTypes[logType] = stackTraceType;
        }

        public static StackTraceLogType GetStackTraceLogType(LogType logType)
        {
            StackTraceLogType type;
            return s_stackTraceTypes.TryGetValue(logType, out type) ? type : StackTraceLogType.ScriptOnly;
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }

        internal static void Reset()
        {
            QuitRequested = false;
            s_isFocused = true;
            s_stackTraceTypes.Clear();
        }
    }
}

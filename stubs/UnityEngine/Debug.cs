// Stand-in for the Unity engine: Debug logging, printed to the console.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace);
        }

        /// <summary>
        /// Prints the message, with a stack trace where Application's setting for its type asks.
        /// </summary>
        private static void Write(object message, LogType type, string stackTrace = null)
        {
            string text = message == null ? "Null" : message.ToString();
            if (stackTrace == null)
            {
                stackTrace = Application.GetStackTraceLogType(type) == StackTraceLogType.None ? "" : Environment.StackTrace;
            }
            string prefix = type == LogType.Log ? "" : type + ": ";
            // Printed to standard output with Console.WriteLine, unlike Unity, which sends log
            // messages to its Console window and log file.
            Console.WriteLine(prefix + text);
            if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
            {
                Console.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}

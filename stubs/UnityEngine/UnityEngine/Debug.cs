// Stand-in for UnityEngine.Debug: log messages printed to the console (errors to stderr) and passed to Application's log events.
using System;
using System.Diagnostics;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>
        /// Only stored in this stub; in a Unity development build it shows or hides the on-screen
        /// developer console.
        /// </summary>
        public static bool developerConsoleVisible { get; set; }

        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is dropped here, whereas Unity passes it with the message so the
        /// editor can highlight that object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogAssertion(object message) => Write(LogType.Assert, message);

        public static void LogException(Exception exception) => LogException(exception, null);

        public static void LogException(Exception exception, Object context)
        {
            string condition = exception == null ? "Null" : exception.GetType().Name + ": " + exception.Message;
            string stackTrace = exception?.ToString() ?? string.Empty;
            Console.Error.WriteLine(stackTrace.Length > 0 ? stackTrace : condition);
            Application.RaiseLog(condition, stackTrace, LogType.Exception);
        }

        private static void Write(LogType type, object message)
        {
            string condition = message?.ToString() ?? "Null";
            // Skips this class's own frames, so the trace starts at the caller.
            string stackTrace = new StackTrace(2, false).ToString();
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(condition);
            }
            else if (type == LogType.Warning)
            {
                Console.Out.WriteLine("Warning: " + condition);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + condition);
            }
            Application.RaiseLog(condition, stackTrace, type);
        }
    }
}

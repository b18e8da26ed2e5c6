// Stand-in for Bitwave.Logger: the library's log, which offers each message to InterceptHandler and prints it through UnityEngine.Debug unless squelched.
using System;

namespace Bitwave
{
    public enum LogLevel
    {
        Verbose = 0,
        Log = 1,
        Information = Log,
        Warn = 2,
        Error = 3
    }

    public delegate void LogInterceptHandler(LogLevel level, string msg, string domain, UnityEngine.Object ctx, out bool squelch);

    public static class Logger
    {
        /// <summary>The lowest level that is written; lower messages are dropped.</summary>
        public static LogLevel LogLevel { get; set; } = LogLevel.Information;

        public static event LogInterceptHandler InterceptHandler;

        public static void Verbose(string domain, string msg, UnityEngine.Object ctx = null) => Write(LogLevel.Verbose, domain, msg, ctx);
        public static void Log(string domain, string msg, UnityEngine.Object ctx = null) => Write(LogLevel.Log, domain, msg, ctx);
        public static void Warn(string domain, string msg, UnityEngine.Object ctx = null) => Write(LogLevel.Warn, domain, msg, ctx);
        public static void Error(string domain, string msg, UnityEngine.Object ctx = null) => Write(LogLevel.Error, domain, msg, ctx);

        public static void Write(LogLevel level, string domain, string msg, UnityEngine.Object ctx = null)
        {
            if (level < LogLevel)
            {
                return;
            }
            domain ??= string.Empty;
            bool squelched = false;
            LogInterceptHandler handlers = InterceptHandler;
            if (handlers != null)
            {
                foreach (LogInterceptHandler handler in handlers.GetInvocationList())
                {
                    handler(level, msg, domain, ctx, out bool squelch);
                    squelched |= squelch;
                }
            }
            if (squelched)
            {
                return;
            }
            string text = domain.Length > 0 ? "[" + domain + "] " + msg : msg;
            switch (level)
            {
                case LogLevel.Error:
                    UnityEngine.Debug.LogError(text, ctx);
                    break;
                case LogLevel.Warn:
                    UnityEngine.Debug.LogWarning(text, ctx);
                    break;
                default:
                    UnityEngine.Debug.Log(text, ctx);
                    break;
            }
        }
    }
}

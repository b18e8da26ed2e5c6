/*
 * Registers StandaloneLog with the Zenject container and defines two other ILog implementations:
 * one that discards everything, and one that writes to standard output and Unity's console.
 * Neither of these two keeps log files, so their file queries return false with empty contents.
 */
using System;
using UnityEngine;
using Zenject;

namespace SongsOfConquest
{
    public static class LogInstaller
    {
        public static void Install(DiContainer container)
        {
            // Bound to all of its interfaces as one shared instance. NonLazy creates it when the
            // container starts, so file setup and the log hooks are in place before anything asks
            // for ILog.
            container.BindInterfacesTo<StandaloneLog>().AsSingle().NonLazy();
        }
    }

    public class NoLog : ILog
    {
        public NoLog()
        {
            Debug.Log("Using no log, which means that no logs will be recorded.");
        }

        public void Info(string message, LogCategory category = LogCategory.Default)
        {
        }

        public void Warning(string message, LogCategory category = LogCategory.Default)
        {
        }

        public void Error(string message, LogCategory category = LogCategory.Default)
        {
        }

        public bool TryGetCurrentLogFile(out byte[] fileContents, LogCategory category)
        {
            // An empty array rather than null, so callers can read the length without a null
            // check.
            fileContents = Array.Empty<byte>();
            return false;
        }

        public bool TryGetPreviousLogFile(out byte[] fileContents, LogCategory category)
        {
            fileContents = Array.Empty<byte>();
            return false;
        }
    }
    
    public class StdOutLog : ILog
    {
        public StdOutLog()
        {
            Debug.Log("Using no log, logs will be sent to std-out.");
        }

        public void Info(string message, LogCategory category = LogCategory.Default)
        {
            // Info goes to Console.WriteLine and bypasses Unity's log, while warnings and errors
            // go through Debug and so appear in the Unity console.
            Console.WriteLine($"[INFO:{category}] - {message}");
        }

        public void Warning(string message, LogCategory category = LogCategory.Default)
        {
            Debug.LogWarning($"[WARN:{category}] - {message}");
        }

        public void Error(string message, LogCategory category = LogCategory.Default)
        {
            Debug.LogError($"[ERROR:{category}] - {message}");
        }

        public bool TryGetCurrentLogFile(out byte[] fileContents, LogCategory category)
        {
            fileContents = Array.Empty<byte>();
            return false;
        }

        public bool TryGetPreviousLogFile(out byte[] fileContents, LogCategory category)
        {
            fileContents = Array.Empty<byte>();
            return false;
        }
    }
}

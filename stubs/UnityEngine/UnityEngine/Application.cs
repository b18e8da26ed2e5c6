// Stand-in for UnityEngine.Application: a desktop player's data folders (movable by environment variables), settings and log events.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private const string PersistentDataPathVariable = "UNITY_PERSISTENT_DATA_PATH";
        private const string StreamingAssetsPathVariable = "UNITY_STREAMING_ASSETS_PATH";

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;

        private static readonly object LogLock = new object();

        // Read on each call, so a test can point it at a folder of its own; created when asked for.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(PersistentDataPathVariable);
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "unity-standin", "persistent");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable(StreamingAssetsPathVariable);
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

        public static bool isEditor => false;
        public static bool isPlaying => true;

        public static RuntimePlatform platform =>
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer
            : RuntimePlatform.LinuxPlayer;

        public static string productName => "SongsOfConquest";
        public static string identifier => "com.DefaultCompany.SongsOfConquest";
        public static string version => "1.0";
        public static string unityVersion => "2021.3.0f1";
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        // -1 is Unity's "platform default" value.
        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            FrameDriver.Quit();
        }

        internal static void RaiseQuitting()
        {
            quitting?.Invoke();
        }

        // Called by Debug for every message: the threaded event first, then the main one, one message at a time.
        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            lock (LogLock)
            {
                Raise(logMessageReceivedThreaded, condition, stackTrace, type);
                Raise(logMessageReceived, condition, stackTrace, type);
            }
        }

        private static void Raise(LogCallback callback, string condition, string stackTrace, LogType type)
        {
            if (callback == null)
            {
                return;
            }
            foreach (LogCallback handler in callback.GetInvocationList())
            {
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    // A failing handler must not stop the others nor the code that logged.
                    Console.Error.WriteLine("Log handler failed: " + e);
                }
            }
        }
    }
}

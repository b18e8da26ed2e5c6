/*
 * Writes log lines to text files under a Logs folder in the persistent data path, with one new
 * timestamped file per category each session. The constructor creates the folder and files and
 * prunes older ones. It then hooks Unity's log event and Bitwave's logger so that their messages
 * reach the same files. Each write opens, appends to and closes the file; every hundredth write to
 * a category checks the file size and moves to a fresh file at 150 KB. Failures are reported to
 * Unity's console rather than thrown, and Dispose detaches both hooks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bitwave;
using UnityEngine;

namespace SongsOfConquest
{
    public class StandaloneLog : ILog, IDisposable
    {
        private const int MaxFileSizeInKbs = 150;

        /// <summary>
        /// Gates the public Info, Warning and Error methods and the file queries; it becomes true
        /// only after the folder exists and pruning has run, and stays false if the folder cannot
        /// be created.
        /// </summary>
        private bool _isReady;

        private string _directoryPath;

        private LogCategory[] _allCategories;

        /// <summary>
        /// Holds only the categories whose file was created; for any other category GetLogFileInfo
        /// throws, and Log catches that.
        /// </summary>
        private Dictionary<LogCategory, LogFileInfo> _logfiles = new();

        public StandaloneLog()
        {
            _allCategories = (LogCategory[])Enum.GetValues(typeof(LogCategory));

            if (InitializeAllLogFiles())
            {
                // Unity messages are captured only when setup succeeded, but the Bitwave hook is
                // attached either way; if setup failed, Bitwave warnings and errors still reach
                // Unity's console, but file writes fail silently.
                Application.logMessageReceived += HandleUnityLog;
            }

            Bitwave.Logger.InterceptHandler += HandleBitwaveLog;
        }

        /// <summary>
        /// Route all Bitwave loop messages to log files of appropriate categories. Note that this will route
        /// ALL log messages to either the Default (unhandled) or More specific channel.
        ///
        /// This will include any 3rd party libraries that we use that use Bitwave: presence, systems, cli, loop, replays...
        ///
        /// any new subsystem will automatically have their messages routed here by domain name.
        /// </summary>
        private void HandleBitwaveLog(LogLevel level, string msg, string domain, UnityEngine.Object ctx, out bool squelch)
        {
            // Squelch is always set, so Bitwave's own output is suppressed. Warnings and errors
            // are re-sent to Unity's console here, which also makes HandleUnityLog copy them into
            // the Default file when that hook is active. Plain messages go only to the file.
            squelch = true;

            var category = LogCategory.Default;
            // Domain matching ignores case; e.g. "Platform::SoC" maps to Platform, and
            // unrecognised domains stay in Default.
            switch (domain.ToLower())
            {
                case "mod.io":
                    category = LogCategory.ModIO;
                    break;
                case "platform":
                case "platform::soc":
                    category = LogCategory.Platform;
                    break;
            }

            switch (level)
            {
                case LogLevel.Warn:
                    UnityEngine.Debug.LogWarning(msg, ctx);
                    Warning(msg, category);
                    break;
                case LogLevel.Error:
                    UnityEngine.Debug.LogError(msg, ctx);
                    Error(msg, category);
                    break;
                case LogLevel.Log:
                default:
                    Log(msg, category);
                    break;
            }
        }

        private bool InitializeAllLogFiles()
        {
            _isReady = false;
            
            _directoryPath = Path.Combine(Application.persistentDataPath, "Logs");
            if (!CreateDirectory(_directoryPath))
                return false;

            // A category whose file cannot be created is left out of _logfiles, and setup still
            // counts as ready.
            foreach (var category in _allCategories)
            {
                var logFileInfo = new LogFileInfo();
                if (CreateNewLog(category, logFileInfo))
                {
                    _logfiles.Add(category, logFileInfo);
                }
            }

            // Pruning runs after this session's files exist, so they are among the newest files
            // kept.
            TryRemoveOldFiles();

            _isReady = true;
            
            return true;
        }
        
        private bool CreateNewLog(LogCategory category, LogFileInfo fileInfo)
        {
            if (!CreateFile(_directoryPath, out var path, category))
                return false;
            
            // Also used for rollover: the same LogFileInfo receives the new path, so its countdown
            // and failure flag carry over.
            fileInfo.FilePath = path;
            return true;
        }

        private bool CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception e)
                {
                    Debug.LogWarning($"Unable to create log directory: {e}");
                    return false;
                }
            }

            return true;
        }

        private static bool CreateFile(string path, out string filePath, LogCategory category)
        {
            // The stamp is in year-day-month order to the second; two files for one category
            // created in the same second share a name, and File.Create then truncates the existing
            // file.
            var timestamp = DateTime.Now.ToString("yyyy-dd-MM-HH-mm-ss");
            // The name starts with the category name, which TryGetPreviousLogFile relies on to
            // find earlier files.
            var fileName = $"{category}_{timestamp}.txt";
            filePath = Path.Combine(path, fileName);

            try
            {
                // Close releases the handle at once so that later AppendText calls can open the
                // file.
                File.Create(filePath).Close();

                Debug.Log($"Created logfile: {fileName}");
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Unable to create log file: {e}");
                return false;
            }

            return true;
        }

        private void TryRemoveOldFiles()
        {
            try
            {
                var directoryInfo = new DirectoryInfo(_directoryPath);

                // Keeps the newest files by last write time, up to the category count plus five,
                // and deletes the rest; e.g. with 4 categories the 9 newest survive. Any file in
                // the folder counts toward this limit.
                var destroyableFiles = directoryInfo.GetFiles()
                    .OrderByDescending(x => x.LastWriteTime)
                    .Skip(_allCategories.Length + 5);

                foreach (var file in destroyableFiles)
                    file.Delete();
            }
            catch (Exception e)
            {
                Debug.Log($"Unable to delete old log files: {e}");
            }
        }

        public void Info(string message, LogCategory category = LogCategory.Default)
        {
            if (!_isReady)
                return;
            
            Log(message, category);
        }

        public void Warning(string message, LogCategory category = LogCategory.Default)
        {
            if (!_isReady)
                return;
            
            // The prefix marks the severity inside a shared category file, since Log itself adds
            // only a timestamp.
            Log("WARNING! - " + message, category);
        }

        public void Error(string message, LogCategory category = LogCategory.Default)
        {
            if (!_isReady)
                return;

            Log("ERROR! - " + message, category);
        }

        public bool TryGetCurrentLogFile(out byte[] fileContents, LogCategory category)
        {
            fileContents = Array.Empty<byte>();

            if (!_isReady)
                return false;
            
            // This lookup sits outside the try, so a category without a file throws
            // InvalidOperationException to the caller.
            var logFileInfo = GetLogFileInfo(category);
            
            try
            {
                fileContents = File.ReadAllBytes(logFileInfo.FilePath);
            }
            catch (Exception)
            {
                Debug.LogWarning("Unable to get contents of log file");
                return false;
            }

            return true;
        }

        public bool TryGetPreviousLogFile(out byte[] fileContents, LogCategory category)
        {
            fileContents = Array.Empty<byte>();

            if (!_isReady)
                return false;
            
            try
            {
                var fileInfos = new DirectoryInfo(_directoryPath)
                    .GetFiles()
                    .Where(x => x.Name.ToLower().Contains(category.ToString().ToLower()))
                    .OrderByDescending(x => x.LastWriteTime)
                    .ToArray();

                // Fewer than two matches means no earlier file exists, e.g. on a first run.
                if (fileInfos.Length <= 1)
                    return false;

                var previousFilePath = fileInfos[1].FullName;
                fileContents = File.ReadAllBytes(previousFilePath);
            }
            catch (Exception)
            {
                Debug.LogWarning("Unable to get contents of previous log file");
                return false;
            }

            return true;
        }

        private void Log(string message, LogCategory category)
        {
            LogFileInfo logFileInfo = null;
            try
            {
                logFileInfo = GetLogFileInfo(category);
                
                var timestamp = DateTime.Now.ToString("HH:mm:ss:fff");
                // The file is opened and closed for each line, so no handle stays open between
                // writes and each line is flushed when the writer is disposed.
                using (var sw = File.AppendText(logFileInfo.FilePath))
                {
                    sw.WriteLine($"[{timestamp}] " + message);
                }

                // The size check runs only once every 100 writes per category, to avoid reading
                // file metadata on every line.
                logFileInfo.FileSizeCheckCountdown--;
                if (logFileInfo.FileSizeCheckCountdown <= 0)
                {
                    logFileInfo.FileSizeCheckCountdown = 100;
                    var fileInfo = new FileInfo(logFileInfo.FilePath);
                    // Integer division rounds down, so the switch happens once the file reaches a
                    // full 150 KB (153,600 bytes).
                    if (fileInfo.Length / 1024 >= MaxFileSizeInKbs)
                    {
                        // This notice goes into the old file and uses up one count from the
                        // countdown just reset to 100, so the new file's first check comes after
                        // 99 writes. If creating the new file fails, FilePath is unchanged and
                        // writing continues in the old file.
                        Log("Log file has grown too large, switching to new one.", category);
                        CreateNewLog(category, logFileInfo);
                    }
                }
            }
            catch (Exception)
            {
                // Only the first failure per category is reported, so a lasting write error does
                // not flood the console; a failure before the info is found, as for an unknown
                // category, reports nothing.
                if (logFileInfo != null && !logFileInfo.HasDebugLoggedFailedFileWrite)
                {
                    logFileInfo.HasDebugLoggedFailedFileWrite = true;
                    Debug.LogWarning("Unable to write to log file");
                }
            }
        }

        private void HandleUnityLog(string condition, string stacktrace, LogType type)
        {
            // The stack trace is dropped; only the log type and message are written to the Default
            // file.
            Log($"Unity {type} - {condition}", LogCategory.Default);
        }

        public void Dispose()
        {
            try
            {
                // Removing a handler that was never attached does nothing, so Dispose also works
                // when setup failed and the Unity hook was not added.
                Bitwave.Logger.InterceptHandler -= HandleBitwaveLog;
                UnityEngine.Application.logMessageReceived -= HandleUnityLog;
            }
            catch (Exception)
            {
                Debug.LogWarning("Unable to dispose log");
            }
        }

        private LogFileInfo GetLogFileInfo(LogCategory category)
        {
            if(_logfiles.TryGetValue(category, out var info))
                return info;
            
            throw new InvalidOperationException($"Could not find the log file info for {category}");
        }

        private class LogFileInfo
        {
            /// <summary>
            /// Set after the first failed write and never reset, even across rollover.
            /// </summary>
            public bool HasDebugLoggedFailedFileWrite;

            public string FilePath;
            /// <summary>
            /// Starts at 100 so that the first size check happens on the hundredth write to a file.
            /// </summary>
            public int FileSizeCheckCountdown = 100;
        }
    }
}

/*
 * Logging at three severities, with optional categories, plus retrieval of current or previous log
 * files as bytes.
 */
namespace SongsOfConquest
{
    public enum LogCategory
    {
        Default,
        MapEditorAndMods,
        Platform,
        ModIO
    }

    public interface ILog
    {
        /// <summary>
        /// category defaults to Default, so a one-argument call logs there.
        /// </summary>
        void Info(string message, LogCategory category = LogCategory.Default);

        void Warning(string message, LogCategory category = LogCategory.Default);

        void Error(string message, LogCategory category = LogCategory.Default);
        /// <summary>
        /// Returns success as a bool and hands the file's raw bytes through the out parameter.
        /// </summary>
        bool TryGetCurrentLogFile(out byte[] fileContents, LogCategory category);

        bool TryGetPreviousLogFile(out byte[] fileContents, LogCategory category);
    }
}

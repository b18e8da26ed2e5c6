// Stand-in for UnityEngine.LogType and the LogCallback delegate of Application.logMessageReceived.
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);
}

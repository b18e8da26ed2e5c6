// Stand-in for Bitwave.Platform.PlatformLogger: the platform layer's log calls, written to Bitwave.Logger under the "Platform" domain.
namespace Bitwave.Platform
{
    public static class PlatformLogger
    {
        public static void LogVerbose(string message, string domain = Domain.Platform) => Logger.Verbose(domain, message);
        public static void LogInfo(string message, string domain = Domain.Platform) => Logger.Log(domain, message);
        public static void LogWarn(string message, string domain = Domain.Platform) => Logger.Warn(domain, message);
        public static void LogError(string message, string domain = Domain.Platform) => Logger.Error(domain, message);
    }
}

// Stand-in for mod.io's ModIO.Util.Utility: the forced platform header that mod.io requests would carry.
namespace ModIO.Util
{
    public static class Utility
    {
        private static RestApiPlatform? _forcedPlatformHeader;

        public static void ForceSetPlatformHeader(RestApiPlatform platform)
        {
            _forcedPlatformHeader = platform;
        }
    }
}

/*
 * Exposes application details from Unity's Application class, with enum and number values returned
 * as they are or as strings. It also exposes build information loaded from resources on first use
 * and cached afterwards. Within this namespace the name SystemInfo resolves to this class rather
 * than to UnityEngine.SystemInfo.
 */
using UnityEngine;

namespace SongsOfConquest
{
    public static class SystemInfo
    {
        public static string AppName => Application.productName;
        public static string BundleID => Application.identifier;
        public static string Version => Application.version;
        public static string DeviceLanguage => Application.systemLanguage.ToString();
        public static string Platform => Application.platform.ToString();
        public static int TargetFramerate => Application.targetFrameRate;

        private static JenkinsBuildInfo _cloudBuildInfo;
        public static JenkinsBuildInfo CloudBuildInfo
        {
            get
            {
                // If loading returns null, nothing is cached, so the load is attempted again on
                // the next access.
                if (_cloudBuildInfo == null)
                {
                    _cloudBuildInfo = JenkinsBuildInfo.LoadDefaultFromResources();
                }
                return _cloudBuildInfo;
            }
        }
    }
}

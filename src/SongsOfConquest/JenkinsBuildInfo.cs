/*
 * Holds build metadata that is read as JSON from a Resources text asset named JenkinsBuildInfo,
 * with placeholder values when that asset is absent.
 */
using UnityEngine;

namespace SongsOfConquest
{
    public class JenkinsBuildInfo
    {
        /// <summary>
        /// JsonUtility.FromJson fills these public fields by matching JSON keys to field names, so
        /// renaming a field stops it being filled from the asset.
        /// </summary>
        public string gitHash;
        public string gitHashShort;
        public string gitBranch;
        public string buildNumber;
        public string versionNumber;
        public string platform;
        public string buildConfig;
        public string unityVersion;
        
        
        public static JenkinsBuildInfo LoadDefaultFromResources()
        {
            var infoTextAsset = (TextAsset) Resources.Load("JenkinsBuildInfo");
            // Without the asset, the editor and local builds both report N/A for the git fields
            // and "0" for the build number. They differ only in buildConfig, and the version,
            // platform and Unity version come from the running application.
            if (infoTextAsset != null)
            {
                return JsonUtility.FromJson<JenkinsBuildInfo>(infoTextAsset.text);
            }
            
            if (Application.isEditor)
            {
                return new JenkinsBuildInfo
                {
                    gitHash = "N/A",
                    gitHashShort = "N/A",
                    gitBranch = "N/A",
                    buildNumber = "0",
                    versionNumber = Application.version,
                    platform = Application.platform.ToString(),
                    buildConfig = "Unity Editor",
                    unityVersion = Application.unityVersion,
                };
            }

            return new JenkinsBuildInfo
            {
                gitHash = "N/A",
                gitHashShort = "N/A",
                gitBranch = "N/A",
                buildNumber = "0",
                versionNumber = Application.version,
                platform = Application.platform.ToString(),
                buildConfig = "Local Build",
                unityVersion = Application.unityVersion,
            };
        }
    }
}

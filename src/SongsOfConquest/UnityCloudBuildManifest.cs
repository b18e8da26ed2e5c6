/*
 * Holds build metadata read from a JSON text asset in Resources, with a fallback that only the
 * editor gets. JsonUtility fills the public fields by matching their names.
 */
using System;
using UnityEngine;

namespace SongsOfConquest {
    public class UnityCloudBuildManifest {
        /// <summary>
        /// Asset found within resources that will automatically be created when building on the Cloud.
        /// </summary>
        public string scmCommitId;

        public string scmBranch;
        public int buildNumber;
        public DateTime buildStartTime;
        public string projectId;
        public string bundleId;
        public string unityVersion;
        public string xcodeVersion;
        public string cloudBuildTargetName;

        public static UnityCloudBuildManifest LoadDefaultFromResources() {
            // The cast yields null when no such resource is found, so the fallback below runs.
            var json = (TextAsset) Resources.Load("UnityCloudBuildManifest.json");
            if (json != null)
                return JsonUtility.FromJson<UnityCloudBuildManifest>(json.text);
            // Outside the editor a missing manifest yields null, so callers must handle null; in
            // the editor, "N/A" and 0 fill the fields with no other source, and the product,
            // identifier and Unity version come from Application.
            return Application.isEditor ? new UnityCloudBuildManifest {
                scmCommitId = "N/A",
                scmBranch = "N/A",
                buildNumber = 0,
                buildStartTime = DateTime.UtcNow,
                projectId = Application.productName,
                bundleId = Application.identifier,
                unityVersion = Application.unityVersion,
                xcodeVersion = "N/A",
                cloudBuildTargetName = "N/A"
            } : null;
        }
    }
}

/*
 * Platform build settings kept as a ScriptableObject asset that hands its serializable settings to
 * the base class through SettingsObject. The settings include a table mapping add-on identifiers
 * to catalog item IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;
using UnityEngine;

namespace Fennelia.SocialPlatforms.EGS
{
    [CreateAssetMenu(fileName = "EpicBuildSettings", menuName = "SocialPlatforms/EpicBuildSettings")]
    public class UnityEpicBuildSettings : AbstractEncryptedScriptableObject
    {
        public SerializedEpicSettings Settings;

        protected override object SettingsObject => Settings;
    }

    [Serializable]
    public class SerializedEpicSettings
    {
        public string ProductName = "MyUnityApplication";
        public string ProductId = "";
        public string SandboxId = "";
        public string DeploymentId = "";
        public string ClientId = "";
        public string ClientSecret = "";
        public string ArtifactId = "";

        public int LogLevel = 600;

        public List<DLCMapping> DLCMappings = new List<DLCMapping>();

        public DLCMapping GetDLCInfo(string addonIdentifier)
        {
            // Returns the first mapping whose identifier matches exactly, or null when none does,
            // so with duplicates the earliest entry wins.
            return DLCMappings.FirstOrDefault(x => x.AddonIdentifier == addonIdentifier);
        }
        
        [Serializable]
        public class DLCMapping
        {
            public string AddonIdentifier;
            public string CatalogItemId;
        }
    }
}

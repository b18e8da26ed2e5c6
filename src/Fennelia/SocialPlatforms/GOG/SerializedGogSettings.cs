/*
 * Asset holding platform client credentials and a table mapping add-on identifiers to DLC IDs,
 * exposed to its base class through SettingsObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;
using UnityEngine;

namespace Fennelia.SocialPlatforms.GOG
{
    [CreateAssetMenu(fileName = "GOGBuildSettings", menuName = "SocialPlatforms/GOGBuildSettings")]
    public class UnityGOGBuildSettings : AbstractEncryptedScriptableObject
    {
        public SerializedGogSettings Settings = new SerializedGogSettings();

        protected override object SettingsObject => Settings;
    }

    [Serializable]
    public class SerializedGogSettings
    {
        public string ClientId = "";
        public string ClientSecret = "";

        public List<DLCMapping> DLCMappings = new List<DLCMapping>();

        public ulong GetDLCId(string addonIdentifier)
        {
            var mapping = DLCMappings.FirstOrDefault(x => x.AddonIdentifier == addonIdentifier);
            // The first matching mapping wins; with no match the result is 0, so a mapping whose
            // DLCId is 0 looks the same as a missing one.
            return mapping != null ? mapping.DLCId : 0UL;
        }

        [Serializable]
        public class DLCMapping
        {
            public string AddonIdentifier;
            public ulong DLCId;
        }
    }
}

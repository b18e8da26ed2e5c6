/*
 * Asset holding the platform application ID and a table mapping add-on identifiers to DLC IDs,
 * exposed to its base class through SettingsObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fennelia.Utilities;
using UnityEngine;

namespace Fennelia.SocialPlatforms.Steam
{
    [CreateAssetMenu(fileName = "UnitySteamBuildSettings",
        menuName = "SocialPlatforms/UnitySteamBuildSettings")]
    public class UnitySteamBuildSettings : AbstractEncryptedScriptableObject
    {
        public SerializedSteamSettings Settings = new SerializedSteamSettings();

        protected override object SettingsObject => Settings;
    }

    [Serializable]
    public class SerializedSteamSettings
    {
        public uint AppId = 0;

        public List<DLCMapping> DLCMappings = new List<DLCMapping>();

        public uint GetDLCId(string addonIdentifier)
        {
            var mapping = DLCMappings.FirstOrDefault(x => x.AddonIdentifier == addonIdentifier);
            // Matches the first entry with the same identifier and returns 0 when none matches,
            // which a caller cannot tell apart from a stored DLCId of 0.
            return mapping != null ? mapping.DLCId : 0;
        }

        [Serializable]
        public class DLCMapping
        {
            public string AddonIdentifier;
            public uint DLCId;
        }
    }
}

// Stand-in for Bitwave.Platform.Discord: the Discord client is not running here, so Initialize fails with SocialErrorCode.Connection.
using UnityEngine;

namespace Bitwave.Platform.Discord
{
    public class DiscordSettings : ScriptableObject
    {
    }

    public class DiscordSocialManager : OfflineSocialManager
    {
        public DiscordSocialManager(IPlatformManager platformManager, ILocalizationManager localizationManager, DiscordSettings settings)
            : base("Discord", SocialErrorCode.Connection)
        {
        }
    }
}

// Stand-in for Bitwave.Platform.EOS.Social: Epic Online Services are not running here, so Initialize fails with SocialErrorCode.Connection.
namespace Bitwave.Platform.EOS.Social
{
    public class EpicSocialManager : OfflineSocialManager
    {
        public EpicSocialManager(IPlatformManager platformManager, ILocalizationManager localizationManager, IEpicPlatformSettings settings, IFileSystemManager fileSystemManager)
            : base("Epic Online Services", SocialErrorCode.Connection)
        {
        }
    }
}

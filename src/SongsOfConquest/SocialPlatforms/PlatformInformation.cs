/*
 * Records the platform, store vendor and beta name the game runs under, and whether Big Picture
 * mode is on, and derives platform checks from them.
 */
using UnityEngine;
using UnityEngine.Scripting;


namespace SongsOfConquest.SocialPlatforms
{
	[Preserve]
    public record PlatformInformation(Platform Platform, StandaloneVendor StandaloneVendor, string BetaName, bool IsInBigPictureMode)
    {
        public bool IsGameCore => Platform == Platform.XboxSeriesX || StandaloneVendor == StandaloneVendor.WindowsStore;
        public bool CanPlayWithUnrestrictedContent()
        {
            if (!Application.isEditor)
            {
                // Outside the editor only Mac, Windows and Steam Deck qualify, and not when the
                // vendor is the Windows Store; the editor always qualifies.
                return (Platform == Platform.Mac || Platform == Platform.Windows || Platform == Platform.SteamDeck) &&
                   StandaloneVendor != StandaloneVendor.WindowsStore;
            }

            return true;
        }
    }
}

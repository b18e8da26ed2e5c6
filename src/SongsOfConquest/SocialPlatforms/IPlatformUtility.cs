/*
 * Describes the running platform and its store vendor, and converts user network IDs to and from
 * Photon strings. The mask enums shift 1 by the matching enum value, so each mask bit stands for
 * one platform or vendor. A platform and vendor pair is also carried as a single identifier char.
 * Crossplay eligibility checks cover DRM-free builds, consoles and same-ecosystem pairs. Lookups
 * for decorated names and crossplay realms are asynchronous and can be cancelled.
 */
using System.Threading;
using Bitwave.Platform;
using Cysharp.Threading.Tasks;

namespace SongsOfConquest.SocialPlatforms
{
    /// <summary>
    /// These values are also bit positions in PlatformMask, so changing a value moves its mask bit.
    /// </summary>
    public enum Platform
    {
        [JetBrains.Annotations.UsedImplicitly]
        Unknown = 0,
        [JetBrains.Annotations.UsedImplicitly]
        Windows = 1,
        [JetBrains.Annotations.UsedImplicitly]
        Mac = 2,
        [JetBrains.Annotations.UsedImplicitly]
        SteamDeck = 3,
        [JetBrains.Annotations.UsedImplicitly]
        Switch = 4,
        [JetBrains.Annotations.UsedImplicitly]
        Playstation5 = 5,
        [JetBrains.Annotations.UsedImplicitly]
        XboxSeriesX = 6
    }
	
    
    /// <summary>
    /// Each bit is 1 shifted by the Platform value: Windows is 2, Mac is 4, SteamDeck is 8, Switch
    /// is 16, Playstation5 is 32 and XboxSeriesX is 64. Unknown has no bit.
    /// </summary>
    [System.Flags]
    public enum PlatformMask
    {
	    [JetBrains.Annotations.UsedImplicitly]
	    Windows = 1 << (int)Platform.Windows,
	    [JetBrains.Annotations.UsedImplicitly]
	    Mac = 1 << (int)Platform.Mac,
	    [JetBrains.Annotations.UsedImplicitly]
	    SteamDeck = 1 << (int)Platform.SteamDeck,
	    [JetBrains.Annotations.UsedImplicitly]
	    Switch = 1 << (int)Platform.Switch,
	    [JetBrains.Annotations.UsedImplicitly]
	    Playstation5 = 1 << (int)Platform.Playstation5,
	    [JetBrains.Annotations.UsedImplicitly]
	    XboxSeriesX = 1 << (int)Platform.XboxSeriesX,
	    
	    
	    /// <summary>
	    /// Windows | Mac = 2 | 4 = 6, so SteamDeck is not included.
	    /// </summary>
	    [JetBrains.Annotations.UsedImplicitly]
	    PC = Windows | Mac,
	    /// <summary>
	    /// Switch | Playstation5 | XboxSeriesX = 16 | 32 | 64 = 112.
	    /// </summary>
	    [JetBrains.Annotations.UsedImplicitly]
	    Consoles = Switch | Playstation5 | XboxSeriesX
    }
    
    
    public enum StandaloneVendor
    {
        [JetBrains.Annotations.UsedImplicitly] None = 0,
        [JetBrains.Annotations.UsedImplicitly] Steam = 1,
        [JetBrains.Annotations.UsedImplicitly] EGS = 2,
        [JetBrains.Annotations.UsedImplicitly] EGSFallback = 3,
        [JetBrains.Annotations.UsedImplicitly] GOG = 4,
        [JetBrains.Annotations.UsedImplicitly] GOGFallback = 5,
        [JetBrains.Annotations.UsedImplicitly] WindowsStore = 6,
    }
    
    /// <summary>
    /// This uses the same shift scheme as PlatformMask, except that None maps to 1 &lt;&lt; 0 = 1.
    /// That makes None a set bit, and the zero mask has no name.
    /// </summary>
    public enum StandaloneVendorMask
    {
        [JetBrains.Annotations.UsedImplicitly] None = 1 << (int)StandaloneVendor.None,
        [JetBrains.Annotations.UsedImplicitly] Steam = 1 << (int)StandaloneVendor.Steam,
        [JetBrains.Annotations.UsedImplicitly] EGS = 1 << (int)StandaloneVendor.EGS,
        [JetBrains.Annotations.UsedImplicitly] EGSFallback = 1 << (int)StandaloneVendor.EGSFallback,
        [JetBrains.Annotations.UsedImplicitly] GOG = 1 << (int)StandaloneVendor.GOG,
        [JetBrains.Annotations.UsedImplicitly] GOGFallback = 1 << (int)StandaloneVendor.GOGFallback,
        [JetBrains.Annotations.UsedImplicitly] WindowsStore = 1 << (int)StandaloneVendor.WindowsStore,
        /// <summary>
        /// EGSFallback | GOGFallback = 8 | 32 = 40.
        /// </summary>
        [JetBrains.Annotations.UsedImplicitly] Fallback = EGSFallback | GOGFallback
    }

    public enum PlatformIcon
    {
	    None    = 0,
	    Agnostic = 1,
	    Epic    = 2,
	    GOG     = 3,
	    PSN     = 4,
	    Steam   = 5,
	    XBL     = 6,
    }
	

    public interface IPlatformUtility
    {
	    public bool CurrentPlatformIsDRMFree { get; }
	    public bool CurrentPlatformRequiresCustomPhotonAuthentication { get; }
	    public NativeUserID PrimaryUserNetworkID { get; }
	    /// <summary>
	    /// The Photon string form of the primary user's ID. UserIDToPhotonString and
	    /// TryParseFromString handle other IDs.
	    /// </summary>
	    public string PrimaryUserNetworkIDAsPhotonString { get; }
	    public UniTask<DecoratedUserName> GetDecoratedUserName(NativeUserID networkID, string fallbackName, CancellationToken cancellationToken = default);
	    public bool IsIDForCurrentPlatform(NativeUserID networkID);
	    public string UserIDToPhotonString(NativeUserID networkID);
	    public NativeUserID TryParseFromString(string photonString);
	    public bool CanPlayWithUnrestrictedContent();
	    public bool CanPlayWithDRMFreeVersions();
	    public bool CanPlayWithDRMFreeVersions(NativeUserID networkID);
	    public bool CanPlayWithConsoles();

	    public char GetCurrentPlatformIdentifier();
	    public (Platform platform, StandaloneVendor standaloneVendor) ExtractPlatformInfoFromIdentifier(char platformIdentifier);

	    public UniTask<CrossplayRealm[]> GetAvailableCrossplayRealms(bool allowUI, CancellationToken cancellationToken);

	    public Platform CurrentPlatform { get; }
	    public PlatformIcon CurrentPlatformIcon { get; }
	    public StandaloneVendor CurrentVendor { get; }

	    public bool IsWithinSameEcoSystem(Platform platformA, StandaloneVendor vendorA, Platform platformB, StandaloneVendor vendorB);
	    
	    /// <summary>
	    /// Returns its results through out parameters, not a tuple as
	    /// ExtractPlatformInfoFromIdentifier does.
	    /// </summary>
	    public void GuessPlatformForUserID(NativeUserID userID, out Platform platform, out StandaloneVendor standaloneVendor);
    }
}

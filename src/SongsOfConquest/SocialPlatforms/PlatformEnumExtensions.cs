/*
 * Tests whether a flag mask has the bit for the enum's value set; for example, value 3 checks bit
 * 8.
 */
namespace SongsOfConquest.SocialPlatforms
{
    public static class PlatformEnumExtensions
    {
        public static bool Includes(this PlatformMask mask, Platform platform) => (mask & (PlatformMask)(1 << (int)platform)) != 0;
        public static bool Includes(this StandaloneVendorMask mask, StandaloneVendor vendor) => (mask & (StandaloneVendorMask)(1 << (int)vendor)) != 0;
    }
}

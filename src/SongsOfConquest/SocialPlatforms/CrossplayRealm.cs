/*
 * Crossplay scopes: everyone, everyone except DRM-free builds, or the same ecosystem only.
 */
namespace SongsOfConquest.SocialPlatforms
{
    public enum CrossplayRealm
    {
        Everyone = 0,
        EveryoneExceptDRMFree = 1,
        SameEcoSystem = 2,
    }
}

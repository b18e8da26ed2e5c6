/*
 * Which mods may load. All is zero, so it is the default value.
 */
namespace SongsOfConquest.Modding
{
    public enum AllowedMods
    {
        All = 0,
        None = 1,
        OnlyLevels = 2
    }
}

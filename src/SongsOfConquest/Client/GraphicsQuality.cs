/*
 * Graphics quality tiers; VeryHigh is 0 and Lowest is 4.
 */
namespace SongsOfConquest.Client
{
    public enum GraphicsQuality
    {
        VeryHigh,
        High,
        Medium,
        Low,
        Lowest
    }
}

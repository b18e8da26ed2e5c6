/*
 * Returns the default render scale for a graphics quality preset: full scale for Medium and above,
 * 0.75 for Low and 0.5 for Lowest.
 */
namespace SongsOfConquest.Client
{
    public static class RenderScaleSettings
    {
        public static float GetDefaultValues(GraphicsQuality quality)
        {
            switch(quality)
            {
                case GraphicsQuality.VeryHigh:
                    return 1.0f;
                case GraphicsQuality.High:
                    return 1.0f;
                case GraphicsQuality.Medium:
                    return 1.0f;
                case GraphicsQuality.Low:
                    return 0.75f;
                case GraphicsQuality.Lowest:
                    return 0.5f;
                default:
                    // Unlisted quality values fall back to full scale rather than throwing.
                    return 1.0f;
            }
        }
    }
}

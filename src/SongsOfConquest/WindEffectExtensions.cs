using Fennelia.AtmosphereNS;

namespace SongsOfConquest
{
    public static class WindEffectExtensions
    {
        public static float GetFrameRate(this WindEffect effect, float framerate)
        {
            // Other effects add the wind scaled by the enum's integer value. Example: a frame rate
            // of 12, wind 0.5 and Light (3) give 13.5.
            if (effect == WindEffect.None) return framerate;
            return framerate + (Atmosphere.wind * (int)effect);
        }
    }
}

namespace Fennelia.AtmosphereNS
{
    /// <summary>
    /// The world's shared atmosphere: the time of day and the wind strength that effects read.
    /// </summary>
    public static class Atmosphere
    {
        public static float time;
        public static float wind;
    }
}

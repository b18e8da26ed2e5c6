namespace Fog
{
    /// <summary>
    /// Fog values are byte intensities: 0 unexplored, 128 explored, 255 fully visible.
    /// </summary>
    public static class FogMode
    {
        public const byte UNEXPLORED = 0;
        public const byte EXPLORED = 128;
        public const byte VISIBLE = 255;
    }
}

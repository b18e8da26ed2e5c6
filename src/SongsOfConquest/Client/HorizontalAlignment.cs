/*
 * Text alignment values, each a power of two from 8 to 128.
 */
namespace SongsOfConquest.Client
{
    public enum HorizontalAlignment
    {
        Left = 8,
        Center = 16,
        Right = 32,
        Justify = 64,
        Flush = 128
    }
}

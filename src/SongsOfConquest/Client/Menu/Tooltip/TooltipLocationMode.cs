/*
 * Tooltip placement relative to a point or a rectangle.
 */
namespace SongsOfConquest.Client.Menu.Tooltip
{
    public enum TooltipLocationMode
    {
        Point,
        Rectangle
    }
}

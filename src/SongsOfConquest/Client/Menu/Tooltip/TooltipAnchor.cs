/*
 * Eight tooltip anchor points around the edges, with no centre anchor.
 */
namespace SongsOfConquest.Client.Menu.Tooltip
{
    public enum TooltipAnchor
    {
        TopLeft,      TopCenter,      TopRight,
        LeftCenter,                   RightCenter,
        BottomLeft,   BottomCenter,   BottomRight
    }
}

/*
 * Choices for where a tooltip sits. Auto is zero, so it is the default value.
 */
namespace SongsOfConquest.Common.Details
{
    public enum TooltipPositioning
    {
        Auto        = 0,
        TopRight    = 1,
        TopLeft     = 2,
        BottomRight = 3,
        BottomLeft  = 4,
        Center      = 5
    }
}

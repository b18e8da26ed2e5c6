/*
 * Three sizes, Small, Medium and Large, with implicit values 0, 1 and 2.
 */
namespace SongsOfConquest.Common.Details
{
    public enum DetailsFrame
    {
        Small,
        Medium,
        Large
    }
}

/*
 * Treats ContentProfileType as an ordered scale in which a profile includes every member whose
 * underlying value is at most its own.
 */
namespace SongsOfConquest.Client.Settings
{
    using System.Linq;
    using Fennelia.Utilities;

    public static class ContentProfileExtensions
    {
        public static bool IsIncludedInProfile(this ContentProfileType type, ContentProfileType other)
        {
            return type >= other;
        }

        public static ContentProfileType[] GetAllIncludedTypes(this ContentProfileType type)
        {
            // Returned in Enum.GetValues order, ascending by value.
            return ((ContentProfileType[])System.Enum.GetValues(typeof(ContentProfileType)))
                .Where(x => type.IsIncludedInProfile(x))
                .ToArray();
        }
    }
}

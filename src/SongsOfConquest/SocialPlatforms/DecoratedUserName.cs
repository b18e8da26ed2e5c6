/*
 * Builds the display text for a user name, adding a platform icon sprite tag and a space in front
 * unless the icon is None.
 */
using System.Text;
using UnityEngine.Pool;

namespace SongsOfConquest.SocialPlatforms
{
    public struct DecoratedUserName
    {
        public PlatformIcon PlatformIcon;
        public string OriginalName;
        public string FilteredName;
        public override string ToString()
        {
            using var _ = GenericPool<StringBuilder>.Get(out var builder);
            // A builder taken from the pool may still hold earlier text, so it is cleared before
            // use.
            builder.Length = 0;
            if (PlatformIcon != PlatformIcon.None)
            {
                builder.Append(UIStringCache.GetPlatformIconSpriteTag(PlatformIcon));
                builder.Append(' ');
            }

            // The filtered name takes precedence over the original; if both are null, only the
            // icon tag, if any, is returned.
            if (FilteredName != null)
                builder.Append(FilteredName);
            else if (OriginalName != null)
                builder.Append(OriginalName);
            return builder.ToString();
        }
    }
}

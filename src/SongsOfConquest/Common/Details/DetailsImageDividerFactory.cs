/*
 * Zenject factory producing IDetailsImageDivider instances through the container's binding.
 */
using Zenject;

namespace SongsOfConquest.Common.Details
{
    public class DetailsImageDividerFactory : PlaceholderFactory<IDetailsImageDivider>
    {
    }
}

/*
 * A details divider element that exposes its Unity Image for styling.
 */
using SongsOfConquest.Client.UI;
using UnityEngine.UI;

namespace SongsOfConquest.Common.Details
{
    public interface IDetailsImageDivider : IUITransform
    {
        Image DividerImage { get; }
    }
}

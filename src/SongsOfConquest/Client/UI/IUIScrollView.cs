/*
 * A scroll view whose position is a normalized Vector2 and whose previous, next and scroll-to
 * moves return Async values.
 */
#region

using Fennelia.Utilities;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIScrollView : IUITransform
    {
        Vector2 NormalizedScrollPosition { get; set; }

        Async ScrollPrevious();
        Async ScrollNext();
        Async ScrollTo(IUITransform transform);
    }
}

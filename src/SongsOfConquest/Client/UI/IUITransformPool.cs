/*
 * A Zenject pool of IUITransform that lists all, active and inactive items, the same shape as
 * IUITextPool; unlike IUIPool it declares no DespawnAll.
 */
#region

using System.Collections.Generic;
using Zenject;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUITransformPool : IMemoryPool<IUITransform>,IDespawnableMemoryPool<IUITransform>
    {
        IList<IUITransform> AllItems { get; }
        IList<IUITransform> ActiveItems { get; }
        IList<IUITransform> InactiveItems { get; }
    }
}

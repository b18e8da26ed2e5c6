/*
 * A Zenject memory pool of IPoolable items that also lists its active items and can despawn all of
 * them in one call.
 */
#region

using System.Collections.Generic;
using Zenject;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUIPool<T> : IMemoryPool<T>, IDespawnableMemoryPool<T> where T : IPoolable
    {
        IList<T> ActiveItems { get; }
        void DespawnAll();
    }
}

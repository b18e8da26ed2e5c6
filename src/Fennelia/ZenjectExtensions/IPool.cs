/*
 * Zenject memory pool of IPoolable items. It also lists all, active and inactive items, and can
 * despawn every active item.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace Fennelia.ZenjectExtensions
{
    public interface IPool<T> :
        IDisposable, IMemoryPool<T>, IDespawnableMemoryPool<T>, IMemoryPool
        where T : IPoolable
    {
        IList<T> AllItems { get; }

        IList<T> AllActiveItems { get; }

        IList<T> AllInactiveItems { get; }

        int DespawnAllActiveItems();
    }
}

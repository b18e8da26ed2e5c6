using System.Collections.Generic;
using Zenject;

namespace SongsOfConquest.Client.UI
{
    /// <summary>
    /// Extension of the memory pool that allows controlling whether an item is visible or not.
    /// </summary>
    /// <typeparam name="T"> Type of item that should be pooled. This type also need to inherit from IPoolable. </typeparam>
    public class UIPool<T> : MemoryPool<T>, IUIPool<T> where T : IPoolable
    {
        /// <summary>
        /// Tracks spawned items so DespawnAll can release them without the caller keeping its own
        /// list.
        /// </summary>
        private List<T> _activeItems = new List<T>();
        public IList<T> ActiveItems => _activeItems;

        /// <summary>
        /// Newly created items start hidden until spawned.
        /// </summary>
        protected override void OnCreated(T item)
        {
            item.Active = false;
        }

        protected override void OnSpawned(T item)
        {
            item.Active = true;

            _activeItems.Add(item);
        }

        protected override void OnDespawned(T item)
        {
            item.Active = false;

            _activeItems.Remove(item);
        }

        /// <summary>
        /// Despawn all items indicated as active and clear the active list.
        /// </summary>
        public void DespawnAll()
        {
            // Each Despawn removes the item from _activeItems through OnDespawned, so index 0 is
            // always the next active item.
            while (NumActive > 0)
            {
                Despawn(_activeItems[0]);
            }

            // Despawn tracking and this list normally agree; clearing guards against leftovers
            // either way.
            _activeItems.Clear();
        }
    }
}

/*
 * Memory pool that also tracks every item it created, plus the active and the inactive ones,
 * updating these lists in the create, spawn and despawn hooks.
 */
using System.Collections.Generic;
using Zenject;

namespace Fennelia.ZenjectExtensions
{
    public class Pool<T> : MemoryPool<T>, IPool<T> where T : IPoolable
    {
        /// <summary>
        /// These return the live internal lists, not copies.
        /// </summary>
        public IList<T> AllItems => _allItems;
        public IList<T> AllActiveItems => _allActiveItems;
        public IList<T> AllInactiveItems => _allInactiveItems;

        private List<T> _allItems = new List<T>();
        private List<T> _allActiveItems = new List<T>();
        private List<T> _allInactiveItems = new List<T>();

        [Inject]
        public Pool()
        {
        }

        protected override void OnCreated(T item)
        {
            item.Deactivate();

            _allItems.Add(item);
            _allInactiveItems.Add(item);
        }

        protected override void OnSpawned(T item)
        {
            item.Activate();

            _allActiveItems.Add(item);
            _allInactiveItems.Remove(item);
        }

        protected override void OnDespawned(T item)
        {
            item.Deactivate();

            _allActiveItems.Remove(item);
            _allInactiveItems.Add(item);
        }

        public int DespawnAllActiveItems()
        {
            // OnDespawned removes items from _allActiveItems, so the loop runs over a copy; the
            // returned count is how many were active.
            var itemsToDespawn = new List<T>(_allActiveItems);
            var count = itemsToDespawn.Count;

            for (var i = 0; i < count; i++)
            {
                Despawn(itemsToDespawn[i]);
            }

            return count;
        }

        public void Dispose()
        {
            // Disposes every item ever created, active or not, before clearing the lists and
            // letting the base pool dispose.
            for (var i = 0; i < _allItems.Count; i++)
            {
                _allItems[i].Dispose();
            }

            _allItems.Clear();
            _allInactiveItems.Clear();
            _allActiveItems.Clear();

            base.Dispose();
        }
    }
}

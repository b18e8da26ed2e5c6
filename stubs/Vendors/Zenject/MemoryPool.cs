// Stand-in for Zenject's memory pools: MemoryPool<T>, MemoryPool<TParam,T>, MonoMemoryPool<T>, MonoMemoryPool<TParam,T>.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>
    /// Pools keep inactive items on a stack and count the active ones. Items come only from the
    /// create delegate given to Setup, so a pool that was never set up throws as soon as it must
    /// grow. Spawn pops an item, growing by one when the stack is empty. Despawn pushes the item
    /// back and throws on a second return. Resize first destroys surplus inactive items, then
    /// creates missing ones. The Mono variants hide items between uses and return them to the
    /// parent that the most recently created item had.
    /// </summary>
    internal interface IPoolSetup
    {
        void Setup(Func<object> create, int initialSize);
    }

    // Items are made by the binding (BindMemoryPool…From…) and kept on a stack while inactive.
    public abstract class MemoryPoolBase<TContract> : IMemoryPool, IDisposable, IPoolSetup
    {
        private readonly Stack<TContract> _inactive = new Stack<TContract>();
        private Func<object> _create;
        private int _active;

        public int NumTotal => _active + _inactive.Count;
        public int NumActive => _active;
        public int NumInactive => _inactive.Count;

        void IPoolSetup.Setup(Func<object> create, int initialSize)
        {
            _create = create;
            Resize(initialSize);
        }

        public void Despawn(TContract item)
        {
            if (_inactive.Contains(item))
            {
                throw new ZenjectException($"Tried to return an item to pool {GetType().Name} twice.");
            }
            _active--;
            _inactive.Push(item);
            OnDespawned(item);
        }

        public void Resize(int desiredPoolSize)
        {
            if (desiredPoolSize < 0)
            {
                throw new ZenjectException($"Pool {GetType().Name} cannot be resized to {desiredPoolSize}.");
            }
            ShrinkBy(Math.Max(0, _inactive.Count - desiredPoolSize));
            ExpandBy(Math.Max(0, desiredPoolSize - _inactive.Count));
        }

        public void ExpandBy(int numToAdd)
        {
            for (int i = 0; i < numToAdd; i++)
            {
                if (_create == null)
                {
                    throw new ZenjectException($"Pool {GetType().Name} was not bound with BindMemoryPool, so it cannot make items.");
                }
                var item = (TContract)_create();
                if (item == null)
                {
                    throw new ZenjectException($"Pool {GetType().Name} made a null item.");
                }
                OnCreated(item);
                _inactive.Push(item);
            }
        }

        public void ShrinkBy(int numToRemove)
        {
            for (int i = 0; i < numToRemove; i++)
            {
                OnDestroyed(_inactive.Pop());
            }
        }

        public void Clear() => Resize(0);

        // Destroys the inactive items; active ones stay with whoever holds them.
        public void Dispose() => Clear();

        protected TContract GetInternal()
        {
            if (_inactive.Count == 0)
            {
                ExpandBy(1);
            }
            TContract item = _inactive.Pop();
            _active++;
            OnSpawned(item);
            return item;
        }

        protected virtual void OnCreated(TContract item)
        {
        }

        protected virtual void OnDestroyed(TContract item)
        {
        }

        protected virtual void OnSpawned(TContract item)
        {
        }

        protected virtual void OnDespawned(TContract item)
        {
        }
    }

    public class MemoryPool<TValue> : MemoryPoolBase<TValue>, IMemoryPool<TValue>
    {
        public TValue Spawn()
        {
            TValue item = GetInternal();
            Reinitialize(item);
            return item;
        }

        protected virtual void Reinitialize(TValue item)
        {
        }
    }

    public class MemoryPool<TParam1, TValue> : MemoryPoolBase<TValue>, IDespawnableMemoryPool<TValue>
    {
        public TValue Spawn(TParam1 param)
        {
            TValue item = GetInternal();
            Reinitialize(param, item);
            return item;
        }

        protected virtual void Reinitialize(TParam1 p1, TValue item)
        {
        }
    }

    // Inactive items are hidden and go back under the parent they were created under.
    public class MonoMemoryPool<TValue> : MemoryPool<TValue> where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item) => _originalParent = MonoPoolItems.Created(item);
        protected override void OnDestroyed(TValue item) => MonoPoolItems.Destroyed(item);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        protected override void OnDespawned(TValue item) => MonoPoolItems.Despawned(item, _originalParent);
    }

    public class MonoMemoryPool<TParam1, TValue> : MemoryPool<TParam1, TValue> where TValue : Component
    {
        private Transform _originalParent;

        protected override void OnCreated(TValue item) => _originalParent = MonoPoolItems.Created(item);
        protected override void OnDestroyed(TValue item) => MonoPoolItems.Destroyed(item);
        protected override void OnSpawned(TValue item) => item.gameObject.SetActive(true);
        protected override void OnDespawned(TValue item) => MonoPoolItems.Despawned(item, _originalParent);
    }

    internal static class MonoPoolItems
    {
        internal static Transform Created(Component item)
        {
            item.gameObject.SetActive(false);
            return item.transform.parent;
        }

        internal static void Destroyed(Component item) => UnityEngine.Object.Destroy(item.gameObject);

        internal static void Despawned(Component item, Transform originalParent)
        {
            item.gameObject.SetActive(false);
            if (item.transform.parent != originalParent)
            {
                item.transform.SetParent(originalParent, false);
            }
        }
    }
}

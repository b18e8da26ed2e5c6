// Stand-in for UnityEngine.Pool: shared static pools of objects and collections, returned by disposing a PooledObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.Pool
{
    public struct PooledObject<T> : IDisposable where T : class
    {
        private readonly T _value;
        private readonly Action<T> _release;

        internal PooledObject(T value, Action<T> release)
        {
            _value = value;
            _release = release;
        }

        void IDisposable.Dispose()
        {
            // Disposing a default PooledObject does nothing here, since the release action is
            // null. Unity's PooledObject calls its pool unconditionally, so disposing a default
            // one throws NullReferenceException.
            _release?.Invoke(_value);
        }
    }

    internal sealed class StackPool<T> where T : class, new()
    {
        private readonly Stack<T> _free = new Stack<T>();
        private readonly HashSet<T> _freeSet = new HashSet<T>(ReferenceEqualityComparer.Instance);

        public T Get()
        {
            // The lock lets any thread use these pools. Unity's pools take no lock and are meant
            // for one thread.
            lock (_free)
            {
                if (_free.Count == 0)
                {
                    return new T();
                }
                T item = _free.Pop();
                _freeSet.Remove(item);
                return item;
            }
        }

        public void Release(T item)
        {
            lock (_free)
            {
                if (!_freeSet.Add(item))
                {
                    throw new InvalidOperationException("Trying to release an object that has already been released to the pool.");
                }
                _free.Push(item);
            }
        }
    }

    public class GenericPool<T> where T : class, new()
    {
        private static readonly StackPool<T> Pool = new StackPool<T>();

        public static T Get()
        {
            return Pool.Get();
        }

        public static PooledObject<T> Get(out T value)
        {
            value = Pool.Get();
            return new PooledObject<T>(value, Release);
        }

        public static void Release(T toRelease)
        {
            Pool.Release(toRelease);
        }
    }

    public class CollectionPool<TCollection, TItem> where TCollection : class, ICollection<TItem>, new()
    {
        private static readonly StackPool<TCollection> Pool = new StackPool<TCollection>();

        public static TCollection Get()
        {
            return Pool.Get();
        }

        public static PooledObject<TCollection> Get(out TCollection value)
        {
            value = Pool.Get();
            return new PooledObject<TCollection>(value, Release);
        }

        public static void Release(TCollection toRelease)
        {
            toRelease.Clear();
            Pool.Release(toRelease);
        }
    }

    public class ListPool<T> : CollectionPool<List<T>, T>
    {
    }

    public class HashSetPool<T> : CollectionPool<HashSet<T>, T>
    {
    }
}

using System;
using System.Collections.Generic;

namespace Fennelia.Utilities
{
    /// <summary>
    /// Keeps recycled items for reuse. Items are created when taken and none is free; without
    /// canGrow at most size items exist.
    /// </summary>
    public class SimplePool<T> : IDisposable
    {
        private readonly Func<T> _create;
        private readonly int _size;
        private readonly bool _canGrow;
        private readonly Action<T> _onTake;
        private readonly Action<T> _onRecycle;
        private readonly Action<T> _onDestroy;
        private readonly Stack<T> _free = new();
        private readonly List<T> _taken = new();

        public SimplePool(Func<T> create, int size, bool canGrow, Action<T> onTake, Action<T> onRecycle,
            Action<T> onDestroy)
        {
            _create = create ?? throw new ArgumentNullException(nameof(create));
            _size = size;
            _canGrow = canGrow;
            _onTake = onTake;
            _onRecycle = onRecycle;
            _onDestroy = onDestroy;
        }

        public bool CanTake => _free.Count > 0 || _canGrow || _taken.Count < _size;

        public T Take()
        {
            if (!CanTake)
            {
                throw new InvalidOperationException($"The pool of {typeof(T).Name} is full ({_size} items).");
            }

            var item = _free.Count > 0 ? _free.Pop() : _create();
            _taken.Add(item);
            _onTake?.Invoke(item);
            return item;
        }

        /// <summary>
        /// An item that is not currently taken from this pool is ignored.
        /// </summary>
        public void Recycle(T item)
        {
            if (!_taken.Remove(item))
            {
                return;
            }

            _onRecycle?.Invoke(item);
            _free.Push(item);
        }

        public void RecycleAll()
        {
            foreach (var item in _taken.ToArray())
            {
                Recycle(item);
            }
        }

        /// <summary>
        /// Destroys every item, taken or free.
        /// </summary>
        public void Dispose()
        {
            var items = new List<T>(_taken);
            items.AddRange(_free);
            _taken.Clear();
            _free.Clear();
            foreach (var item in items)
            {
                _onDestroy?.Invoke(item);
            }
        }
    }
}

/*
 * Fixed-capacity stack over a ring buffer: Push writes at _top and wraps, so once full each new
 * item overwrites the oldest while Count stays at capacity. Pop, Peek, GetItem and the enumerator
 * all read backwards from _top, newest first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SongsOfConquest.Common
{
    [Serializable]
    public class DropoutStack<T> : IEnumerable<T>
    {
        private readonly T[] _items;

        /// <summary>
        /// Next slot to write; the newest item sits one slot behind it, wrapped into the array.
        /// </summary>
        private int _top;

        private int _count;

        public DropoutStack(int capacity)
        {
            _items = new T[capacity];
        }

        public void Push(T item)
        {
            _count++;
            _count = _count > _items.Length ? _items.Length : _count;
            _items[_top] = item;
            _top = (_top + 1) % _items.Length;
        }

        public T Pop()
        {
            _count--;
            _count = _count < 0 ? 0 : _count;
            _top = (_items.Length + _top - 1) % _items.Length;
            return _items[_top];
        }
        
        public T Peek()
        {
            return _items[(_items.Length + _top - 1) % _items.Length];
        }
        
        public int Count()
        {
            return _count;
        }
        
        public T GetItem(int index)
        {
            if(index >= Count())
                throw new InvalidOperationException("Index out of bounds");
            
            // Index 0 is the newest item. With capacity 3, after pushing A, B, C, D, item D
            // overwrote A in slot 0 and _top is 1: index 0 gives (3+1-1)%3 = 0 (D), and index 2
            // gives (3+1-3)%3 = 1 (B).
            return _items[(_items.Length + _top - (index + 1)) % _items.Length];
        }

        public void Clear()
        {
            _count = 0;
        }
        
        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count(); i++)
                yield return GetItem(i);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

// Stand-in for ModestTree.LinqExtensions (shipped with Zenject): IndexOf on arrays and lists.
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        public static int IndexOf<T>(this IList<T> list, T item)
        {
            EqualityComparer<T> comparer = EqualityComparer<T>.Default;
            for (int i = 0; i < list.Count; i++)
            {
                if (comparer.Equals(list[i], item))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}

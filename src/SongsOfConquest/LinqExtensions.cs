/*
 * LINQ-style helpers: an eager ForEach that returns the materialized list, in-place sort and
 * range-add for IList with a fast path for List<T>, weighted and uniform random picks, and
 * de-duplication by key that keeps the first match. The weighted pick draws from a System.Random
 * built from the given seed. The unseeded pick uses Unity's global random state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SongsOfConquest
{
    public static class LinqExtensions
    {
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            // Materializing first makes the action run on every element at once, and the returned
            // list can be enumerated again without repeating the source query.
            var sourceList = source.ToList();
            foreach (var t in sourceList)
            {
                action(t);
            }

            return sourceList;
        }

        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<int, T> action)
        {
            var index = 0;
            var sourceList = source.ToList();
            foreach (var t in sourceList)
            {
                // The index is the element's zero-based position in the materialized list.
                action(index, t);
                index++;
            }

            return sourceList;
        }
        
        public static void Sort<T>(this IList<T> list, Comparison<T> comparison)
        {
            if (list is List<T> typedList)
            {
                typedList.Sort(comparison);
                return;
            }

            // Other IList implementations are sorted through a copy and written back element by
            // element, so the caller's list object keeps its identity.
            var sorted = new List<T>(list);
            sorted.Sort(comparison);
            for (var i = 0; i < list.Count; i++)
            {
                list[i] = sorted[i];
            }
        }
        
        public static void AddRange<T>(this HashSet<T> hashSet, IEnumerable<T> range)
        {
            // HashSet.Add ignores items that are already present, so duplicates in range are
            // skipped without error.
            foreach (var item in range)
            {
                hashSet.Add(item);
            }
        }

        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection)
        {
            if (list is List<T> typedList)
            {
                typedList.AddRange(collection);
                return;
            }

            foreach (var item in collection)
            {
                list.Add(item);
            }
        }


        public static T RandomElementByWeight<T> (this IEnumerable<T> sequence, Func<T, float> weightSelector, int seed)
        {
            var r = new System.Random(seed);
            // The sequence is enumerated twice, once for the total and once for the walk, so it
            // must yield the same items in the same order both times.
            float totalWeight = sequence.Sum(weightSelector);
            // The weight we are after...
            double itemWeightIndex = r.NextDouble() * totalWeight;
            float currentWeightIndex = 0;

            foreach(var item in from weightedItem in sequence select new { Value = weightedItem, Weight = weightSelector(weightedItem) })
            { 
                // Weights build up in order until the running total reaches the drawn point. E.g.
                // weights 1 and 3 give a total of 4; a draw of 2.0 passes 1, then reaches 4 and
                // picks the second item.
                currentWeightIndex += item.Weight; 

                // If we've hit or passed the weight we are after for this item then it's the one we want....
                if(currentWeightIndex >= itemWeightIndex) 
                    return item.Value;
            }

            // Reached only when no running total meets the drawn point, as with an empty sequence.
            return default;
        }

        public static T Random<T> (this IEnumerable<T> sequence, uint seed)
        {
            // An empty sequence logs a warning and returns default instead of picking.
            if (!sequence.Any())
            {
                UnityEngine.Debug.LogWarning($"Trying to pick random from an empty sequence of {typeof(T)}!");
                return default;
            }
            
            // Arrays are passed on directly; other sequences are copied to an array before the
            // array overload picks with the seed.
            return (sequence as T[] ?? sequence.ToArray()).Random(seed);
        }
        
        public static T Random<T>(this IEnumerable<T> sequence)
        {
            var arraySequence = sequence as T[];
            if (arraySequence != null) 
                return arraySequence.Random();
            
            var listSequence = sequence as IList<T>;
            // A sequence that is not an IList is copied once so that an index can be drawn; Range
            // with int bounds excludes the upper bound, giving 0..Count-1.
            if (!(sequence is IList<T>))
                listSequence = sequence.ToList();

            return listSequence![UnityEngine.Random.Range(0, listSequence.Count)];
        }
        
        public static IEnumerable<TSource> DistinctBy<TSource, TKey> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Lazy, and the seen keys are tracked per enumeration, so each new enumeration starts
            // fresh and keeps the first element for each key.
            var seenKeys = new HashSet<TKey>();

            foreach (var element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }
    }
}

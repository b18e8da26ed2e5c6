/*
 * Helpers for List<T> that join the elements into one comma-separated string, pick a random
 * element with Unity's generator, or swap two elements in place.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SongsOfConquest {
    public static class ListExtensions {
        public static string ToCompiledString<T>(this List<T> list) {
            StringBuilder result = new StringBuilder();
            int count = list.Count;
            for (int i = 0; i < count; i++) {
                // Calls ToString on each element, so a null element throws.
                result.Append(list[i].ToString());
                // The separator goes only between elements: [1, 2, 3] gives "1, 2, 3", and an
                // empty list gives an empty string.
                if (i < (count - 1))
                    result.Append(", ");
            }

            return result.ToString();
        }

        public static T Random<T>(this List<T> list) {
            // Unity's integer Range excludes the upper bound, so the index runs from 0 to Count -
            // 1; on an empty list the indexer throws.
            int randomIndex = UnityEngine.Random.Range(0, list.Count);
            return list[randomIndex];
        }

        public static void Swap<T>(this List<T> list, int aIndex, int bIndex) {
            int count = list.Count;
            if (aIndex < 0 || count <= aIndex) throw new ArgumentOutOfRangeException(nameof(aIndex));
            if (bIndex < 0 || count <= bIndex) throw new ArgumentOutOfRangeException(nameof(bIndex));
            // Both indices are checked before this shortcut, so equal but invalid indices still
            // throw.
            if (aIndex == bIndex)
                return;
            T temp = list[bIndex];
            list[bIndex] = list[aIndex];
            list[aIndex] = temp;
        }
    }
}

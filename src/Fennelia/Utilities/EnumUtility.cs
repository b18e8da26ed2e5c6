using System;
using System.Collections.Generic;

namespace Fennelia.Utilities
{
    /// <summary>
    /// Cached values and names of an enum. Names[i] is the name of Values[i].
    /// </summary>
    public static class EnumUtility<T> where T : struct, Enum
    {
        public static readonly T[] Values = (T[])Enum.GetValues(typeof(T));
        public static readonly string[] Names = Enum.GetNames(typeof(T));

        public static int Count => Values.Length;

        public static string GetName(T value)
        {
            return GetName(value, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// A value that no member has (for example a combination of flags) gets its ToString.
        /// </summary>
        public static string GetName(T value, IEqualityComparer<T> comparer)
        {
            var index = IndexOf(value, comparer);
            return index >= 0 ? Names[index] : value.ToString();
        }

        /// <summary>
        /// The member after the given one, wrapping from the last to the first.
        /// </summary>
        public static T Next(T value)
        {
            var index = IndexOf(value, EqualityComparer<T>.Default);
            return Values[(index + 1) % Values.Length];
        }

        public static T Cycle(T value)
        {
            return Next(value);
        }

        private static int IndexOf(T value, IEqualityComparer<T> comparer)
        {
            for (var i = 0; i < Values.Length; i++)
            {
                if (comparer.Equals(Values[i], value))
                {
                    return i;
                }
            }

            return -1;
        }
    }
}

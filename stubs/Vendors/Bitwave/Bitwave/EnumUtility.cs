// Stand-in for Bitwave.EnumUtility<T>: an enum's value count and value names, read once.
using System;

namespace Bitwave
{
    public static class EnumUtility<T> where T : struct, Enum
    {
        private static readonly T[] Values = (T[])Enum.GetValues(typeof(T));

        public static int Count => Values.Length;

        public static string GetName(T value) => Enum.GetName(typeof(T), value);
    }
}

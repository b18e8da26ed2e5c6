// Stand-in for Unity.Mathematics.int2: a 2D int vector.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int2 : IEquatable<int2>
    {
        public int x;
        public int y;

        public static readonly int2 zero;

        public int2(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        // Truncates each component towards zero.
        public static explicit operator int2(float2 v) => new int2((int)v.x, (int)v.y);

        public bool Equals(int2 other) => x == other.x && y == other.y;
        public override bool Equals(object o) => o is int2 v && Equals(v);
        /// <summary>
        /// Hash values differ from Unity.Mathematics, which hashes through math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => "int2(" + x + ", " + y + ")";
    }
}

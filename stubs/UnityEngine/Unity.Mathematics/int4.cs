// Stand-in for Unity.Mathematics.int4: a 4D int vector.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct int4 : IEquatable<int4>
    {
        public int x;
        public int y;
        public int z;
        public int w;

        public int4(int x, int y, int z, int w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public bool Equals(int4 other) => x == other.x && y == other.y && z == other.z && w == other.w;
        public override bool Equals(object o) => o is int4 v && Equals(v);
        /// <summary>
        /// Hash values differ from Unity.Mathematics, which hashes through math.hash.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => "int4(" + x + ", " + y + ", " + z + ", " + w + ")";
    }
}

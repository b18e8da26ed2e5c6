// Stand-in for UnityEngine.BoundsInt: an integer box given by its corner and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoundsInt : IEquatable<BoundsInt>
    {
        public Vector3Int position;
        public Vector3Int size;

        public BoundsInt(Vector3Int position, Vector3Int size)
        {
            this.position = position;
            this.size = size;
        }

        /// <summary>
        /// This stays position when size is negative, unlike Unity, which takes the lesser corner
        /// on each axis.
        /// </summary>
        public Vector3Int min => position;
        public Vector3Int max => position + size;

        public bool Equals(BoundsInt other) => position == other.position && size == other.size;
        public override bool Equals(object other) => other is BoundsInt b && Equals(b);
        public override int GetHashCode() => position.GetHashCode() ^ (size.GetHashCode() << 2);
    }
}

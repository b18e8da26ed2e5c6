// Stand-in for UnityEngine.RangeInt: an integer start and length.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct RangeInt
    {
        public int start;
        public int length;

        public RangeInt(int start, int length)
        {
            this.start = start;
            this.length = length;
        }

        public int end => start + length;
    }
}

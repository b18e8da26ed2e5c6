// Stand-in for Unity.Mathematics.Random: a small xorshift32 generator held by value.
using System;

namespace Unity.Mathematics
{
    [Serializable]
    public struct Random
    {
        public uint state;

        // The seed must not be 0.
        public Random(uint seed)
        {
            state = seed;
            if (seed == 0) throw new ArgumentException("Seed must be non-zero");
            NextState();
        }

        public void InitState(uint seed = 0x6E624EB7u)
        {
            this = new Random(seed);
        }

        private uint NextState()
        {
            uint t = state;
            state ^= state << 13;
            state ^= state >> 17;
            state ^= state << 5;
            return t;
        }

        // min up to but not including max.
        public int NextInt(int min, int max)
        {
            uint range = (uint)(max - min);
            return (int)(((ulong)NextState() * range) >> 32) + min;
        }
    }
}

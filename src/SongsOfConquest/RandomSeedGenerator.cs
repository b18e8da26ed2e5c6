/*
 * Produces random seeds from the hash of a fresh GUID; GenerateInt reinterprets the same 32 bits
 * as a signed value.
 */
using System;

namespace SongsOfConquest
{
    public static class RandomSeedGenerator
    {
        public static uint GenerateUint()
        {
            return (uint)Guid.NewGuid().GetHashCode();
        }

        public static int GenerateInt()
        {
            return (int)GenerateUint();
        }
    }
}

/*
 * Copies an int2's x and y into a Vector2Int.
 */
using Unity.Mathematics;
using UnityEngine;

namespace SongsOfConquest
{
    public static class VectorExtensions
    {
        public static Vector2Int ToVector2Int(int2 value)
        {
            return new Vector2Int(value.x, value.y);
        }
    }
}

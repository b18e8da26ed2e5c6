// Stand-in for Unity.Mathematics.math: the static maths functions that the game calls.
using System;

namespace Unity.Mathematics
{
    public static class math
    {
        public const float PI = (float)Math.PI;

        public static float2 float2(float x, float y) => new float2(x, y);
        public static float radians(float degrees) => degrees * (PI / 180f);
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float floor(float x) => MathF.Floor(x);
        public static float ceil(float x) => MathF.Ceiling(x);
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static float min(float a, float b) => a < b ? a : b;
        public static float max(float a, float b) => a > b ? a : b;
        public static uint max(uint a, uint b) => a > b ? a : b;

        // Halves round to the even neighbour.
        public static float round(float x) => MathF.Round(x);
        public static float2 round(float2 v) => new float2(round(v.x), round(v.y));

        public static bool any(int2 v) => v.x != 0 || v.y != 0;
    }
}

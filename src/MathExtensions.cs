/*
 * Static math helpers for integer rounding to a multiple, full-circle angles between vectors,
 * decimal rounding and 2D vector rotation.
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using float2 = Unity.Mathematics.float2;
using quaternion = UnityEngine.Quaternion;
using vector3 = UnityEngine.Vector3;

public static class MathExtensions
{
    public static int RoundToNearestMultiplier(this int value, int nearest)
    {
        // Adds half of nearest, truncated by integer division, before dividing and multiplying
        // back; for 18 and 5, (18 + 2) / 5 * 5 gives 20, while 17 gives 15.
        return (value + (5 * nearest) / 10) / nearest * nearest;
    }

    public static float Get360Angle(Vector2 pointA, Vector2 pointB)
    {
        var c = pointB - pointA;
        var angle = Vector2.Angle(pointA, pointB);
        var sign = Mathf.Sign(pointA.x * c.y - pointA.y * c.x); // x = (0, 1) forward for example
        // The sign comes from the cross product of A with B − A; for A = (1, 0) and B = (0, 1),
        // the angle is 90 and the sign is +1, so the result is 270.
        return ((360f - sign * angle) % 360f);
    }

    public static float Get360Angle(vector3 pointA, vector3 pointB, vector3 axis)
    {
        // SignedAngle lies in [-180, 180]; negative angles map to 180 to 360, so the result spans
        // 0 to 360.
        var angle = vector3.SignedAngle(pointA, pointB, axis);
        if (angle < 0f)
        {
            angle += 360.0f;
        }
        return angle;
    }

    public static float Round(float value, int digits)
    {
        float mult = Mathf.Pow(10.0f, digits);
        // With value 3.14159 and digits 2, scales to 314.159, rounds to 314 and returns 3.14.
        return Mathf.Round(value * mult) / mult;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float2 RotateBy(float2 vec, float angleDegrees)
    {
        float angle = math.radians(angleDegrees);
        float cs = math.cos(angle);
        float sn = math.sin(angle);
        return (math.float2(cs * vec.x - sn * vec.y, sn * vec.x + cs * vec.y));
    }
}

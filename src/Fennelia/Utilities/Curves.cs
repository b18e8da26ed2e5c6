/*
 * Remaps a normalized time through one of four easing shapes, picked by the enum value passed to
 * Evaluate.
 */
using System;

namespace Fennelia.Utilities
{
    /// <summary>
    /// Easing curves that remap a normalized time; each maps 0 to 0 and 1 to 1.
    /// </summary>
    public static class Curves
    {
        public enum Type
        {
            Linear,
            EaseIn,
            EaseOut,
            EaseInOut
        }

        /// <summary>
        /// t is not clamped, so values outside 0..1 give results outside that range; for example
        /// EaseIn of -1 gives 1.
        /// </summary>
        public static float Evaluate(float t, Type type)
        {
            switch (type)
            {
                case Type.Linear:
                    return t;
                case Type.EaseIn:
                    return t * t;
                case Type.EaseOut:
                    // EaseOut mirrors EaseIn: at t = 0.5 it gives 0.75, while EaseIn gives 0.25.
                    return 1f - (1f - t) * (1f - t);
                case Type.EaseInOut:
                    // Smoothstep: flat at both ends and 0.5 at t = 0.5.
                    return t * t * (3f - 2f * t);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }
    }
}

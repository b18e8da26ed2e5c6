using System;
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    /// <summary>
    /// Inspector-editable optional value: the value counts only when use is set, so a stale
    /// serialized value is ignored while use is false.
    /// </summary>
    [System.Serializable]
    public struct Optional<T>
    {
        [UnityEngine.SerializeField]
        internal bool use;
        [UnityEngine.SerializeField]
        internal T value;

        /// <summary>
        /// Get the value of this Optional instance, or the provided
        /// default value if this instance is empty.
        /// </summary>
        /// <returns>The underlying value of this instance, or `defaultValue` if the instance is empty</returns>
        public T GetOr(T defaultValue)
        {
            if (!use) return defaultValue;

            return value;
        }

        /// <summary>
        /// Determine whether this Optional instance has a value.
        /// </summary>
        /// <returns>True if the Optional has a value, and false if the Optional was empty.</returns>
        public bool HasValue()
        {
            return use;
        }
    }

    public static class OptionalExtensions
    {
        /// <summary>
        /// Value-type form of the optional; an empty instance becomes null rather than default(T).
        /// </summary>
        public static T? AsNullable<T>(this Optional<T> optional)
            where T : struct
        {
            if (optional.use)
                return optional.value;
            else
                return null;
        }

        /// <summary>
        /// Reference-type form; empty gives null even when a value was serialized.
        /// </summary>
        public static T GetOrNull<T>(this Optional<T> optional)
            where T : class
        {
            if (!optional.use)
                return null;
            else
                return optional.value;
        }
    }
}

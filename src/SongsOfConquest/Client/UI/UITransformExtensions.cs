/*
 * Each method sets one edge offset of an IUITransform and keeps the other component unchanged.
 * Right and top are stored negated in OffsetMax, so SetRight(10) gives an OffsetMax.x of -10 and
 * SetTop(5) an OffsetMax.y of -5.
 */
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public static class UITransformExtensions
    {
        public static void SetLeft(this IUITransform transform, float left)
        {
            transform.OffsetMin = new Vector2(left, transform.OffsetMin.y);
        }

        public static void SetRight(this IUITransform transform, float right)
        {
            transform.OffsetMax = new Vector2(-right, transform.OffsetMax.y);
        }

        public static void SetTop(this IUITransform transform, float top)
        {
            transform.OffsetMax = new Vector2(transform.OffsetMax.x, -top);
        }

        public static void SetBottom(this IUITransform transform, float bottom)
        {
            transform.OffsetMin = new Vector2(transform.OffsetMin.x, bottom);
        }
    }
}

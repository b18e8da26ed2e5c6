/*
 * Static helpers: SetActive toggles every GameObject in an array, and GetPixelRectFromTransform
 * shifts a RectTransform's local rect by its world position divided by
 * DisplayInformation.RenderScale.
 */
using SongsOfConquest.Utilities;
using UnityEngine;

namespace SongsOfConquest.Client.View.Misc
{
    public static class GameObjectUtility
    {
        public static void SetActive(GameObject[] list, bool active)
        {
            // A null array does nothing.
            if (list == null) return;

            for (int i = 0, iMax = list.Length; i < iMax; i++)
            {
                list[i].SetActive(active);
            }
        }

        public static Rect GetPixelRectFromTransform(this RectTransform transform, Canvas canvas)
        {
            if (transform != null && canvas != null)
            {
                var rect = transform.rect;

                // For example, rect (-50,-25,100,50) at position (400,300) with RenderScale 2
                // gives a rect at (150,125) of size 100x50.
                var scaleAdjustedPosition = transform.position / DisplayInformation.RenderScale;

                rect.position = new Vector2(scaleAdjustedPosition.x + rect.position.x, scaleAdjustedPosition.y + rect.position.y);

                return rect;
            }
            else if (transform != null)
            {
                // Without a canvas the local rect is returned unshifted; with a null transform an
                // empty rect is returned.
                return transform.rect;
            }

            return new Rect();
        }
    }
}

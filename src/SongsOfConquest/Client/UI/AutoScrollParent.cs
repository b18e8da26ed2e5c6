/*
 * Marker that AutoScrollToSelected reads while scanning content; it can redirect the recursive
 * search to SearchInstead and decide whether this object itself can be registered as a selectable.
 */
using UnityEngine;

namespace SongsOfConquest.Client.UI
{
    public class AutoScrollParent : MonoBehaviour
    {
        [Tooltip("Use to specify the direct parent to the children you want to be searched by AutoScrollToSelected.")]
        public RectTransform SearchInstead;

        [Tooltip("Only check if this GameObject can be selected.")]
        public bool IsSelectable = false;
    }
}

using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SongsOfConquest.Client.UI
{
    /// <summary>
    /// Turns pointer drag events on this object into plain callbacks.
    /// </summary>
    public class UIDraggable : MonoBehaviour, IDragHandler, IDropHandler, IEndDragHandler
    {
        #region UI Events
        public Action OnDragged { get; set; }
        public Action OnDropped { get; set; }

        public void OnDrag(PointerEventData eventData)
        {
            OnDragged.SafeInvoke();
        }

        public void OnDrop(PointerEventData eventData)
        {
            OnDropped.SafeInvoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Ending a drag over this same object counts as a drop too, since OnDrop may not
            // arrive on the dragged object itself.
            if(eventData.pointerCurrentRaycast.gameObject == gameObject)
            {
                OnDropped.SafeInvoke();
            }
        }
        #endregion
    }
}

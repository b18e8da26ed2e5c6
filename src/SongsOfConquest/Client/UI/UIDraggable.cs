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
            // A drag of this object that ends over this same object is reported by OnEndDrag.
            if (eventData.pointerDrag == gameObject && eventData.pointerCurrentRaycast.gameObject == gameObject)
            {
                return;
            }
            OnDropped.SafeInvoke();
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Ending a drag over this same object counts as a drop; OnDrop leaves that one to
            // this method.
            if(eventData.pointerCurrentRaycast.gameObject == gameObject)
            {
                OnDropped.SafeInvoke();
            }
        }
        #endregion
    }
}

/*
 * Attaches an IDetails payload to a UI object so the tooltip system can query it, and pools those
 * objects through Zenject. On spawn the pool sets the payload, activates the instance and renames
 * it. On despawn it clears the payload, deactivates the instance and renames it. ScreenBounds
 * relies on the root Canvas cached in Start.
 */
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Client.View.Misc;
using UnityEngine;
using Zenject;

namespace SongsOfConquest.Common.Details
{
    public class DetailsBehaviour : MonoBehaviour, ITooltipable
    {
        private Canvas _canvas;
        private IDetails _details;
        
        private void Start()
        {
            // Looked up once; until Start runs, or if the root has no Canvas, ScreenBounds stays
            // null.
            _canvas = transform.root.GetComponent<Canvas>();
        }

        public Rect? ScreenBounds
        {
            get
            {
                var rectTransform = transform as RectTransform;

                if (rectTransform != null && _canvas != null)
                {
                    return rectTransform.GetPixelRectFromTransform(_canvas);
                }

                return null;
            }
        }

        
        /// <summary>
        /// The mouse position is not used; the same payload is returned wherever the cursor is.
        /// </summary>
        public IDetails GetDetails(Vector2 mousePosition)
        {
            return _details;
        }

        public IDetails[] GetAllSecondaryDetails(Vector2 mousePosition)
        {
            return null;
        }

        public void SetDetails(IDetails details)
        {
            _details = details;
        }

        public void OnToolTipShown()
        {
            return;
        }

        public void OnToolTipHidden()
        {
            return;
        }

        public class Pool : MonoMemoryPool<IDetails, DetailsBehaviour>
        {
            protected override void Reinitialize(IDetails details, DetailsBehaviour detailsBehaviour)
            {
                detailsBehaviour.SetDetails(details);
                detailsBehaviour.gameObject.SetActive(true);
                detailsBehaviour.name = "Active Details Behavior";
            }
            
            protected override void OnDespawned(DetailsBehaviour detailsBehaviour)
            {
                // Clearing the payload keeps a pooled, inactive instance from holding on to the
                // last details it showed.
                detailsBehaviour.SetDetails(null);
                detailsBehaviour.gameObject.SetActive(false);
                detailsBehaviour.name = "Inactive Details Behavior";
            }
        }
    }
}

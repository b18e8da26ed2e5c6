/*
 * Serves a TooltipDescription, or an override set at runtime, as the details of an ITooltipable,
 * and forwards tooltip show and hide notifications to assignable callbacks. ScreenBounds gives the
 * object's pixel rectangle using the Canvas found on the hierarchy root in Start.
 */
using System;
using SongsOfConquest.Common.Details;
using UnityEngine;
using SongsOfConquest.Client.View.Misc;

namespace SongsOfConquest.Client.Menu.Tooltip
{
    /// <summary>
    /// A behaviour that manages a tooltip description
    /// </summary>
    public class TooltipBehaviour : MonoBehaviour, ITooltipable
    {
        [SerializeField]
        private TooltipDescription _tooltip;

        private Canvas _canvas;

        private PlainTextDetails _details;

        private IDetails _overrideDetails = null;

        public Action OnTooltipShownEvent { get; set; }
        public Action OnTooltipHiddenEvent { get; set; }

        private void Start()
        {
            _canvas = transform.root.GetComponent<Canvas>();
        }

        public Rect? ScreenBounds
        {
            get
            {
                // Null before Start has run, when the root has no Canvas, or when this object's
                // transform is not a RectTransform.
                if (transform is RectTransform rectTransform && _canvas != null)
                    return rectTransform.GetPixelRectFromTransform(_canvas);

                return null;
            }
        }

        public IDetails GetDetails(Vector2 mousePosition)
        {
            // A non-null override wins over _tooltip; passing null to SetOverrideDetails goes back
            // to the description.
            if(_overrideDetails != null)
            {
                return _overrideDetails;
            }

            // Both the literal texts and the keys are copied, so the consumer of the details
            // chooses which to show.
            _details.Title = _tooltip.Header;
            _details.TitleKey = _tooltip.HeaderKey;
            _details.Text = _tooltip.Text;
            _details.TextKey = _tooltip.TextKey;

            return _details;
        }

        public IDetails[] GetAllSecondaryDetails(Vector2 mousePosition)
        {
            return null;
        }

        public void SetOverrideDetails(IDetails details)
        {
            _overrideDetails = details;
        }

        public void SetTooltip(TooltipDescription tooltip)
        {
            _tooltip = tooltip;
        }

        public void OnToolTipShown()
        {
            OnTooltipShownEvent?.Invoke();
        }

        public void OnToolTipHidden()
        {
            OnTooltipHiddenEvent?.Invoke();
        }
    }
}

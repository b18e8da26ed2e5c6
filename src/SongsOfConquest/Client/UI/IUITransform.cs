/*
 * Extends ITransform with what a rect-based UI element needs: anchors, offsets, pivot, size delta
 * and anchored position, an alpha, drag, drop and click callbacks grouped as global, inside and
 * outside, tooltip and details content, an input icon and its canvas. Inside callbacks receive a
 * Vector2 position, while the outside and dragged-outside ones receive nothing. All callbacks are
 * settable Actions, so = replaces earlier handlers.
 */
#region

using System;
using SongsOfConquest.Client.InputManagement;
using Fennelia.Utilities;
using SongsOfConquest.Client.Menu.Tooltip;
using SongsOfConquest.Common.Details;
using UnityEngine;

#endregion

namespace SongsOfConquest.Client.UI
{
    public interface IUITransform : ITransform
    {
        bool DraggingEnabled { get; set; }

        // global
        Action<IUITransform> OnDragged { get; set; }
        Action<IUITransform> OnDropped { get; set; }
        Action OnDraggedOutside { get; set; }

        // inside
        Action<Vector2> OnDraggedInside { get; set; }
        Action<Vector2> OnClickedInside { get; set; }

        // outside
        Action OnClickedOutside { get; set; }
        float Alpha { get; set; }

        Vector2 AnchorMin { get; set; }
        Vector2 AnchorMax { get; set; }
        Vector2 OffsetMin { get; set; }
        Vector2 OffsetMax { get; set; }
        Vector2 SizeDelta { get; set; }

        Vector2 Pivot { get; set; }

        Vector2 AnchoredPosition { get; set; }

        Rect Rectangle { get; }

        /// <summary>
        /// Redeclares Parent with the narrower IUITransform type, hiding ITransform.Parent; code
        /// holding an ITransform reference uses the base property, so an implementation has to
        /// serve both.
        /// </summary>
        IUITransform Parent { get; set; }

        void SetInputIcon(ActionReference? inputActionId);
        void RebuildLayout();

        void ClampToScreen();

        // tooltip
        TooltipDescription Tooltip { get; set; }

        void SetTooltip(string header, string text);
        void SetTooltip(string text);
        void SetDetails(IDetails details);

        Action<IUITransform> OnTooltipShownEvent { get; set; }

        Action<IUITransform> OnTooltipHiddenEvent { get; set; }
        
        
        // canvas
        Canvas GetCanvas();
        
        bool IsPointerInsideRect();
    }
}

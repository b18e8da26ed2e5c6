// Stand-in for UnityEngine.UI.GraphicRaycaster: finds the raycast-target graphics of its canvas under a screen point, front-most first.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas => GetComponent<Canvas>();

        public override Camera eventCamera
        {
            get
            {
                Canvas c = canvas;
                // A world-space canvas without a camera gives null here; Unity falls back to the
                // main camera.
                return c == null || c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera;
            }
        }

        public override int sortOrderPriority
        {
            get
            {
                Canvas c = canvas;
                return c != null && c.renderMode == RenderMode.ScreenSpaceOverlay ? c.sortingOrder : base.sortOrderPriority;
            }
        }

        // Graphics later in the hierarchy are drawn over earlier ones, so they get greater depth.
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            Canvas c = canvas;
            if (c == null)
            {
                return;
            }
            c.DriveRootRect();
            Camera cam = eventCamera;
            Graphic[] graphics = c.GetComponentsInChildren<Graphic>();
            for (int i = graphics.Length - 1; i >= 0; i--)
            {
                Graphic g = graphics[i];
                // Only the rect decides a hit here. Unity also asks each graphic's own raycast,
                // such as an image's alpha test or a mask.
                if (!g.raycastTarget || !g.IsActive() || !BlocksRaycasts(g.transform)
                    || !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
                {
                    continue;
                }
                // Graphics turned away from the viewer are not hit.
                if (Vector3.Dot(g.transform.rotation * Vector3.forward,
                        cam != null ? cam.transform.rotation * Vector3.forward : Vector3.forward) <= 0f)
                {
                    continue;
                }
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = g.gameObject,
                    module = this,
                    depth = i,
                    index = resultAppendList.Count,
                    screenPosition = eventData.position,
                    worldPosition = g.transform.position
                });
            }
        }

        private static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        return true;
                    }
                }
            }
            return true;
        }
    }
}

// Stand-in for UnityEngine.UI.ScrollRect: content moved inside a viewport, with normalized positions, the scroll wheel and onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing moves by itself (no drag, inertia or elastic return): the wheel moves the content and keeps it inside the view.
    public class ScrollRect : UIBehaviour, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        /// <summary>
        /// Only stored here: nothing reads it, while Unity moves the content by it each frame when
        /// inertia is on.
        /// </summary>
        public Vector2 velocity { get; set; }

        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        public void StopMovement() => velocity = Vector2.zero;

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        // 0 when the content's low edge meets the view's low edge, 1 when its high edge meets the view's high edge.
        private float GetNormalizedPosition(int axis)
        {
            if (m_Content == null)
            {
                return 0f;
            }
            Rect view = viewRect.rect;
            Rect bounds = ContentBounds();
            float hidden = Axis(bounds.size, axis) - Axis(view.size, axis);
            if (hidden <= 0f)
            {
                return Axis(view.min, axis) > Axis(bounds.min, axis) ? 1f : 0f;
            }
            return (Axis(view.min, axis) - Axis(bounds.min, axis)) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null)
            {
                return;
            }
            Rect view = viewRect.rect;
            Rect bounds = ContentBounds();
            float hidden = Axis(bounds.size, axis) - Axis(view.size, axis);
            float offset = Axis(view.min, axis) - value * hidden - Axis(bounds.min, axis);
            if (Mathf.Abs(offset) > 0.01f)
            {
                m_Content.anchoredPosition += axis == 0 ? new Vector2(offset, 0f) : new Vector2(0f, offset);
                // Raised at once here on each move. Unity raises onValueChanged at most once a
                // frame, from LateUpdate, when the position or bounds changed.
                m_OnValueChanged.Invoke(normalizedPosition);
            }
        }

        // Wheel up shows what is above; a one-axis view scrolls along its axis with the larger wheel delta.
        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null)
            {
                return;
            }
            Vector2 delta = new Vector2(data.scrollDelta.x, -data.scrollDelta.y);
            float larger = Mathf.Abs(delta.x) > Mathf.Abs(delta.y) ? delta.x : delta.y;
            if (m_Horizontal != m_Vertical)
            {
                delta = m_Vertical ? new Vector2(0f, larger) : new Vector2(larger, 0f);
            }
            m_Content.anchoredPosition += delta * m_ScrollSensitivity;
            m_OnValueChanged.Invoke(normalizedPosition);
            // The content is held inside the view straight away, as Unity's Clamped movement does;
            // Unity's default Elastic movement lets it overshoot and spring back. The clamp can
            // move the content again and so raise onValueChanged a second time.
            if (m_Horizontal)
            {
                SetNormalizedPosition(Mathf.Clamp01(horizontalNormalizedPosition), 0);
            }
            if (m_Vertical)
            {
                SetNormalizedPosition(Mathf.Clamp01(verticalNormalizedPosition), 1);
            }
        }

        private static float Axis(Vector2 v, int axis) => axis == 0 ? v.x : v.y;

        // The content's rect in the view's space.
        private Rect ContentBounds()
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector2 min = viewRect.InverseTransformPoint(corners[0]);
            Vector2 max = min;
            for (int i = 1; i < 4; i++)
            {
                Vector2 p = viewRect.InverseTransformPoint(corners[i]);
                min = Vector2.Min(min, p);
                max = Vector2.Max(max, p);
            }
            return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
        }
    }
}

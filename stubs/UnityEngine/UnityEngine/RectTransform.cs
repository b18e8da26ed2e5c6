// Stand-in for UnityEngine.RectTransform: a Transform placed by anchors, pivot, size and offsets inside its parent's rect.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get => m_AnchorMin;
            set => Set(ref m_AnchorMin, value);
        }

        public Vector2 anchorMax
        {
            get => m_AnchorMax;
            set => Set(ref m_AnchorMax, value);
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set => Set(ref m_AnchoredPosition, value);
        }

        public Vector2 sizeDelta
        {
            get => m_SizeDelta;
            set => Set(ref m_SizeDelta, value);
        }

        public Vector2 pivot
        {
            get => m_Pivot;
            set => Set(ref m_Pivot, value);
        }

        public Vector2 offsetMin
        {
            get => m_AnchoredPosition - m_SizeDelta * m_Pivot;
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                anchoredPosition += offset * (Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => m_AnchoredPosition + m_SizeDelta * (Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                anchoredPosition += offset * m_Pivot;
            }
        }

        // The rect in local space: its size follows the parent rect between the anchors, placed around the pivot.
        public Rect rect
        {
            get
            {
                Vector2 size = ParentRect().size * (m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot * size, size);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 parentSize = ParentRect().size;
            Vector2 delta = m_SizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
            }
            else
            {
                delta.y = size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
            }
            sizeDelta = delta;
        }

        /// <summary>
        /// A null array, or one with fewer than four elements, throws here, and so it does through
        /// GetWorldCorners. Unity logs an error and returns without touching the array.
        /// </summary>
        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        // Outside a RectTransform parent there is no rect to follow (a Canvas would supply the screen's).
        private Rect ParentRect() => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

        // Where the anchored position is measured from, in the parent's space.
        private Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            return pr.min + pr.size * (m_AnchorMin + (m_AnchorMax - m_AnchorMin) * m_Pivot);
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 p = AnchorReference() + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_LocalPosition.z);
        }

        internal override void SetLocalPosition(Vector3 value)
        {
            m_AnchoredPosition = (Vector2)value - AnchorReference();
            m_LocalPosition.z = value.z;
        }

        internal override void CopyFrom(Transform source)
        {
            base.CopyFrom(source);
            if (source is RectTransform r)
            {
                m_AnchorMin = r.m_AnchorMin;
                m_AnchorMax = r.m_AnchorMax;
                m_AnchoredPosition = r.m_AnchoredPosition;
                m_SizeDelta = r.m_SizeDelta;
                m_Pivot = r.m_Pivot;
            }
            else
            {
                m_AnchoredPosition = source.m_LocalPosition;
            }
        }

        private void Set(ref Vector2 field, Vector2 value)
        {
            field = value;
            Changed();
        }
    }
}

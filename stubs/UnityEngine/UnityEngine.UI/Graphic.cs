// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic: colour, material and raycast target of a UI element, and its mesh hook.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // Nothing is drawn: the dirty calls only record that the element would be rebuilt before the next render.
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public bool isDirty { get; private set; }

        public virtual Color color
        {
            get => m_Color;
            set
            {
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        // Null until one is set: Unity's shared default UI material has no counterpart here.
        public virtual Material material
        {
            get => m_Material;
            set
            {
                m_Material = value;
                SetAllDirty();
            }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public Canvas canvas => GetComponentInParent<Canvas>();

        public virtual void SetAllDirty() => SetVerticesDirty();

        public virtual void SetVerticesDirty() => isDirty = true;

        public virtual void SetNativeSize()
        {
        }

        // Fills the mesh: by default one quad over the rect in the graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform.rect;
            var quad = new UIVertex[4];
            for (int i = 0; i < 4; i++)
            {
                quad[i] = UIVertex.simpleVert;
                quad[i].color = color;
                quad[i].uv0 = new Vector4(i < 2 ? 0f : 1f, i == 1 || i == 2 ? 1f : 0f, 0f, 0f);
                quad[i].position = new Vector3(i < 2 ? r.xMin : r.xMax, i == 1 || i == 2 ? r.yMax : r.yMin);
            }
            vh.Clear();
            vh.AddUIVertexQuad(quad);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            SetAllDirty();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            set => m_Maskable = value;
        }
    }
}

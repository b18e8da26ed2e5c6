// Stand-in for UnityEngine.UI.Image, RawImage and Text: the sprite, texture and text that UI elements would show.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple = 0,
            Sliced = 1,
            Tiled = 2,
            Filled = 3
        }

        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Type m_Type = Type.Simple;
        [SerializeField] private bool m_PreserveAspect;
        [SerializeField] private bool m_UseSpriteMesh;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                SetAllDirty();
            }
        }

        /// <summary>
        /// These setters only store the value in this stub, unlike Unity, where changing type,
        /// preserveAspect or useSpriteMesh also marks the vertices dirty.
        /// </summary>
        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public bool useSpriteMesh { get => m_UseSpriteMesh; set => m_UseSpriteMesh = value; }

        public float fillAmount
        {
            get => m_FillAmount;
            set
            {
                m_FillAmount = Mathf.Clamp01(value);
                SetVerticesDirty();
            }
        }

        // Sprite pixels per UI unit: the sprite's pixels per unit over the canvas's reference (100 without a canvas).
        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return (m_Sprite != null ? m_Sprite.pixelsPerUnit : 100f) / (c != null ? c.referencePixelsPerUnit : 100f);
            }
        }

        // Sizes the rect to the sprite's pixel size, with the anchors closed to a point.
        public override void SetNativeSize()
        {
            if (m_Sprite == null)
            {
                return;
            }
            float ppu = pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = m_Sprite.rect.size / ppu;
            SetAllDirty();
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get => m_Texture;
            set
            {
                m_Texture = value;
                SetAllDirty();
            }
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? string.Empty;
                SetVerticesDirty();
            }
        }
    }
}
